// Stand-in for OpenIAB: Inventory, what the store answers to queryInventory: the listed products asked for, no purchases.
using System.Collections.Generic;

namespace OnePF
{
	public class Inventory
	{
		private readonly List<SkuDetails> skus;

		public Inventory(List<SkuDetails> skus)
		{
			this.skus = skus;
		}

		public List<SkuDetails> GetAllAvailableSkus()
		{
			return new List<SkuDetails>(skus);
		}
	}
}

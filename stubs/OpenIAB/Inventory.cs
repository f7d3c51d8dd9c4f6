// Stand-in for OpenIAB: Inventory, what the store answers to queryInventory; this store lists no products and no purchases.
using System.Collections.Generic;

namespace OnePF
{
	public class Inventory
	{
		public List<SkuDetails> GetAllAvailableSkus()
		{
			return new List<SkuDetails>();
		}
	}
}

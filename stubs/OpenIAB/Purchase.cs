// Stand-in for OpenIAB: Purchase, a paid order with its receipt and signature.
namespace OnePF
{
	public class Purchase
	{
		public string Sku;
		public string OriginalJson;
		public string Signature;
	}
}

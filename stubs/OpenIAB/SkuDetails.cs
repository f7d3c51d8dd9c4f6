// Stand-in for OpenIAB: SkuDetails, a store's listing of one product.
namespace OnePF
{
	public class SkuDetails
	{
		public string Sku;
		public string Price;
		public string PriceValue;
		public string CurrencyCode;
	}
}

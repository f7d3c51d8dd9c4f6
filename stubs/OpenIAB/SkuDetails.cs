// Stand-in for OpenIAB: SkuDetails, a store's listing of one product.
namespace OnePF
{
	public class SkuDetails
	{
		public string Sku;
		public string Price;
		public string PriceValue;
		public string CurrencyCode;

		// What PaymentManager's log line prints of a listing.
		public override string ToString()
		{
			return Sku + " " + Price + " (" + PriceValue + " " + CurrencyCode + ")";
		}
	}
}

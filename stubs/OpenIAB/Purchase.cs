// Stand-in for OpenIAB: Purchase, a paid order with its receipt and signature.
using System;
using System.Security.Cryptography;
using System.Text;

namespace OnePF
{
	public class Purchase
	{
		public string Sku;
		public string OriginalJson;
		public string Signature;

		internal Purchase(string sku, string storeSku, string developerPayload)
		{
			Sku = sku;
			string token = Guid.NewGuid().ToString("N");
			OriginalJson = string.Format("{{\"orderId\":\"GPA.{0}\",\"productId\":\"{1}\",\"purchaseTime\":{2},\"purchaseState\":0,\"developerPayload\":\"{3}\",\"purchaseToken\":\"{4}\"}}",
				token.Substring(0, 16), storeSku, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), developerPayload, token);
			Signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(OriginalJson)));
		}
	}
}

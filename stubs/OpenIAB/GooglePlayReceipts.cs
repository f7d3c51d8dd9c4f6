// Stand-in for Google Play's order receipts: the store signs each paid order's receipt with its own key, made
// once per run and never stored, and the game's backend checks a receipt against it (Google's public key).
using System;
using System.Security.Cryptography;
using System.Text;

namespace OnePF
{
	internal static class GooglePlayReceipts
	{
		private static readonly byte[] key = RandomNumberGenerator.GetBytes(32);
		private static int nextOrder = 1;

		public static Purchase Issue(string sku)
		{
			string order = "GPA." + Environment.ProcessId + "-" + nextOrder++;
			string json = "{\"orderId\":\"" + order + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0,\"purchaseToken\":\"" + Guid.NewGuid().ToString("N") + "\"}";
			return new Purchase { Sku = sku, OriginalJson = json, Signature = Sign(json) };
		}

		public static bool Verify(string json, string signature)
		{
			return json != null && signature != null && CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(Sign(json)), Encoding.ASCII.GetBytes(signature));
		}

		private static string Sign(string json)
		{
			return Convert.ToBase64String(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(json)));
		}
	}
}

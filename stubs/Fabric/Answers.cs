// Stand-in for Fabric Answers: Answers, each call writes one log line.
using System.Collections.Generic;

namespace Fabric.Answers
{
	/// <summary>
	/// Nothing reaches the Answers service here, unlike the real kit, which records each event for
	/// its analytics; the arguments are only formatted into the log.
	/// </summary>
	public class Answers
	{
		public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogCustom", eventName, customAttributes);
		}

		public static void LogLevelStart(string level, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogLevelStart", level, customAttributes);
		}

		public static void LogLevelEnd(string level, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogLevelEnd", level, score, success, customAttributes);
		}

		public static void LogPurchase(decimal? price = null, string currency = null, bool? success = null, string itemName = null, string itemType = null, string itemId = null, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogPurchase", price, currency, success, itemName, itemType, itemId, customAttributes);
		}

		public static void LogShare(string method = null, string contentName = null, string contentType = null, string contentId = null, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogShare", method, contentName, contentType, contentId, customAttributes);
		}

		public static void LogLogin(string method = null, bool? success = null, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogLogin", method, success, customAttributes);
		}

		public static void LogSignUp(string method = null, bool? success = null, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogSignUp", method, success, customAttributes);
		}

		public static void LogRating(decimal? rating = null, string contentName = null, string contentType = null, string contentId = null, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogRating", rating, contentName, contentType, contentId, customAttributes);
		}

		public static void LogStartCheckout(decimal? totalPrice = null, string currency = null, int? itemCount = null, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogStartCheckout", totalPrice, currency, itemCount, customAttributes);
		}

		public static void LogAddToCart(decimal? itemPrice = null, string currency = null, string itemName = null, string itemType = null, string itemId = null, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogAddToCart", itemPrice, currency, itemName, itemType, itemId, customAttributes);
		}

		public static void LogContentView(string contentName = null, string contentType = null, string contentId = null, Dictionary<string, object> customAttributes = null)
		{
			FabricLog.Write("Answers", "LogContentView", contentName, contentType, contentId, customAttributes);
		}
	}
}

// Stand-in for the game's backend (PlayFab client SDK): the in-process server behind PlayFabClientAPI.
// Title files, read from UnityHost.GameDataFolder (the repo's data/):
//   TitleData/<Key>.json  one title-data entry per file; the value is the file's text as written
//   Catalog.json          array of { ItemId, ItemClass, DisplayName, Description, CustomData (JSON text or object),
//                         VirtualCurrencyPrices {"CO": n}, Consumable {UsageCount}, Bundle {BundledItems [ids], BundledVirtualCurrencies {"CO": n}} }
//   NewAccount.json       { VirtualCurrency {"CO": n}, Items [ids], Statistics {name: n}, UserData {k: v}, ReadOnlyData {k: v} }
//   TitleNews.json        optional array, one entry per news item
// Accounts: UnityHost.DataFolder/playfab/<PlayFabId>.json, one file each, found by their custom id or linked ids.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
	internal class StoredRecord
	{
		public string Value;
		public DateTime LastUpdated;
	}

	internal class StoredItem
	{
		public string ItemId;
		public string ItemClass;
		public string ItemInstanceId;
		public int? RemainingUses;
	}

	internal class Account
	{
		public string PlayFabId;
		public string CustomId;
		public string GoogleId;
		public string GameCenterId;
		public DateTime Created;
		public Dictionary<string, StoredRecord> UserData = new Dictionary<string, StoredRecord>();
		public uint UserDataVersion;
		public Dictionary<string, StoredRecord> ReadOnlyData = new Dictionary<string, StoredRecord>();
		public uint ReadOnlyDataVersion;
		public Dictionary<string, int> Statistics = new Dictionary<string, int>();
		public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
		public List<StoredItem> Inventory = new List<StoredItem>();
		public List<string> UsedReceipts = new List<string>();
		public long NextInstanceId = 1;

		[JsonIgnore]
		public int Coins
		{
			get { int coins; return VirtualCurrency.TryGetValue("CO", out coins) ? coins : 0; }
			set { VirtualCurrency["CO"] = value; }
		}

		[JsonIgnore]
		public int Level
		{
			get { int level; return Statistics.TryGetValue("PlayerLevel", out level) ? level : 1; }
		}

		public string GetReadOnly(string key)
		{
			StoredRecord record;
			return ReadOnlyData.TryGetValue(key, out record) ? record.Value : null;
		}

		public void SetReadOnly(string key, string value)
		{
			ReadOnlyData[key] = new StoredRecord { Value = value, LastUpdated = DateTime.UtcNow };
			ReadOnlyDataVersion++;
		}

		public StoredItem Find(string itemId)
		{
			return Inventory.Find(i => i.ItemId == itemId);
		}
	}

	internal class CatalogEntry
	{
		public CatalogItem Item;
		public int? UsageCount;
		public JsonObject Custom;
		public Dictionary<string, int> BundledCurrencies;

		public uint? Price(string currency)
		{
			uint price;
			if (Item.VirtualCurrencyPrices != null && Item.VirtualCurrencyPrices.TryGetValue(currency, out price))
			{
				return price;
			}
			return null;
		}

		public int? UnlockLevel
		{
			get { return Custom != null && Custom.ContainsKey("PlayerLevel") ? Convert.ToInt32(Custom["PlayerLevel"]) : (int?)null; }
		}
	}

	internal static class PlayFabBackend
	{
		private static readonly JsonSerializerOptions StoreOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		private static string sessionId;
		private static string sessionFolder;

		public static bool LoggedIn
		{
			get { return sessionId != null && sessionFolder == UnityHost.DataFolder; }
		}

		private static string AccountFolder
		{
			get { return Path.Combine(UnityHost.DataFolder, "playfab"); }
		}

		/// <summary>
		/// Every call reads the account from disk again, so a change is kept only if Save is called
		/// on that same object.
		/// </summary>
		public static Account Current()
		{
			string path = Path.Combine(AccountFolder, sessionId + ".json");
			if (!LoggedIn || !File.Exists(path))
			{
				throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "Not logged in");
			}
			return JsonSerializer.Deserialize<Account>(File.ReadAllText(path), StoreOptions);
		}

		public static void Save(Account account)
		{
			Directory.CreateDirectory(AccountFolder);
			File.WriteAllText(Path.Combine(AccountFolder, account.PlayFabId + ".json"), JsonSerializer.Serialize(account, StoreOptions));
		}

		private static Account FindAccount(Func<Account, bool> match)
		{
			if (!Directory.Exists(AccountFolder))
			{
				return null;
			}
			return Directory.GetFiles(AccountFolder, "*.json")
				.Select(path => JsonSerializer.Deserialize<Account>(File.ReadAllText(path), StoreOptions))
				.FirstOrDefault(match);
		}

		public static object ReadDataFile(string relativePath)
		{
			string path = Path.Combine(UnityHost.GameDataFolder, relativePath);
			return File.Exists(path) ? PlayFabSimpleJson.DeserializeObject(File.ReadAllText(path)) : null;
		}

		public static Dictionary<string, string> TitleData()
		{
			string folder = Path.Combine(UnityHost.GameDataFolder, "TitleData");
			var data = new Dictionary<string, string>();
			if (Directory.Exists(folder))
			{
				foreach (string path in Directory.GetFiles(folder, "*.json"))
				{
					data[Path.GetFileNameWithoutExtension(path)] = File.ReadAllText(path).Trim();
				}
			}
			return data;
		}

		public static Dictionary<string, CatalogEntry> Catalog()
		{
			var catalog = new Dictionary<string, CatalogEntry>();
			JsonArray items = ReadDataFile("Catalog.json") as JsonArray ?? new JsonArray();
			foreach (JsonObject json in items)
			{
				var item = new CatalogItem
				{
					ItemId = Text(json, "ItemId"),
					ItemClass = Text(json, "ItemClass"),
					DisplayName = Text(json, "DisplayName"),
					Description = Text(json, "Description"),
					CustomData = Text(json, "CustomData")
				};
				var prices = Field(json, "VirtualCurrencyPrices") as JsonObject;
				if (prices != null)
				{
					item.VirtualCurrencyPrices = prices.ToDictionary(p => p.Key, p => Convert.ToUInt32(p.Value));
				}
				var bundle = Field(json, "Bundle") as JsonObject;
				if (bundle != null)
				{
					item.Bundle = new CatalogItemBundleInfo { BundledItems = ((JsonArray)Field(bundle, "BundledItems") ?? new JsonArray()).Select(o => o.ToString()).ToList() };
				}
				var currencies = bundle == null ? null : Field(bundle, "BundledVirtualCurrencies") as JsonObject;
				var consumable = Field(json, "Consumable") as JsonObject;
				catalog[item.ItemId] = new CatalogEntry
				{
					Item = item,
					BundledCurrencies = currencies == null ? null : currencies.ToDictionary(p => p.Key, p => Convert.ToInt32(p.Value)),
					UsageCount = consumable == null ? (int?)null : Convert.ToInt32(Field(consumable, "UsageCount") ?? 1L),
					Custom = item.CustomData == null ? null : PlayFabSimpleJson.DeserializeObject(item.CustomData) as JsonObject
				};
			}
			return catalog;
		}

		private static object Field(JsonObject json, string key)
		{
			object value;
			return json.TryGetValue(key, out value) ? value : null;
		}

		private static string Text(JsonObject json, string key)
		{
			object value = Field(json, key);
			return value == null ? null : value as string ?? PlayFabSimpleJson.SerializeObject(value);
		}

		public static CatalogEntry Lookup(Dictionary<string, CatalogEntry> catalog, string itemId)
		{
			CatalogEntry entry;
			if (itemId == null || !catalog.TryGetValue(itemId, out entry))
			{
				throw new PlayFabException(PlayFabErrorCode.NotAuthorizedByTitle, "Item " + itemId + " is not in the catalog");
			}
			return entry;
		}

		// Grants one item and its bundle contents. A consumable has one stack per ItemId that gains the item's uses;
		// a durable item already owned is skipped with its bundle.
		public static void Grant(Account account, Dictionary<string, CatalogEntry> catalog, string itemId, List<ItemInstance> granted, int depth = 0)
		{
			if (depth > 8)
			{
				throw new PlayFabException(PlayFabErrorCode.NotAuthorizedByTitle, "Bundle " + itemId + " nests too deep");
			}
			CatalogEntry entry = Lookup(catalog, itemId);
			StoredItem owned = account.Find(itemId);
			if (owned != null && !entry.UsageCount.HasValue)
			{
				return;
			}
			if (owned == null)
			{
				owned = new StoredItem { ItemId = itemId, ItemClass = entry.Item.ItemClass, ItemInstanceId = account.NextInstanceId++.ToString("X16") };
				account.Inventory.Add(owned);
			}
			if (entry.UsageCount.HasValue)
			{
				owned.RemainingUses = (owned.RemainingUses ?? 0) + entry.UsageCount.Value;
			}
			granted.Add(ToInstance(owned));
			foreach (KeyValuePair<string, int> currency in entry.BundledCurrencies ?? new Dictionary<string, int>())
			{
				int balance;
				account.VirtualCurrency.TryGetValue(currency.Key, out balance);
				account.VirtualCurrency[currency.Key] = balance + currency.Value;
			}
			if (entry.Item.Bundle != null)
			{
				foreach (string bundled in entry.Item.Bundle.BundledItems)
				{
					Grant(account, catalog, bundled, granted, depth + 1);
				}
			}
		}

		private static ItemInstance ToInstance(StoredItem item)
		{
			return new ItemInstance { ItemId = item.ItemId, ItemClass = item.ItemClass, ItemInstanceId = item.ItemInstanceId, RemainingUses = item.RemainingUses };
		}

		private static Dictionary<string, UserDataRecord> Records(Dictionary<string, StoredRecord> stored)
		{
			return stored.ToDictionary(p => p.Key, p => new UserDataRecord { Value = p.Value.Value, LastUpdated = p.Value.LastUpdated });
		}

		private static List<StatisticValue> Statistics(Account account)
		{
			return account.Statistics.Select(p => new StatisticValue { StatisticName = p.Key, Value = p.Value }).ToList();
		}

		public static PlayFabException Unpaid()
		{
			return new PlayFabException(PlayFabErrorCode.NoPartnerEnabled, "No payment provider: real-money purchases are not paid here");
		}

		public static LoginResult LoginWithCustomID(LoginWithCustomIDRequest request)
		{
			if (string.IsNullOrEmpty(request.CustomId))
			{
				throw new PlayFabException(PlayFabErrorCode.InvalidUsernameOrPassword, "CustomId is empty");
			}
			Account account = FindAccount(a => a.CustomId == request.CustomId);
			bool created = account == null;
			if (created)
			{
				if (request.CreateAccount != true)
				{
					throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "No account for custom id " + request.CustomId);
				}
				// A new account starts with zero coins and nothing else, because this login never
				// reads NewAccount.json. PlayFab itself credits each currency's initial deposit
				// from the title's settings.
				account = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), CustomId = request.CustomId, Created = DateTime.UtcNow };
				account.Coins = 0;
				Save(account);
			}
			// The session is one static id that is valid only while UnityHost.DataFolder stays the
			// same, not a session ticket.
			sessionId = account.PlayFabId;
			sessionFolder = UnityHost.DataFolder;

			var info = request.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams();
			var payload = new GetPlayerCombinedInfoResultPayload();
			if (info.GetTitleData)
			{
				payload.TitleData = TitleData();
			}
			if (info.GetUserData)
			{
				payload.UserData = Records(account.UserData);
				payload.UserDataVersion = account.UserDataVersion;
			}
			if (info.GetUserReadOnlyData)
			{
				payload.UserReadOnlyData = Records(account.ReadOnlyData);
				payload.UserReadOnlyDataVersion = account.ReadOnlyDataVersion;
			}
			if (info.GetPlayerStatistics)
			{
				payload.PlayerStatistics = Statistics(account);
			}
			// Unlike PlayFab's LoginResult, this one has no SessionTicket and no NewlyCreated
			// flag. The payload fills only title data, user data, read-only data and statistics,
			// so other info requests come back empty.
			return new LoginResult { PlayFabId = account.PlayFabId, InfoResultPayload = payload };
		}

		public static GetUserDataResult GetUserData(bool readOnly)
		{
			Account account = Current();
			return readOnly
				? new GetUserDataResult { Data = Records(account.ReadOnlyData), DataVersion = account.ReadOnlyDataVersion }
				: new GetUserDataResult { Data = Records(account.UserData), DataVersion = account.UserDataVersion };
		}

		public static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request)
		{
			Account account = Current();
			foreach (KeyValuePair<string, string> pair in request.Data ?? new Dictionary<string, string>())
			{
				if (pair.Value == null)
				{
					account.UserData.Remove(pair.Key);
				}
				else
				{
					account.UserData[pair.Key] = new StoredRecord { Value = pair.Value, LastUpdated = DateTime.UtcNow };
				}
			}
			account.UserDataVersion++;
			Save(account);
			return new UpdateUserDataResult { DataVersion = account.UserDataVersion };
		}

		public static GetPlayerStatisticsResult GetPlayerStatistics()
		{
			return new GetPlayerStatisticsResult { Statistics = Statistics(Current()) };
		}

		public static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request)
		{
			Account account = Current();
			foreach (StatisticUpdate update in request.Statistics ?? new List<StatisticUpdate>())
			{
				// Values are stored exactly as given. PlayFab itself rejects these client writes
				// unless the title allows clients to post statistics.
				account.Statistics[update.StatisticName] = update.Value;
			}
			Save(account);
			return new UpdatePlayerStatisticsResult();
		}

		public static GetCatalogItemsResult GetCatalogItems()
		{
			Current();
			return new GetCatalogItemsResult { Catalog = Catalog().Values.Select(e => e.Item).ToList() };
		}

		public static GetUserInventoryResult GetUserInventory()
		{
			Account account = Current();
			var currencies = new Dictionary<string, int>(account.VirtualCurrency);
			currencies["CO"] = account.Coins;
			return new GetUserInventoryResult { Inventory = account.Inventory.Select(ToInstance).ToList(), VirtualCurrency = currencies };
		}

		public static PurchaseItemResult PurchaseItem(PurchaseItemRequest request)
		{
			Account account = Current();
			// Only the CO currency exists here, whereas PlayFab accepts any currency code that the
			// title defines.
			if (request.VirtualCurrency != "CO")
			{
				throw new PlayFabException(PlayFabErrorCode.InvalidVirtualCurrency, "Unknown virtual currency " + request.VirtualCurrency);
			}
			Dictionary<string, CatalogEntry> catalog = Catalog();
			CatalogEntry entry = Lookup(catalog, request.ItemId);
			uint? price = entry.Price(request.VirtualCurrency);
			if (!price.HasValue)
			{
				throw new PlayFabException(PlayFabErrorCode.WrongVirtualCurrency, request.ItemId + " cannot be bought with " + request.VirtualCurrency);
			}
			if (price.Value != request.Price)
			{
				throw new PlayFabException(PlayFabErrorCode.WrongPrice, request.ItemId + " costs " + price.Value + ", not " + request.Price);
			}
			if (!entry.UsageCount.HasValue && account.Find(request.ItemId) != null)
			{
				throw new PlayFabException(PlayFabErrorCode.InvalidPurchaseTransactionStatus, request.ItemId + " is already owned");
			}
			if (account.Coins < price.Value)
			{
				throw new PlayFabException(PlayFabErrorCode.InsufficientFunds, "Balance " + account.Coins + " is below the price " + price.Value);
			}
			account.Coins -= (int)price.Value;
			var granted = new List<ItemInstance>();
			Grant(account, catalog, request.ItemId, granted);
			Save(account);
			return new PurchaseItemResult { Items = granted };
		}

		// A receipt counts only with the store's signature for a paid order, once; the product is granted.
		public static ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request)
		{
			Account account = Current();
			// The receipt is checked against the per-run HMAC key of GooglePlayReceipts, not
			// against Google's RSA signature and the title's public key. A receipt issued in an
			// earlier process therefore never validates.
			if (!OnePF.GooglePlayReceipts.Verify(request.ReceiptJson, request.Signature))
			{
				throw new PlayFabException(PlayFabErrorCode.InvalidReceipt, "The receipt is not paid: its signature does not check");
			}
			var receipt = (JsonObject)PlayFabSimpleJson.DeserializeObject(request.ReceiptJson);
			string order = (string)receipt["orderId"];
			if (account.UsedReceipts.Contains(order))
			{
				throw new PlayFabException(PlayFabErrorCode.ReceiptAlreadyUsed, "Order " + order + " was validated already");
			}
			Dictionary<string, CatalogEntry> catalog = Catalog();
			Grant(account, catalog, (string)receipt["productId"], new List<ItemInstance>());
			account.UsedReceipts.Add(order);
			Save(account);
			return new ValidateGooglePlayPurchaseResult();
		}

		public static ConsumeItemResult ConsumeItem(ConsumeItemRequest request)
		{
			Account account = Current();
			StoredItem item = account.Inventory.Find(i => i.ItemInstanceId == request.ItemInstanceId);
			if (item == null || !item.RemainingUses.HasValue)
			{
				throw new PlayFabException(PlayFabErrorCode.TradeInventoryItemIsConsumed, "No consumable item instance " + request.ItemInstanceId);
			}
			if (request.ConsumeCount <= 0 || request.ConsumeCount > item.RemainingUses.Value)
			{
				throw new PlayFabException(PlayFabErrorCode.TradeInventoryItemIsConsumed, item.ItemId + " has " + item.RemainingUses.Value + " uses, cannot consume " + request.ConsumeCount);
			}
			item.RemainingUses -= request.ConsumeCount;
			if (item.RemainingUses.Value == 0)
			{
				account.Inventory.Remove(item);
			}
			Save(account);
			return new ConsumeItemResult { RemainingUses = item.RemainingUses.Value };
		}

		public static GetTitleNewsResult GetTitleNews()
		{
			Current();
			JsonArray news = ReadDataFile("TitleNews.json") as JsonArray ?? new JsonArray();
			// Each entry in the file gives one empty TitleNewsItem, without the title, body or
			// timestamp that PlayFab's news items carry.
			return new GetTitleNewsResult { News = news.Select(n => new TitleNewsItem()).ToList() };
		}

		public static GetPlayFabIDsFromGoogleIDsResult GetPlayFabIDsFromGoogleIDs(GetPlayFabIDsFromGoogleIDsRequest request)
		{
			Current();
			return new GetPlayFabIDsFromGoogleIDsResult
			{
				Data = (request.GoogleIDs ?? new List<string>()).Select(id => new GooglePlayFabIdPair { GoogleId = id, PlayFabId = FindAccount(a => a.GoogleId == id)?.PlayFabId }).ToList()
			};
		}

		public static GetPlayFabIDsFromGameCenterIDsResult GetPlayFabIDsFromGameCenterIDs(GetPlayFabIDsFromGameCenterIDsRequest request)
		{
			Current();
			return new GetPlayFabIDsFromGameCenterIDsResult
			{
				Data = (request.GameCenterIDs ?? new List<string>()).Select(id => new GameCenterPlayFabIdPair { GameCenterId = id, PlayFabId = FindAccount(a => a.GameCenterId == id)?.PlayFabId }).ToList()
			};
		}

		// There is no Google server to turn the access token into an id: the token's text is the Google id.
		public static LinkGoogleAccountResult LinkGoogleAccount(LinkGoogleAccountRequest request)
		{
			Account account = Current();
			account.GoogleId = ClaimLink(account, request.AccessToken, a => a.GoogleId, "Google");
			Save(account);
			return new LinkGoogleAccountResult();
		}

		public static LinkGameCenterAccountResult LinkGameCenterAccount(LinkGameCenterAccountRequest request)
		{
			Account account = Current();
			account.GameCenterId = ClaimLink(account, request.GameCenterId, a => a.GameCenterId, "Game Center");
			Save(account);
			return new LinkGameCenterAccountResult();
		}

		private static string ClaimLink(Account account, string id, Func<Account, string> linkedId, string service)
		{
			if (string.IsNullOrEmpty(id))
			{
				throw new PlayFabException(PlayFabErrorCode.InvalidUsernameOrPassword, "No " + service + " id given");
			}
			Account holder = FindAccount(a => linkedId(a) == id);
			if (holder != null && holder.PlayFabId != account.PlayFabId)
			{
				throw new PlayFabException(PlayFabErrorCode.NotAuthorizedByTitle, service + " id " + id + " is linked to another account");
			}
			return id;
		}
	}
}

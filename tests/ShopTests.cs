/*
 * Tests the shop and the purchase paths of a new player: listings and paging, buying food with
 * coins, free coins from a rewarded video, early unlocks, consuming items, store purchases through
 * OpenIAB that are left unpaid or paid, the checks in PlayFabManager.PurchaseItem, and how
 * ProcessCloudScriptResult applies each JSON section. Most tests start with OpenShop, so the
 * player has exactly 350 coins. Click converts seconds to frames at 60 a second, and each test
 * ends by quitting the session.
 */
using System.Collections.Generic;
using System.Linq;
using OnePF;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Xunit;

public class ShopTests
{
	// Boots a new player and finishes the first tutorial (+50 coins: 350), then opens the shop.
	static void OpenShop()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		// The wait for the first OK prompt is capped at 5 seconds. Later prompts get 60 frames to
		// appear, and the coin check below fails if the tutorial did not pay out.
		GameHost.RunUntil(() => GameHost.Screen().Contains("OkButton: OK"), 5f);
		while (GameHost.Screen().Contains("OkButton: OK"))
		{
			GameHost.Command("click OkButton", s => { });
			GameHost.Frames(60);
		}
		Assert.True(GameHost.RunUntil(() => InventoryManager.Instance.Coins == 350, 3f));
		GameHost.Command("click ShopButton", s => { });
		GameHost.Frames(5);
	}

	static void Click(string name, float seconds = 1f)
	{
		GameHost.Command("click " + name, s => { });
		// The cast truncates, so 0.2 seconds become 12 frames.
		GameHost.Frames((int)(seconds * 60));
	}

	static FoodItemDataModel Food(string id)
	{
		return FoodItemsManager.Instance.GetFoodDetails(id);
	}

	[Fact]
	public void TheShopListsEachKindWithPriceAndLockAndTheArrowsPage()
	{
		OpenShop();
		List<string> screen = GameHost.Screen();
		Assert.Contains("FoodItem: Apple", screen);
		// Coin prices appear as "<item id>: <price>" lines and real-money items as dollar strings.
		// GetPrice must agree with the 0.99 shown.
		Assert.Contains("food_apple: 5", screen);
		Assert.Contains("food_soup: 30", screen);
		Assert.Contains("LockLevel: 2", screen);
		Assert.Contains("com.fitthefat2.hunger1: $0.99", screen);
		Assert.Contains("com.fitthefat2.smallcoin: $0.99", screen);
		Assert.Equal(0.99f, PaymentManager.Instance.GetPrice(PaymentManager.SKU_COIN_SMALL));
		Assert.Contains("SpecialPacksItem: Beginner pack", screen);
		Assert.Contains(screen, l => l.StartsWith("com.fitthefat2.wearable1: "));
		// The arrows page through the food row: one step right shows Sandwich, one step back shows
		// Apple again.
		Click("FoodRight", 0.2f);
		Assert.Contains("FoodItem: Sandwich", GameHost.Screen());
		Click("FoodLeft", 0.2f);
		Assert.Contains("FoodItem: Apple", GameHost.Screen());
		GameSession.Quit();
	}

	[Fact]
	public void BuyingFoodWithCoinsTakesTheCoinsAndTooFewCoinsShowsThePopup()
	{
		OpenShop();
		int apples = InventoryManager.Instance.FoodItemsDictionary[Food("food_apple")].Amount;
		Click("food_apple");
		// An apple costs 5 coins, so 350 becomes 345 on both the inventory and the screen.
		Assert.Equal(345u, InventoryManager.Instance.Coins);
		Assert.Contains("Coins: 345", GameHost.Screen());
		Assert.Equal(apples + 1, InventoryManager.Instance.FoodItemsDictionary[Food("food_apple")].Amount);

		// With only 3 coins the popup names both amounts, and no apple is added.
		InventoryManager.Instance.SetVirtualCurrencies(new Dictionary<string, int> { { "CO", 3 } });
		Click("food_apple");
		Assert.Contains("Message: You need 5 coins but you have 3.", GameHost.Screen());
		Assert.Equal(apples + 1, InventoryManager.Instance.FoodItemsDictionary[Food("food_apple")].Amount);
		GameSession.Quit();
	}

	[Fact]
	public void TheFreeCoinsArePaidAfterARewardedVideo()
	{
		OpenShop();
		Assert.Contains("coins_free: Free", GameHost.Screen());
		// The 3 seconds cover the rewarded video, which pays 25 coins: 350 becomes 375.
		Click("coins_free", 3f);
		Assert.Equal(375u, InventoryManager.Instance.Coins);
		GameSession.Quit();
	}

	[Fact]
	public void FoodAboveThePlayersLevelIsUnlockedEarlyForCoins()
	{
		OpenShop();
		// Soup is locked at this level (LockLevel 2). Clicking it pays 30 to unlock it early, 350
		// becomes 320, and afterwards its label shows 10.
		Assert.False(Food("food_soup").Unlocked());
		Click("food_soup");
		Assert.True(Food("food_soup").Unlocked());
		Assert.Equal(320u, InventoryManager.Instance.Coins);
		Assert.Contains("food_soup: 10", GameHost.Screen());
		Assert.Contains("Coins: 320", GameHost.Screen());
		GameSession.Quit();
	}

	[Fact]
	public void ConsumingAnInventoryItemUsesItUpOnTheBackend()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		FoodItemDataModel hamburger = Food("food_hamburger");
		// Removing the last hamburger returns 0 remaining and drops it from the dictionary, while
		// milk keeps one use.
		Assert.Equal(0, InventoryManager.Instance.RemoveItemFromInventory(hamburger, 1));
		GameHost.Frames(5);
		Assert.False(InventoryManager.Instance.FoodItemsDictionary.ContainsKey(hamburger));
		FoodItemDataModel milk = Food("food_milk");
		InventoryManager.Instance.RemoveItemFromInventory(milk, 1);
		GameHost.Frames(5);
		Assert.Equal(1, InventoryManager.Instance.FoodItemsDictionary[milk].Amount);

		List<ItemInstance> stored = null;
		// The backend inventory must agree: no hamburger entry, and milk with one remaining use.
		PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), r => stored = r.Inventory, e => { });
		GameHost.Frames(2);
		Assert.DoesNotContain(stored, i => i.ItemId == "food_hamburger");
		Assert.Equal(1, stored.Single(i => i.ItemId == "food_milk").RemainingUses);
		GameSession.Quit();
	}

	[Fact]
	public void TheStoreAnswersUnpaidAndRestoresNothing()
	{
		OpenShop();
		int interstitials = 0;
		// Counts interstitial ads through Fyber's AdStarted event; the handler is removed before
		// the restore step so only the two purchases count.
		System.Action<FyberPlugin.Ad> count = ad => interstitials++;
		FyberPlugin.FyberCallback.AdStarted += count;
		// Without PayNextPurchase the store answers unpaid, so the failure message shows and the
		// coins stay at 350.
		Click("com.fitthefat2.smallcoin");
		Assert.Contains("Message: The purchase could not be completed.", GameHost.Screen());
		Assert.Equal(350u, InventoryManager.Instance.Coins);
		Click("OkButton");
		Click("com.fitthefat2.beginnerpackage");
		Click("OkButton");
		FyberPlugin.FyberCallback.AdStarted -= count;
		// Two failed purchases start exactly one interstitial.
		Assert.Equal(1, interstitials);
		Click("RestoreButton");
		Assert.Contains("Message: Your purchases have been restored.", GameHost.Screen());
		Assert.Empty(InventoryManager.Instance.SpecialPackItems);
		Assert.Equal(350u, InventoryManager.Instance.Coins);
		GameSession.Quit();
	}

	[Fact]
	public void APaidCoinPackIsConsumedAndCreditedAndAPaidPackIsGrantedAndItsWardrobeWorn()
	{
		OpenShop();
		// Paying the next small-coin purchase credits 100 coins, so 350 becomes 450. A second
		// click, left unpaid, changes nothing.
		OpenIAB.PayNextPurchase(PaymentManager.SKU_COIN_SMALL);
		Click("com.fitthefat2.smallcoin");
		Assert.Equal(450u, InventoryManager.Instance.Coins);
		Assert.Contains("Coins: 450", GameHost.Screen());
		Click("com.fitthefat2.smallcoin");
		Assert.Equal(450u, InventoryManager.Instance.Coins);
		Click("OkButton");

		// A paid beginner pack is recorded as owned, grants the SKU_WEARABLE2 wardrobe item and
		// can then be equipped from the shop.
		OpenIAB.PayNextPurchase(PaymentManager.SKU_BEGINNERPACKAGE);
		Click("com.fitthefat2.beginnerpackage");
		Assert.Contains(PaymentManager.SKU_BEGINNERPACKAGE, InventoryManager.Instance.SpecialPackItems);
		Assert.True(InventoryManager.Instance.WardrobeItemsDictionary.ContainsKey(PaymentManager.SKU_WEARABLE2));
		Assert.Contains("com.fitthefat2.beginnerpackage: Purchased", GameHost.Screen());
		Click(PaymentManager.SKU_WEARABLE2);
		Assert.Equal(PaymentManager.SKU_WEARABLE2, WardrobeItemsManager.Instance.CurrentWardrobe.ItemId);
		Assert.Contains(PaymentManager.SKU_WEARABLE2 + ": Equipped", GameHost.Screen());
		GameSession.Quit();
	}

	[Fact]
	public void PurchaseItemRejectsAWrongPriceAnUnpricedItemAndAShortBalance()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		List<string> errors = new List<string>();
		// Adapts the callback so each result is stored as "ok" or its error text, in call order.
		PlayFabManager.InventoryUpdateCallback record = (ok, error, c, u, g) => errors.Add(ok ? "ok" : error);
		// A new player who skipped the tutorial has 300 coins. In order: an apple at 4 instead of
		// 5, an item with no CO price, dumbbells bought for 250 (leaving 50), dumbbells again once
		// owned, and a treadmill at 100 against 50 coins.
		PlayFabManager.Instance.PurchaseItem("food_apple", 4, record);
		PlayFabManager.Instance.PurchaseItem("com.fitthefat2.hunger1", 0, record);
		PlayFabManager.Instance.PurchaseItem("com.fitthefat2.activity_dumbbells", 250, record);
		// The frames let the first dumbbell purchase finish, so the repeat sees it as already
		// owned.
		GameHost.Frames(5);
		PlayFabManager.Instance.PurchaseItem("com.fitthefat2.activity_dumbbells", 250, record);
		PlayFabManager.Instance.PurchaseItem("com.fitthefat2.activity_treadmill", 100, record);
		GameHost.Frames(5);
		Assert.Equal(5, errors.Count);
		Assert.Contains("costs 5", errors[0]);
		Assert.Contains("cannot be bought with CO", errors[1]);
		Assert.Equal("ok", errors[2]);
		Assert.Contains("already owned", errors[3]);
		Assert.Contains("below the price", errors[4]);
		Assert.Equal(50u, InventoryManager.Instance.Coins);
		GameSession.Quit();
	}

	/// <summary>
	/// Builds a result whose inner ReadOnlyData holds the DataVersion and an UnlockedItems record,
	/// with the id list given as JSON text in Value.
	/// </summary>
	static JsonObject ReadOnly(long version, string unlocked)
	{
		var record = new JsonObject { { "Value", unlocked }, { "LastUpdated", "2026-01-01T00:00:00Z" } };
		return new JsonObject { { "ReadOnlyData", new JsonObject { { "DataVersion", version }, { "ReadOnlyData", new JsonObject { { "UnlockedItems", record } } } } } };
	}

	[Fact]
	public void CloudScriptResultsApplyEachSectionTheyHold()
	{
		GameSession.BootToBedroom(GameSession.NewFolder());
		var results = new List<(uint coins, List<string> unlocked, List<string> granted)>();
		PlayFabManager.InventoryUpdateCallback record = (ok, error, coins, unlocked, granted) => results.Add((coins, unlocked, granted));
		var full = new JsonObject
		{
			{ "CurrencyBalance", new JsonObject { { "CO", 123L } } },
			{ "CurrencyReward", 23L },
			{ "UnlockedItems", new JsonArray { "food_soup", "something_else" } },
			{ "GrantedItems", new JsonArray { new JsonObject { { "ItemId", "prop_treadmill_2" } }, new JsonObject { { "ItemId", "unknown" } } } },
		};
		// CurrencyBalance sets the coins at once, but the callback is not called until later
		// frames.
		PlayFabManager.Instance.ProcessCloudScriptResult(full, record);
		Assert.Equal(123u, InventoryManager.Instance.Coins);
		Assert.Empty(results);
		GameHost.Frames(3);
		Assert.Equal(23u, results[0].coins);
		// A known food is reported by its name key and an unknown id is kept as it is. Granted
		// items become prop descriptions, and the unknown one is dropped.
		Assert.Equal(new[] { "$food.soup.name", "something_else" }, results[0].unlocked);
		Assert.Equal(new[] { ActivityManager.Instance.GetProp("prop_treadmill_2").Description }, results[0].granted);
		// After those frames the balance reads 300, not the 123 set at once.
		Assert.Equal(300u, InventoryManager.Instance.Coins);

		// With false the callback runs at once, since the count is already 3 without any frames. A
		// result that is not an object still calls back, with zero coins and nothing unlocked.
		PlayFabManager.Instance.ProcessCloudScriptResult(full, record, false);
		PlayFabManager.Instance.ProcessCloudScriptResult("not an object", record);
		Assert.Equal(3, results.Count);
		Assert.Single(results[1].granted);
		Assert.Equal(0u, results[2].coins);
		Assert.Empty(results[2].unlocked);

		// Version 1000 unlocks the salad. The later result at version 999 with an empty list is
		// ignored, so the salad stays unlocked.
		PlayFabManager.Instance.ProcessCloudScriptResult(ReadOnly(1000, "[\"food_salad\"]"));
		Assert.True(FoodItemsManager.Instance.GetFoodDetails("food_salad").Unlocked());
		PlayFabManager.Instance.ProcessCloudScriptResult(ReadOnly(999, "[]"));
		Assert.True(FoodItemsManager.Instance.GetFoodDetails("food_salad").Unlocked());

		// A user data section that holds only a newer version, as the backend's example shows.
		PlayFabManager.Instance.ProcessCloudScriptResult(new JsonObject { { "UserData", new JsonObject { { "DataVersion", 1000L } } }, { "CurrencyReward", 7L } }, record);
		// A user data section that holds only a version still lets the reward of 7 reach the
		// callback.
		Assert.Equal(7u, results[3].coins);
		GameSession.Quit();
	}
}

/*
 * On the first show, ShowView builds one item view per shop item for each of five carousels and
 * records each view with its model in _items. Every show then runs SetUp on each view again, so
 * prices and lock states follow the player's current level and coins. OnItemClicked chooses
 * between unlock, coin purchase, rewarded video, store purchase or equipping, based on the model's
 * type and price. Coin purchases and unlocks show a progress window until the backend answers; on
 * success, SetUp runs again on that one view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Presenters;
using UnityEngine;
using Utils;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// The shop. Each kind of item has its carousel of item views; the arrows page through it. An
	/// item with a coin price is bought with coins on the backend; food above the player's level is
	/// first unlocked early for coins. Items without a coin price are sold by the store
	/// (PaymentManager), but for the free coins, which a rewarded video gives; an owned wardrobe
	/// item is worn. Too few coins opens the no-coins popup, whose retry repeats the purchase.
	/// </summary>
	public class PopupShopViewController : PopupBaseController
	{
		private PopupShopViewPresenter _shopView;
		/// <summary>
		/// Built once with the shop and reused for every coin shortfall.
		/// </summary>
		private PopupNoCoinsViewController _noCoins;
		/// <summary>
		/// Maps each item view to the model it sells. It is filled only during the first show.
		/// </summary>
		private readonly Dictionary<ShopItemViewPresenter, ShopItemDataModel> _items = new Dictionary<ShopItemViewPresenter, ShopItemDataModel>();
		private readonly List<ShopSubContainerViewPresenter> _containers = new List<ShopSubContainerViewPresenter>();

		private PopupShopViewController() : base(UIPaths.KPopupShopView)
		{
			_shopView = (PopupShopViewPresenter)View;
			_noCoins = PopupNoCoinsViewController.Create();
			_shopView.RestoreButton.ButtonClicked += (s, e) => PaymentManager.Instance.RestorePurchases();
		}

		public static PopupShopViewController Create()
		{
			return new PopupShopViewController();
		}

		public override void ShowView()
		{
			// Prevents building, setting up and raising ShopShown again while the shop is already
			// open.
			if (IsShown)
			{
				return;
			}
			// The carousels are built on the first show only, so the manager lists are read once.
			if (_containers.Count == 0)
			{
				List<ShopItemDataModel> foods = new List<ShopItemDataModel>();
				foreach (FoodItemDataModel.EnumFoodType type in new[] { FoodItemDataModel.EnumFoodType.FAST, FoodItemDataModel.EnumFoodType.NORMAL, FoodItemDataModel.EnumFoodType.HEALTHY })
				{
					foods.AddRange(FoodItemsManager.Instance.GetFoodsByType(type).Cast<ShopItemDataModel>());
				}
				// Food from the three types is sorted by required level, then by OrderId.
				AddContainer(_shopView.FoodContainer, "Food", foods.OrderBy(f => ((FoodItemDataModel)f).PlayerLevel).ThenBy(f => ((FoodItemDataModel)f).OrderId), false);
				AddContainer(_shopView.PowerupsContainer, "Powerup", PowerupItemsManager.Instance.Items.Cast<ShopItemDataModel>(), false);
				AddContainer(_shopView.CoinsContainer, "Coins", CoinsItemsManager.Instance.GetCoinsSubset(int.MaxValue, 0).Cast<ShopItemDataModel>(), false);
				// Takes one special pack per enum value; types with no pack come back null and are
				// dropped.
				AddContainer(_shopView.SpecialPacksContainer, "SpecialPack", Enum.GetValues(typeof(SpecialPackDataModel.EnumSpecialPackType)).Cast<SpecialPackDataModel.EnumSpecialPackType>()
					.Select(t => (ShopItemDataModel)SpecialPackItemsManager.Instance.GetSpecialPackByType(t)).Where(p => p != null), false);
				AddContainer(_shopView.WardrobeContainer, "Wardrobe", WardrobeItemsManager.Instance.Items.Cast<ShopItemDataModel>(), true);
			}

			base.ShowView();
			foreach (KeyValuePair<ShopItemViewPresenter, ShopItemDataModel> item in _items)
			{
				SetUp(item.Key, item.Value);
				item.Key.Show(null);
			}
			foreach (ShopSubContainerViewPresenter container in _containers)
			{
				container.Show(null);
			}
			GameEngine.Instance.EventManager.Raise(new GameEvents.ShopShown());
		}

		public override void HideView()
		{
			if (!IsShown)
			{
				return;
			}
			// The item views are hidden before the popup itself.
			foreach (ShopItemViewPresenter view in _items.Keys)
			{
				view.Hide(null);
			}
			base.HideView();
			GameEngine.Instance.EventManager.Raise(new GameEvents.ShopClosed());
		}

		private void AddContainer(ShopSubContainerViewPresenter container, string type, IEnumerable<ShopItemDataModel> items, bool wardrobe)
		{
			// The wardrobe carousel uses the wardrobe arrow handlers; every other carousel uses
			// the plain ones.
			EventDelegate.Add(container.ArrowLeftButton.Button.onClick, wardrobe ? (EventDelegate.Callback)container.OnArrowWardrobeLeftButtonButtonClicked : container.OnArrowLeftButtonButtonClicked);
			EventDelegate.Add(container.ArrowRightButton.Button.onClick, wardrobe ? (EventDelegate.Callback)container.OnArrowWardrobeRightButtonButtonClicked : container.OnArrowRightButtonButtonClicked);

			List<ShopItemViewPresenter> views = new List<ShopItemViewPresenter>();
			foreach (ShopItemDataModel item in items)
			{
				GameObject viewObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(UIPaths.KShopItemView));
				viewObject.name = item.ItemId;
				ShopItemViewPresenter view = viewObject.GetComponent<ShopItemViewPresenter>();
				view.Name = type;
				view.ItemCoinsButton.gameObject.name = item.ItemId;
				// The view and model are locals of each iteration, so each button's handler acts
				// on its own item.
				ShopItemDataModel model = item;
				view.ItemCoinsButton.ButtonClicked += (s, e) => OnItemClicked(view, model);
				_items[view] = item;
				views.Add(view);
			}
			container.ShowItems(views);
			_containers.Add(container);
		}

		/// <summary>
		/// Shows the item's name, price and lock state; called again after it changes.
		/// </summary>
		private void SetUp(ShopItemViewPresenter view, ShopItemDataModel item)
		{
			// SetUp runs on every show and after each purchase, so any model object from an
			// earlier setup is destroyed first.
			if (view.ModelObject != null)
			{
				UnityEngine.Object.Destroy(view.ModelObject);
			}

			FoodItemDataModel food = item as FoodItemDataModel;
			uint level = PlayerManager.Instance.Level;
			// Only food above the player's level that is not yet unlocked counts as locked, and
			// its price becomes the unlock cost. Example: a level 5 food with the player at level
			// 3 shows GetFoodCoins() instead of Coins.
			bool locked = food != null && food.PlayerLevel > level && !food.Unlocked();
			uint price = locked ? food.GetFoodCoins() : item.Coins;
			string key = item.DisplayName.StartsWith("$") ? item.DisplayName.Substring(1) : item.DisplayName;

			view.SetDataModel(item);
			// Free means a coin pack the store does not sell, which the rewarded video pays out.
			bool free = item is CoinsDataModel && !PaymentManager.Instance.IsStoreItem(item.ItemId);
			// The number shown is the price for coin-priced or free items. For store items it is
			// Amount(item) instead, such as a power-up pack's count. Wardrobe views receive the
			// ItemId where the others receive the PrefabName.
			view.SetButtons(view.Name, key, view.Name == "Wardrobe" ? item.ItemId : item.PrefabName, price > 0 || free ? price : Amount(item), null, key);
			// Coin-priced and free items stop here. The second flag tells whether the player can
			// afford the price right now.
			if (price > 0 || free)
			{
				if (food != null)
				{
					// Locked food shows the level it needs; everything else shows the player's
					// level.
					view.SetFoodLocked(locked, price <= InventoryManager.Instance.Coins, locked ? food.PlayerLevel : level);
				}
				else
				{
					view.SetLocked(false, price <= InventoryManager.Instance.Coins, level);
				}
				return;
			}

			// Becomes true only for a wardrobe item already purchased; every other store item
			// shows a market price.
			bool owned = false;
			if (item is WardrobeDataModel)
			{
				WardrobeDataModel current = WardrobeItemsManager.Instance.CurrentWardrobe;
				owned = ((WardrobeDataModel)item).Purchased();
				// The third flag marks the item the player is wearing now.
				view.SetWardrobeLocked(!owned, false, current != null && current.ItemId == item.ItemId);
			}
			if (!owned)
			{
				string marketPrice, currency;
				view.SetCoinsSprite(false);
				// Uses the store's price text when PaymentManager has one, otherwise a localized
				// "unavailable" text.
				view.SetCurrency(PaymentManager.Instance.GetMarketPrice(item.ItemId, out marketPrice, out currency) ? marketPrice : LocalizationManager.Instance.GetLocalizedEntry("$shop.price.unavailable.text"));
			}
			if (item is SpecialPackDataModel)
			{
				view.SetSpecialPackPurchased(((SpecialPackDataModel)item).Purchased());
			}
		}

		/// <summary>
		/// What a store item gives: a coin pack's coins, a power-up's count, else one; wardrobe
		/// items show their equip state instead.
		/// </summary>
		private static uint Amount(ShopItemDataModel item)
		{
			if (item is CoinsDataModel)
			{
				return ((CoinsDataModel)item).CoinAward;
			}
			if (item is PowerupDataModel)
			{
				// Shows at least one, so a zero or negative PowerupAmount displays as 1.
				return (uint)Math.Max(1, ((PowerupDataModel)item).PowerupAmount);
			}
			return item is WardrobeDataModel ? 0u : 1u;
		}

		private void OnItemClicked(ShopItemViewPresenter view, ShopItemDataModel item)
		{
			FoodItemDataModel food = item as FoodItemDataModel;
			// The lock is checked first, so locked food is unlocked rather than bought even if it
			// has a coin price.
			if (food != null && view.IsLocked)
			{
				Unlock(view, food);
			}
			else if (item.Coins > 0)
			{
				// Any coin price goes to the backend coin purchase, before any store route is
				// tried.
				BuyWithCoins(view, item);
			}
			else if (item is CoinsDataModel && !PaymentManager.Instance.IsStoreItem(item.ItemId))
			{
				// The video rewards the pack's CoinAward.
				AdsManager.Instance.ShowRewardedVideo(IncentivesDataModel.EnumIncentiveType.COINS, (int)((CoinsDataModel)item).CoinAward, true, false);
			}
			else if (item is CoinsDataModel)
			{
				// Every store purchase reports back through OnStorePurchase with the view and
				// model.
				PaymentManager.Instance.BuyCoins((success, v, model) => OnStorePurchase(success, v, model), view, (CoinsDataModel)item);
			}
			else if (item is PowerupDataModel)
			{
				PaymentManager.Instance.BuyPowerup((success, v, model) => OnStorePurchase(success, v, model), view, (PowerupDataModel)item);
			}
			else if (item is SpecialPackDataModel && !((SpecialPackDataModel)item).Purchased())
			{
				// A special pack with no coin price that is already purchased matches no branch,
				// so clicking it does nothing.
				PaymentManager.Instance.BuySpecialPack((success, v, model) => OnStorePurchase(success, v, model), view, (SpecialPackDataModel)item);
			}
			else if (item is WardrobeDataModel && !((WardrobeDataModel)item).Purchased())
			{
				PaymentManager.Instance.BuyWardrobe((success, v, model) => OnStorePurchase(success, v, model), view, (WardrobeDataModel)item);
			}
			else if (item is WardrobeDataModel)
			{
				// An owned wardrobe item is only worn; nothing is bought.
				Player.Instance.SetWardrobe((WardrobeDataModel)item);
				GameEngine.Instance.EventManager.Raise(new GameEvents.ShopTabWardrobeChanged());
			}
		}

		private void Unlock(ShopItemViewPresenter view, FoodItemDataModel food)
		{
			uint cost = food.GetFoodCoins();
			// Checked against the local coin count before any backend call. The retry runs Unlock
			// again, so it checks again.
			if (cost > InventoryManager.Instance.Coins)
			{
				ShowNoCoins(cost, () => Unlock(view, food));
				return;
			}

			// The callback hides the progress window on both outcomes.
			GUIManager.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
			food.Unlock(UnlockType.Coins, (success, errorMessage) =>
			{
				GUIManager.Instance.HideProgressWindow();
				if (!success)
				{
					ShowPurchaseError(errorMessage);
					return;
				}
				GameEngine.Instance.EventManager.Raise(new GameEvents.ItemsUnlocked { ItemIds = new List<string> { food.ItemId } });
				// Running SetUp again takes the view out of its locked state and shows the regular
				// price.
				SetUp(view, food);
			});
		}

		private void BuyWithCoins(ShopItemViewPresenter view, ShopItemDataModel item)
		{
			if (item.Coins > InventoryManager.Instance.Coins)
			{
				// The retry calls BuyWithCoins again, so the coin check runs again before anything
				// is bought.
				ShowNoCoins(item.Coins, () => BuyWithCoins(view, item));
				return;
			}

			GUIManager.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
			PlayFabManager.Instance.PurchaseItem(item.ItemId, (int)item.Coins, (success, errorMessage, coinsReward, unlockedItems, grantedItems) =>
			{
				GUIManager.Instance.HideProgressWindow();
				if (success)
				{
					// "Virtual" marks coin purchases in the ShopItemBougth event; store purchases
					// pass the store currency.
					Bought(view, item, "Virtual", item.Coins);
				}
				else
				{
					ShowPurchaseError(errorMessage);
				}
			});
		}

		/// <summary>
		/// The store's answer: a paid purchase is granted on the backend, so the inventory and
		/// coins are fetched again.
		/// </summary>
		private void OnStorePurchase(bool success, ShopItemViewPresenter view, ShopItemDataModel item)
		{
			if (!success)
			{
				DebugLog.Info("[PopupShopViewController] store purchase of {0} not completed", item != null ? item.ItemId : "?");
				ShowPurchaseError(null);
				return;
			}

			string marketPrice, currency;
			// The currency and price are read only to report them in the bought event.
			PaymentManager.Instance.GetMarketPrice(item.ItemId, out marketPrice, out currency);
			float price = PaymentManager.Instance.GetPrice(item.ItemId);
			// Bought runs when the fetch answers, so the event and the refreshed view come after
			// the inventory reload.
			PlayFabManager.Instance.FetchUserInventory((ok, errorMessage, coinsReward, unlockedItems, grantedItems) => Bought(view, item, currency, price));
		}

		private void Bought(ShopItemViewPresenter view, ShopItemDataModel item, string currency, double price)
		{
			DebugLog.Info("[PopupShopViewController] bought {0}", item.ItemId);
			GameEngine.Instance.EventManager.Raise(new GameEvents.ShopItemBougth { ItemId = item.ItemId, DisplayName = item.DisplayName, Type = view.Name, Currency = currency ?? string.Empty, Price = price });
			// A closed shop skips this; the next ShowView sets up every view anyway.
			if (IsShown)
			{
				SetUp(view, item);
			}
		}

		private void ShowNoCoins(uint cost, Action retry)
		{
			_noCoins.Init(cost);
			// ShowView first removes earlier retry handlers and adds the hide handler. The retry
			// added next is then the only one on the button; adding it before ShowView would get
			// it removed.
			_noCoins.ShowView();
			_noCoins.PopupNoCoinsView.SkipVideoButton.ButtonClicked += (s, e) => retry();
		}

		private void ShowPurchaseError(string errorMessage)
		{
			if (errorMessage != null)
			{
				DebugLog.Warning("[PopupShopViewController] purchase failed: {0}", errorMessage);
			}
			// The error message is only logged; the player sees a generic localized text.
			GUIManager.Instance.ShowError(false, LocalizationManager.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
		}
	}
}

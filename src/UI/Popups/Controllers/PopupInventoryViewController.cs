/*
 * Lists either food or power-ups from InventoryManager as text on a fixed set of item buttons. The
 * shown power-ups are kept in a parallel list so that a clicked slot maps back to its model. A
 * power-up click only acts in the GameStateDrinkPowerup state: it spawns the power-up prefab,
 * hides the popup and passes the object to that state. The PowerupConsumed listener, added once in
 * the constructor, applies the effect, removes one from the inventory and drops the object.
 * NextStep then reopens the power-up list.
 */
using System.Collections.Generic;
using UI.Presenters;
using UnityEngine;
using Utils;

namespace UI.Popups.Controllers
{
	/// <summary>
	/// The owned food and power-ups. Choosing a power-up in a room where the pet can drink closes
	/// the inventory and hands the jar to the pet; once the pet has drunk it, the power-up takes
	/// effect, one is consumed, and the inventory opens again.
	/// </summary>
	public class PopupInventoryViewController : PopupBaseController
	{
		/// <summary>
		/// Resources folder prefix; the power-up's PrefabName is appended to it to load the jar
		/// prefab.
		/// </summary>
		private const string PowerupsPath = "Shop/Powerup/";

		private PopupInventoryViewPresenter _inventoryView;
		private EInventoryState _state;
		/// <summary>
		/// Has the same order as the labels written in Refresh, so index i is button i. The food
		/// tab leaves it empty, so item clicks there find nothing.
		/// </summary>
		private readonly List<PowerupDataModel> _shownPowerups = new List<PowerupDataModel>();
		/// <summary>
		/// A non-null model with a null object means the pet has drunk and the list has not
		/// reopened yet. That pair is what Show and NextStep look for.
		/// </summary>
		private PowerupDataModel _drinking;
		private GameObject _drinkingObject;

		private PopupInventoryViewController() : base(UIPaths.KPopupInventoryView)
		{
			_inventoryView = (PopupInventoryViewPresenter)View;
			_inventoryView.FoodTabButton.ButtonClicked += (s, e) => Show(EInventoryState.Food);
			_inventoryView.PowerupsTabButton.ButtonClicked += (s, e) => Show(EInventoryState.Powerups);
			for (int i = 0; i < _inventoryView.ItemButtons.Length; i++)
			{
				int slot = i;
				_inventoryView.ItemButtons[i].ButtonClicked += (s, e) => OnItemClicked(slot);
			}
			GameEngine.Instance.EventManager.AddListener<GameEvents.PowerupConsumed>(OnPowerupConsumed);
		}

		public static PopupInventoryViewController Create()
		{
			return new PopupInventoryViewController();
		}

		private bool IsDrinking
		{
			get { return _drinking != null; }
		}

		public void Show(EInventoryState state)
		{
			// A drink that finished without NextStep leaves the model set. Clearing it here lets a
			// new power-up be chosen.
			if (_drinking != null && _drinkingObject == null)
			{
				_drinking = null;
			}
			_state = state;
			Refresh();
			ShowView();
		}

		private void Refresh()
		{
			LocalizationManager texts = LocalizationManager.Instance;
			List<string> names = new List<string>();
			_shownPowerups.Clear();
			if (_state == EInventoryState.Food)
			{
				foreach (KeyValuePair<FoodItemDataModel, InventoryEntry> item in InventoryManager.Instance.FoodItemsDictionary)
				{
					names.Add(string.Format(texts.GetLocalizedEntry("$inventory.item.text"), Name(item.Key), item.Value.Amount));
				}
			}
			else
			{
				foreach (KeyValuePair<PowerupDataModel, InventoryEntry> item in InventoryManager.Instance.PowerupItemsDictionary)
				{
					// Power-up labels join the resolved name and the LocalizedDisplayName.
					names.Add(string.Format(texts.GetLocalizedEntry("$inventory.item.text"), Name(item.Key) + " " + item.Key.LocalizedDisplayName, item.Value.Amount));
					_shownPowerups.Add(item.Key);
				}
			}

			SetMessage(texts.GetLocalizedEntry(_state == EInventoryState.Food ? "$inventory.food.text" : "$inventory.powerups.text"),
				texts.GetLocalizedEntry(names.Count == 0 ? "$inventory.empty.text" : "$inventory.choose.text"));
			// Only as many items as there are buttons get one; any further items are not shown.
			for (int i = 0; i < _inventoryView.ItemButtons.Length; i++)
			{
				_inventoryView.ItemButtons[i].gameObject.SetActive(i < names.Count);
				if (i < names.Count)
				{
					_inventoryView.ItemButtons[i].Label.text = names[i];
				}
			}
		}

		private static string Name(ShopItemDataModel item)
		{
			string name = item.DisplayName ?? item.ItemId;
			// A name starting with "$" is treated as a localization key, and any other name is
			// shown as is. A null DisplayName falls back to ItemId.
			return name.StartsWith("$") ? LocalizationManager.Instance.GetLocalizedEntry(name) : name;
		}

		private void OnItemClicked(int slot)
		{
			GameStateDrinkPowerup state = GameStateManager.Instance.currentGameState as GameStateDrinkPowerup;
			// Ignores clicks on the food tab, on a slot past the shown list, outside the drinking
			// state, or while a jar is already out.
			if (_state != EInventoryState.Powerups || slot >= _shownPowerups.Count || state == null || IsDrinking)
			{
				return;
			}

			// The model and object are stored before the popup hides and the state gets the jar,
			// so the consumed event can be matched to them.
			_drinking = _shownPowerups[slot];
			_drinkingObject = Object.Instantiate<GameObject>(Resources.Load<GameObject>(PowerupsPath + _drinking.PrefabName));
			DebugLog.Info("[PopupInventoryViewController] Drinking {0}", _drinking.ItemId);
			HideView();
			state.SetPowerup(_drinkingObject);
		}

		private void OnPowerupConsumed(GameEvents.PowerupConsumed e)
		{
			// Only the event that lists this popup's own jar counts; other consumed power-ups are
			// ignored.
			if (_drinkingObject == null || !e.PowerupItems.Contains(_drinkingObject))
			{
				return;
			}

			_drinking.ApplyEffects();
			// Each drink removes exactly one unit.
			InventoryManager.Instance.RemoveItemFromInventory(_drinking, 1);
			Object.Destroy(_drinkingObject);
			_drinkingObject = null;

			GameStateDrinkPowerup state = GameStateManager.Instance.currentGameState as GameStateDrinkPowerup;
			if (state != null)
			{
				state.SetPowerup(null);
			}
		}

		/// <summary>
		/// Called when the pet has finished drinking: the list opens again with the counts left.
		/// </summary>
		public void NextStep()
		{
			// Does nothing while the jar is still out or when nothing was drunk.
			if (IsDrinking && _drinkingObject == null)
			{
				_drinking = null;
				Show(EInventoryState.Powerups);
			}
		}
	}
}

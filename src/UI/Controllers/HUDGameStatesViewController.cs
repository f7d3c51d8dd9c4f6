/*
 * Builds the room HUD hidden and routes its buttons: the three room buttons go through GoTo, the
 * inventory opens on powerups and the shop opens directly. SetRoom records the current room and
 * hides that room's button. GoTo changes the game state and redraws the HUD for the new room.
 */
using UI.Popups.Controllers;
using UI.Presenters;

namespace UI.Controllers
{
	/// <summary>
	/// Moves the pet between the bedroom, the gym and the kitchen: each button starts that room's
	/// game state. The bedroom also offers the inventory; every room offers the shop.
	/// </summary>
	public class HUDGameStatesViewController : HUDBaseController
	{
		private HUDGameStatesViewPresenter _statesView;
		private EGameState _room;

		public HUDGameStatesViewController()
		{
			InstantiateHud(UIPaths.KHUDGameStatesView);
			_statesView = (HUDGameStatesViewPresenter)HudView;
			HudView.gameObject.SetActive(false);

			_statesView.BedroomButton.ButtonClicked += (s, e) => GoTo(EGameState.Bedroom);
			_statesView.GymButton.ButtonClicked += (s, e) => GoTo(EGameState.Gym);
			_statesView.KitchenButton.ButtonClicked += (s, e) => GoTo(EGameState.Kitchen);
			_statesView.InventoryButton.ButtonClicked += (s, e) => GUIManager.Instance.ActivateInventory(true, EInventoryState.Powerups);
			_statesView.ShopButton.ButtonClicked += (s, e) => GUIManager.Instance.ActivateShop();
		}

		public static HUDGameStatesViewController Create()
		{
			return new HUDGameStatesViewController();
		}

		public void SetRoom(EGameState room)
		{
			_room = room;
			// Only the buttons for the other two rooms stay active; in the Gym, for example, the
			// Bedroom and Kitchen buttons show.
			_statesView.BedroomButton.gameObject.SetActive(room != EGameState.Bedroom);
			_statesView.GymButton.gameObject.SetActive(room != EGameState.Gym);
			_statesView.KitchenButton.gameObject.SetActive(room != EGameState.Kitchen);
		}

		public void ActivateInventoryButton(bool active)
		{
			_statesView.InventoryButton.gameObject.SetActive(active);
		}

		private void GoTo(EGameState room)
		{
			// Ignores a click on the current room and any room change while the inventory popup is
			// open.
			if (room == _room || GUIManager.Instance.IsInventoryShown())
			{
				return;
			}

			GameStateManager.GameState state;
			switch (room)
			{
			case EGameState.Gym:
				// Gym and Kitchen raise their button events before the state is made; the bedroom
				// raises none.
				GameEngine.Instance.EventManager.Raise(new GameEvents.GymButtonEvent());
				state = new GameStateGym();
				break;
			case EGameState.Kitchen:
				GameEngine.Instance.EventManager.Raise(new GameEvents.KitchenButtonEvent());
				state = new GameStateKitchen();
				break;
			default:
				state = new GameStateBedroom();
				break;
			}
			// The HUD is set to the new room before the state changes, so _room already matches
			// when the new state starts.
			GUIManager.Instance.ActiveHUDGameStates(true, room);
			GameStateManager.Instance.ChangeGameState(state);
		}
	}
}

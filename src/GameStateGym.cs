using UI;
using UI.Controllers;
using UI.Popups.Controllers;
using UnityEngine;

/// <summary>
/// The gym hub: loads the gym, puts the player on the gym spot and shows the room HUD with the
/// activity buttons. Gym activities start from here and come back here when they end; power-ups
/// can be drunk here as in the bedroom.
/// </summary>
public class GameStateGym : GameStateDrinkPowerup
{
	private static readonly Vector3 GymSpawn = Vector3.zero;

	public override void Begin()
	{
		SoundManager.Instance.PlayMusic(SoundManager.Music.Main);
		GameStateManager.Instance.LoadLevel("Gym");

		Player.Instance.transform.position = GymSpawn;

		GUIManager.Instance.ActiveHUDConfigSocial(true, true, true);
		GUIManager.Instance.ActiveHUDSelfieTutorial(true);
		GUIManager.Instance.ActiveHUDGameStates(true, EGameState.Gym);
		GUIManager.Instance.ActiveHUDBubbles(true, true, true);
		// A gym gift hidden during an activity shows again back in the gym.
		IncentivesManager.Instance.ShowGift();

		base.Begin();
	}

	public override void End()
	{
		base.End();

		if (GUIManager.Instance.IsInventoryShown())
		{
			GUIManager.Instance.ActivateInventory(false, EInventoryState.Powerups);
		}
	}
}

/*
 * Drives the player drinking a powerup in a small state machine. Begin finds the left hand and
 * mouth bones and enters Idle. Update sets the bedroom activity, then waits until SetPowerup
 * supplies an object and triggers the drink animation. When the object reads null again, whether
 * cleared through SetPowerup or destroyed, and the animator is back in an Idle-tagged state,
 * Update shows a burp, advances the inventory and waits for the next item. Animation events attach
 * the jar to the hand with its topJar child hidden, spawn mouth particles, and raise
 * PowerupConsumed.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using Utils;

public class GameStateDrinkPowerup : GameStateManager.GameState
{
	public enum PlayerState
	{
		None,
		Idle,
		WaitingForFood,
		Drinking
	}

	protected PlayerState _playerState = PlayerState.None;

	protected Transform _handBone;
	protected Transform _mouthBone;
	protected GameObject _powerupObject = null;

	public override void Begin()
	{
		Player player = Player.Instance;
		
		if(!player.TryGetBone(HumanBodyBones.LeftHand, out _handBone))
		{
			DebugLog.Error("[GameStateDrinkPowerup] Can't get bone LeftHand");
		}
		if(!player.TryGetBoneInHierarchy(player.transform, "MouthLocation", out _mouthBone))
		{
			DebugLog.Error("[GameStateDrinkPowerup] Can't get bone named MouthLocation");
		}
		player.animator.ResetTrigger(AnimationConstants.Triggers.DrinkPowerup);
		_playerState = PlayerState.Idle;
	}
	
	public override void Update()
	{
		Player player = Player.Instance;
		
		switch(_playerState)
		{
			case PlayerState.Idle:
				player.animator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.GymBedroom);
				_playerState = PlayerState.WaitingForFood;
				break;
			case PlayerState.WaitingForFood:
				if(_powerupObject != null)
				{
					player.animator.SetTrigger(AnimationConstants.Triggers.DrinkPowerup);
					_playerState = PlayerState.Drinking;
				}
				break;
			case PlayerState.Drinking:
				if(_powerupObject == null)
				{
					AnimatorStateInfo info = player.animator.GetCurrentAnimatorStateInfo(AnimationConstants.Layers.BaseLayer);
					if(info.IsTag("Idle"))
					{
						player.PushFacialExpression(AnimationConstants.Facial.Burping, 2f);
						GUIManager.Instance.ActivateNextStepInventory();
						// Returns to waiting rather than Idle, so the activity parameter is not
						// set again.
						_playerState = PlayerState.WaitingForFood;	
					}
				}
				break;
		}
	}
	
	public override void End()
	{
	}

	public void SetPowerup(GameObject powerup)
	{
		_powerupObject = powerup;
	}

	public override void OnAnimationEvent(GameObject sender, string eventName)
	{
		if(eventName.Equals("StartDrinking"))
		{
			ParticlesManager.Instance.SpawnParticle(ParticlesManager.EParticleType.POWERUP_PLAYER_CONSUMING, _mouthBone.position, Quaternion.Euler(-90,0,0));
			Player.Instance.SetPowerupColor();
		}
		else if(eventName.Equals("AttachFood"))
		{
			// Only the first child named topJar is hidden.
			Transform[] transforms = _powerupObject.GetComponentsInChildren<Transform>();
			foreach(Transform tr in transforms)
			{
				if(tr.gameObject.name == "topJar")
				{
					tr.transform.gameObject.SetActive(false);
					break;
				}
			}
			_powerupObject.transform.parent = _handBone;
			_powerupObject.transform.localScale = Vector3.one * 0.6f;
			_powerupObject.transform.localPosition = new Vector3(-0.146f, -0.1346f, -0.102f);
			_powerupObject.transform.localEulerAngles = new Vector3(40, 50, 60);
		}
		else if(eventName.Equals("DestroyPowerup"))
		{			
			List<GameObject> powerUpItems = new List<GameObject>();
			powerUpItems.Add(_powerupObject);
			
			GameEngine.Instance.EventManager.Raise(new GameEvents.PowerupConsumed() {PowerupItems = powerUpItems, MouthTransform = _mouthBone});
		}
	}
}

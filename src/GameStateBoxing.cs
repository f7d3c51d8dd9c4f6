/*
 * Runs the punching-bag activity within the GameStateActivity flow. While Playing, Update fails
 * the round when bag targets expire. When none remain and the player is idle, Update generates new
 * markers and adds them to totalGeneratedPunches. Each tap that hits a target increments the round
 * and total counts, builds a streak multiplier, applies the first matching prop effect and plays
 * the punch animation. Efficiency and coins are both zero unless the minimum punch count is
 * reached, and End reports the total punches.
 */
using UnityEngine;
using System;
using UI;
using Utils;

public class GameStateBoxing : GameStateActivity<ActivityPropPunchingBag>
{
	private Transform playerRightHand;
	private Transform playerLeftHand;
	/// <summary>
	/// Punches in the current round; it is reset on run and on failure and drives the streak.
	/// </summary>
	private int currentPunchCount;
	/// <summary>
	/// Hits across the whole activity, used for coins, efficiency and the final punch event.
	/// </summary>
	private int totalPunchCount;
	/// <summary>
	/// Markers generated by the bag, the denominator of efficiencyRating.
	/// </summary>
	private int totalGeneratedPunches;
	
	// Data Bound
	[DataBound]
	private int punchesForStreak = 4;

	[DataBound]
	private AnimationConstants.PunchType unlockedPunches;

	[DataBound]
	private int minNumberOfPunches = 10;

	[DataBound]
	private float coinsPerPunch = 1.0f;
	
	private PropEffectsDataModel _failEffect;
	
	/// <summary>
	/// Fetched from the prop data on first use and cached.
	/// </summary>
	private PropEffectsDataModel failEffect
	{
		get
		{
			if(_failEffect == null)
			{
				_failEffect = propObject.DataModel.GetEffect("Fail");
			}
			return _failEffect;
		}
	}

	protected override float efficiencyRating
	{
		// Hit ratio once enough markers were generated. For example, 15 hits of 20 generated gives
		// 0.75, and any count below minNumberOfPunches gives 0.
		get { return totalGeneratedPunches >= minNumberOfPunches ? (float)totalPunchCount / totalGeneratedPunches : 0.0f; }
	}

	protected override int tutorialIndex
	{
		get
		{
			return TutorialManager.TutorialGymBoxing;
		}
	}
	
	public GameStateBoxing(ActivityDataModel model) : base(model)
	{
		currentState = State.Invalid;
        ambianceFile = "FX/Ambience Box People";
	}
	
	public override void Begin()
	{
		base.Begin();
		
		// The hand transforms are used for punch particle positions in OnAnimationEvent.
		if(!Player.Instance.TryGetBone(HumanBodyBones.RightHand, out playerRightHand))
		{
			DebugLog.Warning("[GameStateBoxing] Couldn't get RightHand");
		}
		
		if(!Player.Instance.TryGetBone(HumanBodyBones.LeftHand, out playerLeftHand))
		{
			DebugLog.Warning("[GameStateBoxing] Couldn't get LeftHand");	
		}
		
		Lean.LeanTouch.OnFingerDown += OnFingerDown;
		
		playerAnimator.SetInteger( AnimationConstants.Parameters.Activity , AnimationConstants.Activity.Boxing );
		
		Player.Instance.RotateTowards(new Vector3(0,335,0));
		GUIManager.Instance.ActiveHUDGameStates(false, UI.Controllers.EGameState.Bedroom);
		GUIManager.Instance.ActiveHUDConfigSocial(false, false, false);
		GUIManager.Instance.ActiveHUDSelfieTutorial(true);
        GUIManager.Instance.ActiveHUDThinkingBubbles(false);

        SoundManager.Instance.PlayMusic(SoundManager.Music.Box);
	}
	
	public override void Update()
	{
		base.Update();
		
		if(currentState == State.Stopping)
		{
			// Stopping lasts a single frame before moving to Ending.
			currentState = State.Ending;
		}
		else if(currentState == State.Playing)
		{
			if(propObject.CheckTargetsExpired())
			{
				propObject.Stop();
				failEffect.ApplyEffects(1.0f);
				playerAnimator.ResetTrigger(AnimationConstants.Triggers.ActivityTrigger);
				playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityFail);
				Player.Instance.PushFacialExpression(AnimationConstants.Facial.Frown, 1.0f);
			}
			else if(!propObject.CheckTargetsExist())
			{
				if(playerAnimator.GetCurrentAnimatorStateInfo(AnimationConstants.Layers.BaseLayer).IsTag("Idle"))
				{
					// New markers are only generated once the player animation has returned to an
					// Idle-tagged state.
					totalGeneratedPunches += propObject.GenerateBagMarkers();
				}
			}
		}
		else if(currentState == State.Failure)
		{
			currentPunchCount = 0;
		}
	}
	
	public override void RunState()
	{
		base.RunState();
		
		// Only the round count is reset; totals keep accumulating across runs.
		currentPunchCount = 0;
		GUIManager.Instance.HUDBoxingViewController.SetPunchesNumber(currentPunchCount);
		propObject.Run();
		GUIManager.Instance.HUDBoxingViewController.ActiveStopButton();

        SoundManager.Instance.PlayFX("FX/Box Bell 01", 1.0f);
    }
	
	public override void TutorialState()
	{
		base.TutorialState();

		GUIManager.Instance.HUDBoxingViewController.ActiveStopButton();
    }

	public override void ReadyState()
	{
		base.ReadyState();
		

		GUIManager.Instance.HUDBoxingViewController.HideStopButton();
	}

	public override void End()
	{
		Lean.LeanTouch.OnFingerDown -= OnFingerDown;
		Player.Instance.RotateTowards(new Vector3(0,0,0));

		GameEngine.Instance.EventManager.Raise(new GameEvents.BoxingPunchUpdate() {Quantity = totalPunchCount} );
		
		base.End();
	}
	
	public void OnFingerDown(Lean.LeanFinger touch)
	{
		// Every touch resets the input timeout, including touches on the HUD.
		currentInputTime = inputTimeout;

		if(GUIManager.Instance.TouchHUD(Input.mousePosition) || touch.IsOverGui)
		{
			return;
		}

		if(currentState == State.Playing)
		{
			PunchingBagHitResult result = null;
			if(propObject != null)
			{
				if(propObject.CheckTargetsHit(touch.ScreenPosition, out result))
				{
					currentPunchCount++;	
					totalPunchCount++;

                    // Random.Range with ints excludes the max, so the sound name runs from 00 to
                    // 04.
                    int soundIndex = UnityEngine.Random.Range(0,5);
                    SoundManager.Instance.PlayFX("FX/StreightJab " + soundIndex.ToString("00"), 1.0f);

                    GUIManager.Instance.HUDBoxingViewController.SetPunchesNumber(currentPunchCount);

					float result_multiplier = 1.0f;
					
					// With punchesForStreak 4, punches 1 to 4 use multiplier 1. The 5th gives
					// streak 5/4 = 1, and the 8th gives 2, scaling streakMultiplier. The bonus
					// sound plays only on the 5th.
					if(currentPunchCount > punchesForStreak)
					{
						int streak = currentPunchCount / punchesForStreak;
						
						result_multiplier = streakMultiplier * streak;
						propObject.SetStreak(streak);

						GameEngine.Instance.EventManager.Raise(new GameEvents.BoxingStreakUpdate() {Quantity = 1});
	
						if(currentPunchCount == punchesForStreak+1)
						{
							SoundManager.Instance.PlayFX("FX/Magnetic Jet Bonus", 1.0f);
						}
						
						DebugLog.Info("[GameStateBoxing] streak {0} multiplier {1}", streak, result_multiplier);
					}

					// Effects are tried in list order, and only the first that applies for this
					// rating takes effect.
					foreach(PropEffectsDataModel effect in propObject.DataModel.EffectList)
					{
						if(effect.CheckAndApplyEffects( result.punchRating, result_multiplier))
						{
							DebugLog.Info("[GameStateBoxing] Effect {0} amount {1} rating {2}", effect.Tag, effect.Stats.ToString(), result.punchRating);
							break;
						}
					}
					
					PlayPunch(result.punchType);
				}
				else
				{
					propObject.SetTargetsMissed();
				}
			}
		}
	}
	
	public void PlayPunch(AnimationConstants.PunchType punch)
	{
		// The punch enum's integer value is written to the ActivitySpeed float, which selects the
		// punch animation.
		playerAnimator.SetFloat( AnimationConstants.Parameters.ActivitySpeed , (int)punch );
		playerAnimator.SetTrigger( AnimationConstants.Triggers.ActivityTrigger );
		DebugLog.Info("[GameStateBoxing] Punch {0} {1}", punch, (int)punch);
	}
	
	public bool PunchUnlocked(AnimationConstants.PunchType punch)
	{
		// Relies on enum ordering: a punch is unlocked when its value is at or below
		// unlockedPunches.
		return (int)unlockedPunches >= (int)punch;
	}
	
	public override void OnAnimationEvent(GameObject sender, string eventName)
	{
		if(eventName == "Particle_BoxingLeftPunch")
		{
			ParticlesManager.Instance.SpawnParticle(ParticlesManager.EParticleType.PLAYER_PUNCHING_BAG, playerLeftHand.position, Quaternion.Euler(-90,0,0));
		}
		else if(eventName == "Particle_BoxingRightPunch")
		{
			ParticlesManager.Instance.SpawnParticle(ParticlesManager.EParticleType.PLAYER_PUNCHING_BAG, playerRightHand.position, Quaternion.Euler(-90,0,0));
		}
		else if(eventName == "Particle_BoxingHeadPunch")
		{
			ParticlesManager.Instance.SpawnParticle(ParticlesManager.EParticleType.PLAYER_PUNCHING_BAG, playerHeadTransform.position, Quaternion.Euler(-90,0,0));
		}
    }

    protected override int CalculateCoins()
    {
        // For example, 12 punches with coinsPerPunch 1.0 pays 12 coins, while 9 punches against a
        // minimum of 10 pays 0.
        return minNumberOfPunches <= totalPunchCount ? Mathf.RoundToInt(totalPunchCount * coinsPerPunch) : 0;
    }
}

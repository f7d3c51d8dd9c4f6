/*
 * Runs one gym activity as a game state, generic over the prop component that the activity loads.
 * Begin records the player level, turns off stat auto-update and starts an async prop load. Update
 * polls that load each frame, then sends the Invalid state to Tutorial or Ready. The
 * countdown-finished event then calls RunState, which moves to Playing. While Playing or Mistake,
 * an input timer and a sweat timer count down, and running out of stamina or input time calls
 * StopActivity. End tears down the prop, camera settings and animator state, then shows rewards,
 * saves and raises ActivityEnds.
 */
using UnityEngine;
using GameEvents;
using Utils;
using UI;

public class GameStateActivity<PropType> : GameStateManager.GameState where PropType : ActivityProp
{
	[System.Serializable]
	public enum State
	{
		Invalid,
		Ready,
		Playing,
		Mistake,
		Failure,
		Ending,
		Stopping,
		Tutorial,
		Loading
	}

	/// <summary>
	/// Public and settable through SetState with a raw int, so outside callers can move the state
	/// machine without going through the helper methods.
	/// </summary>
	public State currentState;

	protected bool noStamina;
	protected uint levelBeforeStart;
	protected string ambianceFile;

	/// <summary>
	/// These DataBound fields hold defaults until SetProp passes this instance and the prop's data
	/// dictionary to Data.LoadPropertyData.
	/// </summary>
	[DataBound]
	protected float streakMultiplier = 1f;
	[DataBound]
	protected float xPerfectPercent = 0.8f;
	[DataBound]
	protected float inputTimeout = 10f;
	protected float sweatParticlesTimeMax = 4f;
	protected float sweatParticlesTimeMin = 8f;
	/// <summary>
	/// Starts at 10, so the first sweat burst comes after 10 seconds of Playing or Mistake time.
	/// </summary>
	protected float currentSweatParticlesTime = 10f;
	/// <summary>
	/// Reset to inputTimeout when the prop is created, and counted down only while Playing or
	/// Mistake.
	/// </summary>
	protected float currentInputTime = 10f;

	protected ActivityDataModel activityModel;
	protected PropType propObject;
	private ResourceRequest loadRequest;
	protected Animator playerAnimator;
	protected BaseStat stamina;
	protected Sound ambianceSound;
	protected Transform playerHeadTransform;

	public GameStateActivity(ActivityDataModel model)
	{
		activityModel = model;
		playerAnimator = Player.Instance.animator;

		SmoothFollowCamera cam = Camera.main.GetComponentInChildren<SmoothFollowCamera>();
		// Pushed here and popped in End, so every activity that is built must reach End to restore
		// the previous camera settings.
		cam.PushSettings(activityModel.CameraSettings);
	}

	protected virtual float efficiencyRating { get { return 0f; } }
	protected virtual int tutorialIndex { get { return 0; } }

	public void SetState(int state)
	{
		// A late Playing or Invalid request (the end of a stumble or a drop) is ignored once the
		// activity is stopping or ending, so it cannot restart after it has been stopped.
		if ((state != (int)State.Playing && state != (int)State.Invalid) || (currentState != State.Ending && currentState != State.Stopping))
		{
			// The int is cast without a range check, so a value outside the enum is stored as it
			// is.
			currentState = (State)state;
		}
	}

	public override void Begin()
	{
		levelBeforeStart = PlayerManager.Instance.Level;

		if (!Player.Instance.TryGetBone(HumanBodyBones.Head, out playerHeadTransform))
		{
			DebugLog.Warning("[GameStateActivity] Can't get head bone!");
		}
		playerAnimator.ResetTrigger(AnimationConstants.Triggers.ActivityEnd);
		playerAnimator.ResetTrigger(AnimationConstants.Triggers.ActivityReady);
		StatsManager.Instance.SetAutoUpdate(false, GetType().Name + " Begin");

		stamina = StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.STAMINA);

		LoadProp();

		// The countdown handler is only subscribed here when no tutorial is running and this one
		// is completed. Otherwise the Tutorial branch of Update subscribes it once the tutorial
		// finishes.
		if (TutorialManager.Instance.CurrentTutorial == null && TutorialManager.Instance.IsTutorialCompleted(tutorialIndex))
		{
			GUIManager.Instance.PopupCountdownViewController.OnCountdownFinishedEvent += OnCountdownFinished;
		}

		GameEngine.Instance.EventManager.Raise(new GameEvents.ActivityBegins()
		{
			ItemId = activityModel.ItemId,
			Stamina = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA),
			Fat = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT),
			Muscle = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE),
			Thin = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN),
			XP = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.XP),
			PlayerLevel = (int)PlayerManager.Instance.Level,
			ActivityLevel = (int)ActivityManager.Instance.GetActivityLevel(activityModel.ItemId)
		});
	}

	protected void OnCountdownFinished(object sender, System.EventArgs e)
	{
		RunState();
	}

	public override void Update()
	{
		if (currentState != State.Stopping && currentState != State.Ending)
		{
			// Stamina is checked before the switch. After StopActivity sets Stopping, no case
			// matches for the rest of that frame.
			if (stamina.Value <= 0f)
			{
				StopActivity(true);
			}

			switch (currentState)
			{
				case State.Loading:
					// Polled every frame. Loading is only entered from LoadProp when a request was
					// actually created, so loadRequest is not null here.
					if (loadRequest.isDone)
					{
						string error = null;

						GameObject prefab = loadRequest.asset as GameObject;
						if (prefab == null)
						{
							error = "[GameStateActivity] prefab was not loaded";
						}
						else
						{
							GameObject propInstance = UnityObjectExtensions.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
							if (propInstance != null)
							{
								PropType prop = propInstance.GetComponent<PropType>();
								if (prop != null)
								{
									SetProp(prop);
								}
								else
								{
									error = string.Format("[GameStateActivity] no prop component {0} in {1}", typeof(PropType), propInstance);
									GameObject.Destroy(propInstance);
								}
							}
							else
							{
								error = string.Format("[GameStateActivity] couldn't instantiate prefab {0}", prefab.name);
							}
						}

						if (string.IsNullOrEmpty(error))
						{
							// A successful load goes back to Invalid rather than straight to
							// Ready, so the next frame's Invalid branch picks tutorial or
							// countdown.
							currentState = State.Invalid;
							currentInputTime = inputTimeout;

							playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityReady);

							DebugLog.Info("[GameStateActivity] Created {0}", propObject.name);
						}
						else
						{
							// On failure the activity stops instead of loading the prop again.
							DebugLog.Error(error);
							StopActivity();
						}
					}
					break;

				case State.Tutorial:
					if (TutorialManager.Instance.CurrentTutorial == null && TutorialManager.Instance.IsTutorialCompleted(tutorialIndex))
					{
						GUIManager.Instance.PopupCountdownViewController.OnCountdownFinishedEvent += OnCountdownFinished;
						ReadyState();
					}
					break;

				case State.Invalid:
					// Invalid waits until a prop is set. When LoadProp found no prop name, nothing
					// here sets one.
					if (propObject != null)
					{
						if (TutorialManager.Instance.IsTutorialValid(tutorialIndex))
						{
							if (TutorialManager.Instance.IsTutorialCompleted(tutorialIndex))
							{
								ReadyState();
							}
							else
							{
								TutorialState();
							}
						}
						else
						{
							ReadyState();
						}
					}
					break;

				case State.Playing:
				case State.Mistake:
					if (GameStateManager.Instance.PlayerIsInGymActivity)
					{
						ApplyInputTimeout();
						ApplySweatParticles();
					}
					break;
			}
		}
		else if (currentState == State.Ending)
		{
			// Waits for the base layer to reach a state tagged "Idle", so the end animation
			// finishes before the state changes.
			if (playerAnimator.GetCurrentAnimatorStateInfo(AnimationConstants.Layers.BaseLayer).IsTag("Idle"))
			{
				// Return to gym
				GameStateManager.Instance.ChangeGameState(new GameStateGym());
			}

			// Yoga goes to the bedroom without waiting for the idle tag.
			if (GameStateManager.Instance.IsInState<GameStateYoga>())
			{
				GameStateManager.Instance.ChangeGameState(new GameStateBedroom());
			}
		}

		// Runs in every state, including Stopping and Ending.
		ApplyTiredFacialExpression();
	}

	public virtual void ApplyTiredFacialExpression()
	{
		// Ratio of current to max stamina. For example, 15 of 100 gives 0.15, which is Tired,
		// while 8 of 100 gives 0.08, which is VeryTired.
		float staminaPercentage = stamina.Value / stamina.Max;
		if (staminaPercentage <= 0.1f)
		{
			Player.Instance.SetFacialExpression(AnimationConstants.Facial.VeryTired, false, false);
		}
		else if (staminaPercentage <= 0.2f)
		{
			Player.Instance.SetFacialExpression(AnimationConstants.Facial.Tired, false, false);
		}
		else
		{
			Player.Instance.RemoveFacialExpression(true);
		}
	}

	private void ApplyInputTimeout()
	{
		// With inputTimeout at 10 and no reset, the activity stops after 10 seconds of Playing or
		// Mistake time.
		currentInputTime -= Time.deltaTime;
		if (currentInputTime <= 0f)
		{
			StopActivity();
		}
	}

	private void ApplySweatParticles()
	{
		currentSweatParticlesTime -= Time.deltaTime;
		if (currentSweatParticlesTime <= 0f)
		{
			// Picks the delay before the next burst from the two sweat fields.
			currentSweatParticlesTime = Random.Range(sweatParticlesTimeMin, sweatParticlesTimeMax);
			PlaySweatParticles();
		}
	}

	public override void End()
	{
		// Read once, before the prop is cleared. The same value feeds the perfect flag, the reward
		// popup and ActivityEnds.
		float efficiency = efficiencyRating;

		// Removing the handler when it was never added has no effect, so this is harmless on every
		// path.
		GUIManager.Instance.PopupCountdownViewController.OnCountdownFinishedEvent -= OnCountdownFinished;

		playerAnimator.SetTrigger(AnimationConstants.Triggers.ActivityEnd);
		playerAnimator.ResetTrigger(AnimationConstants.Triggers.ActivityTrigger);
		playerAnimator.ResetTrigger(AnimationConstants.Triggers.ActivityMistake);
		playerAnimator.ResetTrigger(AnimationConstants.Triggers.ActivityFail);
		playerAnimator.ResetTrigger(AnimationConstants.Triggers.ActivityReady);
		playerAnimator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.None);
		playerAnimator.SetFloat(AnimationConstants.Parameters.ActivitySpeed, 0f);

		Player.Instance.RemoveFacialExpression(true);

		// For example, an efficiency of 0.85 against the default 0.8 marks the activity perfect.
		PlayerManager.Instance.IsActivityPerfect = efficiency >= xPerfectPercent;

		if (propObject != null)
		{
			DebugLog.Warning("[AnimationManageActivity] Destroying {0}", propObject.name);

			propObject.Stop();
			// Destruction is delayed by the prop's destroyDelay after Stop, so the prop can finish
			// before it disappears.
			GameObject.Destroy(propObject.gameObject, propObject.destroyDelay);
			propObject = null;
		}

		SmoothFollowCamera cam = Camera.main.GetComponentInChildren<SmoothFollowCamera>();
		if (cam != null)
		{
			cam.PopSettings();
		}

		// The reward popup only appears while the player is still in a gym activity. earnedLevel
		// compares against the level saved in Begin.
		if (GameStateManager.Instance.PlayerIsInGymActivity)
		{
			bool earnedLevel = PlayerManager.Instance.Level > levelBeforeStart;
			int coins = CalculateCoins();
			GUIManager.Instance.ShowRewardActivity(noStamina, earnedLevel, efficiency, coins);
		}

		// Turns back on the auto-update that Begin switched off, then saves stats, ad frequencies
		// and user data.
		StatsManager.Instance.SetAutoUpdate(true, GetType().Name + " End");
		GameEngine.Instance.SaveSettings();

		GameEngine.Instance.EventManager.Raise(new GameEvents.ActivityEnds()
		{
			ItemId = activityModel.ItemId,
			Stamina = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA),
			Fat = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT),
			Muscle = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE),
			Thin = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN),
			XP = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.XP),
			PlayerLevel = (int)PlayerManager.Instance.Level,
			Perfect = efficiency >= xPerfectPercent
		});

		SoundManager.Instance.PlayMusic(SoundManager.Music.Main);

		ActivityManager.Instance.CurrentActivity = null;
	}

	/// <summary>
	/// Only moves to Stopping and stops the prop and sound, and does not call End. The HUD changes
	/// undo the ones made by ReadyState and TutorialState.
	/// </summary>
	public virtual void StopActivity(bool endActivityByNoStamina = false)
	{
		noStamina = endActivityByNoStamina;
		GUIManager.Instance.ActivateHUDActivity(false);
		GUIManager.Instance.ActivateSettingsButton(true);
		GUIManager.Instance.ActivateWalletCoinsButton(true);
		currentState = State.Stopping;
		if (propObject != null)
		{
			propObject.Stop();
		}

		if (ambianceSound != null)
		{
			// The ambiance fades over 0.3 seconds and is cleared, so a later RunState starts it
			// again.
			ambianceSound.Stop(0.3f);
			ambianceSound = null;
		}
	}

	public virtual void ReadyState()
	{
		GUIManager.Instance.ActivateHUDActivity(true);
		GUIManager.Instance.ActivateSettingsButton(false);
		GUIManager.Instance.ActivateWalletCoinsButton(false);
		// Playing starts when the countdown raises the finished event, which goes through
		// OnCountdownFinished to RunState.
		GUIManager.Instance.ShowCountdown();
		currentState = State.Ready;
	}

	public virtual void TutorialState()
	{
		GUIManager.Instance.ActivateHUDActivity(true);
		GUIManager.Instance.ActivateSettingsButton(false);
		GUIManager.Instance.ActivateWalletCoinsButton(false);
		currentState = State.Tutorial;
		TutorialManager.Instance.StartTutorial(tutorialIndex, null);
	}

	public virtual void ForceTutorialState()
	{
		// Uses propObject without a null check, so this should only be called after a prop is set.
		propObject.Stop();
		// Unsubscribing here keeps a countdown that is already running from starting play during
		// the replayed tutorial.
		GUIManager.Instance.PopupCountdownViewController.OnCountdownFinishedEvent -= OnCountdownFinished;
		TutorialManager.Instance.ResetTutorial(tutorialIndex);
		TutorialState();
	}

	public virtual void RunState()
	{
		currentState = State.Playing;

		// Playing the sound only when none is active keeps a repeated RunState from stacking
		// ambiance loops.
		if (ambianceFile != null && ambianceSound == null)
		{
			ambianceSound = SoundManager.Instance.PlayFX(ambianceFile, 0.3f, true, 0f);
		}
	}

	public virtual void LoadProp()
	{
		uint activityLevel = ActivityManager.Instance.GetActivityLevel(activityModel.ItemId);
		string propName = activityModel.GetPropName(activityLevel);

		// With no prop name, the state goes to Invalid and no load request is made.
		if (string.IsNullOrEmpty(propName))
		{
			DebugLog.Info("[GameStateActivity] no prop for activity {0} level {1}", activityModel.ItemId, activityLevel);
			loadRequest = null;
			currentState = State.Invalid;
		}
		else
		{
			DebugLog.Info("[GameStateActivity] loading prop {0}", propName);
			loadRequest = Resources.LoadAsync<GameObject>(propName);
			currentState = State.Loading;
		}
	}

	public virtual void SetProp(PropType prop)
	{
		uint activityLevel = ActivityManager.Instance.GetActivityLevel(activityModel.ItemId);

		propObject = prop;
		// The prop data is picked by the current activity level, the same level LoadProp used to
		// choose the prop name.
		propObject.DataModel = activityModel.GetPropData(activityLevel);
		Data.LoadPropertyData(this, propObject.DataModel.DataDictionary);
	}

	protected virtual int CalculateCoins()
	{
		// Rounds to the nearest whole coin, so an efficiency of 7.6 gives 8. The base
		// efficiencyRating is 0, which gives 0 coins.
		return Mathf.RoundToInt(this.efficiencyRating);
	}

	protected void PlaySweatParticles()
	{
		// Spawns at the head bone found in Begin, rotated -90 degrees about X.
		MonoBehaviourSingleton<ParticlesManager>.Instance.SpawnParticle(ParticlesManager.EParticleType.PLAYER_SWEAT, playerHeadTransform.position, Quaternion.Euler(-90f, 0f, 0f));
	}
}

/*
 * Runs the bedroom scene on top of the powerup-drinking behaviour it inherits. Begin either waits
 * for the bedroom level to load or sets up the bed at once. From then on, currentState moves from
 * loading to Ready. The bed prop is either found in the scene by tag or loaded asynchronously from
 * Resources and finished in Update, and both paths end in PropLoaded. PropLoaded resumes sleep or
 * starts a cheat-meal animation whose hamburger is driven by animation events. Tapping the bed
 * hands control, together with the bed prop, to GameStateSleep, and End keeps the prop alive only
 * for that transition.
 */
using UnityEngine;
using UI;
using UI.Popups.Controllers;
using Utils;
using System;
using UI.Controllers;


public class GameStateBedroom : GameStateDrinkPowerup
{
	/// <summary>
	/// Phases of bed setup. Invalid is the value until Begin or SetupBedProp assigns one, and
	/// Update does nothing for it.
	/// </summary>
	[Serializable]
	public enum State
	{
		Invalid,
		LoadingLevel,
		LoadingProp,
		Ready
	}
	
	/// <summary>
	/// True from PlayCheatMeal until EndCheatMeal or InterruptCheatMeal, and guards against
	/// restarting the meal.
	/// </summary>
	private bool playingCheatMeal = false;
	private State currentState;
	private ActivityProp bedProp;
	private ResourceRequest loadRequest;
	/// <summary>
	/// Hamburger created by the AttachHamburguer animation event; non-null means one is already in
	/// hand, so a second is not spawned.
	/// </summary>
	private GameObject attachedFoodObject;

	// Data Bound
	[DataBound]
	private int aloneTimeLimitForCheatMeal = 43200;

	[DataBound]
	private float foodLimitForCheatMeal = 0.2f;

	[DataBound]
	private float foodAmountPerBite = 0.2f;

	[DataBound]
	private float fatAmountPerBite = 0.05f;
	
	/// <summary>
	/// Looked up on every access, so CurrentProp and level always reflect the activity manager's
	/// current data.
	/// </summary>
	private ActivityDataModel sleepActivityModel
	{
		get { return ActivityManager.Instance.GetActivity("com.fitthefat2.activity_sleep"); }
	}
	
	/// <summary>
	/// Selects both the prop data in GetPropData and the prefab path in GetPropName, so a new bed
	/// level yields a different prop.
	/// </summary>
	private uint currentLevel
	{
		get { return ActivityManager.Instance.GetActivityLevel(sleepActivityModel.ItemId); }
	}
	
	/// <summary>
	/// Both conditions must hold: alone time at or above aloneTimeLimitForCheatMeal and the food
	/// percentage at or below foodLimitForCheatMeal. For example, food at 0.15 qualifies under the
	/// 0.2 default, but 0.25 does not.
	/// </summary>
	private bool ShouldPlayCheatMeal
	{
		get { return Timers.ElapsedAloneTime >= aloneTimeLimitForCheatMeal && StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.FOOD) <= foodLimitForCheatMeal; }
	}

	public override void Begin()
	{
        SoundManager.Instance.PlayMusic(SoundManager.Music.Main);
        GUIManager.Instance.HUDSplashScreenViewController.Hide();

        Lean.LeanTouch.OnFingerDown += OnFingerDown;

        // A true result means the level is still loading and LevelLoaded will call SetupBedProp;
        // otherwise the scene is already present and the bed is set up now.
        if (GameStateManager.Instance.LoadLevel("Bedroom"))
		{
			currentState = State.LoadingLevel;
		}
		else
		{
			SetupBedProp();
		}

		if (GUIManager.Instance.IsInventoryShown())
		{
			GUIManager.Instance.ActivateInventory(false, UI.Popups.Controllers.EInventoryState.Food);
		}

		// With a begin callback, the HUD waits for the ReadyToNextItem event, which
		// OnReadyToNextItem handles once before unsubscribing itself.
		if(BeginCallback != null)
		{
			GameEngine.Instance.EventManager.AddListener<GameEvents.ReadyToNextItem>(OnReadyToNextItem);
			BeginCallback();
		}
		else
		{
			ShowHUD();
		}

		Vector3 bedroomSpawn = new Vector3( 4.5f, 0f, -3f ); // bedroom spawn point;
		Player.Instance.transform.position = bedroomSpawn; //Player.Instance.transform position in the bedroom

		// A full-stamina player is woken here; PropLoaded, which may run before this, resumes sleep
		// only for a sleeping player short of full stamina.
		if(PlayerManager.Instance.IsSleeping && StatsManager.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA))
		{
			PlayerManager.Instance.SetPlayerSleeping(false);
			StatsManager.Instance.RemoveModifiers(sleepActivityModel.CurrentProp.Modifiers);
		}
		
		GameEngine.Instance.EventManager.AddListener<GameEvents.BedBought>(OnBedBought);

		// Called last, so the hand and mouth bones and the Idle drink state are set only after the
		// bedroom setup above.
		base.Begin();
	}
	
	public override void LevelLoaded()
	{
		base.LevelLoaded();

		// Only acts when Begin deferred setup to the level load.
		if(currentState == State.LoadingLevel)
		{
			SetupBedProp();
		}
	}
	
	public override void Update()
	{
        base.Update();
		
		switch(currentState)
		{
		case State.LoadingLevel:
			break;
		case State.LoadingProp:
			// Polls the asynchronous load each frame; the prop gets the same data model, property
			// load and PropLoaded call as the scene-found path in SetupBedProp.
			if(loadRequest != null && loadRequest.isDone)
			{
				GameObject propObj = loadRequest.asset as GameObject;
				GameObject propInstance = GameObject.Instantiate(propObj);
				bedProp = propInstance.GetComponent<ActivityProp>();
				bedProp.DataModel = sleepActivityModel.GetPropData( currentLevel );
				
				Utils.Data.LoadPropertyData(this, bedProp.DataModel.DataDictionary);
				
				PropLoaded();
				
				// Cleared so the finished request is not instantiated again.
				loadRequest = null;
				
				currentState = State.Ready;
			}
			break;
		case State.Ready:
			// Each ShowHamburguer bite adds food, so once food rises above foodLimitForCheatMeal
			// the condition fails and the meal ends here.
			if(playingCheatMeal && !ShouldPlayCheatMeal)
				EndCheatMeal();
			break;
		}
	}
	
	public override void End()
	{
		base.End();

		// StartSleepActivity passes bedProp to the sleep state, so the bed survives a switch to
		// GameStateSleep and is destroyed for any other next state.
		if(GameStateManager.Instance.nextState.GetType() != typeof(GameStateSleep) && bedProp != null)
		{
			DestroyProp();
		}

		Lean.LeanTouch.OnFingerDown -= OnFingerDown;

		GameEngine.Instance.EventManager.RemoveListener<GameEvents.BedBought>(OnBedBought);
		GameEngine.Instance.EventManager.RemoveListener<GameEvents.ReadyToNextItem>(OnReadyToNextItem);

		// A hamburger still in hand from a cheat meal leaves with the bedroom.
		if(attachedFoodObject != null)
			GameObject.Destroy(attachedFoodObject);

		GUIManager.Instance.ActiveHUDBedroom(false);
    }
	
	public override void OnAnimationEvent(GameObject sender, string eventName)
	{
		// The hamburger is created hidden and parented to the right hand with fixed local offsets;
		// ShowHamburguer reveals it.
		if(eventName.Equals("AttachHamburguer"))
		{
			Transform rightHand = null;
			Player player = Player.Instance;
			if(player.TryGetBone(HumanBodyBones.RightHand, out rightHand) && attachedFoodObject == null)
			{
				GameObject hamburger = Resources.Load<GameObject>("Shop/Food/HamburguerCheatMeal");
				attachedFoodObject = GameObject.Instantiate(hamburger);
				
				attachedFoodObject.transform.parent = rightHand;
				attachedFoodObject.transform.localScale = Vector3.one * 0.6f;
				attachedFoodObject.transform.localPosition = new Vector3(-0.311f, -0.407f, -0.26f);
				attachedFoodObject.transform.localEulerAngles = new Vector3(14.24f, 29.8f, 41.84f);
				
				attachedFoodObject.SetActive(false);
			}
		}
		else if(eventName.Equals("DestroyHamburguer"))
		{
			if(attachedFoodObject != null)
			{
				attachedFoodObject.transform.parent = null;
				attachedFoodObject.SetActive(false);
				GameObject.Destroy(attachedFoodObject);
				attachedFoodObject = null;
			}
		}
		else if(eventName.Equals("ShowHamburguer"))
		{
			if(attachedFoodObject != null)
			{
				attachedFoodObject.SetActive(true);
				// Every visible bite adds food. Fat is added only when RemainingTimeNoWeightGain
				// is zero or below and is not -1.
				StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.FOOD, foodAmountPerBite);
				
				if(MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeNoWeightGain <= 0 && MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeNoWeightGain != -1)
					MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.FAT, fatAmountPerBite, 1.0f);
			}
		}
		else if(eventName.Equals("HideHamburguer"))
		{
			if(attachedFoodObject != null)
			{
				attachedFoodObject.SetActive(false);
			}
		}
		else
		{
			// Unhandled events go to the drink-powerup handling.
			base.OnAnimationEvent(sender, eventName);
		}
	}
	
	public void PlayFullOfStamina()
	{
		Player.Instance.SetTriggerAnimation(AnimationConstants.Triggers.StaminaFull);
	
	}
	
	/// <summary>
	/// Stamina below 10% of max shows VeryTired, and below 20% shows Tired. For example, 15 of 100
	/// gives Tired, and 25 of 100 leaves the face unchanged.
	/// </summary>
	public void PlayCheatMeal()
	{
		playingCheatMeal = true;
		
		BaseStat staminaStat = StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.STAMINA);
		if(staminaStat.Value < staminaStat.Max * 0.1f)
			Player.Instance.SetFacialExpression(AnimationConstants.Facial.VeryTired);
		else if(staminaStat.Value < staminaStat.Max * 0.2f)
			Player.Instance.SetFacialExpression(AnimationConstants.Facial.Tired);
		
		Player.Instance.animator.SetTrigger(AnimationConstants.Triggers.CheatMeal);
		// Each of the three cheat-meal methods sets its own trigger and resets the other two, so a
		// stale trigger cannot fire afterwards.
		Player.Instance.animator.ResetTrigger(AnimationConstants.Triggers.EndCheatMeal);
		Player.Instance.animator.ResetTrigger(AnimationConstants.Triggers.InterruptCheatMeal);
	}
	
	public void EndCheatMeal()
	{
		playingCheatMeal = false;
		
		Player.Instance.RemoveFacialExpression(true);
		
		Player.Instance.animator.SetTrigger(AnimationConstants.Triggers.EndCheatMeal);
		Player.Instance.animator.ResetTrigger(AnimationConstants.Triggers.CheatMeal);
		Player.Instance.animator.ResetTrigger(AnimationConstants.Triggers.InterruptCheatMeal);
	}
	
	public void InterruptCheatMeal()
	{
		playingCheatMeal = false;
		
		Player.Instance.RemoveFacialExpression(true);
		
		Player.Instance.animator.SetTrigger(AnimationConstants.Triggers.InterruptCheatMeal);
		Player.Instance.animator.ResetTrigger(AnimationConstants.Triggers.CheatMeal);
		Player.Instance.animator.ResetTrigger(AnimationConstants.Triggers.EndCheatMeal);
	}
	
	public void OnFingerDown(Lean.LeanFinger touch)
	{	
		// Touches on the HUD or over GUI are ignored entirely.
		if(GUIManager.Instance.TouchHUD(Input.mousePosition) || touch.IsOverGui)
		{
			return;
		}

		// During a cheat meal, any tap in the scene only interrupts it.
		if (playingCheatMeal)
		{
			InterruptCheatMeal();
			return;
		}
		
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if(Physics.Raycast(ray, out hit))
		{
			if(hit.collider.tag == "InteractiveObject")
			{
				InteractiveObject interactiveObject = hit.collider.GetComponent<InteractiveObject>();
				
				if(interactiveObject.Type == InteractiveObject.InteractiveType.BED)
				{
					// Until the sleep tutorial is finished, and while no tutorial is running, a
					// bed tap starts that tutorial instead of sleeping.
					if(TutorialManager.Instance.CurrentTutorial == null && !TutorialManager.Instance.IsSleepTutorialFinished())
					{
						TutorialManager.Instance.CheckAndApplySleepTutorial(true);
						return;
					}
					if(StatsManager.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA))
					{
						PlayFullOfStamina();
						GUIManager.Instance.HUDStatsBarsViewController.TwerkEffect(Resource.ResourceType.STAMINA);
					}
					else
					{
						StartSleepActivity();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// An existing prop only marks Ready. Otherwise a scene object tagged ActivityProp is
	/// configured synchronously, or, if none exists, the level's prop is loaded asynchronously. A
	/// tagged object without ActivityProp, or a null prop name, leaves currentState unchanged.
	/// </summary>
	public void SetupBedProp()
	{
		if(bedProp == null)
		{
			GameObject bedPropObj = GameObject.FindGameObjectWithTag("ActivityProp");
			if(bedPropObj != null)
			{
				bedProp = bedPropObj.GetComponent<ActivityProp>();
				
				if(bedProp != null)
				{
					bedProp.DataModel = sleepActivityModel.GetPropData( currentLevel );
					
					Utils.Data.LoadPropertyData(this, bedProp.DataModel.DataDictionary);
					
					PropLoaded();
					
					currentState = State.Ready;
				}
			}
			else
			{
				string propName = sleepActivityModel.GetPropName(currentLevel);
				if( propName != null )
				{
					loadRequest = Resources.LoadAsync<GameObject>(propName);
					currentState = State.LoadingProp;
				}
			}
		}
		else
		{
			currentState = State.Ready;
		}
	}
	
	private void DestroyProp()
	{
		GameObject go = bedProp.gameObject;
		bedProp = null;
		DebugLog.Info("[GameStateBedroom] Destroying {0}", go.name);
		
		// Destroy takes effect later in the frame, so the bed is hidden first: a tag search in the
		// meantime no longer finds it.
		go.SetActive(false);
		GameObject.Destroy(go);
	}

	private void PropLoaded()
	{
		// Resuming sleep takes priority over starting a cheat meal.
		if(PlayerManager.Instance.IsSleeping && !StatsManager.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA))
		{
			StartSleepActivity();
		}
		else if(!playingCheatMeal && ShouldPlayCheatMeal)
		{
			PlayCheatMeal();
		}

		// Shares the loaded cheat-meal food limit with the notification manager.
		NotificationManager.Instance.FoodLimitForCheatMeal = foodLimitForCheatMeal;
    }
	
	private void OnBedBought(GameEvents.BedBought e)
	{
		// A newly bought bed may be a different prop, so the old one (if any) is destroyed, a load
		// still running for it is dropped and the prop for the new level is set up.
		if(bedProp != null)
			DestroyProp();
		loadRequest = null;
		SetupBedProp();
	}

	public void StartSleepActivity()
	{
		ActivityManager.Instance.CurrentActivity = sleepActivityModel;
	
		// GameStateSleep is built with the activity model as its constructor argument and receives
		// the bed prop through the GameStateActivity cast before the state change.
		GameStateManager.GameState state = System.Activator.CreateInstance(typeof(GameStateSleep), ActivityManager.Instance.CurrentActivity) as GameStateManager.GameState;
		GameStateActivity<ActivityProp> actState = state as GameStateActivity<ActivityProp>;
		actState.SetProp(bedProp);
		GameStateManager.Instance.ChangeGameState(state);
		
		GameEngine.Instance.EventManager.Raise(new GameEvents.SleepButtonEvent());
	}

	private void ShowHUD()
	{
		GUIManager.Instance.ActiveHUDConfigSocial(true, true, true);
		GUIManager.Instance.ActiveHUDSelfieTutorial(true);
		GUIManager.Instance.ActiveHUDGameStates(true, EGameState.Bedroom);
		GUIManager.Instance.ActiveHUDBubbles(true, true, true);
		GUIManager.Instance.ActiveHUDBedroom(true);
	}

	/// <summary>
	/// One-shot: it removes itself before showing the HUD.
	/// </summary>
	void OnReadyToNextItem(GameEvents.ReadyToNextItem e)
	{
		GameEngine.Instance.EventManager.RemoveListener<GameEvents.ReadyToNextItem>(OnReadyToNextItem);
		ShowHUD();
    }
}

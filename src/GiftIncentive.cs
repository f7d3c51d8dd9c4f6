/*
 * Places a tappable gift in the current room and turns a tap on it into a reward popup. SetData
 * must run first: it stores the incentive, subscribes to animation events, LeanTouch taps and game
 * events, and starts SetState for the current game state. SetState moves the gift to a random
 * incentive position for the bedroom, gym or kitchen and shows it after a short delay. A tap
 * triggers the open animation, and its "PlayParticles" and "GiftOpened" events spawn particles,
 * roll the reward and action, configure the popup, notify IncentivesManager and destroy the
 * object. Tutorials and gym activities shrink the gift away with a scale tween.
 */
using System;
using System.Collections;
using Lean;
using UI;
using UI.Popups.Controllers;
using UnityEngine;
using Random = UnityEngine.Random;

public class GiftIncentive : MonoBehaviour
{
	public Animator GiftAnimator;
	public GameObject GiftModel;
	public Collider GiftCollider;
	private bool _isInActivity;
	/// <summary>
	/// Set after the first successful tap and not cleared here, so later taps on this object do
	/// nothing.
	/// </summary>
	private bool _isFingerDown;
	private Utils.AnimationEventDispatcher _animationEventDispatcher;
	private PopupFreeGiftViewController _giftViewController;
	private ParticleSystem _glowParticleSystem;
	private IncentivesDataModel _incentiveDataModel;
	/// <summary>
	/// True while the gift is shown at full scale. HideGiftObject clears it and ShowGiftObject sets
	/// it, so each tween starts at most once per change.
	/// </summary>
	private bool _giftActive = true;
	#region Init_Destroy
	public IncentivesDataModel DataModel {
		get {
			return _incentiveDataModel;
		}
		set {
			_incentiveDataModel = value;
		}
	}

	public void Start()
	{}

	public void SetData(IncentivesDataModel incentive)
	{
		DataModel = incentive;
		// Hooks the animator's object so that events fired by the open animation reach
		// OnAnimationEvent.
		_animationEventDispatcher = GiftAnimator.gameObject.AddComponentIfNotFound<Utils.AnimationEventDispatcher>();
		_animationEventDispatcher.AnimationEvent += OnAnimationEvent;
		LeanTouch.OnFingerDown+=OnFingerDown;

		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.GiftGlowing>(OnGiftGlowing);
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ChangeNewState>(OnChangeNewState);
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ActivityBegins>(OnActivityBegins);
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ActivityEnds>(OnActivityEnds);
		
		// Runs SetState once for the state already active, so the gift can appear without waiting
		// for a ChangeNewState event.
		StartCoroutine(SetState(GameStateManager.Instance.currentGameState));
	}

	private void OnDestroy()
	{
		// Listeners are removed only if the engine and its event manager still exist. The
		// LeanTouch unsubscribe below runs in every case, because the static event would otherwise
		// keep calling this destroyed component.
		if (MonoBehaviourSingleton<GameEngine>.Instance != null && MonoBehaviourSingleton<GameEngine>.Instance.EventManager != null) {
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.GiftGlowing>(OnGiftGlowing);
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ChangeNewState>(OnChangeNewState);
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ActivityBegins>(OnActivityBegins);
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ActivityEnds>(OnActivityEnds);
		}
		
		LeanTouch.OnFingerDown -= OnFingerDown;
	}

	private void OnFingerDown(LeanFinger touch)
	{
		// Taps on the HUD or any GUI element never reach the scene raycast.
		if (MonoBehaviourSingleton<UI.GUIManager>.Instance.TouchHUD(Input.mousePosition) || touch.IsOverGui) {
			return;
		}
		
		if (!gameObject.activeSelf) {
			return;
		}
		
		if (!_isFingerDown) {
			RaycastHit hit;
			// The ray is cast from the main camera through the mouse position, not through the
			// finger's own position.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			if (Physics.Raycast(ray, out hit)) {
				if (hit.collider.tag == "InteractiveObject") {
					InteractiveObject interactiveObject = hit.collider.GetComponent<InteractiveObject>();
					if (interactiveObject.Type == InteractiveObject.InteractiveType.GIFT) {
						ClaimReward();
						_isFingerDown = true;
						MonoBehaviourSingleton<SoundManager>.Instance.PlayFX("FX/gift_box_preview 01 Box");
					}
				}
			}
		}
	}

	private void ClaimReward()
	{
		// Only starts the animation. The reward is handled later, when the animation raises
		// "GiftOpened".
		GiftAnimator.SetTrigger(AnimationConstants.Gift.OpenGift);
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.GiftClaimed());
	}

	void OnAnimationEvent(GameObject sender, string eventName)
	{
		if (eventName == "PlayParticles") {
			MonoBehaviourSingleton<ParticlesManager>.Instance.SpawnParticle(ParticlesManager.EParticleType.GIFT_OPENED, transform.position, Quaternion.identity);
		}
		else if (eventName == "GiftOpened") {
			int amount;
			
			if (DataModel.EIncentiveType != IncentivesDataModel.EnumIncentiveType.DOUBLE_WEIGHT_LOSS &&
			    DataModel.EIncentiveType != IncentivesDataModel.EnumIncentiveType.NO_WEIGHT_GAIN) {
				// Reward types other than the two weight effects are rounded down to a multiple of
				// 5. Unity's integer Random.Range excludes the maximum, so Min 10 and Max 50 yield
				// 10–49, and a roll of 37 becomes 35.
				amount = (Random.Range(DataModel.MinAmount, DataModel.MaxAmount) / 5) * 5;
			} else {
				amount = Random.Range(DataModel.MinAmount, DataModel.MaxAmount);
			}
			
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.IncentiveGiftUpdate {Quantity = 1});
			_giftViewController = PopupFreeGiftViewController.Create();
			_giftViewController.ShowView();
			// GetActionType may increase the selfie share counter, so it is called once per opened
			// gift.
			PopupFreeGiftViewController.ActionType eAction = GetActionType();
			IncentivesDataModel.EnumIncentiveType type = DataModel.EIncentiveType;
			string description = DataModel.DisplayDescription;
			// The Facebook action replaces the incentive's reward with coins from the
			// "FacebookIncentive" settings. It overrides the type, the amount and the description.
			if (eAction == PopupFreeGiftViewController.ActionType.FACEBOOK_LINK) {
				type = IncentivesDataModel.EnumIncentiveType.COINS;
				int maxCoins = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("FacebookIncentive").GetProperty<int>("MaxCoins");
				int minCoins = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("FacebookIncentive").GetProperty<int>("MinCoins");
				description = "incentives.coins.text";
				amount = Random.Range(minCoins, maxCoins);
			}
			
			_giftViewController.SetButtons(amount, type, eAction, description);
			// The popup is kept on IncentivesManager because this object is destroyed a few lines
			// below.
			MonoBehaviourSingleton<IncentivesManager>.Instance.giftPopup = _giftViewController;
			StopParticle();
			MonoBehaviourSingleton<IncentivesManager>.Instance.GiftOpened();
			// Destroying the object runs OnDestroy, which removes every subscription made in
			// SetData.
			UnityEngine.Object.Destroy(gameObject);
		}
	}
	#endregion

	#region Events Action
	/// <summary>
	/// Facebook counts as unavailable once it has been shown or when its setting is disabled. Below
	/// the selfie limit, the choice is 50/50 between selfie and video without Facebook, or one in
	/// three each among selfie, video and Facebook with it. At the limit it is video only, or 50/50
	/// between video and Facebook. Random.Range(0, 2) returns 0 or 1, and Range(0, 3) returns 0 to
	/// 2.
	/// </summary>
	private PopupFreeGiftViewController.ActionType GetActionType()
	{
		PopupFreeGiftViewController.ActionType eType = PopupFreeGiftViewController.ActionType.WATCH_GIFT_VIDEO;
		bool facebookUnavailable = MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<bool>("FacebookShown", false) || !MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("FacebookIncentive").GetProperty<bool>("Enabled");


		if (facebookUnavailable) {
			if (MonoBehaviourSingleton<IncentivesManager>.Instance.ShareSelfieCounter < MonoBehaviourSingleton<IncentivesManager>.Instance.LimitGiftShareUser) {
				int iType = UnityEngine.Random.Range(0, 2);
				eType = iType == 0 ? PopupFreeGiftViewController.ActionType.SELFIE : PopupFreeGiftViewController.ActionType.WATCH_GIFT_VIDEO;
			}
		} else {
			if (MonoBehaviourSingleton<IncentivesManager>.Instance.ShareSelfieCounter < MonoBehaviourSingleton<IncentivesManager>.Instance.LimitGiftShareUser)
			{
				int iType = UnityEngine.Random.Range(0, 3);
				switch (iType) {
				case 0:
					eType = PopupFreeGiftViewController.ActionType.SELFIE;
					break;
				case 1:
					eType = PopupFreeGiftViewController.ActionType.WATCH_GIFT_VIDEO;
					break;
				case 2:
					eType = PopupFreeGiftViewController.ActionType.FACEBOOK_LINK;
					break;
				}
			}
			else
			{
				int iType = UnityEngine.Random.Range(0, 2);
				eType = iType == 0 ? PopupFreeGiftViewController.ActionType.WATCH_GIFT_VIDEO : PopupFreeGiftViewController.ActionType.FACEBOOK_LINK;
			}
		}

		// A chosen selfie is counted immediately. The first selfie also saves the counter's time.
		if (eType == PopupFreeGiftViewController.ActionType.SELFIE) {
			MonoBehaviourSingleton<IncentivesManager>.Instance.ShareSelfieCounter++;
			if (MonoBehaviourSingleton<IncentivesManager>.Instance.ShareSelfieCounter == 1) {
				MonoBehaviourSingleton<IncentivesManager>.Instance.SaveShareSelfieCounterTime();
			}
		}

		return eType;
	}

	private void OnGiftGlowing(GameEvents.GiftGlowing e)
	{
		if (e.IsShow) {
			// The spawned glow is kept so StopParticle can return it to the pool.
			_glowParticleSystem = MonoBehaviourSingleton<ParticlesManager>.Instance.SpawnParticle(ParticlesManager.EParticleType.GIFT_GLOW, transform.position, Quaternion.identity);
		} else {
			StopParticle();
		}
	}

	private void StopParticle()
	{
		// The reference is cleared after recycling, so repeated calls do nothing.
		if (_glowParticleSystem != null) {
			ObjectPool.Recycle(_glowParticleSystem);
			_glowParticleSystem = null;
		}
	}

	private void Update()
	{
		// While any tutorial is running the gift is hidden. _giftActive makes this fire only once,
		// not every frame.
		if (MonoBehaviourSingleton<TutorialManager>.Instance != null && _giftActive && 
		    MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial != null) {
			HideGiftObject();
		}
	}

	#endregion

	#region Events trigger
	private IEnumerator SetState(GameStateManager.GameState newState)
	{
		// The model is hidden before each placement, so states outside the three rooms leave the
		// gift invisible.
		GiftModel.gameObject.SetActive(false);

		// A gym state counts only while the player is not in a gym activity. The three flags are
		// checked in the order bedroom, gym, kitchen.
		bool kitchenState = newState.GetType() == typeof(GameStateKitchen) || newState.GetType() == typeof(GameStateEatandDrink);
		bool gymState = newState.GetType() == typeof(GameStateGym) && !GameStateManager.Instance.PlayerIsInGymActivity;
		bool bedroomState = newState.GetType() == typeof(GameStateSleep) || newState.GetType() == typeof(GameStateBedroom);

		if (bedroomState) {
			IncentivesDataModel incentive = MonoBehaviourSingleton<IncentivesManager>.Instance.GetRandomIncentiveByPlace(IncentivesDataModel.EnumPlaceType.BEDROOM);
			// Only the position of the random incentive is used. DataModel keeps the value given
			// to SetData.
			transform.position = incentive.GiftRegularPosition();
			
			// The model was hidden just above, so this check passes and the gift appears after the
			// 1.5 s wait.
			if (GiftModel.gameObject.activeSelf != bedroomState) {
				yield return new WaitForSeconds(bedroomState ? 1.5f : 0.0f);
				
				// After the wait, the position is set again for the bedroom but not for the sleep
				// state.
				if (newState.GetType() != typeof(GameStateSleep)) {
					transform.position = incentive.GiftRegularPosition();
				}
				
				GiftModel.gameObject.SetActive(bedroomState);
				GiftCollider.enabled = bedroomState;
				StopParticle();
			}
		} else if (gymState) {
			IncentivesDataModel incentive = MonoBehaviourSingleton<IncentivesManager>.Instance.GetRandomIncentiveByPlace(IncentivesDataModel.EnumPlaceType.GYM);
			transform.position = incentive.GiftRegularPosition();
			
			if (GiftModel.gameObject.activeSelf != gymState) {
				yield return new WaitForSeconds(gymState ? 1.5f : 0.0f);
				
				GiftModel.gameObject.SetActive(gymState);
				GiftCollider.enabled = gymState;
				StopParticle();
			}
		} else if (kitchenState) {
			IncentivesDataModel incentive = MonoBehaviourSingleton<IncentivesManager>.Instance.GetRandomIncentiveByPlace(IncentivesDataModel.EnumPlaceType.KITCHEN);
			transform.position = incentive.GiftRegularPosition();
			
			if (GiftModel.gameObject.activeSelf != kitchenState) {
				yield return new WaitForSeconds(kitchenState ? 1.5f : 0.0f);
				
				GiftModel.gameObject.SetActive(kitchenState);
				GiftCollider.enabled = kitchenState;
				StopParticle();
			}
		}
	}

	void OnChangeNewState(GameEvents.ChangeNewState e)
	{
		// Each state change starts a new placement coroutine.
		StartCoroutine(SetState(e.newState));
	}
	
	void OnActivityBegins(GameEvents.ActivityBegins e)
	{
		ActivityDataModel data = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity(e.ItemId);
		// Only gym activities hide the gift. Ending one does not show it again here;
		// ShowGiftObject does that.
		if (data.IsGymActivity) {
			_isInActivity = true;
			HideGiftObject();
		}
	}
	
	void OnActivityEnds(GameEvents.ActivityEnds e)
	{
		ActivityDataModel data = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity(e.ItemId);
		if (data.IsGymActivity) {
			_isInActivity = false;
		}
	}

	public void ShowGiftObject()
	{
		// Restores only a hidden gift whose incentive is placed in the gym, scaling it back up to
		// 0.7 over 0.5 s.
		if (!_giftActive && DataModel.EPlaceType == IncentivesDataModel.EnumPlaceType.GYM) {
			_giftActive = true;
			GiftModel.gameObject.SetActive(true);
			GiftCollider.enabled = true;
			TweenScale.Begin(gameObject, 0.5f, Vector3.one * 0.7f);
		}
	}

	private void HideGiftObject()
	{
		if (_giftActive) {
			_giftActive = false;
			// Shrinks the gift to zero over 0.5 s. The model is deactivated only when the tween
			// finishes.
			TweenScale myScale = TweenScale.Begin(gameObject, 0.5f, Vector3.zero);
			myScale.AddOnFinished(FinishedHideAnimation);
		}
	}

	private void FinishedHideAnimation()
	{
		// If ShowGiftObject ran during the shrink, the model stays active.
		if (!_giftActive) {
			GiftModel.gameObject.SetActive(false);
		}
	}
	#endregion
}

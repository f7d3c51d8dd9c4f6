/*
 * Owns every HUD and popup controller as a field built on first use, and offers Active methods
 * that switch parts of the screen on and off. The list of shown controllers, filled through
 * RegisterViewController, serves three purposes. It answers tutorial lookups, decides whether a
 * touch hits the UI and routes the back button to the newest popup. A fade value, eased toward its
 * target in Update, also blocks touches while above zero. The activity HUDs are rebuilt once their
 * view is gone, and a ChangeNewState listener redraws the room HUD for gym and kitchen states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI.Controllers;
using UI.Popups.Controllers;
using UnityEngine;
using Utils;

namespace UI
{
	/// <summary>
	/// The UI root. Every HUD and popup is instantiated under this object and built on first use,
	/// except the splash screen, which shows from the first frame until the bedroom opens. The
	/// controllers shown at a given time are registered here; a shown popup, the splash screen or
	/// a fade covers the screen, so touches do not reach the world and the back button closes the
	/// top popup.
	/// </summary>
	public class GUIManager : MonoBehaviourSingleton<GUIManager>
	{
		public enum CameraType
		{
			HUDCamera
		}

		public enum ProgressType
		{
			AwardItems,
			Purchase,
			AddToInventory
		}

		/// <summary>
		/// Seconds between a collect request and the resource event it raises.
		/// </summary>
		private const float CollectTime = 1f;

		/// <summary>
		/// Order matters: AndroidBackPressed walks the list from the end, so the last registered
		/// shown popup counts as the top one.
		/// </summary>
		private readonly List<HUDBaseController> _shownControllers = new List<HUDBaseController>();

		private Camera _camera2D;
		private HUDSplashScreenViewController _splash;
		private HUDStatsBarsViewController _statsBars;
		private HUDGameStatesViewController _gameStates;
		private HUDActivitiesViewController _activities;
		private HUDConfigSocialViewController _configSocial;
		private HUDTreadmillViewController _treadmill;
		private HUDJumpRopeViewController _jumpRope;
		private HUDYogaViewController _yoga;
		private HUDBoxingViewController _boxing;
		private HUDDumbbellsViewController _dumbbells;
		/// <summary>
		/// The activity HUD last shown by ActivateHUDActivity. It is kept so it can be hidden and
		/// unregistered without knowing which activity it belongs to.
		/// </summary>
		private HUDBaseController _activityHUD;
		private HUDSelfieViewController _selfie;

		private PopupAlertViewController _alert;
		private PopupBaseController _progress;
		private PopupCountdownViewController _countdown;
		private PopupRewardActivityViewController _reward;
		private PopupRealLifeExerciseViewController _realLifeExercise;
		private PopupRateUsViewController _rateUs;
		private PopupInventoryViewController _inventory;
		private PopupShopViewController _shop;

		/// <summary>
		/// Fade coverage from 0 (clear) to 1 (covered), eased toward _fadeTarget at _fadeSpeed per
		/// second in Update.
		/// </summary>
		private float _fade;
		private float _fadeTarget;
		private float _fadeSpeed;

		public void Start()
		{
			DontDestroyOnLoad(gameObject);
			// Goes through the property, which builds the splash controller on this first access.
			HUDSplashScreenViewController.Show();
			GameEngine.Instance.EventManager.AddListener<GameEvents.ChangeNewState>(OnChangeNewState);
		}

		public void Update()
		{
			if (_fade < _fadeTarget)
			{
				// Clamped so the fade never overshoots. At speed 2 from 0, a 0.1 s frame moves it
				// to 0.2, and it stops exactly at 1.
				_fade = Mathf.Min(_fadeTarget, _fade + _fadeSpeed * Time.deltaTime);
			}
			else if (_fade > _fadeTarget)
			{
				_fade = Mathf.Max(_fadeTarget, _fade - _fadeSpeed * Time.deltaTime);
			}
		}

		#region Controllers

		public Camera Camera2D
		{
			get
			{
				// Built on first access as a child of the UI root, so it survives scene loads
				// along with the root.
				if (_camera2D == null)
				{
					GameObject cameraObject = new GameObject("Camera2D");
					cameraObject.transform.parent = transform;
					_camera2D = cameraObject.AddComponent<Camera>();
				}
				return _camera2D;
			}
		}

		public HUDSplashScreenViewController HUDSplashScreenViewController
		{
			// Built once and kept, even after Hide has destroyed its view.
			get { return _splash ?? (_splash = HUDSplashScreenViewController.Create()); }
		}

		public HUDStatsBarsViewController HUDStatsBarsViewController
		{
			get { return _statsBars ?? (_statsBars = HUDStatsBarsViewController.Create()); }
		}

		public HUDConfigSocialViewController HUDConfigSocialViewController
		{
			get { return _configSocial ?? (_configSocial = HUDConfigSocialViewController.Create()); }
		}

		/// <summary>
		/// The activity HUDs destroy their view when hidden; a new one is built for the next
		/// activity.
		/// </summary>
		public HUDTreadmillViewController HUDTreadmillViewController
		{
			// A controller whose HudView is null is replaced by a new one; one with a live view is
			// reused.
			get { return (_treadmill != null && _treadmill.HudView != null) ? _treadmill : (_treadmill = HUDTreadmillViewController.Create()); }
		}

		public HUDJumpRopeViewController HUDJumpRopeViewController
		{
			get { return (_jumpRope != null && _jumpRope.HudView != null) ? _jumpRope : (_jumpRope = HUDJumpRopeViewController.Create()); }
		}

		public HUDYogaViewController HUDYogaViewController
		{
			get { return (_yoga != null && _yoga.HudView != null) ? _yoga : (_yoga = HUDYogaViewController.Create()); }
		}

		public HUDBoxingViewController HUDBoxingViewController
		{
			get { return (_boxing != null && _boxing.HudView != null) ? _boxing : (_boxing = HUDBoxingViewController.Create()); }
		}

		public PopupCountdownViewController PopupCountdownViewController
		{
			get { return _countdown ?? (_countdown = PopupCountdownViewController.Create()); }
		}

		public PopupRealLifeExerciseViewController PopupRealLifeExerciseViewController
		{
			get { return _realLifeExercise ?? (_realLifeExercise = PopupRealLifeExerciseViewController.Create()); }
		}

		private HUDGameStatesViewController GameStatesHUD
		{
			get { return _gameStates ?? (_gameStates = HUDGameStatesViewController.Create()); }
		}

		private HUDActivitiesViewController ActivitiesHUD
		{
			get { return _activities ?? (_activities = HUDActivitiesViewController.Create()); }
		}

		private PopupAlertViewController Alert
		{
			get { return _alert ?? (_alert = PopupAlertViewController.Create()); }
		}

		private PopupBaseController Progress
		{
			// The progress popup has no controller type of its own, so a plain PopupBaseController
			// loads its prefab.
			get { return _progress ?? (_progress = new PopupBaseController(UIPaths.KPopupProgressView)); }
		}

		private PopupInventoryViewController Inventory
		{
			get { return _inventory ?? (_inventory = PopupInventoryViewController.Create()); }
		}

		public GameObject InstantiatePrefabInsideNGUIHierarchy(GameObject prefab, CameraType cameraType, bool resetTransform)
		{
			// Named after the prefab, dropping the "(Clone)" suffix that Instantiate adds.
			GameObject instance = Instantiate<GameObject>(prefab);
			instance.name = prefab.name;
			// Parenting under the UI root keeps the instance alive across scene loads.
			// resetTransform replaces the prefab's own local position, rotation and scale with
			// identity values.
			instance.transform.parent = transform;
			if (resetTransform)
			{
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localRotation = Quaternion.identity;
				instance.transform.localScale = Vector3.one;
			}
			return instance;
		}

		public void RegisterViewController(HUDBaseController controller)
		{
			// Registering twice has no effect, so the list holds each controller once.
			if (!_shownControllers.Contains(controller))
			{
				_shownControllers.Add(controller);
			}
		}

		public void UnregisterViewController(HUDBaseController controller)
		{
			_shownControllers.Remove(controller);
		}

		/// <summary>
		/// The element of a shown HUD that a tutorial step points at, or null.
		/// </summary>
		public GameObject GetButtonElement(UIButtonType type)
		{
			foreach (HUDBaseController controller in _shownControllers)
			{
				// The first shown controller, in registration order, that has the element wins.
				GameObject element = controller.GetButtonElement(type);
				if (element != null)
				{
					return element;
				}
			}
			return null;
		}

		#endregion

		#region HUDs

		/// <summary>
		/// The room HUD with the stat bars. In the gym it adds the activity buttons.
		/// </summary>
		public void ActiveHUDGameStates(bool active, EGameState state)
		{
			if (active)
			{
				GameStatesHUD.SetRoom(state);
				GameStatesHUD.Show();
				HUDStatsBarsViewController.Show();
				// Only the gym shows the activities HUD; any other room hides it along with its
				// popups.
				if (state == EGameState.Gym)
				{
					ActivitiesHUD.ActiveButtons();
					ActivitiesHUD.Show();
				}
				else
				{
					HideActivitiesHUD();
				}
			}
			else
			{
				// Hiding the room HUD leaves the stat bars shown.
				GameStatesHUD.Hide();
				HideActivitiesHUD();
			}
		}

		public void ActiveHUDBedroom(bool active)
		{
			GameStatesHUD.ActivateInventoryButton(active);
		}

		public void ActiveHUDConfigSocial(bool active = true, bool social = true, bool settings = true)
		{
			if (active)
			{
				HUDConfigSocialViewController.SetButtons(social, settings);
				HUDConfigSocialViewController.Show();
			}
			else
			{
				// Closes the challenges popup before hiding the HUD that opens it.
				HUDConfigSocialViewController.HideSocialChallengesView(null);
				HUDConfigSocialViewController.Hide();
			}
		}

		public void ActiveHUDSelfieTutorial(bool active)
		{
			if (_selfie == null)
			{
				_selfie = HUDSelfieViewController.Create();
			}
			if (active)
			{
				_selfie.Show();
			}
			else
			{
				_selfie.Hide();
			}
		}

		public void ActiveHUDBubbles(bool active, bool hunger, bool tired)
		{
			// Each bubble needs both the master switch and its own flag.
			HUDStatsBarsViewController.ActivateBubbles(active && hunger, active && tired);
		}

		public void ActiveHUDThinkingBubbles(bool active)
		{
			HUDStatsBarsViewController.ActivateBubbles(active, active);
		}

		public void ActivateSettingsButton(bool active)
		{
			HUDConfigSocialViewController.ActivateSettingsButton(active);
		}

		public void ActivateWalletCoinsButton(bool active)
		{
			HUDStatsBarsViewController.ActivateCoins(active);
		}

		/// <summary>
		/// Shows or hides the HUD of the activity being played.
		/// </summary>
		public void ActivateHUDActivity(bool active)
		{
			if (active)
			{
				// Picks the HUD by the type of the current game state. Other states show nothing
				// and leave _activityHUD as it was.
				HUDBaseController hud = GetActivityHUD(GameStateManager.Instance.currentGameState);
				if (hud != null)
				{
					_activityHUD = hud;
					hud.Show();
				}
			}
			else if (_activityHUD != null)
			{
				// A view already destroyed, for example by a stop click, is not hidden again. The
				// controller is still unregistered and dropped.
				if (_activityHUD.HudView != null)
				{
					_activityHUD.Hide();
				}
				UnregisterViewController(_activityHUD);
				_activityHUD = null;
			}
		}

		public void CollectParticlesFromPlayer(Resource.ResourceType type, int amount, Action onFinished)
		{
			StartCoroutine(CollectParticles(type, amount, onFinished));
		}

		#endregion

		#region Popups

		public void ShowAlert(bool modal, string message, string buttonText = null, Action callback = null)
		{
			// Goes through the alert queue with no title and no cancel callback.
			Alert.Enqueue(modal, null, message, buttonText, callback, null);
		}

		public void ShowError(bool modal, string message, string title = null, string buttonText = null, Action callback = null)
		{
			// A null title falls back to the localized error title.
			Alert.Enqueue(modal, title ?? LocalizationManager.Instance.GetLocalizedEntry("$error.title.text"), message, buttonText, callback, null);
		}

		public void ShowError(bool modal, string message, Action okCallback, Action cancelCallback, string title)
		{
			Alert.Enqueue(modal, title ?? LocalizationManager.Instance.GetLocalizedEntry("$error.title.text"), message, null, okCallback, cancelCallback);
		}

		public void ShowProgressWindow(ProgressType type)
		{
			// The message key comes from the enum name, so Purchase reads $progress.purchase.text.
			Progress.SetMessage(null, LocalizationManager.Instance.GetLocalizedEntry("$progress." + type.ToString().ToLowerInvariant() + ".text"));
			Progress.ShowView();
		}

		public void HideProgressWindow()
		{
			Progress.HideView();
		}

		public void ShowCountdown()
		{
			PopupCountdownViewController.StartCountdown();
		}

		public void ShowRewardActivity(bool noStamina, bool levelUp, float efficiency, int coins)
		{
			// Built on the first reward and reused; the reward is set before each show.
			if (_reward == null)
			{
				_reward = PopupRewardActivityViewController.Create();
			}
			_reward.SetReward(noStamina, levelUp, efficiency, coins);
			_reward.ShowView();
		}

		public void ActivateRateUs(bool active)
		{
			if (_rateUs == null)
			{
				_rateUs = PopupRateUsViewController.Create();
			}

			if (active)
			{
				_rateUs.ShowView();
			}
			else
			{
				_rateUs.HideView();
			}
		}

		public bool IsInventoryShown()
		{
			// False until the inventory popup has been built, and checking does not build it.
			return _inventory != null && _inventory.IsShown;
		}

		public void ActivateInventory(bool active, EInventoryState state)
		{
			// Hiding does nothing unless the popup is shown, so an unbuilt popup is never created
			// just to close it.
			if (active)
			{
				Inventory.Show(state);
			}
			else if (IsInventoryShown())
			{
				Inventory.HideView();
			}
		}

		public void ActivateNextStepInventory()
		{
			Inventory.NextStep();
		}

		public void ActivateShop()
		{
			(_shop ?? (_shop = PopupShopViewController.Create())).ShowView();
		}

		#endregion

		#region Screen

		/// <summary>
		/// FADE_IN covers the screen with color at speed (screens per second); FADE_OUT uncovers it.
		/// </summary>
		public void ShowFadeInOut(FadeState state, Color color, float speed)
		{
			// FADE_IN aims at full coverage (1) and FADE_OUT at none (0). Update moves _fade there
			// at speed per second, so a speed of 0.5 takes two seconds.
			_fadeTarget = state == FadeState.FADE_IN ? 1f : 0f;
			_fadeSpeed = speed;
		}

		/// <summary>
		/// True when a touch at screenPosition lands on the UI rather than the world: whenever
		/// a popup, the splash screen or a fade covers the screen.
		/// </summary>
		public bool TouchHUD(Vector3 screenPosition)
		{
			// Any partial fade counts as covering, so touches stay blocked until a fade out
			// reaches exactly 0.
			if (_fade > 0f)
			{
				return true;
			}

			foreach (HUDBaseController controller in _shownControllers)
			{
				// Ordinary HUDs do not block touches; only popups and the splash screen do.
				if (controller is PopupBaseController || controller is HUDSplashScreenViewController)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The back button closes the top popup. False when no popup is open.
		/// </summary>
		public bool AndroidBackPressed()
		{
			// Searched newest first, so the most recently registered shown popup handles the
			// press, and its OnBackPressed result is returned.
			for (int i = _shownControllers.Count - 1; i >= 0; i--)
			{
				PopupBaseController popup = _shownControllers[i] as PopupBaseController;
				if (popup != null && popup.IsShown)
				{
					return popup.OnBackPressed();
				}
			}
			return false;
		}

		#endregion

		private HUDBaseController GetActivityHUD(GameStateManager.GameState state)
		{
			if (state is GameStateTreadmill)
			{
				return HUDTreadmillViewController;
			}
			if (state is GameStateJumpRope)
			{
				return HUDJumpRopeViewController;
			}
			if (state is GameStateBoxing)
			{
				return HUDBoxingViewController;
			}
			if (state is GameStateYoga)
			{
				return HUDYogaViewController;
			}
			if (state is GameStateDumbbells)
			{
				// Built inline here, since there is no public property for it, with the same
				// rebuild-when-viewless rule as the other activity HUDs.
				return (_dumbbells != null && _dumbbells.HudView != null) ? _dumbbells : (_dumbbells = HUDDumbbellsViewController.Create());
			}
			return null;
		}

		private void HideActivitiesHUD()
		{
			// Nothing to hide if the activities HUD was never built.
			if (_activities != null)
			{
				// Closes its popups before hiding the HUD itself.
				_activities.HidePopups();
				_activities.Hide();
			}
		}

		private void OnChangeNewState(GameEvents.ChangeNewState e)
		{
			// Only gym and kitchen states redraw the room HUD from here; other states leave it
			// unchanged.
			if (e.newState is GameStateGym)
			{
				ActiveHUDGameStates(true, EGameState.Gym);
			}
			else if (e.newState is GameStateKitchen)
			{
				ActiveHUDGameStates(true, EGameState.Kitchen);
			}
		}

		private IEnumerator CollectParticles(Resource.ResourceType type, int amount, Action onFinished)
		{
			// Waits CollectTime (1 s) before raising the event and twitching the bar. onFinished
			// runs last, after the bars have been redrawn.
			yield return new WaitForSeconds(CollectTime);
			// Tells the challenges about the earned amount (they count earned coins from it).
			GameEngine.Instance.EventManager.Raise(new GameEvents.ResourcesEvent { ResourceType = type, CurrentValue = InventoryManager.Instance.Coins, Amount = amount, HasAnimation = true, Source = "GUIManager.CollectParticlesFromPlayer" });
			HUDStatsBarsViewController.CollectEffect(type, amount);
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}

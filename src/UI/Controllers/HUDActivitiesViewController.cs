/*
 * Drives the activities HUD. Its four activity buttons (treadmill, jump rope, dumbbells, boxing)
 * either start that activity's game state or open an unlock popup, and its four upgrade buttons
 * open an upgrade popup. Unlock and upgrade purchases first compare the price with the coin
 * balance. When coins are short they show the no-coins popup; on success they raise an
 * ActivityLevel event and refresh the HUD. ActiveButtons rebuilds the button state from each
 * activity's purchase status and level, both after a purchase and whenever an ActivitiesUpdated
 * event arrives while the HUD is visible. Presenter and engine subscriptions are made in the
 * constructor and removed in Uninitialize.
 */
using System;
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
    public class HUDActivitiesViewController : HUDBaseController
    {
        /// <summary>
        /// The same presenter object as HudView, cast once in the constructor to the activities
        /// presenter type so its typed click events and activation flags can be used.
        /// </summary>
        private HUDActivitiesViewPresenter _hudView;

        #region Popups

        /// <summary>
        /// The three popup controllers are created once in the constructor and reused for every
        /// activity; HasPopupsShown and HidePopups query exactly these three.
        /// </summary>
        private PopupNoCoinsViewController PopupNoCoinsViewController { get; set; }
        private PopupUpgradePropViewController PopupUpgradePropViewController { get; set; }
        private PopupUnlockActivityViewController PopupUnlockActivityViewController { get; set; }

        #endregion

        /// <summary>
        /// Looked up from SettingsGlobalsManager on every access rather than cached, so
        /// ChangeActivity compares against whatever stamina and food limits the settings hold at
        /// click time.
        /// </summary>
        private SettingsGlobalsDataModel statLimitsModel
        {
            get { return SettingsGlobalsManager.Instance.GetSettings("ActivityStatLimits"); }
        }

        public HUDActivitiesViewController()
        {
            // Must run first: it sets HudView, which the cast below and every later presenter call
            // depend on.
            InstantiateHud(UIPaths.KHUDActivitiesView);

            PopupNoCoinsViewController        = PopupNoCoinsViewController.Create();
            PopupUpgradePropViewController    = PopupUpgradePropViewController.Create(false, false);
            PopupUnlockActivityViewController = PopupUnlockActivityViewController.Create();

            _hudView = (HUDActivitiesViewPresenter) HudView;
            // The HUD starts inactive until the base Show reactivates it, and OnActivitiesChanged
            // reads this active flag to decide whether to refresh.
            _hudView.gameObject.SetActive(false);
            _hudView.InitButtons();
            RegisterEvents();
        }

        public static HUDActivitiesViewController Create()
        {
            return new HUDActivitiesViewController();
        }

        private void RegisterEvents()
        {
            _hudView.OnTreadmillButtonClickedEvent          += OnTreadmillButtonClicked;
            _hudView.OnJumpRopeButtonClickedEvent           += OnJumpRopeButtonClicked;
            _hudView.OnDummbelsButtonClickedEvent           += OnDummbelsButtonClicked;
            _hudView.OnBoxingButtonClickedEvent             += OnBoxingButtonClicked;

            _hudView.OnTreadmillUpgradeButtonClickedEvent   += OnTreadmillUpgradeButtonClicked;
            _hudView.OnJumpRopeUpgradeButtonClickedEvent    += OnJumpRopeUpgradeButtonClicked;
            _hudView.OnDummbelsUpgradeButtonClickedEvent    += OnDummbelsUpgradeButtonClicked;
            _hudView.OnBoxingUpgradeButtonClickedEvent      += OnBoxingUpgradeButtonClicked;

            // Besides the eight presenter events, the controller listens for ActivitiesUpdated on
            // the engine event manager; UnregisterEvents removes all nine subscriptions.
            GameEngine.Instance.EventManager.AddListener<GameEvents.ActivitiesUpdated>(OnActivitiesChanged);
        }

        private void UnregisterEvents()
        {
            _hudView.OnTreadmillButtonClickedEvent          -= OnTreadmillButtonClicked;
            _hudView.OnJumpRopeButtonClickedEvent           -= OnJumpRopeButtonClicked;
            _hudView.OnDummbelsButtonClickedEvent           -= OnDummbelsButtonClicked;
            _hudView.OnBoxingButtonClickedEvent             -= OnBoxingButtonClicked;

            _hudView.OnTreadmillUpgradeButtonClickedEvent   -= OnTreadmillUpgradeButtonClicked;
            _hudView.OnJumpRopeUpgradeButtonClickedEvent    -= OnJumpRopeUpgradeButtonClicked;
            _hudView.OnDummbelsUpgradeButtonClickedEvent    -= OnDummbelsUpgradeButtonClicked;
            _hudView.OnBoxingUpgradeButtonClickedEvent      -= OnBoxingUpgradeButtonClicked;

            GameEngine.Instance.EventManager.RemoveListener<GameEvents.ActivitiesUpdated>(OnActivitiesChanged);
        }

        /// <summary>
        /// Only drops the subscriptions. The base HideWithoutTransition calls this, while the base
        /// Hide does not.
        /// </summary>
        public override void Uninitialize()
        {
            UnregisterEvents();
        }

        /// <summary>
        /// Each of the four activity handlers first raises ResetGameStateHUDTimes, then looks up
        /// its activity by item id and passes it to OnActivityButtonClicked. The upgrade handlers
        /// further down do not raise that event.
        /// </summary>
        private void OnTreadmillButtonClicked(object sender, System.EventArgs args)
        {
            GameEngine.Instance.EventManager.Raise(new GameEvents.ResetGameStateHUDTimes());
            ActivityDataModel activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_treadmill");
            OnActivityButtonClicked(activityData);
        }

        private void OnJumpRopeButtonClicked(object sender, System.EventArgs args)
        {
            GameEngine.Instance.EventManager.Raise(new GameEvents.ResetGameStateHUDTimes());
            ActivityDataModel activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_jump_rope");
            OnActivityButtonClicked(activityData);
        }

        private void OnBoxingButtonClicked(object sender, System.EventArgs args)
        {
            GameEngine.Instance.EventManager.Raise(new GameEvents.ResetGameStateHUDTimes());
            ActivityDataModel activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_boxing");
            OnActivityButtonClicked(activityData);
        }

        private void OnDummbelsButtonClicked(object sender, System.EventArgs args)
        {
            GameEngine.Instance.EventManager.Raise(new GameEvents.ResetGameStateHUDTimes());
            ActivityDataModel activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_dumbbells");
            OnActivityButtonClicked(activityData);
        }

        /// <summary>
        /// A level above zero means the activity is owned; level 0 (the level is a uint, so it
        /// cannot go lower) routes to the unlock popup. Example: jump rope at level 0 opens the
        /// unlock popup, while at level 1 it starts the jump rope game state.
        /// </summary>
        private void OnActivityButtonClicked(ActivityDataModel activityData)
        {
            if (ActivityManager.Instance.GetActivityLevel(activityData.ItemId) > 0)
            {
                ChangeActivity(activityData);
            }
            else
            {
                UnlockActivity(activityData);
            }
        }

        private void ChangeActivity(ActivityDataModel activityData)
        {
            // Stamina is checked before food, so when both are under their limits only the tired
            // reaction and the stamina bar effect play. Example: with StaminaLimit 20 and stamina
            // at 15, the player sits tired and no activity starts, whatever the food value is.
            if (StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.STAMINA) < statLimitsModel.GetProperty<float>("StaminaLimit")) {
                Player.Instance.PlayReaction (AnimationConstants.Reaction.SitTired, true);
                GUIManager.Instance.HUDStatsBarsViewController.TwerkEffect (Resource.ResourceType.STAMINA, -1f);
            } else if (StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.FOOD) < statLimitsModel.GetProperty<float>("FoodLimit")) {
                Player.Instance.PlayReaction (AnimationConstants.Reaction.Hungry, false);
                GUIManager.Instance.HUDStatsBarsViewController.TwerkEffect (Resource.ResourceType.FOOD, -1f);
			} else {
                // stop current reaction
                if (Player.Instance.IsPlayingReaction()) {
                    Player.Instance.StopCurrentReaction ();
                }
                // CurrentActivity is assigned before the state is built because the next line
                // reads both the activity and its GameStateClassType back from ActivityManager.
                ActivityManager.Instance.CurrentActivity = activityData;
                // Builds the game state by reflection, passing the activity as the only
                // constructor argument, so the state type needs a matching constructor; the
                // as-cast yields null if the created object is not a GameState.
                GameStateManager.GameState state = Activator.CreateInstance(ActivityManager.Instance.CurrentActivity.GameStateClassType, ActivityManager.Instance.CurrentActivity) as GameStateManager.GameState;
                GameStateManager.Instance.ChangeGameState (state);
            }
        }

        /// <summary>
        /// Runs when the unlock popup's buy button is pressed, and again from the no-coins popup's
        /// skip video button. A price equal to the balance counts as affordable: a price of 500
        /// coins against a balance of 500 goes on to the purchase.
        /// </summary>
        private void OnUnlockActivityButtonClicked(ActivityDataModel activityData)
        {
            PopupUnlockActivityViewController.PopupUnlockActivityView.BuyButton.ButtonClicked -= (sender, e) =>
                OnUnlockActivityButtonClicked(activityData);

            uint coins = activityData.Coins;

            if (coins <= InventoryManager.Instance.Coins)
            {
                // The progress window stays up until the asynchronous purchase callback hides it,
                // which happens on both success and failure.
                GUIManager.Instance.ShowProgressWindow(GUIManager.ProgressType.AddToInventory);
                activityData.Purchase((success, errorMessage) => {
                    GUIManager.Instance.HideProgressWindow();
                    if (success)
                    {
                        // A successful unlock reports level 1 for this activity. ActiveButtons and
                        // Show then redraw the HUD, so the locked button becomes active and an
                        // upgrade button appears if level 1 is below MaxActivityLevel.
                        GameEngine.Instance.EventManager.Raise(new GameEvents.ActivityLevel { ItemId = activityData.ItemId, Level = 1});
                        // - Active / Lock State Button
                        // - Update to Upgrade Button
                        ActiveButtons();
                        Show();
                    }
                    else
                    {
                        // On failure a localized generic purchase error is shown and the HUD is
                        // not refreshed.
                        GUIManager.Instance.ShowError(false, LocalizationManager.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
                    }
                });
            }
            else
            {
                // Hands the price to the no-coins popup, then attaches a skip video handler that
                // re-enters this method with the same activity, so the unlock is retried after
                // that button is pressed.
                PopupNoCoinsViewController.Init(coins);
                PopupNoCoinsViewController.ShowView();
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked -= (sender, e) => {
                    OnUnlockActivityButtonClicked(activityData);
                };

                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked += (sender, e) =>
                {
                    OnUnlockActivityButtonClicked(activityData);
                };
            }
        }

        // ControlActivityButton - Upgrade
        private void OnTreadmillUpgradeButtonClicked(object sender, System.EventArgs args)
        {
            // Each upgrade handler looks up its activity by item id and goes straight to
            // UpgradeActivity, without the HUD time reset the activity handlers raise.
            ActivityDataModel activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_treadmill");
            UpgradeActivity(activityData);
        }

        private void OnJumpRopeUpgradeButtonClicked(object sender, System.EventArgs args)
        {
            ActivityDataModel activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_jump_rope");
            UpgradeActivity(activityData);
        }

        private void OnBoxingUpgradeButtonClicked(object sender, System.EventArgs args)
        {
            ActivityDataModel activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_boxing");
            UpgradeActivity(activityData);
        }

        private void OnDummbelsUpgradeButtonClicked(object sender, System.EventArgs args)
        {
            ActivityDataModel activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_dumbbells");
            UpgradeActivity(activityData);
        }

        private void UnlockActivity(ActivityDataModel activityData)
        {
            // Fills the shared unlock popup with this activity before showing it; the buy handler
            // attached next carries the same activity into OnUnlockActivityButtonClicked.
            PopupUnlockActivityViewController.SetProp(activityData);
            PopupUnlockActivityViewController.ShowView();

            PopupUnlockActivityViewController.PopupUnlockActivityView.BuyButton.ButtonClicked += (s, e) => {
                OnUnlockActivityButtonClicked(activityData);
            };
        }

        private void UpgradeActivity(ActivityDataModel activityData)
        {
            uint level = ActivityManager.Instance.GetActivityLevel(activityData.ItemId);
            // The upgrade offered is the prop for the next level: an activity at level 2 shows and
            // sells the level 3 prop data.
            PropDataModel propData = activityData.GetPropData(level + 1);

            PopupUpgradePropViewController.SetActivity(activityData, propData);
            PopupUpgradePropViewController.ShowView () ;

            // The handler captures both the activity and the next-level prop, so the purchase uses
            // the values shown when the popup opened.
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked += (s, e) => {
                OnUpgradeActivityButtonClicked(activityData, propData);
            };
        }

        private void OnUpgradeActivityButtonClicked(ActivityDataModel activityData, PropDataModel propDataModel)
        {
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked -= (s, e) => {
                OnUpgradeActivityButtonClicked(activityData, propDataModel);
            };

            // - Prop View Now Containt the CPL Discount
            uint coins = ActivityManager.Instance.GetCoinsActivityCPL(activityData.ItemId, propDataModel);

            // The price compared here comes from GetCoinsActivityCPL for this activity and prop,
            // and the same value is passed to the no-coins popup on the short-of-coins path.
            if (coins <= InventoryManager.Instance.Coins)
            {
                GUIManager.Instance.ShowProgressWindow(GUIManager.ProgressType.AddToInventory);

                // PurchaseDiscounted takes a description string and a result callback; the
                // callback hides the progress window before it checks the outcome.
                propDataModel.PurchaseDiscounted("CPL Discount Purchase", (success, errorMessage) => {
                    GUIManager.Instance.HideProgressWindow();
                    if (success)
                    {
                        // Reports the prop's own Level as the new activity level, so an upgrade
                        // from level 2 raises ActivityLevel with Level 3.
                        GameEngine.Instance.EventManager.Raise(new GameEvents.ActivityLevel { ItemId = propDataModel.ItemId, Level = propDataModel.Level});
                        // - Update to Upgrade Button
                        ActiveButtons();
                        Show();
                    }
                    else
                    {
                        GUIManager.Instance.ShowError(false, LocalizationManager.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
                    }
                });
            }
            else
            {
                // As on the unlock path, the no-coins popup receives the price, and its skip video
                // handler retries this upgrade with the same activity and prop.
                PopupNoCoinsViewController.Init(coins);
                PopupNoCoinsViewController.ShowView();
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked -= (sender, e) =>
                {
                    OnUpgradeActivityButtonClicked(activityData, propDataModel);
                };

                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked += (sender, e) =>
                {
                    OnUpgradeActivityButtonClicked(activityData, propDataModel);
                };
            }
        }

        private void OnActivitiesChanged(GameEvents.ActivitiesUpdated au)
        {
            // Show in the base class activates the view, so this guard keeps an ActivitiesUpdated
            // event from opening a hidden HUD; the refresh only runs while the HUD is visible.
            if (HudView.gameObject.activeSelf)
            {
                ActiveButtons ();
                Show ();
            }
        }

        /// <summary>
        /// For each of the four activities, the main button flag comes from Purchased(). Only for a
        /// purchased activity is the upgrade flag recomputed as level below MaxActivityLevel; for
        /// an unpurchased one it keeps its previous value. Example: with MaxActivityLevel 3, a
        /// purchased activity at level 2 gets an upgrade button and one at level 3 does not.
        /// </summary>
        public void ActiveButtons()
        {
            ActivityDataModel activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_jump_rope");
            uint level = ActivityManager.Instance.GetActivityLevel(activityData.ItemId);
            _hudView.IsJumpRopeActivate = activityData.Purchased();
            if (_hudView.IsJumpRopeActivate) {
                _hudView.IsJumpRopeUpgradeActivate = level < ActivityManager.Instance.MaxActivityLevel;
            }

            activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_dumbbells");
            level = ActivityManager.Instance.GetActivityLevel(activityData.ItemId);
            _hudView.IsDummblesActivate = activityData.Purchased();
            if (_hudView.IsDummblesActivate) {
                _hudView.IsDumbellsUpgradeActivate = level < ActivityManager.Instance.MaxActivityLevel;
            }

            activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_boxing");
            level = ActivityManager.Instance.GetActivityLevel(activityData.ItemId);
            _hudView.IsBoxingActivate = activityData.Purchased();
            if (_hudView.IsBoxingActivate) {
                _hudView.IsBoxingUpgradeActivate = level < ActivityManager.Instance.MaxActivityLevel;
            }

            activityData = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_treadmill");
            level = ActivityManager.Instance.GetActivityLevel(activityData.ItemId);
            _hudView.IsTreadmillActivate = activityData.Purchased();
            if (_hudView.IsTreadmillActivate) {
                _hudView.IsTreadmillUpgradeActivate = level < ActivityManager.Instance.MaxActivityLevel;
            }
        }

        public void PlayAnimation(bool show)
        {
            _hudView.PlayAnimation(show);
        }

        /// <summary>
        /// Only JumpRopeButton maps to an object here, namely the unlocked jump rope button; every
        /// other type returns null, as in the base class.
        /// </summary>
        public override UnityEngine.GameObject GetButtonElement(UIButtonType type)
        {
            switch (type)
            {
            case UIButtonType.JumpRopeButton:
                return _hudView.JumpRopeButtonUnlocked.Button.gameObject;
            }
            return null;
        }

        public bool HasPopupsShown()
        {
            // True when any one of the three shared popups is currently shown.
            return PopupUnlockActivityViewController.IsShown || PopupUpgradePropViewController.IsShown || PopupNoCoinsViewController.IsShown;
        }

        /// <summary>
        /// Each popup is hidden only if it is shown, so popups that are already closed get no
        /// HideView call.
        /// </summary>
        public void HidePopups()
        {
            if (PopupUnlockActivityViewController.IsShown)
            {
                PopupUnlockActivityViewController.HideView();
            }
            if (PopupUpgradePropViewController.IsShown)
            {
                PopupUpgradePropViewController.HideView();
            }
            if (PopupNoCoinsViewController.IsShown)
            {
                PopupNoCoinsViewController.HideView();
            }
        }
    }
}

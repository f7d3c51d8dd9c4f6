/*
 * Caches each activity button's prefab caption once, relays the eight button clicks to this
 * presenter's own events, and on every Show rewrites the captions and upgrade button visibility
 * from the flags. InitButtons must run before the first Show, since Show formats the cached names,
 * and must run only once, since each call adds another relay and one click would then raise its
 * event twice.
 */
using System;

namespace UI.Presenters
{
	/// <summary>
	/// The gym's activity buttons. Each activity has one button (its caption says when it is
	/// locked) and an upgrade button shown only while the activity is unlocked and can be upgraded.
	/// The controller sets the Is*Activate flags; Show applies them.
	/// </summary>
	public class HUDActivitiesViewPresenter : BaseViewPresenter
	{
		public ButtonViewPresenter TreadmillButtonUnlocked;
		public ButtonViewPresenter JumpRopeButtonUnlocked;
		public ButtonViewPresenter BoxingButtonUnlocked;
		public ButtonViewPresenter DummbelsButtonUnlocked;

		public ButtonViewPresenter TreadmillUpgradeButton;
		public ButtonViewPresenter JumpRopeUpgradeButton;
		public ButtonViewPresenter BoxingUpgradeButton;
		public ButtonViewPresenter DummbelsUpgradeButton;

		public bool IsTreadmillActivate;
		public bool IsJumpRopeActivate;
		public bool IsBoxingActivate;
		public bool IsDummblesActivate;

		public bool IsTreadmillUpgradeActivate;
		public bool IsJumpRopeUpgradeActivate;
		public bool IsBoxingUpgradeActivate;
		public bool IsDumbellsUpgradeActivate;

		public event EventHandler OnTreadmillButtonClickedEvent;
		public event EventHandler OnJumpRopeButtonClickedEvent;
		public event EventHandler OnBoxingButtonClickedEvent;
		public event EventHandler OnDummbelsButtonClickedEvent;

		public event EventHandler OnTreadmillUpgradeButtonClickedEvent;
		public event EventHandler OnJumpRopeUpgradeButtonClickedEvent;
		public event EventHandler OnBoxingUpgradeButtonClickedEvent;
		public event EventHandler OnDummbelsUpgradeButtonClickedEvent;

		private string _treadmillName;
		private string _jumpRopeName;
		private string _boxingName;
		private string _dumbbellsName;

		public void InitButtons()
		{
			// Captions are read before any SetActivity call overwrites them; read later, a locked
			// caption would be wrapped in the locked format a second time.
			_treadmillName = TreadmillButtonUnlocked.Label.text;
			_jumpRopeName = JumpRopeButtonUnlocked.Label.text;
			_boxingName = BoxingButtonUnlocked.Label.text;
			_dumbbellsName = DummbelsButtonUnlocked.Label.text;

			// Each relay reads the event field when the click happens, so handlers added after
			// InitButtons are still reached.
			TreadmillButtonUnlocked.ButtonClicked += (s, e) => Raise(OnTreadmillButtonClickedEvent);
			JumpRopeButtonUnlocked.ButtonClicked += (s, e) => Raise(OnJumpRopeButtonClickedEvent);
			BoxingButtonUnlocked.ButtonClicked += (s, e) => Raise(OnBoxingButtonClickedEvent);
			DummbelsButtonUnlocked.ButtonClicked += (s, e) => Raise(OnDummbelsButtonClickedEvent);

			TreadmillUpgradeButton.ButtonClicked += (s, e) => Raise(OnTreadmillUpgradeButtonClickedEvent);
			JumpRopeUpgradeButton.ButtonClicked += (s, e) => Raise(OnJumpRopeUpgradeButtonClickedEvent);
			BoxingUpgradeButton.ButtonClicked += (s, e) => Raise(OnBoxingUpgradeButtonClickedEvent);
			DummbelsUpgradeButton.ButtonClicked += (s, e) => Raise(OnDummbelsUpgradeButtonClickedEvent);
		}

		public override void Show(Action endAnimationCallback = null)
		{
			// The flags are read only here, so a change by the controller shows only on the next
			// Show.
			SetActivity(TreadmillButtonUnlocked, _treadmillName, IsTreadmillActivate, TreadmillUpgradeButton, IsTreadmillUpgradeActivate);
			SetActivity(JumpRopeButtonUnlocked, _jumpRopeName, IsJumpRopeActivate, JumpRopeUpgradeButton, IsJumpRopeUpgradeActivate);
			SetActivity(BoxingButtonUnlocked, _boxingName, IsBoxingActivate, BoxingUpgradeButton, IsBoxingUpgradeActivate);
			SetActivity(DummbelsButtonUnlocked, _dumbbellsName, IsDummblesActivate, DummbelsUpgradeButton, IsDumbellsUpgradeActivate);
			base.Show(endAnimationCallback);
		}

		/// <summary>
		/// Showing reapplies all flags; hiding uses the base delayed hide with no callback.
		/// </summary>
		public void PlayAnimation(bool show)
		{
			if (show)
			{
				Show();
			}
			else
			{
				Hide();
			}
		}

		private void SetActivity(ButtonViewPresenter button, string name, bool unlocked, ButtonViewPresenter upgradeButton, bool upgradable)
		{
			// An unlocked activity shows its cached name unchanged; a locked one passes the name
			// as argument 0 to the localized locked format.
			button.Label.text = unlocked ? name : string.Format(LocalizationManager.Instance.GetLocalizedEntry("$hud.activity.locked.text"), name);
			// Both flags must be true: a locked activity hides its upgrade button even when it is
			// marked upgradable.
			upgradeButton.gameObject.SetActive(unlocked && upgradable);
		}

		private void Raise(EventHandler handler)
		{
			// With no subscriber the click is dropped.
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}

/*
 * Holds the Resources-relative paths, without extension, of the UI prefabs; popup controllers pass
 * one to their base constructor, as the unlock activity controller does with
 * KPopupUnlockActivityView. These are constants, so their values are compiled into the code that
 * uses them.
 */
namespace UI
{
	/// <summary>
	/// Resources paths of the UI prefabs (src/Resources/&lt;path&gt;.prefab).
	/// </summary>
	public static class UIPaths
	{
		/// <summary>
		/// HUD prefabs sit directly in the UI folder.
		/// </summary>
		public const string KHUDActivitiesView = "UI/HUDActivitiesView";
		public const string KHUDTreadmillView = "UI/HUDTreadmillView";
		public const string KHUDJumpRopeView = "UI/HUDJumpRopeView";
		public const string KHUDYogaView = "UI/HUDYogaView";
		public const string KHUDBoxingView = "UI/HUDBoxingView";
		public const string KHUDDumbbellsView = "UI/HUDDumbbellsView";
		public const string KHUDSplashScreenView = "UI/HUDSplashScreenView";
		public const string KHUDStatsBarsView = "UI/HUDStatsBarsView";
		public const string KHUDGameStatesView = "UI/HUDGameStatesView";
		public const string KHUDConfigSocialView = "UI/HUDConfigSocialView";
		public const string KHUDSelfieView = "UI/HUDSelfieView";

		/// <summary>
		/// Popup prefabs sit in UI/Popups; each string must match the prefab's path under Resources
		/// exactly, or Resources.Load returns null.
		/// </summary>
		public const string KPopupAlertView = "UI/Popups/PopupAlertView";
		public const string KPopupProgressView = "UI/Popups/PopupProgressView";
		public const string KPopupCountdownView = "UI/Popups/PopupCountdownView";
		public const string KPopupRewardActivityView = "UI/Popups/PopupRewardActivityView";
		public const string KPopupNoCoinsView = "UI/Popups/PopupNoCoinsView";
		public const string KPopupUnlockActivityView = "UI/Popups/PopupUnlockActivityView";
		public const string KPopupUpgradePropView = "UI/Popups/PopupUpgradePropView";
		public const string KPopupFreeGiftView = "UI/Popups/PopupFreeGiftView";
		public const string KPopupRealLifeExerciseView = "UI/Popups/PopupRealLifeExerciseView";
		public const string KPopupRateUsView = "UI/Popups/PopupRateUsView";
		public const string KPopupChallengesView = "UI/Popups/PopupChallengesView";
		public const string KPopupSettingsView = "UI/Popups/PopupSettingsView";
		public const string KPopupInventoryView = "UI/Popups/PopupInventoryView";
		public const string KPopupShopView = "UI/Popups/PopupShopView";
		/// <summary>
		/// The shop item is not a popup, so its prefab sits beside the HUDs.
		/// </summary>
		public const string KShopItemView = "UI/ShopItemView";
	}
}

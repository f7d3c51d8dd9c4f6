/*
 * Plain data classes used as event payloads passed to EventManager.Raise. They have public fields
 * and no behaviour, and the classes with no fields carry nothing but their type. Some classes
 * carry data (level, weight, activity stats, purchase details) and are filled in by whoever raises
 * them. GameEngine raises ShareMedia and GameStateActivity raises ActivityBegins and ActivityEnds.
 * None of them inherits from GameEvent, so each payload is told apart by its own class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameEvents
{
	/// <summary>
	/// Empty class that none of the payload classes in this namespace derive from.
	/// </summary>
	public class GameEvent
	{
	}

	public class ResourcesEvent
	{
		public Resource.ResourceType ResourceType;
		public uint CurrentValue;
		public float Amount;
		public bool HasAnimation;
		public bool Bought;
		public string Source;
	}

	public class ChangeNewState
	{
		public GameStateManager.GameState newState;
	}

	/// <summary>
	/// Price is a double, unlike the float and uint amounts in the other events.
	/// </summary>
	public class ShopItemBougth
	{
		public string ItemId;
		public string DisplayName;
		public string Type;
		public string Currency;
		public double Price;
	}

	public class ShopCartPurchase
	{
		public List<string> ItemIds;
		public double Price;
	}

	public class BedBought
	{
	}

	public class ShopTabWardrobeChanged
	{
	}

	public class ResetHUDTimes
	{
	}

	public class ResetGameStateHUDTimes
	{
	}

	public class GiftGlowing
	{
		public bool IsShow;
	}

	public class LevelUpEvent
	{
		public uint Level;
		/// <summary>
		/// Carries the model for the new level next to its number, so a handler can use it without
		/// looking it up.
		/// </summary>
		public PlayerLevelDataModel LevelInfo;
	}

	public class XPUpdateEvent
	{
		public float Delay;
	}

	public class WeightUpdateEvent
	{
		public float Weight;
		public float LbsLost;
		public float Delay;
	}

	public class SceneLoadedEvent
	{
	}

	public class FoodEaten
	{
		public Transform MouthTransform;
		public List<GameObject> FoodItems;
	}

	public class PowerupConsumed
	{
		public Transform MouthTransform;
		public List<GameObject> PowerupItems;
	}

	public class PowerupTemporaryConsumed
	{
	}

	public class ReadyToNextItem
	{
	}

	public class PopupStatsActive
	{
		public bool Active;
	}

	/// <summary>
	/// GameEngine.ShareText and ShareImage split a "method,flag" string and fill only Success and
	/// Method. Success is true only when the second field is exactly "true", and the three Content
	/// fields stay null.
	/// </summary>
	public class ShareMedia
	{
		public bool Success;
		public string Method;
		public string ContentName;
		public string ContentType;
		public string ContentId;
	}

	public class ShopShown
	{
	}

	public class ShopClosed
	{
	}

	public class SelfieClosed
	{
	}

	public class ChallengeComplete
	{
		public Challenge.InProgress ChallengeInfo;
	}

	public class SleepTimeUpdate
	{
		public float DeltaTime;
	}

	public class BoxingPunchUpdate
	{
		public int Quantity;
	}

	public class BoxingStreakUpdate
	{
		public int Quantity;
	}

	public class RopeSkipped
	{
		public int Quantity;
	}

	public class DumbbelsRepMade
	{
		public int Quantity;
	}

	public class IncentiveGiftUpdate
	{
		public int Quantity;
	}

	public class RunDepleteStaminaWithoutFailing
	{
		public float stamina;
	}

	public class RunTime
	{
		public float Quantity;
	}

	public class DistanceWalked
	{
		public float Quantity;
	}

	public class ChallengesEvaluated
	{
	}

	public class YogaFinished
	{
		public int TimesFallen;
		public float StaminaRecovered;
	}

	public class MusicState
	{
		public bool Enabled;
	}

	public class AudioState
	{
		public bool Enabled;
	}

	public class RateUsEvent
	{
		public bool Rated;
	}

	public class GiftClaimed
	{
	}

	public class ActivitiesUpdated
	{
	}

	/// <summary>
	/// GameStateActivity.Begin fills this with the stat values read when the activity begins, so
	/// they can be compared with the matching ActivityEnds values.
	/// </summary>
	public class ActivityBegins
	{
		public string ItemId;
		public float Stamina;
		public float Fat;
		public float Muscle;
		public float Thin;
		public float XP;
		public int PlayerLevel;
		public int ActivityLevel;
	}

	public class ActivityEnds
	{
		public string ItemId;
		public float Stamina;
		public float Fat;
		public float Muscle;
		public float Thin;
		public float XP;
		public int PlayerLevel;
		/// <summary>
		/// Score and Perfect are nullable so a handler can tell a value that was never set.
		/// GameStateActivity.End sets Perfect and leaves Score null.
		/// </summary>
		public double? Score;
		public bool? Perfect;
	}

	public class ActivityLevel
	{
		public string ItemId;
		public uint Level;
	}

	public class ItemsUnlocked
	{
		public List<string> ItemIds;
	}

	public class PlayerCreated
	{
	}

	public class LanguageChanged
	{
	}

	public class MetricSystemChanged
	{
	}

	public class PopupChallengesClosed
	{
	}

	public class FitnessStatChanged
	{
		public string Name;
		public StatDataModel.EnumStatsType Type;
	}

	public class StatsScreenShotFinished
	{
	}

	public class ShowHideGameStatesEvent
	{
	}

	public class GymButtonEvent
	{
	}

	public class KitchenButtonEvent
	{
	}

	public class SleepButtonEvent
	{
	}

	public class InventoryFoodButtonEvent
	{
	}

	public class ShopItemInfoEvent
	{
	}

	public class JumpRopeButtonEvent
	{
	}
}

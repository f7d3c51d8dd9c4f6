using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One challenge rule, encoded "attribute:target" with the attribute's number, e.g. "6:100" (skip
/// the rope 100 times). It passes once the attribute's value reaches the target.
/// </summary>
public class Rule
{
	/// <summary>
	/// The numbers are those of the challenge data and of the saved progress.
	/// </summary>
	public enum EAttribute
	{
		none = -1,
		coins = 0,
		XPLevel = 1,
		weightLost = 2,
		healthyEating = 3,
		foodEaten = 4,
		sleepTime = 5,
		ropeSkipped = 6,
		dumbbellReps = 7,
		boxingPunches = 8,
		boxingStreaks = 9,
		incentiveGifts = 10,
		runDistance = 11,
		runDepleteStaminaWithouFailing = 12,
		treadmillLevel = 13,
		jumpRopeLevel = 14,
		boxingLevel = 15,
		dumbbellsLevel = 16,
	}

	private static readonly Dictionary<EAttribute, Type> activities = new Dictionary<EAttribute, Type>
	{
		{ EAttribute.runDistance, typeof(GameStateTreadmill) },
		{ EAttribute.runDepleteStaminaWithouFailing, typeof(GameStateTreadmill) },
		{ EAttribute.treadmillLevel, typeof(GameStateTreadmill) },
		{ EAttribute.ropeSkipped, typeof(GameStateJumpRope) },
		{ EAttribute.jumpRopeLevel, typeof(GameStateJumpRope) },
		{ EAttribute.boxingPunches, typeof(GameStateBoxing) },
		{ EAttribute.boxingStreaks, typeof(GameStateBoxing) },
		{ EAttribute.boxingLevel, typeof(GameStateBoxing) },
		{ EAttribute.dumbbellReps, typeof(GameStateDumbbells) },
		{ EAttribute.dumbbellsLevel, typeof(GameStateDumbbells) },
	};

	private static readonly Dictionary<Type, EAttribute> levels = new Dictionary<Type, EAttribute>
	{
		{ typeof(GameStateTreadmill), EAttribute.treadmillLevel },
		{ typeof(GameStateJumpRope), EAttribute.jumpRopeLevel },
		{ typeof(GameStateBoxing), EAttribute.boxingLevel },
		{ typeof(GameStateDumbbells), EAttribute.dumbbellsLevel },
	};

	public Rule(string ruleEncoded)
	{
		string[] parts = ruleEncoded.Split(':');
		Attribute = (EAttribute)int.Parse(parts[0], CultureInfo.InvariantCulture);
		Value = float.Parse(parts[1], CultureInfo.InvariantCulture);
	}

	public EAttribute Attribute { get; private set; }

	public float Value { get; set; }

	public bool Evaluate(float value)
	{
		return value >= Value;
	}

	/// <summary>
	/// The level attribute of an activity, given the activity's ItemId or one of its props'; none
	/// for anything else.
	/// </summary>
	public static EAttribute GetAttributeByName(string name)
	{
		ActivityManager manager = MonoBehaviourSingleton<ActivityManager>.Instance;
		PropDataModel prop = manager.GetProp(name);
		ActivityDataModel activity = manager.GetActivity(prop != null ? prop.ActivityId : name);
		EAttribute attribute;
		return activity != null && levels.TryGetValue(activity.GameStateClassType, out attribute) ? attribute : EAttribute.none;
	}

	/// <summary>
	/// The ItemId of the gym activity the attribute needs; null when it needs none.
	/// </summary>
	public static string GetNameByAttribute(EAttribute attribute)
	{
		Type state;
		if (!activities.TryGetValue(attribute, out state))
		{
			return null;
		}
		ActivityDataModel activity = MonoBehaviourSingleton<ActivityManager>.Instance.FilteredActivityForGameState("GameStateGym").Find(a => a.GameStateClassType == state);
		return activity != null ? activity.ItemId : null;
	}
}

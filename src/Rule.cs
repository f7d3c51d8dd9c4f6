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

	private const string Treadmill = "com.fitthefat2.activity_treadmill";
	private const string JumpRope = "com.fitthefat2.activity_jump_rope";
	private const string Boxing = "com.fitthefat2.activity_boxing";
	private const string Dumbbells = "com.fitthefat2.activity_dumbbells";

	private static readonly Dictionary<EAttribute, string> activities = new Dictionary<EAttribute, string>
	{
		{ EAttribute.runDistance, Treadmill },
		{ EAttribute.runDepleteStaminaWithouFailing, Treadmill },
		{ EAttribute.treadmillLevel, Treadmill },
		{ EAttribute.ropeSkipped, JumpRope },
		{ EAttribute.jumpRopeLevel, JumpRope },
		{ EAttribute.boxingPunches, Boxing },
		{ EAttribute.boxingStreaks, Boxing },
		{ EAttribute.boxingLevel, Boxing },
		{ EAttribute.dumbbellReps, Dumbbells },
		{ EAttribute.dumbbellsLevel, Dumbbells },
	};

	private static readonly Dictionary<string, EAttribute> levels = new Dictionary<string, EAttribute>
	{
		{ Treadmill, EAttribute.treadmillLevel },
		{ JumpRope, EAttribute.jumpRopeLevel },
		{ Boxing, EAttribute.boxingLevel },
		{ Dumbbells, EAttribute.dumbbellsLevel },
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
		PropDataModel prop = MonoBehaviourSingleton<ActivityManager>.Instance.GetProp(name);
		EAttribute attribute;
		return levels.TryGetValue(prop != null ? prop.ActivityId : name, out attribute) ? attribute : EAttribute.none;
	}

	/// <summary>
	/// The ItemId of the activity the attribute needs; null when it needs none.
	/// </summary>
	public static string GetNameByAttribute(EAttribute attribute)
	{
		string name;
		return activities.TryGetValue(attribute, out name) ? name : null;
	}
}

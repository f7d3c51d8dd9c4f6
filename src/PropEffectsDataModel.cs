/*
 * Model of one prop effect: a level, a tag, a range test and Stats, a flat list of stat ids
 * alternating with formula strings. CheckAndApplyEffects applies the effect only when
 * CheckEffectsApply passes. ApplyEffects evaluates each formula and consumes the result from the
 * matching StatsManager stat.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab.Json;
using BeldaVel;
using Utils;

public class PropEffectsDataModel : BaseDataModel {
	List<string> stats;

	public int Level {
		get { return GetProperty<int>();}
		private set { SetProperty(value); }
	}

	public List<string> Stats {
		get {
			if (stats == null) {
				stats = GetList<string>("Stats");
			}
			return stats;
		}
	}

	public float LowRange {
		get { return GetProperty(0f);}
		private set { SetProperty(value); }
	}

	public float HighRange {
		get { return GetProperty(0f);}
		private set { SetProperty(value); }
	}

	public bool InsideRange {
        get { return GetProperty(true); }
        private set { SetProperty(value); }
    }

	public string Tag {
		get { return GetProperty<string>();}
		private set { SetProperty(value); }
	}
	
	public PropEffectsDataModel() : base() {}

	public PropEffectsDataModel(string data) : base(data) {
	}

	public PropEffectsDataModel(JsonObject data) : base(data) {
	}

	public bool CheckAndApplyEffects(float value, float multiplier = 1f) {
        if (CheckEffectsApply(value)) {
            ApplyEffects(multiplier);
            return true;
        }

		return false;
    }

    public void ApplyEffects(float multiplier = 1f) {
		// Stats is read in pairs, id then formula. For example, ["fat","-5","energy","2"] touches
		// two stats, and an odd count reads past the end.
		for (int i = 0; i < Stats.Count; i+=2) {
			var statId = Stats[i].ToString();
			var formula = Stats[i+1].ToString();
			
			var stat = MonoBehaviourSingleton<StatsManager>.Instance.GetStat(statId);
			
			var newValue = (float)StringToFormula.Eval(formula);
			if (statId.Equals("fat"))
			{
				float newMultiplier = multiplier;
				// Only fat loss is doubled while the double-weight-loss time is positive or -1.
				// For example, a value of -5 with multiplier 1 is consumed with multiplier 2,
				// while gains keep the multiplier they were given.
				if ( newValue < 0 && 
					(MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeDoubleWeightLoss > 0 ||
                     MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeDoubleWeightLoss == -1))
				{
					newMultiplier *= 2f;
				}
				stat.Consume(newValue, newMultiplier);
			}
			else
			{
				stat.Consume(newValue, multiplier);
			}
		}
	}

	public bool CheckEffectsApply(float value) {
        // When InsideRange is false the test is inverted, so the effect applies only to values
        // outside the range.
        return value.Between (LowRange, HighRange) == InsideRange;
    }
}

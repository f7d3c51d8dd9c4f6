/*
 * Holds one tutorial entry read from JSON, with lazily built and cached views of its nested steps,
 * offset lists and granted stats. A tutorial can contain Steps, and each step is itself a
 * TutorialDataModel built from its JSON object and ordered by TutorialId. ApplyStats grants the
 * entry's rewards: coins go to PlayerManager, and every other name is consumed by the matching
 * stat in StatsManager.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;
using PlayFab.Json;
using Utils;

public class TutorialDataModel :  BaseDataModel {

	public enum EnumTutorialType
	{
		NONE,
		[FieldAlias("firstSession")]FirstSession,
		[FieldAlias("activity")]Activity,
		[FieldAlias("shop")]Shop,
		[FieldAlias("tutorialStep")]TutorialStep,
	}

	/// <summary>
	/// Built on first read and then cached; null here means not yet built, not absent.
	/// </summary>
	List<TutorialDataModel> _steps;
	List<string> _arrowOffset;
	List<string> _textOffset;
    
    List<string> stats;

	public bool IsTutorialStepsCompleted;

	public TutorialDataModel()
		: base()
	{
	}
	
	public TutorialDataModel(string data)
		: base(data)
	{
	}
	
	public TutorialDataModel(JsonObject data)
		: base(data)
	{
	}

	EnumTutorialType _eTutorial;

	public List<TutorialDataModel> Steps
	{
		get {
			if (_steps == null)
			{
				_steps = new List<TutorialDataModel>();
				JsonArray stepJson = GetProperty<JsonArray>("Steps");
				if (stepJson != null)
				{
					foreach (JsonObject step in stepJson)
					{
						TutorialDataModel newStep = new TutorialDataModel(step);
						_steps.Add(newStep);
					}
				}
				// Sorted ascending by TutorialId, so step order does not depend on the order of
				// the JSON array.
				_steps.Sort((t1,t2) => t1.TutorialId.CompareTo(t2.TutorialId));
				
			}
			return _steps;
		}
	}

	public int TutorialId
	{
		get { return GetProperty<int>(0); }
		private set { SetProperty(value); }
	}

	public string PrefabType
	{
		get { return GetProperty<string>(string.Empty); }
		private set { SetProperty(value); }
	}

	public string TutorialType
	{
		get { return GetProperty<string>(string.Empty); }
		private set { SetProperty(value); }
	}

	public string WidgetObject
	{
		get { return GetProperty<string>(string.Empty); }
		private set { SetProperty(value); }
	}

	public string ButtonType
	{
		get { return GetProperty<string>(string.Empty); }
		private set { SetProperty(value); }
	}

	public string EndEventCondition
	{
		get { return GetProperty<string>(string.Empty); }
		private set { SetProperty(value); }
	}

	public string Text
	{
		get { return GetProperty<string>(string.Empty); }
		private set { SetProperty(value); }
	}

	public bool HasArrow
	{
		get { return GetProperty<bool>(false); }
		private set { SetProperty(value); }
	}

    public bool HideBackgroundFade
    {
        get { return GetProperty<bool>(false); }
        private set { SetProperty(value); }
    }

	public float ArrowRotation
	{
		get { return GetProperty<float>(0f); }
		private set { SetProperty(value); }
	}

	public List<string> ArrowOffset
	{
		get {
			if (_arrowOffset == null)
			{
				_arrowOffset = new List<string>();
				JsonArray offsets = GetProperty<JsonArray>("ArrowOffset");
				if (offsets != null)
				{
					foreach (string offset in offsets)
					{
						_arrowOffset.Add(offset);
					}
				}
			}
			return _arrowOffset;
		}
	}

	public List<string> TextOffset
	{
		get {
			if (_textOffset == null)
			{
				_textOffset = new List<string>();
				JsonArray offsets = GetProperty<JsonArray>("TextOffset");
				if (offsets != null)
				{
					foreach (string offset in offsets)
					{
						_textOffset.Add(offset);
					}
				}
			}
			return _textOffset;
		}
	}

    public Vector2 ArrowOffsetPosition
    {
        get {
            if (ArrowOffset != null && ArrowOffset.Count > 0)
            {
                // Only the entries at index 1 and 3 are read, as invariant-culture numbers. A list
                // whose second and fourth entries are "12.5" and "-3" gives (12.5, -3).
                float x = Convert.ToSingle(ArrowOffset[1].ToString(), CultureInfo.InvariantCulture);
                float y = Convert.ToSingle(ArrowOffset[3].ToString(), CultureInfo.InvariantCulture);
                return new Vector2(x, y);
            }

            return Vector2.zero;
        }
    }

	public Vector2 TextOffsetPosition
	{
		get {
			if (TextOffset != null && TextOffset.Count > 0)
			{
                float x = Convert.ToSingle(TextOffset[1].ToString(), CultureInfo.InvariantCulture);
                float y = Convert.ToSingle(TextOffset[3].ToString(), CultureInfo.InvariantCulture);
                return new Vector2(x, y);
            }
            
            return Vector2.zero;
		}
	}

	/// <summary>
	/// Defaults to 1 rather than 0 when absent; StartDelay likewise defaults to 1.
	/// </summary>
	public int TooltipYPosition
	{
		get { return GetProperty<int>(1); }
		private set { SetProperty(value); }
	}
	
	public int TapContinueYPosition
	{
		get { return GetProperty<int>(0); }
		private set { SetProperty(value); }
	}

	public float StartDelay
	{
		get { return GetProperty<float>(1f); }
		private set { SetProperty(value); }
	}
    
    public bool NormalCamera
    {
        get { return GetProperty<bool>(false); }
        private set { SetProperty(value); }
    }

    public List<string> Stats
    {
        // Read from the Stats list once and cached on first access.
        get { return stats ?? (stats = GetList<string>("Stats")); }
    }

	public EnumTutorialType ETutorialType
	{
		get
		{
			// NONE is also the unresolved marker, so an unmatched TutorialType is parsed again on
			// each read.
			if (_eTutorial == EnumTutorialType.NONE)
				_eTutorial = Utils.EnumUtils.ToEnum<EnumTutorialType>(TutorialType);
			return _eTutorial;
		}
	}

	public bool IsStep
	{
		get { return ETutorialType == EnumTutorialType.TutorialStep; }
	}

    public void ApplyStats(float multiplier = 1f)
    {
        // Stats is a flat list of name and formula pairs, read two entries at a time.
        for (int i = 0; i < Stats.Count; i += 2)
        {
            var name = Stats[i].ToString();
            var formulaStr = Stats[i + 1].ToString();
            var amount = (float)StringToFormula.Eval(formulaStr);

			// Coins ignore the multiplier and are truncated to int, so a formula giving 5.7 grants
			// 5 coins. Any other name goes to StatsManager.GetStat, which matches
			// case-insensitively and only among initialized stats.
			if (name.Equals("coins")) {
				MonoBehaviourSingleton<PlayerManager>.Instance.AddReward(IncentivesDataModel.EnumIncentiveType.COINS, (int)amount, false);
			} else {
				
	            var stat= MonoBehaviourSingleton<StatsManager>.Instance.GetStat(name);
	            stat.Consume(amount, multiplier);
			}
        }

    }

}

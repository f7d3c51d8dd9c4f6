/*
 * Holds one numeric game stat whose bounds and initial value come from a StatDataModel, scaled by
 * multipliers that are rebuilt from a set of keyed modifiers whenever one is added or removed.
 * Consume adds a scaled amount and clamps it to the scaled range, and Save writes Value to user
 * data under Name plus "CurrentValue". The virtual Restore, Update and time-estimate methods are
 * the hooks that subclasses replace. DeepCopy is virtual so each subclass copies itself through
 * its protected copy constructor. Equality and hashing both go through Name, so two stats with the
 * same name count as equal.
 */
using Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseStat
{
    private StatDataModel dataModel;
    private Resource.ResourceType _resourceType = Resource.ResourceType.NONE;

    /// <summary>
    /// Cached multipliers, each the sum of the modifiers for one property, with 1 meaning no
    /// effect; after construction only CacheModifiers changes them.
    /// </summary>
    protected float modifiedValue = 1.0f;
    protected float modifiedMin = 1.0f;
    protected float modifiedMax = 1.0f;
    protected float modifiedRateFormula = 1.0f;
    protected float modifiedRestoreFormula = 1.0f;

    //Modifiers
    protected Dictionary<string, Modifier> modifiers = new Dictionary<string, Modifier>();    


    /// <summary>
    /// A modifier targets one cached multiplier by property name (Value, Min, Max, RateFormula or
    /// RestoreFormula); CacheModifiers ignores any other property.
    /// </summary>
    public struct Modifier
    {
        public string id;
        public string property;
        public string value;

        public Modifier(string id, string property, string value) : this()
        {
            this.id = id;
            this.property = property;
            this.value = value;

            // The value string is evaluated once here, so realValue stays fixed for the modifier's
            // life.
            realValue = (float) StringToFormula.Eval(value);
        }

        public float realValue { get; private set; }
    }
    public bool Initialized { get; protected set; }

    //Value
    public float Value { get; set; }

    /// <summary>
    /// Both bounds scale the data model's bound by the cached multiplier, e.g. a model Max of 100
    /// with one Max modifier of 1.5 gives 150.
    /// </summary>
    public float Max
    {
        get { return dataModel.Max * modifiedMax; }
    }

    public float Min
    {
        get { return dataModel.Min * modifiedMin; }
    }

    public float InitialValue
    {
        get { return dataModel.InitialValue; }
    }

    public string RateFormula
    {
        get { return dataModel.RateFormula; }
    }

    public string RestoreFormula
    {
        get { return dataModel.RestoreFormula; }
    }

    /// <summary>
    /// Falls back to an empty string when there is no data model, and that name then feeds
    /// ResourceType, the Save key, Equals and GetHashCode.
    /// </summary>
    public string Name
    {
        get { return dataModel != null ? dataModel.Name : string.Empty; }
    }

    public Resource.ResourceType ResourceType
    {
        get
        {
            // NONE doubles as the "not yet parsed" marker, so a name that parses to NONE is parsed
            // again on every read.
            if (_resourceType == Resource.ResourceType.NONE)
            {
                _resourceType = EnumUtils.ToEnum<Resource.ResourceType>(Name);
            }

            return _resourceType;
        }
    }

    public StatDataModel.EnumStatsType StatType
    {
        get { return dataModel != null ? dataModel.EStatsType : StatDataModel.EnumStatsType.NONE; }
    }

    protected float _lastValue { get; set; }
    


    public BaseStat(StatDataModel model)
    {
        Initialized = false;
        dataModel = model;
    }

    /// <summary>
    /// Copies only the initialized flag, the shared data model reference and Value; the copy starts
    /// with no modifiers and with all multipliers at 1 until modifiers are added to it.
    /// </summary>
    protected BaseStat(BaseStat stat)
    {
        Initialized = stat.Initialized;
        dataModel = stat.dataModel;
        Value = stat.Value;
    }

    public void Initialize()
    {
        Initialized = true;
    }

    public virtual void Update()
    {
    }

    public void Save()
    {
        DebugLog.Info("[BaseStat {0}] saving value {1}", Name, Value);
        // Restore in DynamicStat, FitnessStat and RuntimeStat reads back this same Name +
        // "CurrentValue" key.
        MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData(Name + "CurrentValue", Value);
    }

    public virtual void Restore()
    {
        // The base version ignores any saved value and resets to the model's initial value times
        // the restore multiplier.
        Value = dataModel.InitialValue * modifiedRestoreFormula;
    }

    public virtual float GetTimeToMinValue()
    {
        return 0;
    }

    public virtual float GetTimeToPercentValue(float percent)
    {
        return 0;
    }

    public virtual float GetTimeToMaxValue()
    {
        return 0;
    }

    public virtual float GetTimeToMaxValueRestored()
    {
        return 0;
    }

    public virtual void Consume(float amount, float multiplier = 1.0f)
    {
        // The change is amount × multiplier × modifiedValue, e.g. Value 10, amount -3, multiplier
        // 2 and modifiedValue 1.5 give 1, which is then clamped to [Min, Max].
        float newAmount = Value + amount * multiplier * modifiedValue;
        Value = Mathf.Clamp(newAmount, Min, Max);
    }

    public void Consume(string amount)
    {
        float parsedAmount = 0;
        // Text that does not parse as a float under the current culture is ignored without any
        // change or log.
        if (float.TryParse(amount, out parsedAmount))
        {
            Consume(parsedAmount, 1);
        }
    }

    public void AddModifier(Modifier modifier)
    {
        // Ids must be unique; for a repeated id the existing modifier is kept and a warning is
        // logged.
        if (!modifiers.ContainsKey(modifier.id))
        {
            modifiers.Add(modifier.id, modifier);
            CacheModifiers();
        }
        else
        {
            DebugLog.Warning("[BaseStat] Adding repeated modifier {0}", modifier.id);
        }
    }

    public void RemoveModifier(string id)
    {
        if (modifiers.ContainsKey(id))
        {
            modifiers.Remove(id);
            // Removing an unknown id does nothing and skips the recache.
            CacheModifiers();
        }
    }

    private void CacheModifiers()
    {
        // Every factor is rebuilt from zero, so the result depends only on the current modifier
        // set and not on the order of adds and removes.
        modifiedValue = 0;
        modifiedMin = 0;
        modifiedMax = 0;
        modifiedRateFormula = 0;
        modifiedRestoreFormula = 0;

        foreach (Modifier modifier in modifiers.Values)
         {
             // Properties are matched by prefixing "modified", case-sensitively, and an unmatched
             // property adds nothing.
             switch (string.Format("modified{0}", modifier.property))
             {
                 case "modifiedValue":
                     {
                     modifiedValue += modifier.realValue;
                     break;
                     }
                     
                 case "modifiedMin":
                     {
                     modifiedMin += modifier.realValue;
                     break;
                     }
                 case "modifiedMax":
                     {
                     modifiedMax += modifier.realValue;
                     break;
                     }
                 case "modifiedRateFormula":
                     {
                     modifiedRateFormula += modifier.realValue;
                     break;
                     }
                 case "modifiedRestoreFormula":
                     {
                     modifiedRestoreFormula += modifier.realValue;
                     break;
                    }
             }
         }

        // A sum of zero or less, including the case of no modifiers for that property, falls back
        // to 1; e.g. Max modifiers 0.5 and 0.7 give 1.2, while 0.5 and -0.8 give -0.3 and so
        // become 1.
        if (modifiedValue <= 0)
        {
            modifiedValue = 1;
        }

        if (modifiedMin <= 0)
        {
            modifiedMin = 1;
        }

        if (modifiedMax <= 0)
        {
            modifiedMax = 1;
        }

        if (modifiedRateFormula <= 0)
        {
            modifiedRateFormula = 1;
        }

        if (modifiedRestoreFormula <= 0)
        {
            modifiedRestoreFormula = 1;
        }

        DebugLog.Info("[BaseStat {0}]: Cached Modifiers: modifiedValue: {1} - modifiedMin: {2} - modifiedMax: {3} - modifiedRateFormula: {4} - modifiedRestoreFormula: {5}", Name.ToUpper(), modifiedValue, modifiedMin, modifiedMax, modifiedRateFormula, modifiedRestoreFormula);
    }

    public virtual void ConsolidateStat(float deltaValue)
    {
        // Forwards to Consume with the default multiplier, so it goes through whichever Consume
        // override the instance has.
        Consume(deltaValue);
    }

    public virtual BaseStat DeepCopy()
    {
        return new BaseStat(this);
    }

    public override string ToString()
    {
        return string.Format("{0} = {1:F2}", Name, Value);
    }

    public override bool Equals(object obj)
    {
        BaseStat baseStat = obj as BaseStat;
        // Equality compares Name, and so does the hash code.
        return baseStat != null && Name.Equals(baseStat.Name);
    }

    public override int GetHashCode()
    {
        return Name.GetHashCode();
    }
}

/*
 * Drifts every Update by its rate formula and, on Restore, adds an offline amount from its restore
 * formula to the saved value, both scaled by the cached multipliers and clamped to [Min, Max].
 * Changes are announced through ResourcesEvent. Infinite food and stamina powerups pin those stats
 * at Max on restore and make Consume a no-op. Filling FOOD to Max starts a 60-second grace period
 * during which Update does not drift.
 */
using UnityEngine;
using Utils;

public class RuntimeStat : BaseStat
{
    public RuntimeStat(StatDataModel model) : base(model)
    {
    }

    protected RuntimeStat(RuntimeStat stat) : base(stat)
    {
    }

    /// <summary>
    /// Seconds left before Update resumes drifting; Consume sets it and Update counts it down by
    /// Time.deltaTime.
    /// </summary>
    private float _gracePeriodTime;

    public override void Update()
    {
        if (_gracePeriodTime <= 0)
        {
            _lastValue = Value;
            // The rate is added once per Update call and is not scaled by frame time.
            float amount = (float)StringToFormula.Eval(RateFormula) * modifiedRateFormula;
            Value = Mathf.Clamp(Value + amount, Min, Max);

            if (_lastValue != Value)
            {
                MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResourcesEvent
                {
                    ResourceType = ResourceType,
                    CurrentValue = (uint)Value,
                    Amount = amount,
                    HasAnimation = false,
                    Source = "RuntimeStat.Update"
                });
            }
        }
        else
        {
            _gracePeriodTime -= Time.deltaTime;
        }
    }


    public override void Restore()
    {
        string key = Name + "CurrentValue";
        float prevLoginTimeValue = MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<float>(key, InitialValue);
        float amount = (float)StringToFormula.Eval(RestoreFormula) * modifiedRestoreFormula;

        if (ResourceType == Resource.ResourceType.FOOD && MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasInfiniteFood)
        {
            // The powerup cases set Max without raising an event.
            Value = Max;
        }
        else if (ResourceType == Resource.ResourceType.STAMINA && MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasInfiniteStamina)
        {
            Value = Max;
        }
        else
        {
            Value = Mathf.Clamp(prevLoginTimeValue + amount, Min, Max);

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResourcesEvent
            {
                ResourceType = EnumUtils.ToEnum<Resource.ResourceType>(Name),
                CurrentValue = (uint)Value,
                Source = "RuntimeState.Restore"
            });
        }

        DebugLog.Warning("[RuntimeState {0}] Previous Value {1} - Restore Amount {2} - Final Value {3} - Time {4}", Name, prevLoginTimeValue, amount, Value, Timers.ElapsedSuspendTime);
    }

    public override float GetTimeToMinValue()
    {
        float amount = (float)StringToFormula.Eval(RateFormula) * modifiedRateFormula;
        // E.g. Value 30 and a rate of -0.5 give 30 / 30 = 1; a zero rate divides by zero, giving
        // infinity or NaN rather than an exception.
        return Mathf.Abs(Value / (amount * 60));
    }

    public override float GetTimeToPercentValue(float percent)
    {
        // The target is percent of Max, and the rate is the restore amount per unit of
        // ElapsedSuspendTime; e.g. Max 200, percent 50, Value 40 and an amount of 30 over 10 give
        // |40 - 100| / 3 = 20.
        float valueInPercent = (percent * Max) / 100;
        float amount = (float)StringToFormula.Eval(RestoreFormula) * modifiedRestoreFormula;        
        return Mathf.Abs((Value - valueInPercent)/(amount / System.Convert.ToSingle(Timers.ElapsedSuspendTime)));
    }

    public override float GetTimeToMaxValue()
    {
        float amount = (float)StringToFormula.Eval(RateFormula) * modifiedRateFormula;
        // Same shape as the percent estimate, but measured against Max and with the per-update
        // rate spread over Timers.DeltaTime.
        return Mathf.Abs((Max - Value) / (amount / System.Convert.ToSingle(Timers.DeltaTime)));
    }

    public override float GetTimeToMaxValueRestored()
    {
        float amount = (float)StringToFormula.Eval(RestoreFormula) * modifiedRestoreFormula;
        return Mathf.Abs((Max - Value) / (amount / System.Convert.ToSingle(Timers.ElapsedSuspendTime)));
    }

    public override void Consume(float amount, float multiplier = 1.0f)
    {
        // With the matching powerup active, the call returns before changing Value or raising any
        // event.
        if (ResourceType == Resource.ResourceType.FOOD && MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasInfiniteFood)
        {
            return;
        }

        if (ResourceType == Resource.ResourceType.STAMINA && MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasInfiniteStamina)
        {
            return;
        }

        float newAmount = Value + amount * multiplier * modifiedValue;
        Value = Mathf.Clamp(newAmount, Min, Max);

        // Raised on every consume that passes the powerup checks, even when clamping leaves Value
        // unchanged.
        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResourcesEvent
        {
            ResourceType = EnumUtils.ToEnum<Resource.ResourceType>(Name),
            CurrentValue = (uint)Value,
            Amount = amount,
            HasAnimation = true,
            Source = "RuntimeStat.Consume"
        });

        // FOOD reaching Max, within float tolerance, pauses Update drift for 60 seconds.
        if (Mathf.Approximately(Value, Max) && ResourceType == Resource.ResourceType.FOOD)
        {
            _gracePeriodTime = 60f;
        }
    }

    public override BaseStat DeepCopy()
    {
        return new RuntimeStat(this);
    }
}

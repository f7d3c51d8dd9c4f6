/*
 * Tracks progress toward a set of encoded rules by keeping one running value for each attribute
 * those rules mention, and updates those values from game events. The constructor parses the rule
 * string into blocks of rules and seeds a value for each distinct attribute. The On...Event
 * handlers then set or add to those values, returning true only when the attribute is tracked.
 * Evaluate passes when every block has at least one rule satisfied by its attribute's current
 * value. Events for attributes that no rule mentions are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseInProgress
{
  /// <summary>
  /// Blocks are ANDed together and the rules inside a block are ORed, as Evaluate applies them.
  /// </summary>
  protected List<List<Rule>> rulesBlocks = new List<List<Rule>>();
  /// <summary>
  /// Holds only attributes that appear in some rule; SetValue and IncValue never add keys.
  /// </summary>
  protected Dictionary<Rule.EAttribute, float> values = new Dictionary<Rule.EAttribute, float>();

  public BaseInProgress(string rulesEncoded)
  {
    // Brackets only group rules; e.g. "[a|b]&[c]" becomes "a|b&c", which splits into blocks {a, b}
    // and {c}, meaning (a or b) and c.
    rulesEncoded = rulesEncoded.Replace("[", string.Empty);
    rulesEncoded = rulesEncoded.Replace("]", string.Empty);
    string[] blocks = rulesEncoded.Split('&');
    if (blocks.Length > 0)
    {
      foreach (string block in blocks)
      {
        List<Rule> ruleList = new List<Rule>();
        foreach (string ruleEncoded in block.Split('|'))
        {
          Rule rule = new Rule(ruleEncoded);
          ruleList.Add(rule);
          this.AddAttribute(rule);
        }
        this.rulesBlocks.Add(ruleList);
      }
    }
    else
    {
      List<Rule> ruleList = new List<Rule>();
      ruleList.Add(new Rule(rulesEncoded));
      this.rulesBlocks.Add(ruleList);
    }
  }

  public bool OnResourceEvent(GameEvents.ResourcesEvent ev)
  {
    switch (ev.ResourceType)
    {
      case Resource.ResourceType.COINS:
        // Only positive coin gains that were not purchases count toward progress.
        if (ev.Amount > 0.0 && !ev.Bought)
          return this.IncValue(Rule.EAttribute.coins, ev.Amount);
        break;
      case Resource.ResourceType.LEVEL:
        // Level is absolute, so it replaces the stored value instead of adding to it.
        return this.SetValue(Rule.EAttribute.XPLevel, ev.CurrentValue);
    }
    return false;
  }

  public bool OnActivityLevelEvent(GameEvents.ActivityLevel ev)
  {
    return this.SetValue(Rule.GetAttributeByName(ev.ItemId), ev.Level);
  }

  public bool OnWeightUpdateEvent(GameEvents.WeightUpdateEvent ev)
  {
    if (!this.values.ContainsKey(Rule.EAttribute.weightLost))
      return false;
    // LbsLost is added to the running total and a negative sum is clamped to zero; e.g. a total of
    // 2 with LbsLost -5 gives -3, which is stored as 0.
    float weightLost = this.values[Rule.EAttribute.weightLost] + ev.LbsLost;
    if (weightLost > 0.0)
      return this.SetValue(Rule.EAttribute.weightLost, weightLost);
    return this.SetValue(Rule.EAttribute.weightLost, 0.0f);
  }

  public bool OnFoodEatenEvent(GameEvents.FoodEaten ev)
  {
    // Any fast-food item in the meal resets healthyEating, which OnUpdateEvent grows in days, so
    // the value measures time since fast food was last eaten.
    if (this.values.ContainsKey(Rule.EAttribute.healthyEating))
    {
      foreach (GameObject foodItem in ev.FoodItems)
      {
        FoodItemDataModel food = MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodDetailsByPrefab(foodItem.name);
        if (food != null && food.EFoodType == FoodItemDataModel.EnumFoodType.FAST)
        {
          this.values[Rule.EAttribute.healthyEating] = 0.0f;
          break;
        }
      }
    }
    // Only items the food manager recognizes are counted; the return value reflects only whether
    // foodEaten is tracked, even when healthyEating was reset above.
    int itemsEaten = 0;
    foreach (GameObject foodItem in ev.FoodItems)
    {
      FoodItemDataModel food = MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodDetailsByPrefab(foodItem.name);
      if (food != null)
        ++itemsEaten;
    }
    return this.IncValue(Rule.EAttribute.foodEaten, itemsEaten);
  }

  public bool OnSleepTimeUpdateEvent(GameEvents.SleepTimeUpdate ev)
  {
    // Converts seconds to hours; e.g. a DeltaTime of 7200 adds 2.
    return this.IncValue(Rule.EAttribute.sleepTime, ev.DeltaTime / 3600f);
  }

  public bool OnRopesSkippedUpdateEvent(GameEvents.RopeSkipped ev)
  {
    return this.IncValue(Rule.EAttribute.ropeSkipped, ev.Quantity);
  }

  public bool OnDumbbellsRepMadeUpdateEvent(GameEvents.DumbbelsRepMade ev)
  {
    return this.IncValue(Rule.EAttribute.dumbbellReps, ev.Quantity);
  }

  public bool OnBoxingPunchUpdateEvent(GameEvents.BoxingPunchUpdate ev)
  {
    return this.IncValue(Rule.EAttribute.boxingPunches, ev.Quantity);
  }

  public bool OnBoxingStreakUpdateEvent(GameEvents.BoxingStreakUpdate ev)
  {
    return this.IncValue(Rule.EAttribute.boxingStreaks, ev.Quantity);
  }

  public bool OnIncentiveGiftUpdateEvent(GameEvents.IncentiveGiftUpdate ev)
  {
    return this.IncValue(Rule.EAttribute.incentiveGifts, ev.Quantity);
  }

  public bool OnDistanceWalkedEvent(GameEvents.DistanceWalked ev)
  {
    return this.IncValue(Rule.EAttribute.runDistance, ev.Quantity);
  }

  public bool OnRunDepleteStaminaWithoutFailingEvent(GameEvents.RunDepleteStaminaWithoutFailing ev)
  {
    return this.IncValue(Rule.EAttribute.runDepleteStaminaWithouFailing, ev.stamina);
  }

  public bool OnUpdateEvent(float deltaTime)
  {
    if (!this.values.ContainsKey(Rule.EAttribute.healthyEating))
      return false;
    // Converts seconds to days; e.g. 43200 seconds adds 0.5.
    this.IncValue(Rule.EAttribute.healthyEating, deltaTime / 86400f);
    return true;
  }

  public int NumRulesBlocks
  {
    get
    {
      return this.rulesBlocks.Count;
    }
  }

  public List<Rule> GetRulesByIdx(int idx)
  {
    return this.rulesBlocks[idx];
  }

  public Dictionary<Rule.EAttribute, float> AttributeValues
  {
    get
    {
      return this.values;
    }
  }

  public virtual bool Evaluate()
  {
    foreach (List<Rule> rulesBlock in this.rulesBlocks)
    {
      bool blockPasses = false;
      foreach (Rule rule in rulesBlock)
      {
        // A rule whose attribute has no value is logged and counts as unsatisfied, so it cannot
        // make its block pass.
        if (!this.values.ContainsKey(rule.Attribute))
          Utils.DebugLog.Info("Error: rule cant find inprogress attribute");
        else if (rule.Evaluate(this.values[rule.Attribute]))
        {
          blockPasses = true;
          break;
        }
      }
      // A single block with no satisfied rule fails the whole evaluation.
      if (!blockPasses)
        return false;
    }
    return true;
  }

  private void AddAttribute(Rule rule)
  {
    // Rules sharing an attribute share one value, and the first seed stays.
    if (this.values.ContainsKey(rule.Attribute))
      return;
    // XPLevel starts at the player's current level instead of zero; every other attribute starts
    // at zero.
    if (rule.Attribute == Rule.EAttribute.XPLevel)
      this.values.Add(rule.Attribute, MonoBehaviourSingleton<PlayerManager>.Instance.Level);
    else
      this.values.Add(rule.Attribute, 0.0f);
  }

  /// <summary>
  /// Returns false without adding the key when the attribute is untracked.
  /// </summary>
  private bool SetValue(Rule.EAttribute attribute, float value)
  {
    if (this.values.ContainsKey(attribute))
    {
      this.values[attribute] = value;
      return true;
    }
    return false;
  }

  private bool IncValue(Rule.EAttribute attribute, float value)
  {
    if (this.values.ContainsKey(attribute))
    {
      this.values[attribute] += value;
      return true;
    }
    return false;
  }
}

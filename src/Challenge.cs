/*
 * Turns a challenge template into live progress, either newly rolled with a random reward or
 * restored from SavedInfo. SavedInfo is the persisted form, holding the reward, the completion
 * flag, rule values in flattened order and attribute values. InProgress adds display helpers that
 * address rules by one index running across all blocks in order.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class Challenge
{
  public class SavedInfo
  {
    public SavedInfo(string id, int reward, bool completed)
    {
      this.Id = id;
      this.Reward = reward;
      this.Completed = completed;
    }

    public string Id { get; set; }

    public int Reward { get; set; }

    public bool Completed { get; set; }

    public List<float> RulesValues { get; set; }

    public Dictionary<Rule.EAttribute, float> AttributesValues { get; set; }
  }

  public class InProgress : BaseInProgress
  {
    public InProgress(ChallengeDataModel template)
      : base(template.Rules)
    {
      this.Id = template.Id;
      // Unity's integer Random.Range excludes its upper bound, so the +1 makes RewardMax
      // reachable; e.g. bounds of 10 and 20 give any value from 10 to 20.
      this.Reward = Random.Range(template.RewardMin, template.RewardMax + 1);
      this.Completed = false;
      this.Template = template;
    }

    public InProgress(ChallengeDataModel template, Challenge.SavedInfo savedInfo)
      : base(template.Rules)
    {
      this.Id = template.Id;
      this.Reward = savedInfo.Reward;
      this.Completed = savedInfo.Completed;
      this.Template = template;
      // Saved values are applied in flattened rule order. Rules the template gained since saving
      // have no saved value and keep the template's.
      int valueIdx = 0;
      for (int idx = 0; idx < this.NumRulesBlocks; ++idx)
      {
        List<Rule> blockRules = this.GetRulesByIdx(idx);
        foreach (Rule rule in blockRules)
          rule.Value = valueIdx < savedInfo.RulesValues.Count ? savedInfo.RulesValues[valueIdx++] : rule.Value;
      }
      // The indexer adds or overwrites, so saved attributes replace the template's seeded values,
      // including saved attributes the current rules no longer mention.
      foreach (Rule.EAttribute attribute in savedInfo.AttributesValues.Keys)
      {
        this.values[attribute] = savedInfo.AttributesValues[attribute];
      }
    }

    public string Id { get; private set; }

    public int Reward { get; private set; }

    public bool Completed { get; set; }

    public ChallengeDataModel Template { get; private set; }

    public string Description
    {
      get
      {
        int index = 0;
        string placeholder = "{0}";
        string description = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$" + this.Template.Description);
        // Placeholders are filled in the order {0}, {1}, ... from the flattened rule values, and
        // the loop stops at the first missing number; e.g. "Walk {0} m in {1} days" with values
        // 500 and 3 gives "Walk 500 m in 3 days". Replace fills every copy of a placeholder.
        for (int placeholderAt = description.IndexOf(placeholder); placeholderAt != -1; placeholderAt = description.IndexOf(placeholder))
        {
          Rule rule = this.GetRuleByIdx(index);
          description = description.Replace(placeholder, rule.Value.ToString());
          ++index;
          placeholder = "{" + index.ToString() + "}";
        }
        return description;
      }
    }

    public float CurrentValue
    {
      get
      {
        // Progress is read from the first flattened rule's attribute; the result is 0 when there
        // is no rule or the attribute is untracked.
        Rule firstRule = this.GetRuleByIdx(0);
        if (firstRule != null)
        {
          Rule.EAttribute attribute = firstRule.Attribute;
          if (this.values.ContainsKey(attribute))
          {
            float scale = 1f;
            switch (attribute)
            {
              case Rule.EAttribute.sleepTime:
              case Rule.EAttribute.healthyEating:
                scale = 1f;
                break;
            }
            return this.values[attribute] / scale;
          }
        }
        return 0.0f;
      }
    }

    public float TargetValue
    {
      get
      {
        Rule firstRule = this.GetRuleByIdx(0);
        if (firstRule != null)
          return firstRule.Value;
        return 0.0f;
      }
    }

    /// <summary>
    /// Walks the blocks, subtracting each block's size; e.g. with block sizes 2 and 1, index 2
    /// becomes index 0 of the second block. Past the last rule it returns null.
    /// </summary>
    private Rule GetRuleByIdx(int idx)
    {
      for (int index = 0; index < this.rulesBlocks.Count; ++index)
      {
        if (idx < this.rulesBlocks[index].Count)
          return this.rulesBlocks[index][idx];
        idx -= this.rulesBlocks[index].Count;
      }
      return null;
    }
  }
}

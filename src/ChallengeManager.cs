/*
 * Manages three challenge slots. Initialize reads each slot from PlayerPrefs and either restores
 * it from its template or rolls a new one. It then hands the slot array and Evaluate to a
 * CounterListener, whose Update this class's Update forwards to. Evaluate marks slots whose rules
 * pass as completed and raises events. Claiming or dismissing replaces a slot with a random
 * template of a different type. Slots are written back whenever they are replaced, and all of them
 * on pause and destroy.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using Utils;

public class ChallengeManager : DataManagerSingleton<ChallengeManager, ChallengeDataModel>, ManagerInterface
{
  /// <summary>
  /// One slot per active challenge; a slot stays null when no template was eligible for it.
  /// </summary>
  private BaseInProgress[] inProgress = new BaseInProgress[numActiveChallanges];
  /// <summary>
  /// Read-only PlayFab key holding the date the player last dismissed a challenge.
  /// </summary>
  private const string challengesKey = "challengesLastDismissDate";
  private const int numActiveChallanges = 3;
  private bool ready;
  private CounterListener listener = new CounterListener();

  public override void Awake()
  {
    MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);
    base.Awake();
  }

  public void Update()
  {
    this.listener.Update();
  }

  public override void OnDestroy()
  {
    base.OnDestroy();
    // Persists every filled slot so progress survives shutdown.
    for (int idx = 0; idx < numActiveChallanges; ++idx)
    {
      if (this.inProgress[idx] != null)
        this.SaveInfo(idx);
    }
  }

  public override void OnApplicationPause(bool paused)
  {
    base.OnApplicationPause(paused);
    // Saves only when pausing; nothing is written on resume.
    if (!paused)
      return;
    for (int idx = 0; idx < numActiveChallanges; ++idx)
    {
      if (this.inProgress[idx] != null)
        this.SaveInfo(idx);
    }
  }

  public override void SetData(string data)
  {
    base.SetData(data);
    this.ready = true;
  }

  public bool Ready()
  {
    return this.ready;
  }

  public void Initialize()
  {
    this.StartControl(this.GetSavedInfo());
    this.listener.Initialize(this.inProgress, this.Evaluate);
  }

  public void PostInitialize()
  {
  }

  public bool CanDismissChallenge
  {
    get
    {
      // With no stored date, the fallback of two days ago lets the player dismiss. When parsing
      // fails, TryParse leaves DateTime.MinValue, which also allows dismissal.
      DateTime result = DateTime.Now.AddDays(-2.0);
      if (MonoBehaviourSingleton<PlayFabManager>.Instance.HasReadOnlyData(challengesKey))
      {
        if (!DateTime.TryParse(MonoBehaviourSingleton<PlayFabManager>.Instance.GetReadOnlyData<string>(challengesKey), out result))
          DebugLog.Warning("[ChallengeManager] Dismiss Date is invalid!");
      }
      // At least one whole day must have passed; e.g. 30 hours ago gives Days 1 and allows
      // dismissal, while 20 hours gives 0 and refuses it.
      return (DateTime.Now - result).Days >= 1;
    }
  }

  public BaseInProgress DismissChallenge(int idx)
  {
    if (!this.CanDismissChallenge)
      return null;
    // The cloud call runs asynchronously and the slot below is replaced at once without waiting; a
    // failure only hides the social view and shows a connection error.
    PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
    {
      FunctionName = "onSetChallengeDismissDate",
      GeneratePlayStreamEvent = true,
      RevisionSelection = CloudScriptRevisionOption.Specific,
      SpecificRevision = MonoBehaviourSingleton<VersionManager>.Instance.GetData(CurrentBundleVersion.version).CloudScript
    }, result =>
    {
      Utils.DebugLog.Info("[ChallengeManager] dismissed challenge succesfully {0}", PlayFabManager.PrintLog(result.Logs));
      MonoBehaviourSingleton<PlayFabManager>.Instance.ProcessCloudScriptResult(result.FunctionResult, null, true);
    }, error =>
    {
      MonoBehaviourSingleton<GUIManager>.Instance.HUDConfigSocialViewController.HideSocialChallengesView(() =>
      {
        string localizedEntry = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$save.connection.error.text");
        MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, localizedEntry, (Action) null, (Action) null, (string) null);
      });
      Utils.DebugLog.Error("[ChallengeManager] dismissed challenge with error {0}", error.ErrorMessage);
    }, null);
    // Passing the slot excludes the dismissed challenge's id and type from the replacement, which
    // is null if nothing is eligible.
    this.inProgress[idx] = this.CreateRandomChallenge(replacingIdx: idx);
    this.SaveInfo(idx);
    return this.inProgress[idx];
  }

  public BaseInProgress NewChallengeByClaim(int idx)
  {
    // idx fills replacingIdx, so the claimed challenge's id and type are excluded just as on
    // dismissal.
    this.inProgress[idx] = this.CreateRandomChallenge(idx);
    this.SaveInfo(idx);
    return this.inProgress[idx];
  }

  public BaseInProgress[] InProgress
  {
    get
    {
      return this.inProgress;
    }
  }

  public int TotalPendingClaims
  {
    get
    {
      int pendingClaims = 0;
      for (int index = 0; index < this.inProgress.Length; ++index)
      {
        // A slot is null when no template was eligible.
        if (this.inProgress[index] != null && (this.inProgress[index] as Challenge.InProgress).Completed)
          ++pendingClaims;
      }
      return pendingClaims;
    }
  }

  private void StartControl(Challenge.SavedInfo[] savedInfo)
  {
    for (int index = 0; index < numActiveChallanges; ++index)
    {
      // A slot with no save, or whose saved id matches no current template, gets a new challenge
      // that is saved at once; slots fill in order, so each new roll avoids the types of slots
      // filled before it.
      if (savedInfo[index] == null)
      {
        this.inProgress[index] = this.CreateRandomChallenge();
        this.SaveInfo(index);
      }
      else
      {
        ChallengeDataModel template = this.GetTemplateById(savedInfo[index].Id);
        if (template == null)
        {
          this.inProgress[index] = this.CreateRandomChallenge();
          this.SaveInfo(index);
        }
        else
          this.inProgress[index] = new Challenge.InProgress(template, savedInfo[index]);
      }
    }
  }

  private ChallengeDataModel GetTemplateById(string id)
  {
    return this.itemList.Find(x => x.Id == id);
  }

  private Challenge.SavedInfo[] GetSavedInfo()
  {
    Challenge.SavedInfo[] savedInfoArray = new Challenge.SavedInfo[numActiveChallanges];
    for (int index = 0; index < numActiveChallanges; ++index)
    {
      string key = this.BuildKey(index);
      // The bare slot key marks a saved slot; its fields live under that key plus suffixes such as
      // "Id", "Reward" and the indexed "Rule:Value:N".
      if (PlayerPrefs.HasKey(key))
      {
        savedInfoArray[index] = new Challenge.SavedInfo(PlayerPrefs.GetString(key + "Id"), PlayerPrefs.GetInt(key + "Reward"), PlayerPrefs.GetInt(key + "Completed") == 1);
        // The stored counts bound the indexed reads, so leftover higher-index entries from a
        // longer earlier save are ignored.
        int numRulesValues = PlayerPrefs.GetInt(key + "NumRulesValues");
        List<float> rulesValues = new List<float>();
        for (int valueIdx = 0; valueIdx < numRulesValues; ++valueIdx)
        {
          float ruleValue = PlayerPrefs.GetFloat(key + "Rule:Value:" + valueIdx.ToString());
          rulesValues.Add(ruleValue);
        }
        savedInfoArray[index].RulesValues = rulesValues;
        int numAttributesValues = PlayerPrefs.GetInt(key + "NumAttributesValues");
        Dictionary<Rule.EAttribute, float> attributesValues = new Dictionary<Rule.EAttribute, float>();
        for (int valueIdx = 0; valueIdx < numAttributesValues; ++valueIdx)
        {
          // Each attribute is stored as its integer enum value, paired with a value at the same
          // index.
          Rule.EAttribute attribute = (Rule.EAttribute) PlayerPrefs.GetInt(key + "Attribute:Idx:" + valueIdx.ToString());
          float attributeValue = PlayerPrefs.GetFloat(key + "Attribute:Value:" + valueIdx.ToString());
          attributesValues[attribute] = attributeValue;
        }
        savedInfoArray[index].AttributesValues = attributesValues;
      }
    }
    return savedInfoArray;
  }

  private void SaveInfo(int idx)
  {
    string key = this.BuildKey(idx);
    Challenge.InProgress inProgress = this.inProgress[idx] as Challenge.InProgress;
    // An empty slot (no template was eligible) drops the base key, so the slot is not saved.
    if (inProgress == null)
    {
      PlayerPrefs.DeleteKey(key);
      PlayerPrefs.Save();
      return;
    }
    // The bare key is written so that GetSavedInfo sees the slot as saved.
    PlayerPrefs.SetString(key, inProgress.Id);
    PlayerPrefs.SetString(key + "Id", inProgress.Id);
    PlayerPrefs.SetInt(key + "Reward", inProgress.Reward);
    PlayerPrefs.SetInt(key + "Completed", inProgress.Completed ? 1 : 0);
    int numRulesValues = 0;
    // Rule values are written in block-then-rule order, the flattened order in which the restore
    // constructor reads them back.
    for (int blockIdx = 0; blockIdx < inProgress.NumRulesBlocks; ++blockIdx)
    {
      foreach (Rule rule in inProgress.GetRulesByIdx(blockIdx))
      {
        PlayerPrefs.SetFloat(key + "Rule:Value:" + numRulesValues.ToString(), rule.Value);
        ++numRulesValues;
      }
    }
    PlayerPrefs.SetInt(key + "NumRulesValues", numRulesValues);
    int numAttributesValues = 0;
    // Dictionary order does not matter because each attribute and its value share one index.
    foreach (Rule.EAttribute attribute in inProgress.AttributeValues.Keys)
    {
      PlayerPrefs.SetInt(key + "Attribute:Idx:" + numAttributesValues.ToString(), (int) attribute);
      PlayerPrefs.SetFloat(key + "Attribute:Value:" + numAttributesValues.ToString(), inProgress.AttributeValues[attribute]);
      ++numAttributesValues;
    }
    PlayerPrefs.SetInt(key + "NumAttributesValues", numAttributesValues);
    PlayerPrefs.Save();
  }

  private void Evaluate()
  {
    for (int index = 0; index < numActiveChallanges; ++index)
    {
      // Completed slots are skipped, so each challenge raises ChallengeComplete once; the event is
      // raised before the flag is set.
      if (this.inProgress[index] != null && !(this.inProgress[index] as Challenge.InProgress).Completed)
      {
        Challenge.InProgress inProgress = this.inProgress[index] as Challenge.InProgress;
        if (inProgress.Evaluate())
        {
          MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ChallengeComplete>(new GameEvents.ChallengeComplete()
          {
            ChallengeInfo = inProgress
          });
          DebugLog.Info("[ChallengeManager] Challenge {0} completed!", inProgress.Id);
          inProgress.Completed = true;
        }
      }
    }
    // Raised on every pass, whether or not anything completed.
    MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ChallengesEvaluated>(new GameEvents.ChallengesEvaluated());
  }

  private Challenge.InProgress CreateRandomChallenge(int replacingIdx = -1)
  {
    Challenge.InProgress replaced = replacingIdx != -1 ? this.inProgress[replacingIdx] as Challenge.InProgress : null;
    List<ChallengeDataModel> candidates = new List<ChallengeDataModel>();
    foreach (ChallengeDataModel challengeDataModel in this.itemList)
    {
      bool eligible = true;
      for (int index = 0; index < numActiveChallanges; ++index)
      {
        // A template is rejected if another filled slot already runs its type; the slot being
        // replaced is left out of this check and handled below.
        if (this.inProgress[index] != null && index != replacingIdx && (this.inProgress[index] as Challenge.InProgress).Template.Type == challengeDataModel.Type)
        {
          eligible = false;
          break;
        }
      }
      if (replaced != null && replaced.Id == challengeDataModel.Id)
        eligible = false;
      // The replaced challenge's own id and type are also excluded, so a replacement always
      // differs in type.
      if (replaced != null && replaced.Template.Type == challengeDataModel.Type)
        eligible = false;
      if (!this.IsAllUnlocked(challengeDataModel))
        eligible = false;
      // Weight-loss challenges are withheld while the current weight equals the absolute minimum
      // weight.
      if (challengeDataModel.Type.Equals("lose_weight") && MonoBehaviourSingleton<FitnessManager>.Instance.CurrentWeight == MonoBehaviourSingleton<FitnessManager>.Instance.AbsoluteMinWeight)
        eligible = false;
      if (eligible)
        candidates.Add(challengeDataModel);
    }
    if (candidates.Count > 0)
    {
      Challenge.InProgress challenge = new Challenge.InProgress(candidates[UnityEngine.Random.Range(0, candidates.Count)]);
      // Evaluate runs over the slots as they stand, before the caller stores the new challenge.
      this.Evaluate();
      return challenge;
    }
    return null;
  }

  private bool IsAllUnlocked(ChallengeDataModel template)
  {
    // Every activity that a rule attribute maps to by name must be purchased; attributes with no
    // name are not checked.
    foreach (Rule.EAttribute attributesOnEncodeRule in this.GetAttributesOnEncodeRule(template.Rules))
    {
      string nameByAttribute = Rule.GetNameByAttribute(attributesOnEncodeRule);
      if (nameByAttribute != null && !MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity(nameByAttribute).Purchased())
        return false;
    }
    return true;
  }

  /// <summary>
  /// Splits rules the same way BaseInProgress does but keeps only the integer before each rule's
  /// first ':'; e.g. "[3:10|5:2]&amp;[7:1]" yields {3, 5, 7}. A non-integer in that position makes
  /// int.Parse throw.
  /// </summary>
  public HashSet<Rule.EAttribute> GetAttributesOnEncodeRule(string rules)
  {
    HashSet<Rule.EAttribute> attributeSet = new HashSet<Rule.EAttribute>();
    rules = rules.Replace("[", string.Empty);
    rules = rules.Replace("]", string.Empty);
    string[] blocks = rules.Split('&');
    if (blocks.Length > 0)
    {
      foreach (string block in blocks)
      {
        foreach (string rule in block.Split('|'))
          attributeSet.Add((Rule.EAttribute) int.Parse(rule.Split(':')[0]));
      }
    }
    else
      attributeSet.Add((Rule.EAttribute) int.Parse(rules.Split(':')[0]));
    return attributeSet;
  }

  private string BuildKey(int idx)
  {
    // Slot keys run from "challenge.0" to "challenge.2".
    return string.Format("challenge.{0}", idx);
  }
}

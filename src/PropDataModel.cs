/*
 * Catalog model for a prop that turns its parsed data into an effect list, a key-value dictionary
 * and stat modifiers. Each is built on first access and then cached in a field. Purchased looks up
 * ItemId in InventoryManager's prop dictionary. GetEffect searches EffectList by level or by tag,
 * ignoring case.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

using PlayFab.ClientModels;
using PlayFab.Json;

using StringToFormula = Utils.StringToFormula;
using DebugLog = Utils.DebugLog;

public class PropDataModel : DurableShopItemDataModel {
	List<PropEffectsDataModel> _effectList;
	Dictionary<string, string> mDataDictionary;

	Dictionary<string, List<BaseStat.Modifier>> mModifiers;

	public PropDataModel() : base() {}

	public PropDataModel(CatalogItem item) : base(item) {}

	public string DescriptionStats {
		get { return GetProperty(string.Empty); }
		private set { SetProperty(value); }
	}

	public string Data {
		get { return GetProperty(string.Empty); }
		private set { SetProperty(value); }
	}

	public string ActivityId {
		get { return GetProperty<string>(); }
		private set { SetProperty(value); }
	}

	public uint Level {
		get { return GetProperty<uint>(0); }
	}

	public List<PropEffectsDataModel> EffectList {
		get {
			// If "Effects" is missing or is not a JsonArray, the list stays null and is rebuilt on
			// the next read. GetEffect then calls Find on null, so callers need Effects to be
			// present.
			if (_effectList == null) {
				if (parsedData.ContainsKey("Effects")) {
					var effects = parsedData["Effects"] as JsonArray;
					if (effects != null) {
						_effectList = new List<PropEffectsDataModel>();
						foreach (JsonObject effectData in effects) {
							var effect = new PropEffectsDataModel(effectData);
							_effectList.Add(effect);
						}
					} else {
						DebugLog.Error("[{0}] error decoding data", GetType().Name);
					}
				}
			}
			return _effectList;
		}
	}

	public Dictionary<string, string> DataDictionary {
		get {
			if (mDataDictionary == null) {
				// Splits Data into key=value pairs separated by ';', trimming whitespace. For
				// example, "a = 1; b = 2" gives {a:"1", b:"2"}, and text with no '=' gives an
				// empty dictionary. A repeated key makes ToDictionary throw.
				var pairs = Regex.Matches(Data, @"\s*(.*?)\s*=\s*(.*?)\s*(;|$)");
				mDataDictionary = pairs.OfType<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
			}
			return mDataDictionary;
		}
	}

    public Dictionary<string, List<BaseStat.Modifier>> Modifiers {
        get
        {
            // With no "Modifiers" key this returns null, and the key is checked again on every
            // read.
            if (mModifiers == null && parsedData.ContainsKey("Modifiers"))
            {
                mModifiers = ProcessModifiers(parsedData["Modifiers"] as JsonArray);
            }
            return mModifiers;
        }
    }

	public override bool Purchased () {
		return MonoBehaviourSingleton<InventoryManager>.Instance.PropItemsDictionary.
                                ContainsKey(ItemId);
	}

	public PropEffectsDataModel GetEffect(int level) {
		return EffectList.Find(e => e.Level == level);
	}
	
	public PropEffectsDataModel GetEffect(string tag) {
		return EffectList.Find(e => e.Tag.ToLowerInvariant().Equals(tag.ToLowerInvariant()));
	}
}

/*
 * Tip catalog: a model holding a numeric id and display text, and a manager that loads the tips,
 * reports ready once data is set, and hands out a random tip.
 */
using UnityEngine;

public class TipDataModel : BaseDataModel {
    /**
	* Data properties
	**/
	public int TipId {
		get { return GetProperty<int>(0); }
		private set { SetProperty<int>(value); }
	}
	public string DisplayDescription {
		get { return GetProperty<string>(string.Empty); }
		private set { SetProperty<string>(value); }
	}
}

public class TipManager : DataManagerSingleton<TipManager, TipDataModel>, ManagerInterface {
    private bool ready;

    public override void Awake() {
        MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);
        base.Awake();
    }

    public override void SetData(string data) {
		base.SetData(data);
        // Ready means tip data has been set, even if the list is empty.
        ready = true;
	}

    public void Initialize() {}
    
    public void PostInitialize() {}

	public bool Ready() {
		return ready;
	}

	public TipDataModel GetRandomTip() {
		// An empty list returns null, a single tip is returned directly, and otherwise each tip
		// has an equal chance.
		if (itemList.Count > 1) {
			var ran = UnityEngine.Random.Range(0, itemList.Count);
			return itemList[ran];
		} else if (itemList.Count == 1) {
			return itemList[0];
		}
		return null;
	}
}

/*
 * Data model for an ad placement name and its frequency, stored through the base property store
 * with empty-string and zero defaults.
 */
using UnityEngine;

/**
 * Ads and counter class
 */
public class AdsDataModel : BaseDataModel {
    /**
	* Data properties
	**/
	public string Placement {
		get { return GetProperty<string>(string.Empty); }
		private set { SetProperty<string>(value); }
	}
	public int Frequency {
		get { return GetProperty<int>(0); }
		private set { SetProperty<int>(value); }
	}
}

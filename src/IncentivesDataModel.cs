/*
 * Wraps one incentive record stored in BaseDataModel properties. Its category and place strings
 * map to enums through FieldAlias names, and a list of strings yields a 3D gift position. Enums
 * and position lists are resolved lazily and cached on first read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PlayFab.Json;
using Utils;

public class IncentivesDataModel : BaseDataModel {
	#region Enums
	public enum EnumIncentiveType
	{
		NONE,
		[FieldAlias("coins")] COINS,
		[FieldAlias("stamina")] STAMINA,
		[FieldAlias("food")] FOOD,
		[FieldAlias("doubleweightloss")] DOUBLE_WEIGHT_LOSS,
		[FieldAlias("noweightgain")]NO_WEIGHT_GAIN,
		[FieldAlias("levelup")] LEVELUP,
		[FieldAlias("yoga")] YOGA,
	};

	public enum EnumPlaceType
	{
		[FieldAlias("none")]NONE,
		[FieldAlias("gym")]GYM,
		[FieldAlias("kitchen")]KITCHEN,
		[FieldAlias("bedroom")]BEDROOM,
		[FieldAlias("levelup")]LEVELUP,
	}
	#endregion

	#region Private Fields
	/// <summary>
	/// NONE marks a value that is not yet resolved. A category that still maps to NONE is re-read
	/// on every access.
	/// </summary>
	private EnumIncentiveType _eIncentiveType;
	private EnumPlaceType _ePlaceType;
	private List<string> _screenPosition;
	private List<string> _secondaryScreenPosition;
	#endregion

	#region Public Properties
	public EnumIncentiveType EIncentiveType {
		get {
			if (_eIncentiveType == EnumIncentiveType.NONE) {
				_eIncentiveType = Category.ToEnum<EnumIncentiveType>();
			}
			return _eIncentiveType;
		}
	}
	public EnumPlaceType EPlaceType {
		get {
			if (_ePlaceType == EnumPlaceType.NONE) {
				_ePlaceType = PlaceType.ToEnum<EnumPlaceType>();
			}
			return _ePlaceType;
		}
	}
	public int IncentiveId { get { return GetProperty(0, "IncentiveId"); } private set { SetProperty(value, "IncentiveId"); } }
	public string Category { get { return GetProperty(string.Empty, "Category"); } private set { SetProperty(value, "Category"); } }
	public string PlaceType { get { return GetProperty(string.Empty, "PlaceType"); } private set { SetProperty(value, "PlaceType"); } }
	public int MinAmount { get { return GetProperty(0, "MinAmount"); } private set { SetProperty(value, "MinAmount"); } }
	public int MaxAmount { get { return GetProperty(0, "MaxAmount");  } private set { SetProperty(value, "MaxAmount"); } }
	public string DisplayDescription {
		get {
			return GetProperty(string.Empty, "DisplayDescription");
		}
		set {
			SetProperty(value, "DisplayDescription");
		}
	}
	/// <summary>
	/// Built once from the "ScreenPosition" JSON array. Each entry is cast to string, so a
	/// non-string entry throws.
	/// </summary>
	public List<string> ScreenPosition { get {
			if (_screenPosition == null) {
				_screenPosition = new List<string>();
				JsonArray list = GetProperty<JsonArray>("ScreenPosition");
				foreach (string data in list) {
					_screenPosition.Add(data);
				}
			}
			return _screenPosition;
		}
	}
	public List<string> SecondaryScreenPosition { get {
			if (_secondaryScreenPosition == null) {
				_secondaryScreenPosition = new List<string>();
				JsonArray list = GetProperty<JsonArray>("SecondaryScreenPosition");
				foreach (string data in list) {
					_secondaryScreenPosition.Add(data);
				}
			}
			return _secondaryScreenPosition;
		}
	}
	#endregion
	
	#region Public functions
	public UnityEngine.Vector3 GiftRegularPosition()
	{
		// Entries 1, 3 and 5 are read, so the list needs at least six entries. If those entries
		// are "1.5", "0" and "-2", the result is (1.5, 0, -2). The invariant culture keeps "." as
		// the decimal point on every device.
		float x = Convert.ToSingle(ScreenPosition[1], CultureInfo.InvariantCulture);
		float y = Convert.ToSingle(ScreenPosition[3], CultureInfo.InvariantCulture);
		float z = Convert.ToSingle(ScreenPosition[5], CultureInfo.InvariantCulture);

		return new UnityEngine.Vector3(x, y, z);
	}

	public UnityEngine.Vector3 GiftSecondaryPosition()
	{
		// Same layout as GiftRegularPosition, read from "SecondaryScreenPosition".
		float x = Convert.ToSingle(SecondaryScreenPosition[1], CultureInfo.InvariantCulture);
		float y = Convert.ToSingle(SecondaryScreenPosition[3], CultureInfo.InvariantCulture);
		float z = Convert.ToSingle(SecondaryScreenPosition[5], CultureInfo.InvariantCulture);
		
		return new UnityEngine.Vector3(x, y, z);
	}
	#endregion
	
	#region Private functions
	#endregion
}

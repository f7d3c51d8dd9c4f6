using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using PlayFab.Json;
using Utils;

/// <summary>
/// A data model backed by one JSON object. A property reads the key named like itself unless a key
/// is given; numbers and strings are converted to the asked type, enums by their FieldAlias.
/// </summary>
public class BaseDataModel
{
	protected internal JsonObject parsedData;

	public BaseDataModel()
		: this(new JsonObject())
	{
	}

	public BaseDataModel(string data)
		: this(string.IsNullOrEmpty(data) ? new JsonObject() : (JsonObject)PlayFabSimpleJson.DeserializeObject(data))
	{
	}

	public BaseDataModel(JsonObject data)
	{
		parsedData = data ?? new JsonObject();
	}

	/// <summary>
	/// The value under propertyName, or default. GetProperty&lt;string&gt;(string.Empty) binds here
	/// too: then the empty string is the default value and the key is the calling property's name.
	/// </summary>
	public T GetProperty<T>(string propertyName, [CallerMemberName] object callerName = null)
	{
		if (string.IsNullOrEmpty(propertyName))
		{
			return GetProperty<T>(propertyName is T ? (T)(object)propertyName : default(T), callerName as string);
		}
		return GetProperty<T>(default(T), propertyName);
	}

	public T GetProperty<T>(T defaultValue = default(T), [CallerMemberName] string propertyName = null)
	{
		object value;
		if (propertyName == null || !parsedData.TryGetValue(propertyName, out value))
		{
			return defaultValue;
		}
		return ConvertValue(value, defaultValue);
	}

	public void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
	{
		parsedData[propertyName] = value;
	}

	/// <summary>
	/// The array under propertyName with each element converted to T; empty when there is none.
	/// </summary>
	public List<T> GetList<T>(string propertyName)
	{
		List<T> list = new List<T>();
		JsonArray array = GetProperty<JsonArray>(null, propertyName);
		if (array != null)
		{
			foreach (object element in array)
			{
				list.Add(ConvertValue(element, default(T)));
			}
		}
		return list;
	}

	/// <summary>
	/// Modifier objects {"Stat": name, "Id": id, "Property": stat property, "Value": formula},
	/// grouped by stat name.
	/// </summary>
	public Dictionary<string, List<BaseStat.Modifier>> ProcessModifiers(JsonArray modifiers)
	{
		Dictionary<string, List<BaseStat.Modifier>> result = new Dictionary<string, List<BaseStat.Modifier>>();
		if (modifiers == null)
		{
			return result;
		}
		foreach (JsonObject modifier in modifiers)
		{
			BaseDataModel entry = new BaseDataModel(modifier);
			string stat = entry.GetProperty<string>(null, "Stat");
			List<BaseStat.Modifier> list;
			if (!result.TryGetValue(stat, out list))
			{
				list = new List<BaseStat.Modifier>();
				result.Add(stat, list);
			}
			list.Add(new BaseStat.Modifier(entry.GetProperty<string>(null, "Id"), entry.GetProperty<string>(null, "Property"), entry.GetProperty<string>(null, "Value")));
		}
		return result;
	}

	private static T ConvertValue<T>(object value, T defaultValue)
	{
		if (value is T)
		{
			return (T)value;
		}
		if (value == null)
		{
			return defaultValue;
		}
		if (typeof(T).IsEnum)
		{
			return value.ToString().ToEnum<T>();
		}
		if (value is IConvertible)
		{
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
		return defaultValue;
	}
}

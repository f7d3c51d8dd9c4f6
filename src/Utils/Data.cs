using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Utils
{
	public static class Data
	{
		/// <summary>
		/// Sets each [DataBound] field of target (its own and its base classes') whose name is a key
		/// of data, converting the text to the field's type (enums by member name); other keys are
		/// left alone.
		/// </summary>
		public static void LoadPropertyData(object target, Dictionary<string, string> data)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(flags))
				{
					string text;
					if (field.IsDefined(typeof(DataBound), true) && data.TryGetValue(field.Name, out text))
					{
						object value = field.FieldType.IsEnum
							? Enum.Parse(field.FieldType, text, true)
							: Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture);
						field.SetValue(target, value);
					}
				}
			}
		}
	}
}

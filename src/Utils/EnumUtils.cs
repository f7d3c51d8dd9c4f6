using System;
using System.Reflection;

namespace Utils
{
	public static class EnumUtils
	{
		/// <summary>
		/// The member whose FieldAlias or name matches value, ignoring case; the default member
		/// (NONE) for null, empty or unknown values.
		/// </summary>
		public static T ToEnum<T>(this string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
				{
					FieldAliasAttribute alias = field.GetCustomAttribute<FieldAliasAttribute>();
					if ((alias != null && string.Equals(alias.Alias, value, StringComparison.OrdinalIgnoreCase))
						|| string.Equals(field.Name, value, StringComparison.OrdinalIgnoreCase))
					{
						return (T)field.GetValue(null);
					}
				}
			}
			return default(T);
		}
	}
}

using System;
using System.Reflection;

public static class EnumExtensions
{
	/// <summary>
	/// The FieldAlias by which data names this member, or the member's own name when it has none.
	/// </summary>
	public static string AliasAttribute(this Enum value)
	{
		string name = value.ToString();
		FieldInfo field = value.GetType().GetField(name);
		Utils.FieldAliasAttribute alias = field == null ? null : field.GetCustomAttribute<Utils.FieldAliasAttribute>();
		return alias != null ? alias.Alias : name;
	}
}

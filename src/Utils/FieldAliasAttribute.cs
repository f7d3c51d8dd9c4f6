using System;

namespace Utils
{
	/// <summary>
	/// The name by which data refers to an enum member.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class FieldAliasAttribute : Attribute
	{
		public string Alias { get; private set; }

		public FieldAliasAttribute(string alias)
		{
			Alias = alias;
		}
	}
}

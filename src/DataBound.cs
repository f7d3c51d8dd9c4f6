using System;

/// <summary>
/// Mark fields with this attribute if they should be exposed to data binding
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class DataBound : Attribute
{
}

/*
 * Holds one stat's definition as typed properties over the base model's stored data: its name,
 * bounds, formulas, initial value and the name of the class used to build it. Every setter except
 * StatType's is private. The stat's enum kind is resolved lazily from Name and cached.
 */
using UnityEngine;
using Utils;
using System;

public class StatDataModel : BaseDataModel
{
	public enum EnumStatsType
    {
		NONE,
		[FieldAlias("xp")]XP,
		[FieldAlias("thin")]THIN,
		[FieldAlias("muscle")]MUSCLE,
		[FieldAlias("fat")]FAT,
		[FieldAlias("food")]FOOD,
		[FieldAlias("stamina")]STAMINA,
		[FieldAlias("mood")]MOOD,
    }

    private EnumStatsType _eStatsType;

    public StatDataModel()
        : base()
    {
    }

    public string Name
    {
        get { return GetProperty<string>(string.Empty); }
        private set { SetProperty(value); }
    }

    public int Min
    {
        get { return GetProperty<int>(0); }
        private set { SetProperty(value); }
    }

    public int Max
    {
        get { return GetProperty<int>(0); }
        private set { SetProperty(value); }
    }

    public string RestoreFormula
    {
        get { return GetProperty<string>(string.Empty); }
        private set { SetProperty(value); }
    }

    public string RateFormula
    {
        get { return GetProperty<string>(string.Empty); }
        private set { SetProperty(value); }
    }

    public int InitialValue
    {
        get { return GetProperty<int>(0); }
        private set { SetProperty(value); }
    }

    public string StatType
    {
		get { return GetProperty<string>(string.Empty); }
		set { SetProperty(value); }
    }

	public Type StatClassType 
	{
		// Type.GetType returns null when the name cannot be resolved, so StatType must name a type
		// the runtime can find.
		get { return Type.GetType(this.StatType); }
	}

    public EnumStatsType EStatsType
    {
        get
        {
            // NONE doubles as the not-yet-resolved marker, so a Name that maps to NONE is looked
            // up again on every read.
            if (_eStatsType == EnumStatsType.NONE)
                _eStatsType = EnumUtils.ToEnum<EnumStatsType>(Name);
            return _eStatsType;
        }
    }

    override public string ToString()
    {
        // For example: Stat fat:(0, 100).
        return string.Format("Stat {0}:({1}, {2})", this.Name, this.Min, this.Max );
    }
}

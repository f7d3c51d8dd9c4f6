/// <summary>
/// Lists resource kinds; each value except NONE carries a lowercase alias string through
/// Utils.FieldAlias.
/// </summary>
public class Resource {

	public enum ResourceType
	{
        NONE,
		[Utils.FieldAlias("coins")]
		COINS,
		[Utils.FieldAlias("food")]
		FOOD,
		[Utils.FieldAlias("stamina")]
		STAMINA,
		[Utils.FieldAlias("xp")]
		XP,
		[Utils.FieldAlias("weight")]
		WEIGHT,
		[Utils.FieldAlias("mood")]
		MOOD,
		[Utils.FieldAlias("level")]
		LEVEL,
		[Utils.FieldAlias("fat")]
		FAT,
		[Utils.FieldAlias("muscle")]
		MUSCLE,
		[Utils.FieldAlias("thin")]
		THIN
	}
}

/// <summary>
/// The pet's weight in kilograms, from its body composition: a lean base weight plus the kilos
/// of every FAT and MUSCLE point. THIN changes the shape only.
/// </summary>
public class FitnessManager : MonoBehaviourSingleton<FitnessManager>
{
	public const float FatKiloPerPoint = 0.5f;
	private const float MuscleKiloPerPoint = 0.25f;
	private const float LeanWeight = 50f;

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public float CurrentWeight
	{
		get
		{
			StatsManager stats = StatsManager.Instance;
			return Weight(stats.GetCurrentResource(StatDataModel.EnumStatsType.FAT), stats.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE));
		}
	}

	/// <summary>
	/// The weight with FAT and MUSCLE at their minimum.
	/// </summary>
	public float AbsoluteMinWeight
	{
		get
		{
			BaseStat fat = StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.FAT);
			BaseStat muscle = StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.MUSCLE);
			return Weight(fat != null ? fat.Min : 0f, muscle != null ? muscle.Min : 0f);
		}
	}

	private static float Weight(float fat, float muscle)
	{
		return LeanWeight + fat * FatKiloPerPoint + muscle * MuscleKiloPerPoint;
	}
}

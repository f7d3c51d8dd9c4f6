/// <summary>
/// Extension-method form of MathUtils.Map, passing every argument through unchanged.
/// </summary>
public static class FloatExtensions
{
	public static float Map(this float value, float fromMin, float fromMax, float toMin, float toMax)
	{
		return Utils.MathUtils.Map(value, fromMin, fromMax, toMin, toMax);
	}
}

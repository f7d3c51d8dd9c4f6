// Stand-in for NGUI: NGUIText, only its text alignment enum.
public static class NGUIText
{
	public enum Alignment
	{
		Center,
	}
}

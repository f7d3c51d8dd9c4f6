/// <summary>
/// Ways to unlock an item; coins are the only one.
/// </summary>
public enum UnlockType
{
	Coins,
}

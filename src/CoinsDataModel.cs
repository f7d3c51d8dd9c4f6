/// <summary>
/// A coin pack; CustomData "CoinAward" is the number of coins it gives.
/// </summary>
public class CoinsDataModel : ShopItemDataModel
{
	public uint CoinAward
	{
		get { return GetProperty<uint>(0); }
	}
}

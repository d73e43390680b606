/// <summary>
/// Card constants as GachaMovie names them.
/// </summary>
public class CardConst
{
	/// <summary>
	/// The card rarity ids of CommonConst.
	/// </summary>
	public enum RARITY
	{
		NOMAL = CommonConst.RARITY_NOMAL,
		HIGH_NOMAL = CommonConst.RARITY_HIGH_NOMAL,
		RARE = CommonConst.RARITY_RARE,
		SUPER = CommonConst.RARITY_S_RARE,
		ULTIMATE = CommonConst.RARITY_U_RARE,
		PRINCESS = CommonConst.RARITY_P_RARE,
	}
}

/// <summary>
/// デッキ編成のカード選択リストの1行分
/// </summary>
public class DeckCardData
{
	// 所持カード
	public MPlayerCard PlayerCard { get; private set; }
	// デッキ内の位置（1始まり、0は未選択）
	public int SelectIndex { get; set; }
	// リーダーカードか
	public bool IsLeaderCard { get; set; }

	public DeckCardData(MPlayerCard card)
	{
		PlayerCard = card;
		SelectIndex = 0;
		IsLeaderCard = false;
	}
}

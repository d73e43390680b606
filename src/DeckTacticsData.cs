/// <summary>
/// デッキ編成の戦術選択リストの1行分
/// </summary>
public class DeckTacticsData
{
	// 所持戦術
	public MPlayerTactics PlayerTactics { get; private set; }
	// 戦術デッキ内の位置（1始まり、0は未選択）
	public int SelectIndex { get; set; }

	public DeckTacticsData(MPlayerTactics tactics)
	{
		PlayerTactics = tactics;
		SelectIndex = 0;
	}
}

/// <summary>
/// デッキ画面の合計値（コスト、人数、パラメータ）
/// </summary>
public class DeckSceneParam
{
	// 現在のコスト（カード＋戦術）
	public int CurrentCost { get; set; }
	// コスト上限
	public int TotalCost { get; set; }
	// 選択中のカード枚数
	public int SelectCardCount { get; set; }
	// カード枚数の上限
	public int MaxCardCount { get; set; }
	// 戦術数の上限
	public int MaxTacticsCount { get; set; }
	// 運動の合計
	public int TotalSports { get; set; }
	// 知識の合計
	public int TotalKnowledge { get; set; }
	// 感性の合計
	public int TotalSense { get; set; }

	/// <summary>
	/// 値をコピーした別のインスタンスを返す
	/// </summary>
	public static DeckSceneParam Clone(DeckSceneParam param)
	{
		return param == null ? new DeckSceneParam() : (DeckSceneParam)param.MemberwiseClone();
	}
}

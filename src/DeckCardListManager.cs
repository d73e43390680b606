using System.Collections.Generic;

/// <summary>
/// デッキ編成中に選択しているカードと戦術を保持し、合計値とコスト上限を管理する
/// </summary>
public class DeckCardListManager
{
	private static DeckCardListManager m_instance = null;

	// 選択中のカード（先頭がリーダー）
	public List<MPlayerCard> PlayerCard { get; private set; }
	// 選択中の戦術
	public List<MPlayerTactics> TacticsList { get; private set; }
	// 合計値
	public DeckSceneParam Param { get; private set; }
	// 直前の追加がコスト超過で失敗したか
	public bool IsConstOverError { get; private set; }

	// 直前の失敗時のコスト超過分
	private int m_overCost = 0;

	private DeckCardListManager()
	{
		PlayerCard = new List<MPlayerCard>();
		TacticsList = new List<MPlayerTactics>();
		Param = new DeckSceneParam();
	}

	public static DeckCardListManager GetInstance()
	{
		if (m_instance == null) {
			m_instance = new DeckCardListManager();
		}
		return m_instance;
	}

	/// <summary>
	/// 選択を空にして、上限値を param から取り直す
	/// </summary>
	public void Init(DeckSceneParam param)
	{
		Param = DeckSceneParam.Clone(param);
		PlayerCard.Clear();
		TacticsList.Clear();
		IsConstOverError = false;
		m_overCost = 0;
		UpdateParam();
	}

	/// <summary>
	/// カードの選択を切り替える。選択済みなら外し、未選択なら末尾に加える。
	/// 上限枚数かコスト上限を超える場合は加えずに false を返す。
	/// </summary>
	public bool SetPlayerCard(MPlayerCard card)
	{
		IsConstOverError = false;
		int index = IndexOfCard(card);
		if (index >= 0) {
			PlayerCard.RemoveAt(index);
			UpdateParam();
			return true;
		}
		if (PlayerCard.Count >= Param.MaxCardCount) {
			return false;
		}
		int cost = Param.CurrentCost + card.Data["cost"].ToInt();
		if (cost > Param.TotalCost) {
			IsConstOverError = true;
			m_overCost = cost - Param.TotalCost;
			return false;
		}
		PlayerCard.Add(card);
		UpdateParam();
		return true;
	}

	/// <summary>
	/// カードを選択から外す
	/// </summary>
	public void SetRemovePlayerCard(MPlayerCard card)
	{
		int index = IndexOfCard(card);
		if (index >= 0) {
			PlayerCard.RemoveAt(index);
			UpdateParam();
		}
	}

	/// <summary>
	/// カードの選択をすべて外す
	/// </summary>
	public void ResetPlayerCard()
	{
		PlayerCard.Clear();
		UpdateParam();
	}

	/// <summary>
	/// 戦術の選択を切り替える。上限数かコスト上限を超える場合は加えずに false を返す。
	/// </summary>
	public bool SetPlayerTactics(MPlayerTactics tactics)
	{
		IsConstOverError = false;
		int tacticsId = tactics.Data["tactics_id"].ToInt();
		int index = TacticsList.FindIndex(t => t.Data["tactics_id"].ToInt() == tacticsId);
		if (index >= 0) {
			TacticsList.RemoveAt(index);
			UpdateParam();
			return true;
		}
		if (TacticsList.Count >= Param.MaxTacticsCount) {
			return false;
		}
		int cost = Param.CurrentCost + tactics.Tactics.Data["cost"].ToInt();
		if (cost > Param.TotalCost) {
			IsConstOverError = true;
			m_overCost = cost - Param.TotalCost;
			return false;
		}
		TacticsList.Add(tactics);
		UpdateParam();
		return true;
	}

	/// <summary>
	/// 直前にコスト超過で失敗したときの超過分
	/// </summary>
	public int GetOverCost()
	{
		return m_overCost;
	}

	// カードはIDで探す（デッキのコピーと一覧で別インスタンスの場合があるため）
	private int IndexOfCard(MPlayerCard card)
	{
		string id = card.Data["id"].ToString();
		return PlayerCard.FindIndex(c => c.Data["id"].ToString() == id);
	}

	// 選択中のカードと戦術から合計値を計算し直す
	private void UpdateParam()
	{
		int cost = 0;
		int sports = 0;
		int knowledge = 0;
		int sense = 0;
		foreach (MPlayerCard card in PlayerCard) {
			cost += card.Data["cost"].ToInt();
			sports += card.Vit;
			knowledge += card.Int;
			sense += card.Chr;
		}
		foreach (MPlayerTactics tactics in TacticsList) {
			cost += tactics.Tactics.Data["cost"].ToInt();
		}
		Param.CurrentCost = cost;
		Param.TotalSports = sports;
		Param.TotalKnowledge = knowledge;
		Param.TotalSense = sense;
		Param.SelectCardCount = PlayerCard.Count;
	}
}

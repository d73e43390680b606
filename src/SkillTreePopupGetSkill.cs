/*
 * Drives the popup where the player chooses how many points to spend on leveling a skill. setItem
 * works out the spendable points from the max level, the current level, the cost per level and the
 * points held. It preselects one level's cost when that is affordable, then calls setPoint, which
 * sets the minus, plus, all and OK buttons and refreshes the point and level texts. The e_ touch
 * handlers change m_usePoint in steps of require_point and call setPoint again. Callers read the
 * choice through getUsePoint and getAcquireLevel.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スキルツリーポップアップスキル習得
/// </summary>
public class SkillTreePopupGetSkill : MonoBehaviour, UIReceiver {
	/// <summary>
	/// Set to the shown skill at the end of setItem.
	/// </summary>
	public SkillTreeData data;

	/// <summary>
	/// UIReceiver のリセット
	/// </summary>
	public void UIReceiverReset()
	{
	}
	/// <summary>
	/// 触ることのできる UIの送り先を取得する.
	/// </summary>
	/// <returns>親へのメッセージを許可するならNULL, 禁止にするなら何らかのオプジェクトを.</returns>
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	// LWFパーツ
	private LWFParts lwfParts;

	private int m_totalPoint;
	private int m_canUsePoint;
	private int m_usePoint;
	private int m_requirePoint;
	/// <summary>
	/// Whole levels affordable; the plus and all handlers use it to snap m_usePoint to a multiple
	/// of m_requirePoint.
	/// </summary>
	private int m_canLevelup;
	private int m_level;

	/// <summary>
	/// アウェイク
	/// </summary>
	private void Awake()
	{
		if(lwfParts == null)
			lwfParts = gameObject.GetComponent<LWFParts>();
	}


	/// <summary>
	/// アイテムセット
	/// </summary>
	/// <param name="item">アイテム</param>
	public void setItem(SkillTreeData item, SkillTreeSummaryData summary)
	{
		if (item.level > 0) {
			lwfParts.SetText("text_skillName",item.Text["SKILL_NAME_WITH_LEVEL"]);
		} else {
			lwfParts.SetText("text_skillName",item.Data["name"].ToString());
		}
		lwfParts.SetText("text_skillEffect",item.Data["bonus_text"].ToString());

		// ポイント計算
		m_level = item.level;
		m_totalPoint = summary.availablePoint; // 所持ポイント
		// require_point must be non-zero, because it divides m_canUsePoint below and m_usePoint in
		// getAcquireLevel.
		m_requirePoint = item.Data["require_point"].ToInt(); // 必要消費ポイント
		// 使うことが可能なポイント = (現在のレベルから見た)レベル最大値 - 現在のレベル
		m_canUsePoint = (item.Data["max_level"].ToInt() - item.level) * m_requirePoint;
		// 所持ポイントを超えた使用ポイント
		if (m_totalPoint < m_canUsePoint) {
			// Example: max_level 10, level 7 and cost 5 give 15 points; holding 12 cuts this to
			// 12, and m_canLevelup becomes 12 / 5 = 2.
			m_canUsePoint = m_totalPoint;
		}
		// 習得可能レベル数
		m_canLevelup = m_canUsePoint / m_requirePoint;

		string str = SkillTreeUtil.skillTreeTextDict["HAS_POINT_LABEL"].Trans(new Hashtable(){{"point",m_totalPoint.ToString()}});
		lwfParts.SetText("text_mypoint",str);

		lwfParts.SetTextFit("text_usePoint",SkillTreeUtil.skillTreeTextDict["USE_POINT"].Trans(new Hashtable(){{"point",m_requirePoint.ToString()}}));

		// One level's cost is preselected only if it fits in the spendable points; otherwise the
		// count starts at zero.
		if (m_canUsePoint >= m_requirePoint) {
			m_usePoint = m_requirePoint;
		} else {
			m_usePoint = 0;
		}
		// 状態更新
		setPoint();
		data = item;
	}

	/// <summary>
	/// ポイント計算
	/// </summary>
	private void setPoint()
	{
		// Nothing spendable disables all four buttons; zero chosen with points available enables
		// only plus and all; a choice at or above the spendable amount enables only minus and OK;
		// any other choice enables all four.
		string buttonAnim = "deactivate";
		// マイナスボタンがなくなった使用ゼロ地点とマックスポイント使用地点の考慮
		if (m_usePoint == 0 && m_canUsePoint == 0) {
			lwfParts.SetEnableButtonMC("minusBtnMc",false,buttonAnim);
			lwfParts.SetEnableButtonMC("plusBtnMc",false,buttonAnim);
			lwfParts.SetEnableButtonMC("allBtnMc",false,buttonAnim);
			lwfParts.SetEnableButtonMC("okMC",false,buttonAnim);
		} else if (m_usePoint == 0 && m_canUsePoint > 0) {
			lwfParts.SetEnableButtonMC("minusBtnMc",false,buttonAnim);
			lwfParts.SetEnableButtonMC("plusBtnMc",true,1);
			lwfParts.SetEnableButtonMC("allBtnMc",true,1);
			lwfParts.SetEnableButtonMC("okMC",false,buttonAnim);
		} else if (m_usePoint > 0 && m_usePoint >= m_canUsePoint) {
			lwfParts.SetEnableButtonMC("minusBtnMc",true,1);
			lwfParts.SetEnableButtonMC("plusBtnMc",false,buttonAnim);
			lwfParts.SetEnableButtonMC("allBtnMc",false,buttonAnim);
			lwfParts.SetEnableButtonMC("okMC",true,1);
		} else {
			lwfParts.SetEnableButtonMC("minusBtnMc",true,1);
			lwfParts.SetEnableButtonMC("plusBtnMc",true,1);
			lwfParts.SetEnableButtonMC("allBtnMc",true,1);
			lwfParts.SetEnableButtonMC("okMC",true,1);
		}
		lwfParts.SetText("text_point",m_usePoint.ToString());
		// after_level adds getAcquireLevel: at level 7 with 10 points chosen at a cost of 5, it
		// shows 7 and 9.
		lwfParts.SetTextFit("text_upLv",SkillTreeUtil.skillTreeTextDict["LV_UP"].Trans(new Hashtable(){{"level",m_level},{"after_level",m_level+getAcquireLevel()}}));
	}

	/// <summary>
	/// 使ったポイント取得
	/// </summary>
	/// <returns>使ったポイント</returns>
	public int getUsePoint()
	{
		return m_usePoint;
	}

	/// <summary>
	/// 取得レベル取得
	/// </summary>
	/// <returns>取得レベル</returns>
	public int getAcquireLevel()
	{
		// m_usePoint is only ever set to multiples of m_requirePoint, so this division is exact.
		return m_usePoint / m_requirePoint;
	}

	/// <summary>
	/// マイナスタッチハンドラ
	/// </summary>
	/// <param name="ev">イベント情報</param>
	private void e_minusBT(UIEvent ev)
	{
		// Anything other than a touch event is ignored.
		if (!ev.touchEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		m_usePoint -= m_requirePoint;
		// The count is clamped at zero.
		if (m_usePoint < 0) {
			m_usePoint = 0;
		}
		setPoint();
	}

	/// <summary>
	/// プラスタッチハンドラ
	/// </summary>
	/// <param name="ev">イベント情報</param>
	private void e_plusBT(UIEvent ev)
	{
		if (!ev.touchEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		m_usePoint += m_requirePoint;
		// An overshoot snaps to the largest whole-level amount: with 12 spendable at 5 each, 10 +
		// 5 = 15 becomes 2 × 5 = 10.
		if (m_usePoint > m_canUsePoint) {
			m_usePoint = m_canLevelup * m_requirePoint;
		}
		setPoint();
	}

	/// <summary>
	/// 全てタッチハンドラ
	/// </summary>
	/// <param name="ev">イベント情報</param>
	private void e_allBT(UIEvent ev)
	{
		if (!ev.touchEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		// Selects every affordable level at once.
		m_usePoint = m_canLevelup * m_requirePoint;
		setPoint();
	}

}

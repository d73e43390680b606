/*
 * Fills the popup listing what a skill grants: its name, its bonus text and up to six level/effect
 * lines from its special-skill list. The name comes from item.Text once the skill has a level.
 * lwfParts is looked up in Awake, so setItem must run after it.
 */
using UnityEngine;

/// <summary>
/// スキルツリーポップアップ取得可能スキル
/// </summary>
public class SkillTreePopupAvailable : MonoBehaviour {
	// LWFパーツ
	private LWFParts lwfParts;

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
	public void setItem(SkillTreeData item)
	{
		if (item.level > 0) {
			lwfParts.SetText("text_skillName",item.Text["SKILL_NAME_WITH_LEVEL"]);
		} else {
			lwfParts.SetText("text_skillName",item.Data["name"].ToString());
		}
		lwfParts.SetText("text_bonus",item.Data["bonus_text"].ToString());
		// There are six fixed slots, so entries past the sixth are not shown; unused slots are
		// cleared so earlier text does not remain.
		for (int i = 0; i < 6; i++) {
			// Field names are 1-based: i = 0 writes text_lineLevel1.
			int lineNo = i+1;
			if (i < item.specialSkillList.Count) {
				JSON.JsonParse special = item.specialSkillList[i];
				lwfParts.SetText("text_lineLevel" + lineNo,
					SkillTreeUtil.formatPrefixLevel(special["level"].ToInt())
				);
				lwfParts.SetText("text_lineEffect" + lineNo,special["bonus_text"].ToString());
			} else {
				lwfParts.SetText("text_lineLevel" + lineNo,string.Empty);
				lwfParts.SetText("text_lineEffect" + lineNo,string.Empty);
			}
		}
	}
}

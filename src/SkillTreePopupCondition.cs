/*
 * Fills the unlock-condition popup with the localized MESSAGE_CONDITION text, with this skill's
 * name given as "skill", and with the name of the skill found in the player.playerskill master by
 * parent_id.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スキルツリーポップアップ取得条件
/// </summary>
public class SkillTreePopupCondition : MonoBehaviour {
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
		string condition = SkillTreeUtil.skillTreeTextDict["MESSAGE_CONDITION"].Trans(new Hashtable(){{"skill",item.Data["name"].ToString()}});
		lwfParts.SetText("text_skillCondition",condition);
		lwfParts.SetText("text_skillName",MasterData.Get("player.playerskill",item.Data["parent_id"].ToInt())["name"].ToString());
	}

}

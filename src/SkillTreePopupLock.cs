using UnityEngine;

/// <summary>
/// スキルツリーポップアップ未習得
/// </summary>
public class SkillTreePopupLock : MonoBehaviour {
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
		lwfParts.SetText("text_skillName",item.Data["name"].ToString());
		// The effect label is joined straight onto the bonus text with no separator.
		lwfParts.SetText("text_skillEffect",SkillTreeUtil.skillTreeTextDict["LABEL_EFFECT"].ToString() + item.Data["bonus_text"].ToString());
	}

}

/*
 * Fills the level-up result popup from the local skill data and the response JSON. It shows a red
 * "LEVEL UP!!" tag followed by the before and after levels, with the after level in another color,
 * and swaps the level text for MESSAGE_LEVEL_UP_GET_SKILL on a 0-to-1 change. The bonus text and
 * six special-skill lines follow, with unused slots cleared.
 */
using UnityEngine;

/// <summary>
/// スキルツリーポップアップスキル習得結果
/// </summary>
public class SkillTreePopupGetSkillResult : MonoBehaviour {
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
	/// <param name="data">ローカルデータ</param>
	/// <param name="json">取得データ</param>
	public void setItem(SkillTreeData data, JSON.JsonParse json)
	{
		lwfParts.SetText("text_skillName",data.Data["name"].ToString());
		string levelupStr = colorTagString("LEVEL UP!!");
		string lvStr = SkillTreeUtil.formatPrefixLevel(json["before_level"].ToInt());
		lvStr += " → "+colorTagString(SkillTreeUtil.formatPrefixLevel(json["after_level"].ToInt()),"#69FAFA");
		// The 0-to-1 case replaces only the arrow text; the "LEVEL UP!!" prefix is still added
		// before it.
		if(json["before_level"].ToInt() == 0 && json["after_level"].ToInt() == 1){
			GetText ut = new GetText("ui_skillTree");
			lvStr = ut["MESSAGE_LEVEL_UP_GET_SKILL"].ToString();
		}
		lwfParts.SetText("text_skillLevel",levelupStr+" "+lvStr);
		lwfParts.SetText("text_bonus",data.Data["bonus_text"].ToString());
		for (int i = 0; i < 6; i++) {
			int lineNo = i+1;
			if (i < data.specialSkillList.Count) {
				JSON.JsonParse special = data.specialSkillList[i];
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

	/// <summary>
	/// カラータグをつける
	/// </summary>
	/// <param name="str">文字列</param>
	/// <param name="colorStr">文字カラー</param>
	/// <returns>カラータグ付き文字列</returns>
	public string colorTagString(string str,string colorStr="red"){
		// A null or empty color falls back to "red": ("x", "") gives "<color=red>x</color>".
		if(colorStr == null || colorStr.Length == 0) colorStr = "red";
		return "<color="+colorStr+">" + str + "</color>";
	}
}

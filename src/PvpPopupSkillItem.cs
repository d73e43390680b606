/*
 * Shows one chain skill row with its name, trigger condition and effect text taken from a
 * ChainListData, using the LWFParts that Awake finds on the same object.
 */
using UnityEngine;

/// <summary>
/// PVP結果画面 スキルポップアップ リスト一要素スクリプト
/// </summary>
public class PvpPopupSkillItem : MonoBehaviour
{
	private LWFParts lwfParts;

	void Awake()
	{
		if (lwfParts == null) {
			lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}

	public void SetItem( PvpResultScene.ChainListData item )
	{
		lwfParts.SetText( "text_skillName", item.name );
		lwfParts.SetText( "text_rule", item.condition );
		lwfParts.SetText( "text_effect", item.description );
	}
}

/*
 * Lists chain skills on the PVP result screen. Start sets the scroll's empty-list message from the
 * ui_pvp text, and setList binds each ChainListData to the PvpPopupSkillItem on its row, skipping
 * rows that lack that script.
 */
using UnityEngine;
using System.Collections.Generic;

using JSON;
using HTTP;


/// <summary>
/// PVP結果画面 スキルポップアップ
/// </summary>
public class PvpPopupSkill : MonoBehaviour
{
	public GameObject scrollArea;		// スキルポップアップのスクロール

	void Start()
	{
		if( scrollArea != null ){
			GetText uiPvpText = new GetText( "ui_pvp" );
			scrollArea.GetComponent<ScrollParts>().SetNoneDataText( uiPvpText["MESSAGE_NO_CHAIN_SKILL"].ToString() );
		}
	}

	public void setList( List<PvpResultScene.ChainListData> skillList )
	{
		ScrollParts.setScroll( scrollArea, skillList, (PvpResultScene.ChainListData item, UIParts parts) => {
			var script = parts.gameObject.GetComponent<PvpPopupSkillItem>();

			if( script == null ) {
				return;
			}
			script.SetItem( item );
		});	
	}
}

/*
 * Fills the growth popup on the PVP result screen by passing each GrowUpListData to the
 * PvpPopupGrowUpItem on its scroll row; a row that lacks that script logs an error and stays
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

using JSON;
using HTTP;

/// <summary>
/// PVP 結果画面 成長値ポップアップ
/// </summary>
public class PvpPopupGrowUp : MonoBehaviour
{
	public GameObject scrollArea;		// 成長値スクロール

	public void setList( List<PvpResultScene.GrowUpListData> growDataList )
	{
		ScrollParts.setScroll( scrollArea, growDataList, (PvpResultScene.GrowUpListData item, UIParts parts) => {
			var script = parts.gameObject.GetComponent<PvpPopupGrowUpItem>();
			if( script == null ) {
				Debug.LogError( "PvpPopupGrowUp SetItem is Error!!!" );
				return;
			}
			script.SetItem( item );
		});	
	}
}

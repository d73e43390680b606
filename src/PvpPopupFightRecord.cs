/*
 * Drives the PVP fight history popup. Start sets the scroll's empty-list message, and
 * PvpPopupFightRecordInit clears the scroll and requests /api/battle/history/. When the response
 * arrives it hands the histories and my_player_id to SetList, which binds each entry to the
 * PvpFightRecordItem on its row.
 */
using UnityEngine;

using HTTP;
using JSON;

/// <summary>
/// PVP戦績一覧ポップアップのスクリプト
/// </summary>
public class PvpPopupFightRecord : MonoBehaviour {

	private GameObject scrollObj;

	void Awake()
	{
		if (scrollObj == null) {
			// The scroll object is found among the children during Awake, so
			// PvpPopupFightRecordInit depends on Awake having run.
			scrollObj = gameObject.GetComponentInChildren<VScrollParts>().gameObject;
		}
	}

	void Start()
	{
		if( scrollObj != null ){
			GetText uiPvpText = new GetText( "ui_pvp" );
			scrollObj.GetComponent<ScrollParts>().SetNoneDataText( uiPvpText["MESSAGE_NO_FIGHT_RECORD"].ToString() );
		}
	}

	/// <summary>
	/// PVP戦績の初期化を行う
	/// </summary>
	public void PvpPopupFightRecordInit()
	{
		VScrollParts vscroll = scrollObj.GetComponent<VScrollParts>();
		vscroll.ClearChildren();

		RequestMessage requestMessage = HTTP.RequestManager.API.get( "/api/battle/history/" );

		requestMessage.Send( (ResponseMessage response) => {
			// my_player_id travels with every row so each item can tell which side of the battle
			// the player was on.
			SetList( response.data["histories"], response.data["my_player_id"].ToString() );
		});
	}


	/// <summary>
	/// スクロールにデータを渡し描画を行う
	/// </summary>
	private void SetList( JsonParse data, string myID)
	{
		ScrollParts.setScroll(scrollObj, data.ToArray(), (JsonParse item, UIParts parts) => {
			var script = parts.gameObject.GetComponent<PvpFightRecordItem>();
			// Rows without a PvpFightRecordItem are left empty without an error.
			if (script == null) {
				return;
			}
			script.SetItem(item, myID);
		});
	}

}

/*
 * Guild battle record popup. setItems writes the guild summary from jsonData["guild"] and lists at
 * most 20 entries of result_list, in their given order. A row's detail button requests that
 * match's detail using the row's MatchingID. The response is handed to resultDetail before the
 * detail popup is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JSON;

public class GvgRecord : MonoBehaviour {
	public 	LWFParts 		recordBaseLwf;
	public 	GameObject 		scrollArea;
	public GvgResultDetail 	resultDetail;
	private GetText 		_unitDict;
	private GetText 		_textDict;

	/// <summary>
	/// Caps how many results the list shows.
	/// </summary>
	private const int		LIMIT_ITEM_COUNT = 20;	// 20件まで

	// Use this for initialization
	void Awake () {
		if ( this.recordBaseLwf == null ) {
			this.recordBaseLwf = this.gameObject.GetComponent<LWFParts>();
		}

		// テキスト
		_unitDict 	= new GetText("label_unit");
		_textDict 	= new GetText("ui_gvg");

		// 戦績なし
		ScrollParts scroll = scrollArea.GetComponent<ScrollParts>();
		if(scroll != null)
		{
			scroll.SetNoneDataText(_textDict["MESSAGE_RECORD_NO_DATA"].ToString());	// 戦績なし
		}
	}
	
	/// <summary>
	/// アイテムの表示
	/// </summary>
	/// <param name="jsonData">データ</param>
	public void setItems(JsonParse jsonData)
	{
		JsonParse		guildData	= jsonData["guild"];

		// base
		recordBaseLwf.SetText("text_popUpTitle", _textDict["LABEL_RECORD_TITLE"].ToString());	// 試合結果一覧
		recordBaseLwf.SetText("text_guildLv", 	guildData["level"].ToString()); 	// ギルドLv
		recordBaseLwf.SetText("text_guildExp", 	guildData["experience"].ToString() + _unitDict["UNIT_POINT"].ToString());	// ギルド経験値
		recordBaseLwf.SetText("text_memberNum",
			guildData["member_count"].ToString() + "/" + guildData["limit_member_count"].ToString() + _unitDict["UNIT_HUMAN"].ToString());

		recordBaseLwf.SetText("text_winNum", 	guildData["win_count"].ToString() + _unitDict["UNIT_WIN"].ToString());	// 勝利数
		
		// record item
		List<JsonParse>		ret	= new List<JsonParse>();
		List<JsonParse>		recordList	= jsonData["result_list"].ToList();
		int limit = LIMIT_ITEM_COUNT;
		// Each item is added before the counter drops, so 25 results stop after exactly 20. An
		// empty list shows the no-data text set in Awake.
		foreach(var json in recordList)
		{
			ret.Add(json);
			--limit;
			if (limit <= 0)
			{
				break;
			}
		}

		ScrollParts.setScroll ( scrollArea, ret, new Action<JsonParse, UIParts>( (item, parts) => {
			GvgRecordItem item_ 	= parts.gameObject.GetComponent<GvgRecordItem>();
			if(item_ != null){
				item_.setItem(item);
			}
		}));// スクロールを表示
	}

	/// <summary>
	/// 明細へボタン押下
	/// </summary>
	/// <param name="e">E.</param>
	private void e_entryMenberBT(UIEvent e)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// The tapped object must carry a GvgRecordItem whose MatchingID was filled by setItem.
		GvgRecordItem			selectItem				= e.parts.gameObject.GetComponent<GvgRecordItem>();

		// APIで情報取得
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/result/detail/" + selectItem.MatchingID + "/");
		// The detail data and MatchingId are set before the popup opens; resultDetail needs
		// MatchingId for its history button.
		request.Send( (response) => {
											this.resultDetail.setItems( response.data );
											this.resultDetail.MatchingId = selectItem.MatchingID;
											PopupParts popupParts 		= Singleton<PopupManager>.instance.show( "popUpResultDetail", null );
										}, null);
	}
}

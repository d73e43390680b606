/*
 * Sets the comment popup's localized title and empty-list text, then fills the scroll area with
 * one GvgBattleCommentItem per comment, looking up each author in the given player dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class GvgBattleCommentList : MonoBehaviour {
	public GameObject _scrollArea = null;
	public GameObject _baseWindows = null;
	private GetText _textDict = null;

	// Use this for initialization
	public void InitScreen() {
		LWFParts lp = _baseWindows.GetComponent<LWFParts>();
		_textDict = new GetText("ui_gvg_battle");
		// テキスト各種登録
		if(lp != null) {
			lp.SetText("text_popUpTitle", _textDict["COMMENT_POPUP_TITLE"].ToString());
			lp.SetText("text_comment", string.Empty); // コメントなし時用
		}

		// スクロール関連
		ScrollParts scrollParts = _scrollArea.GetComponent<ScrollParts>();
		if(scrollParts != null) {
			scrollParts.SetNoneDataText(_textDict["MESSAGE_COMMENT_NO_DATA"].ToString());
		}

	}
	
	public void SetItem(JSON.JsonParse comments, Dictionary<string, GvgPlayerInfo> players)
	{
		// GvgCommentScrollパーツの情報表示
		ScrollParts.setScroll(_scrollArea, comments.ToList(), (JSON.JsonParse item, UIParts parts) => {
			// Rows lacking GvgBattleCommentItem are logged and left unfilled.
			GvgBattleCommentItem battleCommentItme = parts.gameObject.GetComponent<GvgBattleCommentItem>();
			if(battleCommentItme == null) {
				Debug.LogError("PvpPopup SetItem is Error!!!");
				return;
			}

			// players must contain every comment's player_id, or the dictionary indexer throws
			// KeyNotFoundException.
			battleCommentItme.SetItem(item, players[item["player_id"].ToString()]);
		});
	}
}

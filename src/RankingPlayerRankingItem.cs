/*
 * Fills one row of the player ranking list from a JSON entry: leader card avatar, rank text and
 * medal frame, nickname, level and score. setItem relies on Awake having cached the LWF parts and
 * text dictionaries, and it stores the entry in data after ForceExec is called on the new values.
 */
using System;
using System.Collections;
using UnityEngine;
using JSON;
using LWF;

/// <summary>
/// プレイヤーランキングの各項目
/// </summary>
public class RankingPlayerRankingItem : MonoBehaviour {
	public JsonParse data;
	private LWFParts lwfParts;
	private GetText textDict;

	/// <summary>
	/// 単位の文言辞書
	/// </summary>
	private GetText _unitDict;

	private void Awake() {
		if (lwfParts == null) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}

		textDict = new GetText("ui_ranking");

		_unitDict = new GetText("label_unit");
	}

	/// <summary>
	/// 設定処理
	/// </summary>
	/// <param name="item"></param>
	public void setItem(JsonParse item) {
		// A player counts as present only when the player object has a player_id key. Without it,
		// the avatar and detail clip are hidden and the nickname becomes the NONE_PLAYER text.
		bool hasPlayer = item["player"].Contains("player_id");

		//アバター
		int card_id = item["player"]["leadercard"]["card_id"].ToInt();
		MCard card = null;
		if (card_id > 0) {
			card = MCard.Get(card_id);
		}
		Movie movieClip = lwfParts.lwfSearchMovieInstance("playerRankingImgMC");
		if (card == null || !hasPlayer) {
			movieClip.SetVisible(false);
		} else {
			lwfParts.SetTexture("0_itemImg100", card.GetThumbnailPath(ImageSize.Small, item["player"]["leadercard"]["rank_id"].ToInt()));
			movieClip.SetVisible(true);
		}

		//ランキング
		int ranking = item["ranking"].ToInt();
		lwfParts.SetText("text_playerRanking_rank", textDict["RANK"].Trans(new Hashtable {
			{"rank", ranking.ToString()},
		}));
		// Ranks 1 to 3 pick the frame labelled rank1 to rank3, so rank 3 stops on "rank3"; other
		// ranks show frame 1.
		if (ranking > 0 && ranking < 4) {
			movieClip = lwfParts.lwfSearchMovieInstance("playerRankingListMC");
			movieClip.GotoAndStop("rank" + ranking.ToString());
		} else {
			movieClip = lwfParts.lwfSearchMovieInstance("playerRankingListMC");
			movieClip.GotoAndStop(1);
		}

		//プレイヤー名
		string nickname = item["player"]["nickname"].ToString();
		if (!hasPlayer) {
			nickname = textDict["NONE_PLAYER"].ToString(null);
			movieClip = lwfParts.lwfSearchMovieInstance("playerDetailMC");
			movieClip.SetVisible(false);
		} else {
			movieClip = lwfParts.lwfSearchMovieInstance("playerDetailMC");
			movieClip.SetVisible(true);
		}
		// The same name is written to both name fields.
		lwfParts.SetTextFit("text_playerRanking_name",  nickname );
		lwfParts.SetTextFit("text_playerRanking_name1",  nickname );
		
		//レベル
		lwfParts.SetText("text_playerRanking_lv", item["player"]["level"].ToString());
		//スコア
		lwfParts.SetText("text_playerRanking_pt", item["score"].ToString() + _unitDict["UNIT_POINT"].ToString(null));
		
		lwfParts.ForceExec();

		//データ
		data = item;
	}
}

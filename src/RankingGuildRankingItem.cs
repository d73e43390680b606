/*
 * Fills one row of the guild ranking list from a JSON entry: leader card thumbnail, rank text and
 * medal frame, guild name, level and score. setItem relies on Awake having cached the LWF parts
 * and text dictionaries, and it stores the entry in data only after every field is drawn.
 */
using System;
using System.Collections;
using UnityEngine;
using JSON;
using LWF;

/// <summary>
/// ギルドランキングの各項目
/// </summary>
public class RankingGuildRankingItem : MonoBehaviour {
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
		// A guild counts as present only when its object has an id key; level and score below are
		// still read either way.
		bool hasGuild = item["guild"].Contains("id");

		// A card id of zero or less skips the card lookup, leaving card null so the thumbnail clip
		// is hidden.
		int card_id = item["guild"]["master"]["leadercard"]["card_id"].ToInt();
		MCard card = null;
		if (card_id > 0) {
			card = MCard.Get(item["guild"]["master"]["leadercard"]["card_id"].ToInt());
		}
		
		//サムネイル
		Movie movieClip = lwfParts.lwfSearchMovieInstance("guildRankingImgMC3");
		if (card != null) {
			lwfParts.SetTexture("0_itemImg100", card.GetThumbnailPath(ImageSize.Small,item["guild"]["master"]["leadercard"]["rank_id"].ToInt()));
			movieClip.SetVisible(true);
		} else {
			movieClip.SetVisible(false);
		}
		
		//ランキング
		int ranking = item["ranking"].ToInt();
		lwfParts.SetText("text_guildRanking_rank", textDict["RANK"].Trans(new Hashtable {
			{"rank", ranking.ToString()},
		}));
		// Ranks 1 to 3 stop the list clip on the frame labelled rank1 to rank3, so rank 2 uses
		// "rank2"; any other rank shows frame 1.
		if (ranking > 0 && ranking < 4) {
			movieClip = lwfParts.lwfSearchMovieInstance("guildRankingListMC");
			movieClip.GotoAndStop("rank" + ranking.ToString());
		} else {
			movieClip = lwfParts.lwfSearchMovieInstance("guildRankingListMC");
			movieClip.GotoAndStop(1);
		}
		
		//ギルド名
		if (hasGuild) {
			lwfParts.SetTextFit("text_guildRanking_name", item["guild"]["name"].ToString() );
			movieClip = lwfParts.lwfSearchMovieInstance("guildDetailMC");
			movieClip.SetVisible(true);
		} else { //ギルド情報が無い場合
			lwfParts.SetTextFit("text_guildRanking_name", textDict["NONE_GUILD"].ToString(null));
			movieClip = lwfParts.lwfSearchMovieInstance("guildDetailMC");
			movieClip.SetVisible(false);
		}
		
		//レベル
		lwfParts.SetText("text_guildRanking_lv", item["guild"]["level"].ToString() );
		//スコア
		lwfParts.SetText("text_guildRanking_pt", item["score"].ToString() + _unitDict["UNIT_EXP"].ToString(null));
		
		//データ
		data = item;
	}
}

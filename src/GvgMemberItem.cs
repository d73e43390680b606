/*
 * Controller for one member row. setItem writes level, name, base stats, an HP bar and the avatar.
 * It shows either the front/back marker or, in CHANGE mode, a guild battle point bar. The mode
 * then decides the row animation, the entry mark, the bonus stat labels and whether the row button
 * is enabled. BattleData must be set before setItem, and PlayerId keeps the row's player for later
 * lookups.
 */
using UnityEngine;
using System;
using JSON;

/// <summary>
/// ギルド戦のメンバー情報用アイテムのイベントまで含めたコントローラーのクラス
/// </summary>
public class GvgMemberItem : MonoBehaviour
{
	public 	LWFParts	lwfParts;
	public GvgBattleData BattleData { private get; set; }

	public string PlayerId
	{
		get;
		private set;
	}

	// Use this for initialization
	void Awake ()
	{
		// LWFParts初期化
		if(null == lwfParts)
			lwfParts = this.gameObject.GetComponent<LWFParts>();
	}

	/// <summary>
	/// Formats a bonus stat: 0 clears the label, 5 gives "(+5)" and -3 gives "(-3)".
	/// </summary>
	private void setAdditionalParam(string labelName, int param)
	{
		if (param == 0)
		{
			lwfParts.SetText(labelName, string.Empty);
		}
		else
		{
			string paramStr = param.ToString();
			if (param > 0)
			{
				paramStr = "+" + paramStr;
			}
			lwfParts.SetText(labelName, "(" + paramStr + ")");
		}
	}

	/// <summary>
	/// アイテムのセット
	/// </summary>
	/// <param name="item">アイテム</param>
	/// <param name="mode"><see cref="GvgMember.Mode"/></param>
	/// <param name="isPlayer">自ギルドメンバーの場合true, </param>
	public void setItem(JsonParse item, GvgMember.Mode mode, bool isPlayer)
	{
		GetText	textDict 		= new GetText("ui_gvg");
		PlayerId = item["player_id"].ToString();

		// 選手情報の取得
		GvgPlayerInfo playerInfo = BattleData.getPlayerInfo(item["player_id"].ToString());

		/// Lv
		lwfParts.SetText("text_lv",		playerInfo.Level);
		/// 名前を表示
		lwfParts.SetTextFit("text_name", 	playerInfo.NickName);
		/// 体力
		lwfParts.SetText("text_sports", 	item["vit_default"].ToString());
		// The bonus labels are cleared first, so a reused row in STANDBY mode shows no leftover
		// bonus; only BATTLE and CHANGE fill them again.
		lwfParts.SetText("text_sports_puls", string.Empty);
		/// 知力
		lwfParts.SetText("text_knowledge", 	item["int_default"].ToString());
		lwfParts.SetText("text_knowledge_puls", string.Empty);
		/// 魅力
		lwfParts.SetText("text_sense", 	item["chr_default"].ToString());
		lwfParts.SetText("text_sense_puls", string.Empty);
		/// ハートパラメータの表示
		lwfParts.SetText("text_heartPt", 	item["current_hp"].ToString());
		// The heart gauge compares current_hp with the player's MaxHp.
		lwfParts.SetBar("heartGaugeMC", 	item["current_hp"].ToInt(),
											playerInfo.MaxHp
						);
		// In CHANGE mode the guild battle point bar replaces the front/back marker.
		if (mode == GvgMember.Mode.CHANGE)
		{
			/// 監督力・ギルドポイントの表示
			lwfParts.SetText("text_managerPt", 	item["guild_battle_point"].ToString());
			lwfParts.SetBar("managerGaugeMC", 	item["guild_battle_point"].ToInt(),
											playerInfo.MaxGuildBattlePoint
									);
		}
		else
		{
			/// 表アイコン・裏ギルドポイントの表示
			if(item["is_front"].ToBoolean()){
				lwfParts.lwfSearchMovieInstance("positionMC").GotoAndStop("front");
			}else{
				lwfParts.lwfSearchMovieInstance("positionMC").GotoAndStop("back");
			}
		}
		/// 選手アバターの表示
		lwfParts.SetTexture("0_itemImg", playerInfo.ThumbnailImagePath);

		// Stays false for STANDBY and BATTLE, so the row button is enabled only in CHANGE mode.
		bool	isSelectable = false;
		switch(mode)
		{
			case GvgMember.Mode.STANDBY:
				/// 待機時は新規参戦・引退マークが無し
				lwfParts.lwfSearchMovieInstance("memberListMC").GotoAndStop("memberList");	// 通常表示
				lwfParts.lwfSearchMovieInstance("entryMarkMC").SetVisible(false);
				break;
			case GvgMember.Mode.BATTLE:
				/// 対戦時は参戦済みなら参戦マークを表示
				setAdditionalParam("text_sports_puls", item["vit_additional"].ToInt());
				setAdditionalParam("text_knowledge_puls", item["int_additional"].ToInt());
				setAdditionalParam("text_sense_puls", item["chr_additional"].ToInt());
				lwfParts.lwfSearchMovieInstance("memberListMC").GotoAndStop("memberList");	// 通常表示
				if (!isMemberJoin(item))
				{
					lwfParts.lwfSearchMovieInstance("entryMarkMC").SetVisible(false);
				}
				else
				{
					lwfParts.lwfSearchMovieInstance("entryMarkMC").SetVisible(true);
				}
				break;
			case GvgMember.Mode.CHANGE:
				/// メンバー変更時は新規参戦・引退があるかどうか
				setAdditionalParam("text_sports_puls", item["vit_additional"].ToInt());
				setAdditionalParam("text_knowledge_puls", item["int_additional"].ToInt());
				setAdditionalParam("text_sense_puls", item["chr_additional"].ToInt());
				// Not having entered takes priority over being tired when choosing the row
				// animation.
				if (!isMemberJoin(item))
				{
					lwfParts.lwfSearchMovieInstance("memberListMC").GotoAndStop("noEntry");		// 引退済み
				}
				else if (isMemberTired(item))
				{
					lwfParts.lwfSearchMovieInstance("memberListMC").GotoAndStop("tired");		// 疲労
				}
				else
				{
					lwfParts.lwfSearchMovieInstance("memberListMC").GotoAndStop("changeList");	// 通常表示
				}

				//（表で）交代対象が疲労時はボタンを無効にする
				if(!item["is_front"].ToBoolean() && isMemberTired(item))
				{
					isSelectable = false;
				}
				else
				{
					isSelectable = true;
				}
				break;
		}
		// Frame 1 is passed for an enabled button and frame 8 for a disabled one.
		int 	frameNum 	= 1;
		if(!isSelectable) frameNum = 8;

		// 選択可のフラグを設定
		lwfParts.SetEnableButtonMC("memberListBtnMC", isSelectable, frameNum);
	}

	/// <summary>
	/// 対戦メンバーが参戦済みかどうか
	/// </summary>
	/// <returns><c>true</c>, if member join was ised, <c>false</c> otherwise.</returns>
	/// <param name="json">Json.</param>
	private bool isMemberJoin(JsonParse json)
	{
		DateTime	enteredAt;
		// A member counts as entered when entered_at parses as a date; an empty or unparsable
		// value means not entered.
		return DateTime.TryParse(json["entered_at"].ToString(), out enteredAt);
	}

	/// <summary>
	/// 疲労中かどうか
	/// </summary>
	/// <returns><c>true</c>, if member tired was ised, <c>false</c> otherwise.</returns>
	/// <param name="json">Json.</param>
	private bool isMemberTired(JsonParse json)
	{
		// Zero or negative HP counts as tired.
		return (json["current_hp"].ToInt() <= 0);
	}
}

/*
 * Shows a guild's member list in one of three modes. setItems sorts the members, with front
 * members first and then by Position taken from BattleData. It sets the popup title and the change
 * animation for the mode, and in CHANGE mode keeps only the members on the other side. Each scroll
 * row is then handed to a GvgMemberItem along with the same BattleData, mode and ownership flag.
 * BattleData must be assigned before setItems, because both the sort and the rows read it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JSON;

public class GvgMember : MonoBehaviour
{
	/// <summary>
	/// 表示形態
	/// </summary>
	public enum Mode
	{
		STANDBY,	// 待機メンバー
		BATTLE,		// 対戦メンバー
		CHANGE,		// メンバーチェンジポップアップ
	}

	/// <summary>
	/// Write-only from outside; whoever opens this screen assigns it, and every row receives the
	/// same instance.
	/// </summary>
	public GvgBattleData BattleData
	{
		private get;
		set;
	}

	/// <summary>
	/// ギルドメンバー画面用のLWFParts
	/// </summary>
	public 	LWFParts 		memberBaseLwf;
	/// <summary>
	/// 表示処理を行うスクロールデータが入っているGameObject
	/// </summary>
	public 	GameObject 		scrollArea;
	/// <summary>
	/// テキスト表示用
	/// </summary>
	private GetText 		_textDict;

	// Use this for initialization
	void Awake () 
	{
		// LWFParts初期化
		if(null == memberBaseLwf)
			memberBaseLwf = this.gameObject.GetComponent<LWFParts>();

		// テキスト初期化
		_textDict 			= new GetText("ui_gvg");

		ScrollParts scroll 	= scrollArea.GetComponent<ScrollParts>();
	}
	
	/// <summary>
	/// アイテムのセット
	/// </summary>
	/// <param name="members">メンバー</param>
	public void setItems(JsonParse members, Mode mode, bool isPlayer)
	{
		// Defaults isFront to true, which only matters in CHANGE mode.
		setItems(members, mode, isPlayer, true);
	}

	/// <summary>
	/// アイテムの表示
	/// </summary>
	/// <param name="members">メンバー</param>
	public void setItems(JsonParse members, Mode mode, bool isPlayer, bool isFront)
	{
		List<JsonParse>				memberList 		= members.ToList();
		List<JsonParse>				swapCandidates		= new List<JsonParse>();
		ScrollParts					scroll 			= scrollArea.GetComponent<ScrollParts>();
		if(scroll != null)
		{
			// Default empty-list text, replaced with the change-specific text in CHANGE mode.
			scroll.SetNoneDataText(_textDict["MESSAGE_PLAYER_NO_DATA"].ToString());		// 選手が0名
		}

		// クライアント側で並べ替えを行う
		memberList.Sort((x, y) => {
			if (x["is_front"].ToBoolean() && !y["is_front"].ToBoolean()) return -1;
			if (!x["is_front"].ToBoolean() && y["is_front"].ToBoolean()) return 1;
			int xPos = BattleData.getPlayerInfo(x["player_id"].ToString()).Position;
			int yPos = BattleData.getPlayerInfo(y["player_id"].ToString()).Position;
			return (xPos - yPos);
		});

		// モードに合わせて処理を分ける
		switch(mode)
		{
			case Mode.STANDBY:	// 待機選手
				// 切替演出を非表示
				memberBaseLwf.lwfSearchMovieInstance("changeCommentMC").GotoAndStop("hide");
				
				if(isPlayer)	// 自ギルド待機メンバー
				{
					memberBaseLwf.SetText("text_popUpTitle", BattleData.MyGuildInfo.GuildName);
				}
				else	// 対戦ギルド待機メンバー
				{
					memberBaseLwf.SetText("text_popUpTitle", BattleData.TargetGuildInfo.GuildName);
				}
				break;
			case Mode.BATTLE:	// 対戦選手
				// 切替演出を非表示
				memberBaseLwf.lwfSearchMovieInstance("changeCommentMC").GotoAndStop("hide");
				
				// 選手の列
				if(isPlayer)
				{
					// 自ギルド
					memberBaseLwf.SetText("text_popUpTitle", BattleData.MyGuildInfo.GuildName);
				}
				else
				{
					// 対戦ギルド
					memberBaseLwf.SetText("text_popUpTitle", BattleData.TargetGuildInfo.GuildName);
				}
				break;
			case Mode.CHANGE:	// 変更ポップアップ
				// 切替演出を集めたライブラリから該当ムービーを表示
				if(isFront)
				{
					// Changing a front member plays frontToBack, and changing a back member plays
					// backToFront.
					memberBaseLwf.lwfSearchMovieInstance("changeCommentMC").GotoAndStop("frontToBack");
				}
				else
				{
					memberBaseLwf.lwfSearchMovieInstance("changeCommentMC").GotoAndStop("backToFront");
				}

				// 受け取った一旦の逆（変更先）の所属位置の選手を抽出する
				foreach(var member in memberList)
				{
					// Keeps only members on the opposite side to isFront, i.e. the candidates to
					// swap in.
					if(isFront != member["is_front"].ToBoolean())
					{
						swapCandidates.Add(member);
					}
				}
				// The filtered list keeps the sorted order, so the candidates still appear by
				// position.
				memberList = swapCandidates;
				
				// テキスト表示
				memberBaseLwf.SetText("text_popUpTitle", _textDict["LABEL_MEMBER_CHANGE_TITLE"].ToString());	// メンバーチェンジ
				if(scroll != null)
				{
					scroll.SetNoneDataText(_textDict["MESSAGE_CHANGE_NO_DATA"].ToString());		// 選手が0名
				}
				break;
			default:
				break;
		}

		// スクロール表示
		ScrollParts.setScroll ( scrollArea, memberList, new Action<JsonParse, UIParts>( (item, parts) => {
			GvgMemberItem memberItem 	= parts.gameObject.GetComponent<GvgMemberItem>();
			if(memberItem == null){return;}
			
			// アイテムのセットアップ
			memberItem.BattleData = this.BattleData;
			memberItem.setItem(item, mode, isPlayer);
			}));
	}
}

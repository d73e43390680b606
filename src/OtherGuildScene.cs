/*
 * Shows another guild's profile and lets the player ask to join it. GetSendAPI queries the guild
 * index and opens guildTop when allready_joined is true; otherwise it calls continueFunc. startTo
 * stores guild_id, sets the background and back button, then InitDisplay requests the same index
 * again. InitDisplay fills the icons, texts, battle times and up to three favorite characters.
 * e_requestBT posts a join request for the stored guild_id.
 */
using System;
using System.Collections.Generic;
using HTTP;
using JSON;
using UnityEngine;

public class OtherGuildScene : SceneBase, UIReceiver
{       
	private GetText textDict;

	private GetText _unitDict;

	private System.Action okCallback = () => {};

	private MUser User=MUser.Get();

	/// <summary>
	/// Empty until startTo receives args. InitDisplay and e_requestBT use it as is.
	/// </summary>
	private string guild_id = string.Empty;

	public override void Init()
	{
		base.Init();

		this.textDict = new GetText("ui_guild");

		this._unitDict = new GetText("label_unit");
	}

	/// <summary>
	/// Always returns false; the result comes through continueFunc or the scene change. With null
	/// or empty args, guild_id stays null, and the URL then ends at "/index/" because concatenating
	/// null adds nothing.
	/// </summary>
	public static bool GetSendAPI(System.Action continueFunc, object[] args)
	{
		string guild_id = null;
		if (args != null && args.Length > 0)
		{
			guild_id = args[0].ToString();
		}

		var req = RequestManager.API.get("/api/guild/other/index/" + guild_id);
		req.Send((ResponseMessage response) => {
			// When true, continueFunc is never called.
			bool allready_joined = response.data["allready_joined"].ToBoolean();
			if (allready_joined == true)
			{
				SceneManager.instance.changeScene("guildTop", null);
			}
			else
			{
				continueFunc();
			}
		});
		return false;
	}
        
	public override void startTo(object[] args)
	{
		if (args != null && args.Length > 0)
		{
			this.guild_id = args[0].ToString();
		}
		this.resetRecivers(base.gameObject);

		var sceneManager = SceneManager.instance;
		sceneManager.setBackground("Images/Background/back_guild", this.backgroundType);
		sceneManager.enableBackground();
		sceneManager.getGlobalMenuParts().SetSceneBackReturn(true, true);

		this.InitDisplay();

		return;
	}
	/// <summary>
	/// Only restores the background; the guild data is not requested again.
	/// </summary>
	public override void backTo(object[] args)
	{
		var sceneManager = SceneManager.instance;
		sceneManager.setBackground("Images/Background/back_guild", this.backgroundType);
		sceneManager.enableBackground();
	}

	public void InitDisplay()
	{
		// All three favorite slots start hidden, so only slots whose id is above 0 appear after
		// the response.
		this.MC("infoMC").SetVisible(false);
		this.MC("favoriteStudentLeftMC").SetVisible(false);
		this.MC("favoriteStudentCenterMC").SetVisible(false);
		this.MC("favoriteStudentRightMC").SetVisible(false);

		var req = RequestManager.API.get("/api/guild/other/index/" + this.guild_id.ToString());
		req.Send((ResponseMessage response) => {
			
			// Server values index the GuildConst tables to pick the argument for each icon's
			// GotoAndStop.
			this.MC("iconOtherTraditionMC").GotoAndStop(GuildConst.ACTIVITY_DICT[response.data["guild"]["activities"].ToInt()]);
			this.MC("iconOtherTraditionBeginnerMC").GotoAndStop(GuildConst.BEGINNER_DICT[response.data["guild"]["beginner"].ToBoolean()]);
			this.MC("iconOtherPlayGvgMC").GotoAndStop(GuildConst.GVG_ACTIVITY_DICT[response.data["guild"]["gvg_activity"].ToInt()]);
			this.MC("iconOtherAutoAcceptMC").GotoAndStop(GuildConst.AUTO_APPROVE_DICT[response.data["guild"]["is_auto_approve"].ToBoolean()]);
			
			this.SetText("text_guildName", response.data["guild"]["name"].ToString());
			this.SetTextFit("text_guildMaster", response.data["guild_master"]["nickname"].ToString());
			this.SetText("text_guildLevel", response.data["guild"]["level"].ToString());
			// The count comes from member_list's length. For example, 12 entries with a limit of
			// 30 show "12/30" followed by UNIT_HUMAN.
			this.SetTextFit("text_guildMember", response.data["member_list"].Count.ToString() + "/" + response.data["guild"]["limit_member_count"].ToString() + this._unitDict["UNIT_HUMAN"].ToString());
			this.SetText("text_traditionComment", response.data["guild"]["comment"].ToString());
			// An id above 0 shows the start text, ENTRY_CONNECTION and the end text. Otherwise
			// NO_ENTRY is shown. Slot 2 follows the same rule.
			if (response.data["guild"]["entry_time_id1"].ToInt() > 0) {
				this.SetText("text_1stBattleTime", response.data["guild"]["entry_time1_str"].ToString()+this.textDict["ENTRY_CONNECTION"].ToString()+response.data["guild"]["end_time1_str"].ToString());
			}
			else
			{
				this.SetText("text_1stBattleTime", this.textDict["NO_ENTRY"].ToString());
			}
			if (response.data["guild"]["entry_time_id2"].ToInt() > 0) {
				this.SetText("text_2ndBattleTime", response.data["guild"]["entry_time2_str"].ToString()+this.textDict["ENTRY_CONNECTION"].ToString()+response.data["guild"]["end_time2_str"].ToString());
			}
			else
			{
				this.SetText("text_2ndBattleTime", this.textDict["NO_ENTRY"].ToString());
			}



			// charactor1 fills the center slot, charactor2 the left and charactor3 the right. Each
			// slot is shown and animated only when its id is above 0.
			if (response.data["guild_favorite_charactor"]["charactor1_id"].ToInt() > 0)
			{
				this.MC("favoriteStudentCenterMC").SetVisible(true);

				MCharactor charactorData = MCharactor.Get(response.data["guild_favorite_charactor"]["charactor1_id"].ToInt());
				this.MC("favoriteStudentCenterMC").GotoAndPlay("animStart");
				this.SetTexture("0_memberImgCenter", charactorData.GetImagePath(ImageSize.Short,(int)BaseSkin.TYPE.ALL));
			}
			if (response.data["guild_favorite_charactor"]["charactor2_id"].ToInt() > 0)
			{
				this.MC("favoriteStudentLeftMC").SetVisible(true);

				MCharactor charactorData = MCharactor.Get(response.data["guild_favorite_charactor"]["charactor2_id"].ToInt());
				this.MC("favoriteStudentLeftMC").GotoAndPlay("animStart");
				this.SetTexture("0_memberImgLeft", charactorData.GetImagePath(ImageSize.Short,(int)BaseSkin.TYPE.ALL));
			}
			if (response.data["guild_favorite_charactor"]["charactor3_id"].ToInt() > 0)
			{
				this.MC("favoriteStudentRightMC").SetVisible(true);

				MCharactor charactorData = MCharactor.Get(response.data["guild_favorite_charactor"]["charactor3_id"].ToInt());
				this.MC("favoriteStudentRightMC").GotoAndPlay("animStart");
				this.SetTexture("0_memberImgRight", charactorData.GetImagePath(ImageSize.Short,(int)BaseSkin.TYPE.ALL));
			}
		});
	}

	/// <summary>
	/// Sends a one-item guild_ids list. When the response arrives, it shows the
	/// MESSAGE_JOIN_REQUEST_RESULT text through showErrorPopup.
	/// </summary>
	private void e_requestBT(UIEvent ev) 
	{
		if (ev.singleTapEventp() || ev.longPressEventp()) 
		{    
			LWFManager.instance.SetPushedButton();
			var req1 = RequestManager.API.post("/api/guild/other/request/join/");

			var guild_ids = new List<string>();
			guild_ids.Add(this.guild_id);
			req1.SetData("guild_ids", guild_ids);
			req1.Send((ResponseMessage response) => {
				PopupManager.instance.showErrorPopup(this.textDict["MESSAGE_JOIN_REQUEST_RESULT"].ToString());
			});
		}
	}

	public void UIReceiverReset()
	{
	}
        
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}

/*
 * Runs the guild management screen for a player who has joined a guild, picking one of three
 * panels by the player's role (master, vice master or member) and handling that panel's buttons
 * and popups. Guild data is cached in GuildData.data, fetched from /api/guild/index/ when missing,
 * and split by setDisplayData into the guild, pending list, member list and favorite-character
 * fields that the handlers read. Confirmation popups share the single okCallback field: each
 * handler that opens one replaces it, and e_okBT hides the popup and runs whatever was last
 * assigned. A successful disband or leave clears the cache and moves to the freeGuild scene; other
 * actions copy the response into the local fields and refetch the index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

public class GuildManageScene : SceneBase, UIReceiver {
	private GuildSideMenu sideMenu;
	private GuildTitle title;
	private LWFParts masterLWF;
	private LWFParts viceLWF;
	private LWFParts memberLWF;
	private LWFParts favoriteLWF;
	/// <summary>
	/// Panel that RoleDisplay last made active; alertChange writes its badge into this panel, so
	/// RoleDisplay must run before alertChange.
	/// </summary>
	private LWFParts currentLWF;
	/// <summary>
	/// Starts as an empty action so e_okBT can call it before any handler has set it; whichever
	/// popup was opened last decides what OK does.
	/// </summary>
	private Action okCallback = () => { };
	private GetText textDict;

	/// <summary>
	/// These four JSON slices are filled from GuildData.data by setDisplayData and overwritten from
	/// action responses.
	/// </summary>
	private JSON.JsonParse guild = null;
	private JSON.JsonParse pendingList = null;
	private JSON.JsonParse memberList = null;
	private JSON.JsonParse guildCharactor = null;
	/// <summary>
	/// Edit buffer for the rename popup: seeded with the current name, replaced by keyboard input,
	/// and validated when OK is pressed.
	/// </summary>
	private String changeGuildName = String.Empty;
	/// <summary>
	/// Most recent popup shown through PopupManager.show; response handlers look up the member-list
	/// component inside it, so confirm popups that use a local variable leave it pointing at the
	/// list popup.
	/// </summary>
	private PopupParts popupParts = null;
	private String comment = String.Empty;
	/// <summary>
	/// True while the favorite-character panel is shown; RoleDisplay shows no role panel while it
	/// is set, and the side return button only acts when it is set.
	/// </summary>
	private bool isFavoriteDisplayActive;

	private GuildRole role;
	/// <summary>
	/// Favorite slots keyed 1 (center), 2 (left) and 3 (right) to a character id; a missing key
	/// means an empty slot, and the whole dictionary is posted as charactor_list.
	/// </summary>
	private Dictionary<int, int> currnetFavoriteData = new Dictionary<int, int>();
	/// <summary>
	/// Character id to master-data character, rebuilt by SetCharactorList; SetDisplayFavoriteMember
	/// indexes it with favorite ids, so an id absent from master data throws KeyNotFoundException.
	/// </summary>
	private Dictionary<int, MCharactor> charactorList = new Dictionary<int, MCharactor>();
	/// <summary>
	/// Slot chosen by the last favorite-set button, read by e_choiseFavoriteBT when a character row
	/// is picked.
	/// </summary>
	private int selectedFavoritePos = 0;
	/// <summary>
	/// Maps the beginner icon's current movie frame to the beginner value posted: frame 1 sends
	/// false, frame 2 sends true; any other frame throws on lookup.
	/// </summary>
	private Dictionary<int, bool> EDIT_BEGINNER_DICT = new Dictionary<int, bool>{
		{1,false},
		{2,true}
	};
	/// <summary>
	/// Maps the tradition icon's frame 1 to 4 onto the same activity value, so frame 3 posts
	/// activity 3.
	/// </summary>
	private Dictionary<int, int> EDIT_ACTIVITY_DICT = new Dictionary<int, int>{
		{1,1},
		{2,2},
		{3,3},
		{4,4}
	};
	/// <summary>
	/// List mode passed to SetMemberList for the force-withdrawal popup; it is set before the popup
	/// opens and reused to refresh that list after a player is removed.
	/// </summary>
	private int forceWithdrawal_Role = 4;

	/// <summary>
	/// Shared across scenes; leave and disband set is_guild_join to false on it.
	/// </summary>
	public static readonly MUser User = new MUser();

	/// <summary>
	/// Gate used before entering this scene: when the cache is empty it fetches the index and
	/// decides inside the response handler, otherwise it decides at once. joined false sends the
	/// player to freeGuild; true runs continueFunc. The return value is false on every path, so the
	/// caller learns the outcome only through continueFunc or the scene change.
	/// </summary>
	public static bool GetSendAPI(System.Action continueFunc, object[] args) {

		if (GuildData.data == null) {
			var request = HTTP.RequestManager.API.get("/api/guild/index/");
			request.Send((response) => {
				GuildData.data = response.data;
				bool joinFlg = GuildData.data["joined"].ToBoolean();

				if (!joinFlg) {
					SceneManager.instance.changeScene("freeGuild");
				} else {
					continueFunc();
				}
			});
		} else {
			bool joinFlg = GuildData.data["joined"].ToBoolean();

			if (!joinFlg) {
				SceneManager.instance.changeScene("freeGuild");
			} else {
				continueFunc();
			}
		}

		return false;
	}

	/// <summary>
	/// The ?? lookups keep references already found, so calling Init again does not search the
	/// hierarchy again; each GameObject.Find name must exist or GetComponent is called on null.
	/// </summary>
	public override void Init() {
		base.Init();
		masterLWF = masterLWF ?? GameObject.Find("LWFParts.guildManageMaster").GetComponent<LWFParts>();
		viceLWF = viceLWF ?? GameObject.Find("LWFParts.guildManageViceMaster").GetComponent<LWFParts>();
		memberLWF = memberLWF ?? GameObject.Find("LWFParts.guildManageMember").GetComponent<LWFParts>();
		favoriteLWF = favoriteLWF ?? GameObject.Find("LWFParts.guildManageFavoriteSet").GetComponent<LWFParts>();
		sideMenu = sideMenu ?? GameObject.Find("guildManage/guildSideMenu").GetComponent<GuildSideMenu>();
		title = title ?? GameObject.Find("guildManage/guildTitle").GetComponent<GuildTitle>();
		// The scene's return button runs e_side_returnBT, which only matters while the favorite
		// panel is open.
		returnButtonCallback = e_side_returnBT;
		isFavoriteDisplayActive = false;
		textDict = new GetText("ui_guild");
	}

	/// <summary>
	/// Entered fresh: receivers are reset on this object before the display is built; the favorite
	/// flag is cleared so InitDisplay shows a role panel.
	/// </summary>
	public override void startTo(object[] args) {
		resetRecivers(gameObject);
		SceneManager manager = SceneManager.instance;
		manager.setBackground("Images/Background/back_guild", backgroundType);
		manager.enableBackground();
		sideMenu.SetSideManage();
		isFavoriteDisplayActive = false;
		InitDisplay();
	}

	/// <summary>
	/// Returning from another scene rebuilds the same display as startTo but without resetRecivers,
	/// and sets the side menu after InitDisplay instead of before.
	/// </summary>
	public override void backTo(object[] args) {
		SceneManager manager = SceneManager.instance;
		manager.setBackground("Images/Background/back_guild", backgroundType);
		manager.enableBackground();
		isFavoriteDisplayActive = false;
		InitDisplay();
		sideMenu.SetSideManage();
	}

	/// <summary>
	/// Hides every panel first so that setDisplayData, through RoleDisplay, leaves exactly one role
	/// panel visible; with no cached data the display waits for the index response.
	/// </summary>
	private void InitDisplay() {
		title.gameObject.SetActive(true);
		favoriteLWF.gameObject.SetActive(false);
		masterLWF.gameObject.SetActive(false);
		viceLWF.gameObject.SetActive(false);
		memberLWF.gameObject.SetActive(false);
		// Role screens pass false as the first argument here, while SettingFavorite passes true
		// when the favorite panel opens.
		SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);

		if (GuildData.data == null) {
			var request = HTTP.RequestManager.API.get("/api/guild/index/");
			request.Send((response) => {
				GuildData.data = response.data;
				setDisplayData();
			});
		} else {
			setDisplayData();
		}
	}


	/// <summary>
	/// Refreshes only the cache; nothing on screen is redrawn, so changes appear the next time
	/// InitDisplay or setDisplayData runs.
	/// </summary>
	private void updateGuildData() {
		var request = HTTP.RequestManager.API.get("/api/guild/index/");
		request.Send((response) => {
			GuildData.data = response.data;
		});
	}

	/// <summary>
	/// The fields are filled before RoleDisplay because alertChange reads pendingList; the
	/// character list is rebuilt last, for the favorite panel.
	/// </summary>
	private void setDisplayData() {
		guild = GuildData.data["guild"];
		pendingList = GuildData.data["pending_list"];
		memberList = GuildData.data["member_list"];
		guildCharactor = GuildData.data["guild_favorite_charactor"];
		title.SetGuildName(GuildData.data["guild"]["name"].ToString());
		RoleDisplay(GuildData.data["role"].ToInt());

		SetCharactorList();
	}

	/// <summary>
	/// Master shows masterLWF, sub master shows viceLWF, any other role id shows memberLWF; only
	/// the first two get the pending-request badge.
	/// </summary>
	private void RoleDisplay(int roleId) {

		role = new GuildRole(roleId);

		if (!isFavoriteDisplayActive) {

			if (role.isMaster()) {
				masterLWF.gameObject.SetActive(true);
				currentLWF = masterLWF;
			} else if (role.isSubMaster()) {
				viceLWF.gameObject.SetActive(true);
				currentLWF = viceLWF;
			} else {
				memberLWF.gameObject.SetActive(true);
				currentLWF = memberLWF;
			}

			if (role.isMaster() || role.isSubMaster()) {
				alertChange();
			}

		}
	}

	/// <summary>
	/// The badge is hidden first and shown again only with a nonempty pending list, so 3 pending
	/// requests show the badge with "3" and 0 leaves it hidden.
	/// </summary>
	private void alertChange() {
		currentLWF.lwfSearchMovieInstance("alertMC").SetVisible(false);

		if (pendingList.Count > 0) {
			currentLWF.lwfSearchMovieInstance("alertMC").SetVisible(true);
			currentLWF.SetText("text_alert", pendingList.Count);
		}
	}

	/// <summary>
	/// The master-data entries are copied into a list before iterating; each key must parse as an
	/// int, and two keys parsing to the same number would make Add throw.
	/// </summary>
	private void SetCharactorList() {
		charactorList.Clear();

		var items = MasterData.GetAll("charactor.charactor").Items;
		var query = new List<KeyValuePair<string, JSON.JsonParse>>(items);
		foreach (var pair in query) {
			MCharactor charactor = MCharactor.Get(int.Parse(pair.Key));
			charactorList.Add(int.Parse(pair.Key), charactor);
		}
	}

	/// <summary>
	/// Switches to the favorite panel and rebuilds the slot dictionary from the server's
	/// charactor1_id to charactor3_id; ids of 0 or less are left out, so 12, 0 and 7 give slots
	/// {1:12, 3:7}.
	/// </summary>
	private void SettingFavorite(int favorite_pos=0){
		masterLWF.gameObject.SetActive(false);
		viceLWF.gameObject.SetActive(false);
		memberLWF.gameObject.SetActive(false);
		title.gameObject.SetActive(false);
		favoriteLWF.gameObject.SetActive(true);
		isFavoriteDisplayActive = true;
		currnetFavoriteData.Clear();

		if(guildCharactor["charactor1_id"].ToInt() > 0){
			currnetFavoriteData.Add(1,guildCharactor["charactor1_id"].ToInt());
		}

		if(guildCharactor["charactor2_id"].ToInt() > 0){
			currnetFavoriteData.Add(2,guildCharactor["charactor2_id"].ToInt());
		}

		if(guildCharactor["charactor3_id"].ToInt() > 0){
			currnetFavoriteData.Add(3,guildCharactor["charactor3_id"].ToInt());
		}

		SetDisplayFavoriteMember();
		SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
	}

	/// <summary>
	/// Each slot is drawn the same way: a filled slot moves its button to "remove", shows and
	/// animates the student image and loads its medium texture; an empty slot moves to "set" and
	/// hides the image. Key 1 draws the center, 2 the left and 3 the right.
	/// </summary>
	private void SetDisplayFavoriteMember(){

		if(currnetFavoriteData.ContainsKey(1)){
			int center_charactor_id = currnetFavoriteData[1];
			favoriteLWF.lwfSearchMovieInstance("favoriteCenterMC").GotoAndStop("remove");
			favoriteLWF.lwfSearchMovieInstance("favoriteStudentCenterMC").SetVisible(true);
			favoriteLWF.lwfSearchMovieInstance("favoriteStudentCenterMC").GotoAndPlay("animStart");
			favoriteLWF.SetTexture("0_memberImgCenter",charactorList[center_charactor_id].GetImagePath(ImageSize.Medium), null);
		}else{
			favoriteLWF.lwfSearchMovieInstance("favoriteCenterMC").GotoAndStop("set");
			favoriteLWF.lwfSearchMovieInstance("favoriteStudentCenterMC").SetVisible(false);
		}

		if(currnetFavoriteData.ContainsKey(2)){
			int left_charactor_id = currnetFavoriteData[2];
			favoriteLWF.lwfSearchMovieInstance("favoriteLeftMC").GotoAndStop("remove");
			favoriteLWF.lwfSearchMovieInstance("favoriteStudentLeftMC").SetVisible(true);
			favoriteLWF.lwfSearchMovieInstance("favoriteStudentLeftMC").GotoAndPlay("animStart");
			favoriteLWF.SetTexture("0_memberImgLeft",charactorList[left_charactor_id].GetImagePath(ImageSize.Medium), null);
		}else{
			favoriteLWF.lwfSearchMovieInstance("favoriteStudentLeftMC").SetVisible(false);
			favoriteLWF.lwfSearchMovieInstance("favoriteLeftMC").GotoAndStop("set");
		}

		if(currnetFavoriteData.ContainsKey(3)){
			int right_charactor_id = currnetFavoriteData[3];
			favoriteLWF.lwfSearchMovieInstance("favoriteRightMC").GotoAndStop("remove");
			favoriteLWF.lwfSearchMovieInstance("favoriteStudentRightMC").SetVisible(true);
			favoriteLWF.lwfSearchMovieInstance("favoriteStudentRightMC").GotoAndPlay("animStart");
			favoriteLWF.SetTexture("0_memberImgRight",charactorList[right_charactor_id].GetImagePath(ImageSize.Medium), null);
		}else{
			favoriteLWF.lwfSearchMovieInstance("favoriteStudentRightMC").SetVisible(false);
			favoriteLWF.lwfSearchMovieInstance("favoriteRightMC").GotoAndStop("set");
		}
	}

	// ---------------------------------------
	#region POPUP
	// 共通
	private void e_okBT(UIEvent ev) {
		// Like the other handlers, it reacts only to a single tap or long press. The tapped
		// button's root popup is hidden before okCallback runs, and okCallback is not cleared
		// afterwards, so it stays assigned until another handler replaces it.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			var pb = ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;

			PopupManager.instance.hide(pb);
			if (okCallback != null) {
				okCallback();
			}
		}
	}


	// 共通のサイド戻るボタン
	private void e_side_returnBT(UIEvent ev) {
		// The flag is cleared before the refetch so InitDisplay, through RoleDisplay, shows the
		// role panel again; the fresh index also brings back the favorites just saved.
		LWFManager.instance.SetCanceledButton();

		if (isFavoriteDisplayActive) {
			isFavoriteDisplayActive = false;
			var request = HTTP.RequestManager.API.get("/api/guild/index/");
			request.Send((response) => {
				GuildData.data = response.data;
				InitDisplay();
			});
		}
	}
	#endregion


	// SUBMASTER_MASTER ギルド名変更ボタン
	private void e_gmChangeNameBT(UIEvent ev) {
		// Opens the rename popup with the current name and arms OK to validate and post the
		// buffer.
		if (ev.singleTapEventp() || ev.longPressEventp()) {

			LWFManager.instance.SetPushedButton();

			popupParts = PopupManager.instance.show("Popup.PopUpGuildManageGuildName", gameObject);
			popupParts.lwfParts.lwfSearchMovieInstance("searchGuildNameMC").GotoAndStop("inputText");
			popupParts.lwfParts.SetText("text_inputSearchName", guild["name"].ToString());

			changeGuildName = guild["name"].ToString();

			okCallback = () => {

				// Counts text elements rather than chars, so a letter followed by a combining
				// accent counts as one toward the 16 limit.
				StringInfo stringInfo = new StringInfo(changeGuildName);
				bool isInvalidGuildName = false;
				string messageInvalidGuildName = string.Empty;

				if (stringInfo.LengthInTextElements > 16) {
					isInvalidGuildName = true;
					messageInvalidGuildName = textDict["ERROR_MESSAGE_CREATE_GUILD_LENGTH"].ToString();
				}

				// The empty check runs after the length check, so its message takes over; either
				// way only one error popup is shown and nothing is posted.
				if (changeGuildName == null || changeGuildName == String.Empty) {
					isInvalidGuildName = true;
					messageInvalidGuildName = textDict["ERROR_MESSAGE_CREATE_GUILD"].ToString();
				}

				if (isInvalidGuildName) {
					PopupManager.instance.showErrorPopup(messageInvalidGuildName);
					return;
				}

				HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guild/organizer/name/modify/");

				request.SetData("guild_name", changeGuildName);
				// The title and buffer take the name the server returns rather than the typed one,
				// then the cache is refreshed.
				request.Send((response) => {
					guild = response.data["guild"];
					title.SetGuildName(response.data["guild"]["name"].ToString());
					changeGuildName = response.data["guild"]["name"].ToString();
					updateGuildData();
				});
			};
		}
	}

	private void e_inputGuildNameBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			// The keyboard opens seeded with the buffer; its second callback argument becomes both
			// the popup label and the new buffer.
			KeyboardManager.instance.OpenKeyboard((arg1, arg2) => {
				popupParts.lwfParts.lwfSearchMovieInstance("searchGuildNameMC").GotoAndStop("inputText");
				popupParts.lwfParts.SetText("text_inputSearchName", arg2);
				changeGuildName = arg2;
			}, changeGuildName);
			KeyboardManager.instance.SetLimit(16);
		}
	}

	// SUBMASTER_MASTER ギルドの伝統設定ボタン
	private void e_gmTraditionSettingBT(UIEvent ev) {
		// Each icon's movie frame is set from the guild's current values through GuildConst, and
		// those frames are the edit state: the icon buttons change them and OK reads them back.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			popupParts = PopupManager.instance.show("Popup.PopUpGuildTradition", gameObject);

			popupParts.lwfParts.SetText("text_popUpTitle", textDict["LABEL_TITLE_TRANDITION"].ToString());
			popupParts.lwfParts.lwfSearchMovieInstance("iconTraditionMC")
				.GotoAndStop(GuildConst.ACTIVITY_DICT[guild["activities"].ToInt()]);

			popupParts.lwfParts.lwfSearchMovieInstance("iconTraditionBeginnerMC")
				.GotoAndStop(GuildConst.BEGINNER_DICT[guild["beginner"].ToBoolean()]);

			popupParts.lwfParts.lwfSearchMovieInstance("iconPlayGvgMC")
				.GotoAndStop(GuildConst.GVG_ACTIVITY_DICT[guild["gvg_activity"].ToInt()]);

			popupParts.lwfParts.lwfSearchMovieInstance("iconAutoAcceptMC")
				.GotoAndStop(GuildConst.AUTO_APPROVE_DICT[guild["is_auto_approve"].ToBoolean()]);

			popupParts.lwfParts.SetText("text_traditionComment", guild["comment"].ToString());

			comment = guild["comment"].ToString();

			okCallback = () => {
				HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guild/organizer/tradition/");
				// currentFrame values are turned back into request values through the EDIT
				// dictionaries, so every icon must sit on a frame those dictionaries contain.
				int movieTraditionId = popupParts.lwfParts.lwfSearchMovieInstance("iconTraditionMC").currentFrame;
				int movieBeginnerTraditionId = popupParts.lwfParts.lwfSearchMovieInstance("iconTraditionBeginnerMC").currentFrame;
				int movieGvgTraditionId = popupParts.lwfParts.lwfSearchMovieInstance("iconPlayGvgMC").currentFrame;
				int movieAutoAcceptTraditionId = popupParts.lwfParts.lwfSearchMovieInstance("iconAutoAcceptMC").currentFrame;

				request.SetData("activity", EDIT_ACTIVITY_DICT[movieTraditionId]);
				request.SetData("beginner", EDIT_BEGINNER_DICT[movieBeginnerTraditionId]);
				request.SetData("gvg_activity", GuildConst.EDIT_GVG_ACTIVITY_DICT[movieGvgTraditionId]);
				request.SetData("is_auto_approve", GuildConst.EDIT_AUTO_APPROVE_DICT[movieAutoAcceptTraditionId]);
				request.SetData("comment", comment);

				request.Send((response) => {
					guild = response.data["guild"];
					updateGuildData();
				});
			};

		}
	}

	private void e_iconTraditionChangeBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			// Moves the tradition icon to the frame GuildConst.GetTrandition gives for its current
			// frame; it must stay within 1 to 4 for EDIT_ACTIVITY_DICT.
			var tradition = popupParts.lwfParts.lwfSearchMovieInstance("iconTraditionMC");
			int tradition_id = tradition.currentFrame;
			tradition.GotoAndStop(GuildConst.GetTrandition(tradition_id));
		}
	}

	private void e_iconPlayGvgChangeBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			// Asks GuildConst for the next frame with 4 as the second argument; the auto-accept
			// icon uses 2.
			var player_gvg = popupParts.lwfParts.lwfSearchMovieInstance("iconPlayGvgMC");
			int frame = player_gvg.currentFrame;

			player_gvg.GotoAndStop(GuildConst.GetNextFrame(frame, 4));
		}
	}

	private void e_iconTraditionBeginnerChangeBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			// Moves the beginner icon to the frame GuildConst.GetBegginer gives; only frames 1 and
			// 2 can be posted.
			var tradition_beginner = popupParts.lwfParts.lwfSearchMovieInstance("iconTraditionBeginnerMC");
			int beginner_id = tradition_beginner.currentFrame;
			tradition_beginner.GotoAndStop(GuildConst.GetBegginer(beginner_id));
		}
	}

	private void e_iconAutoAcceptChangeBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			var play_gvg = popupParts.lwfParts.lwfSearchMovieInstance("iconAutoAcceptMC");
			int frame = play_gvg.currentFrame;

			play_gvg.GotoAndStop(GuildConst.GetNextFrame(frame, 2));
		}
	}

	private void e_inputCommentBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			// The comment buffer and popup label follow the keyboard input, limited to 30.
			KeyboardManager.instance.OpenKeyboard((arg1, arg2) => {
				popupParts.lwfParts.SetText("text_traditionComment", arg2);
				comment = arg2;
			}, comment);
			KeyboardManager.instance.SetLimit(30);
		}
	}

	// SUBMASTER_MASTER ギルドのお気に入りキャラクター設定ボタン
	private void e_gmFavoriteSettingBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			// Master path into the favorite panel; the vice master button does the same.
			SettingFavorite();
		}
	}

	// SUBMASTER_MASTER 入会申請管理ボタン
	private void e_gmAgreementBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			ShowPopupGreement();
		}
	}

	// サブマス昇格ボタン
	private void e_gmSubMasterBT(UIEvent ev) {
		// Takes the first PopupGuildManageBase among the popup's children, inactive ones included;
		// the second SetMemberList argument picks the list mode, here 1 for vice appointment.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			popupParts = PopupManager.instance.show("Popup.PopUpGuildManageViceAppoint", gameObject);
			PopupGuildManageBase guildSubMaster = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];

			guildSubMaster.SetMemberList(memberList.ToList(), 1);
		}
	}

	// サブマス除外ボタン
	public void e_gmSubMasterRemovalBT(UIEvent ev) {
		// Same list setup in mode 3, for removing a vice master.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			popupParts = PopupManager.instance.show("Popup.PopUpGuildManageViceRemoval", gameObject);
			PopupGuildManageBase guildSubMaster = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];

			guildSubMaster.SetMemberList(memberList.ToList(), 3);
		}
	}

	// ギルド委譲ボタン
	private void e_gmDelegationBT(UIEvent ev) {
		// Same list setup in mode 2, for choosing a new master.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			popupParts = PopupManager.instance.show("Popup.PopUpGuildManageNewMaster", gameObject);
			PopupGuildManageBase guildMaster = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];

			guildMaster.SetMemberList(memberList.ToList(), 2);
		}
	}

	// 強制脱会ボタン
	private void e_gmForceWithdrawalBT(UIEvent ev) {
		// Mode 4 is stored in forceWithdrawal_Role so the list can be redrawn in the same mode
		// after a forced removal.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			forceWithdrawal_Role = 4;
			popupParts = PopupManager.instance.show("Popup.PopUpGuildManageWithdrawal", gameObject);
			PopupGuildManageBase guildWithDraw = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];

			guildWithDraw.SetMemberList(memberList.ToList(), forceWithdrawal_Role);
		}
	}


	// 解散ボタン
	private void e_gmBreakUpBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			// The confirmation text puts the guild name into the message's value placeholder; OK
			// posts the disband.
			popupParts = PopupManager.instance.show("Popup.PopUpGuildManageBreakUp", gameObject);
			popupParts.lwfParts.SetText("text_breakUp", textDict["MESSAGE_BREAKUP"].Trans(new Hashtable(){
				{"value", guild["name"].ToString()}
			}));

			okCallback = () => {
				HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guild/organizer/disband/");
				request.Send((response) => {
					// Disbanding clears the join flag and the cached guild data before leaving to
					// freeGuild, so the next guild screen fetches /api/guild/index/ again.
					User.Data.Set("is_guild_join", false);
					GuildData.data = null;
					SceneManager.instance.changeScene("freeGuild");
				});
			};
		}
	}


	// VICE_MASTER ギルドのお気に入りキャラクター設定ボタン
	private void e_vgmFavoriteSettingBT(UIEvent ev) {
		// Vice master path into the favorite panel, the same as the master's button.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			SettingFavorite();
		}
	}

	// VICE_MACTER 入会申請管理ボタン
	private void e_vgmAgreementBT(UIEvent ev) {
		// Vice masters manage join requests through the same popup as masters.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			ShowPopupGreement();
		}
	}

	// VICE_MASTER 強制脱会ボタン
	private void e_vgmForceWithdrawalBT(UIEvent ev) {
		// Vice masters use the same forced-withdrawal list in mode 4.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			forceWithdrawal_Role = 4;
			popupParts = PopupManager.instance.show("Popup.PopUpGuildManageWithdrawal", gameObject);
			PopupGuildManageBase guildWithDraw = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];

			guildWithDraw.SetMemberList(memberList.ToList(), forceWithdrawal_Role);
		}
	}

	// VICE_MASTER 脱会届ボタン
	private void e_vgmWithdrawalBT(UIEvent ev) {
		// Vice masters leave through the same confirmation as members.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			ShowPopupWithdrawal();
		}
	}


	// MEMBER 脱会届ボタン
	private void e_mWithdrawalBT(UIEvent ev) {
		// Members leave through the shared confirmation.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			ShowPopupWithdrawal();
		}
	}

	/// <summary>
	/// The cache is cleared and the scene left only when the server reports is_leave_success;
	/// otherwise the player stays here with the popup already closed by e_okBT.
	/// </summary>
	private void ShowPopupWithdrawal() {

		popupParts = PopupManager.instance.show("Popup.PopUpGuildManageWithdrawalConfirm", gameObject);

		popupParts.lwfParts.SetText("text_traditionComment", textDict["MESSAGE_WITHDRAW"].Trans(new Hashtable(){
			{"value", guild["name"].ToString()}
		}));

		okCallback = () => {
			HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guild/organizer/leave/voluntary/");
			request.Send((response) => {
				if (response.data["is_leave_success"].ToBoolean()) {
					User.Data.Set("is_guild_join", false);
					GuildData.data = null;
					SceneManager.instance.changeScene("freeGuild");
				}
			});
		};
	}

	/// <summary>
	/// With no pending requests an error popup is shown instead of the request list.
	/// </summary>
	private void ShowPopupGreement() {
		if (pendingList.Count <= 0) {
			PopupManager.instance.showErrorPopup(textDict["MESSAGE_MANAGE_NOT_PENDING_LIST"].ToString());
			return;
		}

		popupParts = PopupManager.instance.show("Popup.PopUpGuildManageGreement", gameObject);

		PopupGuildManageBase guildGreement = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];

		guildGreement.SetPendingList(pendingList);
	}

	/// <summary>
	/// The confirm popup is kept in a local, so popupParts still holds the new-master list, which
	/// the response redraws in mode 2 along with the local fields; the role panel itself is only
	/// redrawn on the next InitDisplay.
	/// </summary>
	private void ShowPopupDelegation(UIEvent ev) {
		LWFManager.instance.SetPushedButton();
		GuildManageNewMasterList selected = ev.parts.GetComponent<GuildManageNewMasterList>();
		JSON.JsonParse targetPlayer = selected.guildMember;

		PopupParts popup = PopupManager.instance.show("Popup.PopUpGuildManageDelegation", gameObject);

		popup.lwfParts.SetText("text_delegationLevel", targetPlayer["level"].ToInt());
		popup.lwfParts.SetTextFit("text_delegationName", targetPlayer["nickname"].ToString());
		MPlayerCard leaderCard = new MPlayerCard(targetPlayer["leadercard"]);
		popup.lwfParts.SetTexture("0_cardThumbImg", leaderCard.GetThumbnailPath(ImageSize.Small));
		popup.lwfParts.SetText("text_delegation", textDict["MESSAGE_GUILD_MASTER_DELEGATION_CONFIRM"].Trans(new Hashtable(){
			{"value", targetPlayer["nickname"].ToString()}
		}));

		okCallback = () => {
			var request = HTTP.RequestManager.API.post("/api/guild/organizer/assignment/master/");
			request.SetData("player_id", targetPlayer["player_id"].ToString());

			request.Send((response) => {
				PopupGuildManageBase guildGreement = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];
				guildGreement.SetMemberList(response.data["member_list"].ToList(), 2);
				memberList = response.data["member_list"];
				pendingList = response.data["pending_list"];
				guildCharactor = response.data["guild_favorite_charactor"];
				guild = response.data["guild"];

				updateGuildData();

			});
		};

	}

	/// <summary>
	/// Same flow as delegation, posting to the submaster assignment endpoint and redrawing the
	/// appointment list in mode 1.
	/// </summary>
	private void ShowPopupViceAppointConfirm(UIEvent ev) {
		LWFManager.instance.SetPushedButton();
		GuildManageViceAppointList selected = ev.parts.GetComponent<GuildManageViceAppointList>();
		JSON.JsonParse targetPlayer = selected.guildMember;

		PopupParts popup = PopupManager.instance.show("Popup.PopUpGuildManageViceAppointConfirm", gameObject);
		popup.lwfParts.SetText("text_viceAppointLevel", targetPlayer["level"].ToInt());
		popup.lwfParts.SetTextFit("text_viceAppointName", targetPlayer["nickname"].ToString());
		MPlayerCard leaderCard = new MPlayerCard(targetPlayer["leadercard"]);
		popup.lwfParts.SetTexture("0_cardThumbImg", leaderCard.GetThumbnailPath(ImageSize.Small));
		popup.lwfParts.SetText("text_viceAppoint", textDict["MESSAGE_GUILD_VICE_MASTER_CONFIRM"].Trans(new Hashtable(){
			{"value", targetPlayer["nickname"].ToString()}
		}));

		okCallback = () => {
			var request = HTTP.RequestManager.API.post("/api/guild/organizer/assignment/submaster/");
			request.SetData("player_id", targetPlayer["player_id"].ToString());
			request.Send((response) => {

				PopupGuildManageBase guildGreement = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];
				guildGreement.SetMemberList(response.data["member_list"].ToList(), 1);
				memberList = response.data["member_list"];
				pendingList = response.data["pending_list"];
				guildCharactor = response.data["guild_favorite_charactor"];
				guild = response.data["guild"];

				updateGuildData();
			});
		};
	}

	/// <summary>
	/// Same flow again, posting to the submaster removal endpoint and redrawing the removal list in
	/// mode 3.
	/// </summary>
	private void ShowPopupViceRemovalComfirm(UIEvent ev) {
		LWFManager.instance.SetPushedButton();
		GuildManageViceRemovalList selected = ev.parts.GetComponent<GuildManageViceRemovalList>();
		JSON.JsonParse targetPlayer = selected.guildMember;

		PopupParts popup = PopupManager.instance.show("Popup.PopUpGuildManageViceRemovalConfirm", gameObject);
		popup.lwfParts.SetText("text_viceRemovalLevel", targetPlayer["level"].ToInt());
		popup.lwfParts.SetTextFit("text_viceRemovalName", targetPlayer["nickname"].ToString());
		MPlayerCard leaderCard = new MPlayerCard(targetPlayer["leadercard"]);
		popup.lwfParts.SetTexture("0_cardThumbImg", leaderCard.GetThumbnailPath(ImageSize.Small));
		popup.lwfParts.SetText("text_viceRemoval", textDict["MESSAGE_GUILD_VICE_REMOVAL_CONFIRM"].Trans(new Hashtable(){
			{"value", targetPlayer["nickname"].ToString()}
		}));

		okCallback = () => {
			var request = HTTP.RequestManager.API.post("/api/guild/organizer/removal/submaster/");
			request.SetData("player_id", targetPlayer["player_id"].ToString());
			request.Send((response) => {
				PopupGuildManageBase guildGreement = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];
				guildGreement.SetMemberList(response.data["member_list"].ToList(), 3);
				memberList = response.data["member_list"];
				pendingList = response.data["pending_list"];
				guildCharactor = response.data["guild_favorite_charactor"];
				guild = response.data["guild"];

				updateGuildData();
			});
		};
	}

	/// <summary>
	/// Confirms through a select popup whose callback posts the forced leave; the popup is hidden
	/// in that same callback, and the response redraws the withdrawal list and shows a success
	/// popup with the nickname. The cache is not refetched here.
	/// </summary>
	private void e_kyouseidattaiBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			GuildManageWithdrawalList withdrawal = ev.parts.GetComponent<GuildManageWithdrawalList>();

			Singleton<PopupManager>.instance.showPopup(
				textDict.Trans("LABEL_FORCEWITHOUT_MESSAGE", new Hashtable(){
					{"nickname", withdrawal.player["nickname"].ToString()}
				}),
				textDict["LABEL_FORCEWITHOUT_TITLE"].ToString(),
				Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, string.Empty,
				(string name, PopupParts popup) => {
					var request = HTTP.RequestManager.API.post("/api/guild/organizer/leave/force/");
					request.SetData("player_id", withdrawal.player["player_id"].ToString());

					request.Send((response) => {
						PopupGuildManageBase guildGreement = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];
						guildGreement.SetMemberList(response.data["member_list"].ToList(), forceWithdrawal_Role);
						memberList = response.data["member_list"];
						pendingList = response.data["pending_list"];
						guildCharactor = response.data["guild_favorite_charactor"];
						guild = response.data["guild"];

						Singleton<PopupManager>.instance.showPopup(
							textDict.Trans("LABEL_FORCEWITHOUT_SUCCESS_MESSAGE", new Hashtable(){
								{"nickname", withdrawal.player["nickname"].ToString()}
							}),
							textDict["LABEL_FORCEWITHOUT_TITLE"].ToString(),
							Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, string.Empty);
					});

					popup.hide();
				});
		}
	}

	/// <summary>
	/// Row components are checked in a fixed order and the first present one supplies player_id:
	/// request and withdrawal rows keep it in player, the other rows in guildMember; the current
	/// popup is then hidden.
	/// </summary>
	public void e_userDetailBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {

			LWFManager.instance.SetPushedButton();

			GuildManageGreementList greementList = ev.parts.GetComponent<GuildManageGreementList>();
			GuildManageViceAppointList viceAppointList = ev.parts.GetComponent<GuildManageViceAppointList>();
			GuildManageNewMasterList newMasterList = ev.parts.GetComponent<GuildManageNewMasterList>();
			GuildManageViceRemovalList viceRemovalList = ev.parts.GetComponent<GuildManageViceRemovalList>();
			GuildManageWithdrawalList withdrawalList = ev.parts.GetComponent<GuildManageWithdrawalList>();

			if (greementList != null) {
				SceneManager.instance.changeScene("othersPage", new object[]{ greementList.player["player_id"].ToString() });
			} else if (viceAppointList != null) {
				SceneManager.instance.changeScene("othersPage", new object[]{ viceAppointList.guildMember["player_id"].ToString() });
			} else if (newMasterList != null) {
				SceneManager.instance.changeScene("othersPage", new object[]{ newMasterList.guildMember["player_id"].ToString() });
			} else if (viceRemovalList != null) {
				SceneManager.instance.changeScene("othersPage", new object[]{ viceRemovalList.guildMember["player_id"].ToString() });
			} else if (withdrawalList != null) {
				SceneManager.instance.changeScene("othersPage", new object[]{ withdrawalList.player["player_id"].ToString() });
			}

			PopupManager.instance.hide(popupParts);
		}
	}

	// ギルド入会申請許可・不許可ボタン 
	#region ギルド入会申請 許可・不許可ボタンイベント
	public void e_rejectionBT(UIEvent ev) {
		// The list component is captured before the nested index request; after the response,
		// alertChange runs with the response's pending list on the current panel, then
		// setDisplayData rereads everything from the fresh cache and the list popup is redrawn.
		if (ev.singleTapEventp() || ev.longPressEventp()) {

			LWFManager.instance.SetPushedButton();

			GuildManageGreementList selected = ev.parts.GetComponent<GuildManageGreementList>();
			JSON.JsonParse targetPlayer = selected.player;

			HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guild/organizer/reject/");
			request.SetData("player_id", targetPlayer["player_id"].ToString());
			request.Send((response) => {
				PopupGuildManageBase guildGreement = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];
				memberList = response.data["member_list"];
				pendingList = response.data["pending_list"];
				guildCharactor = response.data["guild_favorite_charactor"];
				guild = response.data["guild"];

				var requestGuild = HTTP.RequestManager.API.get("/api/guild/index/");
				requestGuild.Send((res) => {
					GuildData.data = res.data;
					alertChange();
					setDisplayData();
					guildGreement.SetPendingList(pendingList);
				});
			});
		}
	}

	/// <summary>
	/// Same sequence as rejection, posting to the approve endpoint.
	/// </summary>
	public void e_agreementBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {

			LWFManager.instance.SetPushedButton();

			GuildManageGreementList selected = ev.parts.GetComponent<GuildManageGreementList>();
			JSON.JsonParse targetPlayer = selected.player;

			HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guild/organizer/approve/");
			request.SetData("player_id", targetPlayer["player_id"].ToString());
			request.Send((response) => {
				PopupGuildManageBase guildGreement = popupParts.gameObject.GetComponentsInChildren<PopupGuildManageBase>(true)[0];
				memberList = response.data["member_list"];
				pendingList = response.data["pending_list"];
				guild = response.data["guild"];
				guildCharactor = response.data["guild_favorite_charactor"];

				var requestGuild = HTTP.RequestManager.API.get("/api/guild/index/");
				requestGuild.Send((res) => {
					GuildData.data = res.data;
					alertChange();
					setDisplayData();
					guildGreement.SetPendingList(pendingList);
				});
			});
		}
	}
	#endregion

	// サブマス選任 決定ボタン
	private void e_appointBT(UIEvent ev) {
		// One handler serves two list popups: a new-master row is checked first, then a
		// vice-appointment row; a row with neither does nothing.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			GuildManageViceAppointList viceAppoint = ev.parts.GetComponent<GuildManageViceAppointList>();
			GuildManageNewMasterList newMaster = ev.parts.GetComponent<GuildManageNewMasterList>();

			if (newMaster != null) {
				// ギルドマスター 新しい長 ボタン
				ShowPopupDelegation(ev);
			} else if (viceAppoint != null) {
				// サブマスターを任せる確認ボタン
				ShowPopupViceAppointConfirm(ev);
			}
		}
	}

	// サブマス解任 決定ボタン
	private void e_removalBT(UIEvent ev) {
		// Opens the removal confirmation for the tapped row.
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			ShowPopupViceRemovalComfirm(ev);
		}
	}

	/// <summary>
	/// Keeps a character in at most one slot. If another slot already holds the chosen character,
	/// that slot takes the target's old character (a swap) or is emptied if the target was empty.
	/// With {1:12, 2:7}, choosing 7 for slot 1 gives {1:7, 2:12}; with {2:7} it gives {1:7}. The
	/// slots are then redrawn and posted.
	/// </summary>
	private void ChangeFavoriteMember(UIEvent ev, int selectedFavoritePos) {
		LWFManager.instance.SetPushedButton();
		GuildManageChoiceFavoriteList charactor = ev.parts.gameObject.GetComponent<GuildManageChoiceFavoriteList>();

		int tmp_save_pos = 0;

		foreach (var i in currnetFavoriteData) {
			// 元々選んでたキャラクターのpos
			if (selectedFavoritePos != i.Key && i.Value == charactor.charactor.pk) {
				tmp_save_pos = i.Key;
			}
		}

		if (tmp_save_pos != 0) {
			if (currnetFavoriteData.ContainsKey(selectedFavoritePos)) {
				currnetFavoriteData[tmp_save_pos] = currnetFavoriteData[selectedFavoritePos];
			} else {
				currnetFavoriteData.Remove(tmp_save_pos);
			}
		}

		currnetFavoriteData[selectedFavoritePos] = charactor.charactor.pk;

		SetDisplayFavoriteMember();
		sendFavorite();
	}

	/// <summary>
	/// The left button stores slot 2 for e_choiseFavoriteBT before opening the character chooser.
	/// </summary>
	private void e_favoriteSetLBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			selectedFavoritePos = 2;
			SetCharactorPopUp(2);

			okCallback = () => {
				ChangeFavoriteMember(ev, 2);
			};

		}
	}

	/// <summary>
	/// The center button uses slot 1.
	/// </summary>
	private void e_favoriteSetCBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			selectedFavoritePos = 1;
			SetCharactorPopUp(1);

			okCallback = () => {
				ChangeFavoriteMember(ev, 1);
			};
		}
	}

	/// <summary>
	/// The right button uses slot 3.
	/// </summary>
	private void e_favoriteSetRBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();

			selectedFavoritePos = 3;
			SetCharactorPopUp(3);

			okCallback = () => {
				ChangeFavoriteMember(ev, 3);
			};
		}
	}

	/// <summary>
	/// Lists every master-data character sorted by ascending pk, so ids 7, 3 and 12 appear as 3, 7,
	/// 12; scroll rows without the chooser component are skipped.
	/// </summary>
	private void SetCharactorPopUp(int selectedFavoritePos) {
		popupParts = PopupManager.instance.show("Popup.PopUpGuildManageChoiceFavorite", gameObject);

		List<MCharactor> list = new List<MCharactor>();

		foreach (var i in charactorList) {
			list.Add(i.Value);
		}

		list.Sort((MCharactor x, MCharactor y) => {
			return x.pk - y.pk;
		});

		popupParts.lwfParts.SetText("text_manageTitle",textDict["LABEL_CHOICE_FAVORITE_CHARACTOR"].ToString());

		ScrollParts.setScroll<MCharactor>("choiceFavoriteScroll", list, (item, parts) => {

			GuildManageChoiceFavoriteList comp = parts.gameObject.GetComponent<GuildManageChoiceFavoriteList>();
			if (comp == null) {
				return;
			}

			comp.setItem(item);
		});
	}

	/// <summary>
	/// Removing a missing key does nothing, so clearing an empty slot still redraws and posts the
	/// unchanged slots.
	/// </summary>
	private void e_favoriteRemoveLBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			currnetFavoriteData.Remove(2);
			SetDisplayFavoriteMember();
			sendFavorite();
		}
	}

	/// <summary>
	/// Clears the center slot the same way.
	/// </summary>
	private void e_favoriteRemoveCBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			currnetFavoriteData.Remove(1);
			SetDisplayFavoriteMember();
			sendFavorite();
		}
	}

	/// <summary>
	/// Clears the right slot and posts the same request sendFavorite builds.
	/// </summary>
	private void e_favoriteRemoveRBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {

			LWFManager.instance.SetPushedButton();
			currnetFavoriteData.Remove(3);
			SetDisplayFavoriteMember();

			HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guild/organizer/favorite/");
			request.SetData("charactor_list", currnetFavoriteData);

			request.Send((response) => {
			});
		}
	}

	/// <summary>
	/// Applies the picked row to the slot stored by the last set button, then closes the chooser.
	/// </summary>
	private void e_choiseFavoriteBT(UIEvent ev) {
		if (ev.singleTapEventp() || ev.longPressEventp()) {
			LWFManager.instance.SetPushedButton();
			ChangeFavoriteMember(ev, selectedFavoritePos);
			PopupManager.instance.hide(popupParts);
		}
	}

	/// <summary>
	/// Posts the whole slot dictionary, so an empty one clears every slot; guildCharactor is not
	/// updated from the response and only changes when the index is fetched again, as the return
	/// button does.
	/// </summary>
	private void sendFavorite() {
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/guild/organizer/favorite/");
		request.SetData("charactor_list", currnetFavoriteData);

		request.Send((response) => {
		});
	}

	/// <summary>
	/// UIReceiver members: the reset does nothing and no delegate receiver is returned.
	/// </summary>
	public void UIReceiverReset() {
	}
	public UnityEngine.GameObject getDelegateUIReceiver() {
		return null;
	}
}

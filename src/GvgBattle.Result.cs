/*
 * Builds and plays the end-of-battle result screen, plus a timed info banner and a chime that
 * ducks the BGM. startResultAnimation creates _gvgBattleResultData, activates the panels and calls
 * initResult to show the "before" values. It then starts resultAnimation for the win/lose display
 * and the guild and gvg experience panels. The stage is tracked in _eResultDispType. Each
 * animation coroutine writes an *End state when it finishes, and skip() reads that state to either
 * finish the running stage at once or start the next one. From ResultRewardAnimEnd, skip() moves
 * to the "gvgTop" scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GvgBattle : SceneBase, UIReceiver
{
	/// <summary>
	/// Result-screen stage read and written by skip(). The coroutines set the *End values on
	/// completion, and skip() sets the *Start values when it launches a coroutine.
	/// </summary>
	public enum eResultDispType
	{
		ResultStart = 0,

		/// <summary>ギルド・神皇経験値のアニメーション終了</summary>
		ResultGvgExpAnimEnd,
		/// <summary>リーダー経験値のアニメーション開始</summary>
		ResultLeaderExpAnimStart,
		/// <summary>リーダー経験値のアニメーション終了</summary>
		ResultLeaderExpAnimEnd,
		/// <summary>報酬カードリストのアニメーション開始</summary>
		ResultRewardAnimStart,
		/// <summary>報酬カードリストのアニメーション終了</summary>
		ResultRewardAnimEnd,

		ResultDispMAX,
	}


	/// <summary>
	/// Two-digit codes: the tens digit (1, 2, 3) matches the Front, Back and Specialty names, and
	/// the units digit (1, 2, 3) matches Normal, All/Cheer and Heal.
	/// </summary>
	public enum CommandType
	{
		FrontNormal = 11,
		FrontAll = 12,
		FrontHeal = 13,
		BackNormal = 21,
		BackCheer = 22,
		BackHeal = 23,
		SpecialtyNormal = 31,
		SpecialtyAll = 32,
		SpecialtyHeal = 33
	}
	
	/// <summary>
	/// Error codes are grouped by hundreds, and each group opens with a *_START value at the round
	/// number, e.g. the COMMAND errors are 201 to 209 after COMMAND_START 200.
	/// </summary>
	enum SERVER_ERROR {
		NONE	= 0,
		
		UPDATE_START		= 100,
		
		COMMAND_START		= 200,
		COMMAND_HP0			= 201,
		COMMAND_SHORT_SP	= 202,
		COMMAND_SHORT_AP	= 203,
		COMMAND_NOT_COMMAND	= 204,
		COMMAND_OVER_COMMAND= 205,
		COMMAND_NONE_TARGET	= 206,
		COMMAND_FULL_HP		= 207,
		COMMAND_NOT_FRONT	= 208,
		COMMAND_NOT_BACK	= 209,
		
		PERFORMANCE_START		= 300,
		PERFORMANCE_NOT_COMMAND	= 301,
		PERFORMANCE_USE			= 302,
		PERFORMANCE_HP0			= 303,
		PERFORMANCE_OTHER_USE	= 304,
		
		COMMENT_START		= 400,	
		COMMENT_WRITE_FAIL	= 401,	
		
		SHIFT_START		= 500,	
		SHIFT_NOT_CHANGE = 501,	
		SHIFT_SHORT_AP = 502,
		SHIFT_HP0	= 503,

		ROULETTE_START	= 600,
		ROULETTE_NG_POINT =  601,
		ROULETTE_USE = 602,
			
		MESSAGE_START		= 700,
		MESSAGE_NG_ID 	= 701,
		MESSAGE_USE		= 702,

		PLAYERLIST_START	= 800,
		PLAYERLIST_NOT_DATA	= 801
	}

	enum WIPE_STATE {
		NONE = 0,
		APPEAR_WAIT = 1,
		APPEAR = 2,
		CONNECT_WAIT = 3,
		DISAPPEAR = 4,
		CONNECT_ONLY_WAIT = 5,
		RESULT = 6,
		RESULT_WAIT = 7,
		GAME_END = 8
	}

	delegate bool wipeCallback();
	delegate bool wipeIsCallback();

	/// <summary>
	/// Holds one comment row. The speaker's name is not taken from the JSON; it is resolved through
	/// the battle data passed in at construction.
	/// </summary>
	class GvgBattleCommentData
	{
		public string Name {
			get;
			private set;
		}
		public string Comment
		{
			get;
			private set;
		}
		
		private GvgBattleData _battleData;
		public GvgBattleCommentData(GvgBattleData battleData)
		{
			_battleData = battleData;
		}
		
		/// <summary>
		/// Reads the "player_id" and "message" keys. The id is turned into a display name with
		/// SearchPlayerName on the stored battle data, so that data must already know the player.
		/// </summary>
		public void setCommentData(JSON.JsonParse jsonData)
		{
			string playerId = jsonData["player_id"].ToString();
			Name = this._battleData.SearchPlayerName(playerId);
			Comment = jsonData["message"].ToString();
		}
	}

	/// <summary>
	/// Sets the BGM volume to half of _baseBgmVolume while the chime SE plays, restores it, then
	/// cross-fades to the battle BGM and shows the roulette notice.
	/// </summary>
	private IEnumerator startLeastFiveMinutesBGM()
	{
		SoundManager.SoundVolume vol = Singleton<SoundManager>.instance.getVolume();
		vol.bgmVolume = this._baseBgmVolume * 0.5f;
		
		this._chimeSeChannel = Singleton<SoundManager>.instance.playSE(this._leastFiveMinSE, false, true);
		// Waits one frame after playSE before fetching the AudioSource of the returned channel and
		// polling isPlaying.
		yield return null;

		AudioSource seSource = Singleton<SoundManager>.instance.getSEAudioSource(this._chimeSeChannel);
		while(seSource.isPlaying) {
			// The wait ends when the clip stops or when its playback position passes 4.2 s,
			// whichever comes first. The volume is restored at that point even if the chime is
			// still playing.
			if(seSource.time > 4.2f) {
				break;
			}
			yield return null;
		}
		vol.bgmVolume = this._baseBgmVolume;
		yield return null;
		
		Singleton<SoundManager>.instance.playBGMWithCrossFade("BGM/battle01_01");
		this.startRouletteIsBack();
	}

	/// <summary>
	/// ルーレットが復活という告知を流す.
	/// </summary>
	private void startRouletteIsBack()
	{
		// Any slide already in progress is stopped first, both the coroutine and its iTween, so an
		// earlier banner cannot keep moving the object after its position is reset. Stopping by
		// name works because the coroutine is started by name below.
		this.StopCoroutine("infoSlideAnimation");
		iTween.Stop(this._infoGameObject);
		
		LWFParts lwf = this._infoGameObject.GetComponent<LWFParts>();
		lwf.SetTextFit("text_info", this._textDict["INFO_MINI_GAME_IS_BACK"].ToString());
		
		// Resets the banner to its stored base position so every notice slides in from the same
		// place.
		this._infoGameObject.transform.position = this._baseInfoPosition;
		
		this.StartCoroutine("infoSlideAnimation");
	}

	/// <summary>
	/// インフォメーションのアニメーション
	/// </summary>
	private IEnumerator infoSlideAnimation()
	{
		yield return null;

		// Slides the banner from its base x to 0 over 0.4 s and holds it. Three seconds after the
		// slide starts, it slides to the mirrored x, e.g. base x 640 → 0 → -640.
		UnityEngine.Vector3 basePos = this._infoGameObject.transform.position;
		float baseX = basePos.x;
		basePos.x = 0;
		moveTo(this._infoGameObject, basePos, true, 0.4, null);
		
		yield return new UnityEngine.WaitForSeconds(3.0f);
		basePos.x = baseX * -1;
		moveTo(this._infoGameObject, basePos, true, 0.4, null);
	}

	/// <summary>
	/// リザルトを初期化する
	/// </summary>
	private void initResult()
	{
		// Marks the result as viewed and saves it before any panel is filled.
		this._gvgBattleUserData.check_result = true;
		this._gvgBattleUserData.Save();
		
		// ギルド対戦結果
		LWFParts resultScoreLwf = this._resultScoreObject.GetComponent<LWFParts>();
		resultScoreLwf.SetTextFit("text_playerGuildName", this.data.MyGuildInfo.GuildName);
		resultScoreLwf.SetTextFit("text_enemyGuildName", this.data.TargetGuildInfo.GuildName);
		this.SetPlayerScore(this._gvgBattleResultData.MyPoint, "Result_Txt");
		this.SetEnemyScore(this._gvgBattleResultData.TargetPoint, "Result_Txt");
		
		// ギルド経験値
		int gain_guild_exp = this._gvgBattleResultData.GuildExpData.afterExp - this._gvgBattleResultData.GuildExpData.beforExp;
		LWFParts resultGuildExpLwf = this._resultGuildExpObject.GetComponent<LWFParts>();
		resultGuildExpLwf.SetText("text_lv", this._gvgBattleResultData.GuildExpData.beforLevel);
		resultGuildExpLwf.SetText("text_exp", "+"+gain_guild_exp.ToString());
		// The bar takes a progress value out of 100, the same 0–99 scale used by the level*100
		// encoding in the animations.
		resultGuildExpLwf.SetBar("lvGaugeMC", this._gvgBattleResultData.GuildExpData.beforExpProgress, 100);
		
		LWF.Movie guildUpTxtMC = resultGuildExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
		guildUpTxtMC.SetVisible(false);
		LWF.Movie guildFukidashiMC = resultGuildExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
		// The speech bubble is parked on frame 2 and hidden. resultAnimation later shows it and
		// plays its "in" label.
		guildFukidashiMC.GotoAndStop(2);
		guildFukidashiMC.SetVisible(false);
		LWF.Movie guildUpMC = resultGuildExpLwf.lwfSearchMovieInstance("upArrowMC");
		guildUpMC.SetVisible(false);
		
		// ギルド神皇戦経験値
		gain_guild_exp = this._gvgBattleResultData.GvgExpData.afterExp - this._gvgBattleResultData.GvgExpData.beforExp;
		LWFParts resultGvgExpLwf = this._resultGvgExpObject.GetComponent<LWFParts>();
		resultGvgExpLwf.SetText("text_lv", this._gvgBattleResultData.GvgExpData.beforLevel);
		resultGvgExpLwf.SetText("text_exp", "+"+gain_guild_exp.ToString());
		resultGvgExpLwf.SetBar("lvGaugeMC", this._gvgBattleResultData.GvgExpData.beforExpProgress, 100);
		
		guildUpTxtMC = resultGvgExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
		guildUpTxtMC.SetVisible(false);
		guildFukidashiMC = resultGvgExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
		guildFukidashiMC.GotoAndStop(2);
		guildFukidashiMC.SetVisible(false);
		guildUpMC = resultGvgExpLwf.lwfSearchMovieInstance("upArrowMC");
		guildUpMC.SetVisible(false);
		
		// Title master data keyed by the title id as a string. A before or after id that is not
		// present leaves that title text empty.
		JSON.JsonParse titleData = MasterData.GetAll("charactor.title");

		// 神皇（ぷれいやーの人望）
		int gain_leader_exp = this._gvgBattleResultData.GvgPopularityData.afterPop - this._gvgBattleResultData.GvgPopularityData.beforPop;
		LWFParts resultSpecialLwf = this._resultSpecialSkillExpObject.GetComponent<LWFParts>();
		resultSpecialLwf.SetText("text_lv", this._gvgBattleResultData.GvgPopularityData.beforLevel);
		resultSpecialLwf.SetText("text_exp", "+"+gain_leader_exp.ToString());
		resultSpecialLwf.SetBar("lvGaugeMC", this._gvgBattleResultData.GvgPopularityData.beforPopProgress, 100);
		
		// 称号
		string beforAnotherName = string.Empty;
		string afterAnotherName = string.Empty;
		if (titleData.Contains(this._gvgBattleResultData.GvgPopularityData.beforTitleId.ToString())) {
			beforAnotherName = titleData[ this._gvgBattleResultData.GvgPopularityData.beforTitleId.ToString() ]["name"].ToString();
		}
		if (titleData.Contains(this._gvgBattleResultData.GvgPopularityData.afterTitleId.ToString())) {
			afterAnotherName = titleData[ this._gvgBattleResultData.GvgPopularityData.afterTitleId.ToString() ]["name"].ToString();
		}
		resultSpecialLwf.SetText("text_anotherName_now", beforAnotherName);
		resultSpecialLwf.SetText("text_anotherName_after", afterAnotherName);
		
		// 画像
		MCharactor charactorMaster = MCharactor.Get(this.data.PlayerInfo.LeaderCardCharaId);
		resultSpecialLwf.SetTexture("0_charaImg", charactorMaster.GetImagePath(ImageSize.Medium), null);
		
		LWF.Movie specialUpTxtMC = resultSpecialLwf.lwfSearchMovieInstance("statusUpTxtMC");
		specialUpTxtMC.SetVisible(false);
		LWF.Movie specialFukidashiMC = resultSpecialLwf.lwfSearchMovieInstance("fukidashi_popularityMC");
		specialFukidashiMC.GotoAndStop(2);
		specialFukidashiMC.SetVisible(false);
		LWF.Movie specialUpMC = resultSpecialLwf.lwfSearchMovieInstance("upArrowMC");
		specialUpMC.SetVisible(false);
		
		// The title clip is set to frame 1 and ForceExec is run before the nested "anotherName"
		// movie is searched. resultAnimation uses the same order of frame jump, ForceExec and
		// nested search.
		LWF.Movie anotherNameMC = resultSpecialLwf.lwfSearchMovieInstance("anotherNameMC");
		anotherNameMC.GotoAndStop(1);
		resultSpecialLwf.ForceExec();
		LWF.Movie nowMC = anotherNameMC.SearchMovieInstance("anotherName", true);
		nowMC.GotoAndStop("now");
		
		// 報酬カード一覧
		GetText guildGetText = new GetText("ui_gvg");
		// Sets the text shown when the reward list is empty and the header attention text, both
		// from the "ui_gvg" text set.
		this._resultRewardScrollParts.SetNoneDataText(guildGetText["MESSAGE_REWARD_NO_DATA"].ToString());
		this._resultRewardHeaderLwf.SetText("text_attention", guildGetText["RESULT_HEADER_TEXT"].ToString());
		// Binds each reward JSON entry to a scroll item. Items whose GameObject lacks a
		// GvgRewardItem are left unfilled.
		ScrollParts.setScroll<JSON.JsonParse>(this._resultRewardScrollParts.gameObject, this._gvgBattleResultData.RewardListData, (item, parts) => {
			GvgRewardItem resultItem = parts.gameObject.GetComponent<GvgRewardItem>();
			if(resultItem == null) {
				return;
			}
			resultItem.setItem(item);
		});
	}

	/// <summary>
	/// リザルトを開始する
	/// </summary>
	private void startResultAnimation(JSON.JsonParse jsonData)
	{
		iTween.Stop(this._resultGvgExpObject);
		iTween.Stop(this._resultGuildExpObject);
		iTween.Stop(this._resultSpecialSkillExpObject);
		iTween.Stop(this._resultRewardHeaderObject);
		
		this._gvgBattleResultData = new GvgBattleResultData(jsonData);
		this._resultScoreObject.SetActive(true);
		this._resultGvgExpObject.SetActive(true);
		this._resultGuildExpObject.SetActive(true);
		this._resultSpecialSkillExpObject.SetActive(true);
		this._resultRewardHeaderObject.SetActive(true);
		
		this.initResult();
		
		this.StartCoroutine("resultAnimation");
	}

	/// <summary>
	/// リザルトを開始する
	/// </summary>
	private void startResultAnimation()
	{
		iTween.Stop(this._resultGvgExpObject);
		iTween.Stop(this._resultGuildExpObject);
		iTween.Stop(this._resultSpecialSkillExpObject);
		iTween.Stop(this._resultRewardHeaderObject);
		
		this._gvgBattleResultData = new GvgBattleResultData();
		this._resultScoreObject.SetActive(true);
		this._resultGvgExpObject.SetActive(true);
		this._resultGuildExpObject.SetActive(true);
		this._resultSpecialSkillExpObject.SetActive(true);
		this._resultRewardHeaderObject.SetActive(true);
		
		this.initResult();
		
		this.StartCoroutine("resultAnimation");
	}

	/// <summary>
	/// リザルトのアニメーション
	/// </summary>
	private IEnumerator resultAnimation()
	{
		// 勝敗発表
		LWFParts resultScoreLwf = this._resultScoreObject.GetComponent<LWFParts>();
		LWF.Movie scoreMC = resultScoreLwf.lwfSearchMovieInstance("scoreMC");
		scoreMC.GotoAndPlay(1);
		resultScoreLwf.ForceExec();
		LWF.Movie resultTxtMC = scoreMC.SearchMovieInstance("resultTxtMC");
		string mcName = "loseTxtMC";
		// Picks the "win" or "lose" frame and the matching child clip name, then runs ForceExec
		// again before searching that child under the new frame.
		if(this._gvgBattleResultData.IsPlayerGuildWin()) {
			resultTxtMC.GotoAndStop("win");
			mcName = "winTxtMC";
		}
		else {
			resultTxtMC.GotoAndStop("lose");
			mcName = "loseTxtMC";
		}
		resultScoreLwf.ForceExec();
		LWF.Movie coreResultMC = resultTxtMC.SearchMovieInstance(mcName);
		coreResultMC.GotoAndPlay(1);
		yield return new WaitForSeconds(1.0f);
		
		// ギルド経験値
		LWFParts resultGuildExpLwf = this._resultGuildExpObject.GetComponent<LWFParts>();
		LWF.Movie guildUpTxtMC = resultGuildExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
		LWF.Movie guildFukidashi_expMC = resultGuildExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
		LWF.Movie guildUpMC = resultGuildExpLwf.lwfSearchMovieInstance("upArrowMC");
		
		float frameInSeconds = 0.3f;
		
		// Slides the panel to x = 50 while keeping its base y and z. skip() snaps to the same
		// spot.
		moveTo(this._resultGuildExpObject, new UnityEngine.Vector3(50, this._baseResultGuildPosition.y, this._baseResultGuildPosition.z), false, frameInSeconds, null);
		yield return new WaitForSeconds(frameInSeconds);
		guildFukidashi_expMC.SetVisible(true);
		guildFukidashi_expMC.GotoAndPlay("in");

		bool isLevelUp = false;
		// Progress is encoded as level*100 + percent, e.g. level 3 at 40% is 340 and level 5 at
		// 10% is 510. Duration is 0.01 s per unit: (510 - 340) * 0.01 = 1.7 s.
		long beforExpProg = this._gvgBattleResultData.GuildExpData.beforLevel * 100 + this._gvgBattleResultData.GuildExpData.beforExpProgress;
		long afterExpProg = this._gvgBattleResultData.GuildExpData.afterLevel * 100 + this._gvgBattleResultData.GuildExpData.afterExpProgress;
		long set_value = beforExpProg;
		float anime_time = (afterExpProg - beforExpProg) * 0.01f;
		float current_time = 0.0f;
		long beforLevel = this._gvgBattleResultData.GuildExpData.beforLevel;
		
		// With no gain the loop never runs, and the panel keeps the "before" bar set by
		// initResult.
		if(afterExpProg > beforExpProg) {
			do {
				// Mathf.Lerp clamps its fraction to 1, so the value stops at afterExpProg once
				// current_time reaches anime_time. Each step splits the value into bar (value %
				// 100) and level (value / 100).
				set_value = (long)Mathf.Lerp((float)beforExpProg, (float)afterExpProg, current_time / anime_time);
				long set_bar = set_value % 100;
				long set_level = set_value / 100;
				resultGuildExpLwf.SetBar("lvGaugeMC", set_bar, 100);
				
				// When the level goes up, the bar is shown full, the level-up text plays for 1 s,
				// and set_value snaps to the new level's start. current_time is not advanced
				// during that pause. If a frame jumps two levels, only the higher level is shown
				// and one pause is made. With after = 500, reaching 500 shows level 5 with a full
				// bar, and the loop ends there.
				if(beforLevel < set_level) {
					isLevelUp = true;
					resultGuildExpLwf.SetText("text_lv", set_level.ToString());
					resultGuildExpLwf.SetBar("lvGaugeMC", 100, 100);
					guildUpTxtMC.SetVisible(true);
					guildUpTxtMC.GotoAndPlay("start");
					yield return new WaitForSeconds(1.0f);
					guildUpTxtMC.SetVisible(false);
					guildUpTxtMC.GotoAndStop(1);
					
					set_value = set_level * 100;
				}
				else {
					yield return null;
					current_time += Time.deltaTime;
				}
				
				beforLevel = set_level;
			} while (set_value < afterExpProg);
		}
		// The up arrow appears once after the loop if any level was crossed during it.
		if (isLevelUp) {
			guildUpMC.SetVisible(true);
			guildUpMC.GotoAndPlay("animStart");
		}
		yield return null;
		
		// ギルド神皇戦経験値
		LWFParts resultGvgExpLwf = this._resultGvgExpObject.GetComponent<LWFParts>();
		guildUpTxtMC = resultGvgExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
		guildFukidashi_expMC = resultGvgExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
		guildUpMC = resultGvgExpLwf.lwfSearchMovieInstance("upArrowMC");
		
		moveTo(this._resultGvgExpObject, new UnityEngine.Vector3(50, this._baseResultGvgPosition.y, this._baseResultGvgPosition.z), false, frameInSeconds, null);
		yield return new WaitForSeconds(frameInSeconds);
		guildFukidashi_expMC.SetVisible(true);
		guildFukidashi_expMC.GotoAndPlay("in");
		
		isLevelUp = false;
		beforExpProg = this._gvgBattleResultData.GvgExpData.beforLevel * 100 + this._gvgBattleResultData.GvgExpData.beforExpProgress;
		// 経験値が500で撃沈できるからあまり細かくさせないように可変を真面目に考えたんだよ
		if(this._gvgBattleResultData.GvgExpData.afterLevel >= 500) {
			afterExpProg = this._gvgBattleResultData.GvgExpData.afterLevel * 100;
		}
		else {
			afterExpProg = this._gvgBattleResultData.GvgExpData.afterLevel * 100 + this._gvgBattleResultData.GvgExpData.afterExpProgress;
		}
		
		set_value = beforExpProg;
		anime_time = (afterExpProg - beforExpProg) * 0.01f;
		current_time = 0.0f;
		beforLevel = this._gvgBattleResultData.GvgExpData.beforLevel;
		
		if(afterExpProg > beforExpProg) {
			do {
				set_value = (long)Mathf.Lerp((float)beforExpProg, (float)afterExpProg, current_time / anime_time);
				long set_bar = set_value % 100;
				long set_level = set_value / 100;
				resultGvgExpLwf.SetBar("lvGaugeMC", set_bar, 100);
				
				if(beforLevel < set_level) {
					isLevelUp = true;
					resultGvgExpLwf.SetText("text_lv", set_level.ToString());
					resultGvgExpLwf.SetBar("lvGaugeMC", 100, 100);
					guildUpTxtMC.SetVisible(true);
					guildUpTxtMC.GotoAndPlay(2);
					yield return new WaitForSeconds(1.0f);
					guildUpTxtMC.SetVisible(false);
					guildUpTxtMC.GotoAndStop(1);
					
					set_value = set_level * 100;
				}
				else {
					yield return null;
					current_time += Time.deltaTime;
				}
				
				beforLevel = set_level;
			} while (set_value < afterExpProg);
		}
		if (isLevelUp) {
			guildUpMC.SetVisible(true);
			guildUpMC.GotoAndPlay("animStart");
		}
		yield return new WaitForSeconds(1.0f);

		// 神皇経験値のアニメーションへ遷移
		this._eResultDispType = eResultDispType.ResultGvgExpAnimEnd;
	}	

	/// <summary>
	/// 途中で終了するコルーチンが残るのはバグ目を増やすだけなので モードチェンジ的な物する
	/// </summary>
	private IEnumerator resultSpecialSkillAnimation()
	{
		float frameInSeconds = 0.3f;
		
		LWFParts resultScoreLwf = this._resultScoreObject.GetComponent<LWFParts>();
		LWF.Movie scoreMC = resultScoreLwf.lwfSearchMovieInstance("scoreMC");
		scoreMC.GotoAndPlay("out");
		
		// 初期化しなおし&移動
		LWFParts resultGuildExpLwf = this._resultGuildExpObject.GetComponent<LWFParts>();
		LWF.Movie statusUpTxtMC = resultGuildExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
		statusUpTxtMC.SetVisible(false);
		LWF.Movie fukidashi_expMC = resultGuildExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
		fukidashi_expMC.SetVisible(false);
		LWF.Movie upArrowMC = resultGuildExpLwf.lwfSearchMovieInstance("upArrowMC");
		upArrowMC.SetVisible(false);
		moveTo(this._resultGuildExpObject, this._baseResultGuildPosition, false, frameInSeconds, null);
		
		// 0.1 s stagger between the two panels leaving, and a further 0.5 s before the popularity
		// panel enters.
		yield return new WaitForSeconds(0.1f);

		// 初期化しなおし&移動
		LWFParts resultGvgExpLwf = this._resultGvgExpObject.GetComponent<LWFParts>();
		statusUpTxtMC = resultGvgExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
		statusUpTxtMC.SetVisible(false);
		fukidashi_expMC = resultGvgExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
		fukidashi_expMC.SetVisible(false);
		upArrowMC = resultGvgExpLwf.lwfSearchMovieInstance("upArrowMC");
		upArrowMC.SetVisible(false);
		moveTo(this._resultGvgExpObject, this._baseResultGvgPosition, false, frameInSeconds, null);
		
		yield return new WaitForSeconds(0.5f);

		// 神皇経験値
		LWFParts resultSpecialLwf = this._resultSpecialSkillExpObject.GetComponent<LWFParts>();
		statusUpTxtMC = resultSpecialLwf.lwfSearchMovieInstance("statusUpTxtMC");
		fukidashi_expMC = resultSpecialLwf.lwfSearchMovieInstance("fukidashi_popularityMC");
		upArrowMC = resultSpecialLwf.lwfSearchMovieInstance("upArrowMC");
		LWF.Movie anotherNameMC = resultSpecialLwf.lwfSearchMovieInstance("anotherNameMC");
		LWF.Movie anotherName = anotherNameMC.SearchMovieInstance("anotherName");
		
		moveTo(this._resultSpecialSkillExpObject, new UnityEngine.Vector3(0, this._baseResultSpecialSkillPosition.y, this._baseResultSpecialSkillPosition.z), false, frameInSeconds, null);
		yield return new WaitForSeconds(frameInSeconds);
		fukidashi_expMC.SetVisible(true);
		fukidashi_expMC.GotoAndPlay("in");

		bool isLevelUp = false;
		long beforExpProg = this._gvgBattleResultData.GvgPopularityData.beforLevel * 100 + this._gvgBattleResultData.GvgPopularityData.beforPopProgress;
		long afterExpProg = this._gvgBattleResultData.GvgPopularityData.afterLevel * 100 + this._gvgBattleResultData.GvgPopularityData.afterPopProgress;
		long set_value = beforExpProg;
		float anime_time = (afterExpProg - beforExpProg) * 0.01f;
		float current_time = 0.0f;
		long beforLevel = this._gvgBattleResultData.GvgPopularityData.beforLevel;
		
		// Same stepping as the experience panels: bar = value % 100, level = value / 100. Each
		// level crossed shows a full bar and a 1 s pause, then the value snaps to the new level's
		// start.
		if(afterExpProg > beforExpProg) {
			do {
				set_value = (long)Mathf.Lerp((float)beforExpProg, (float)afterExpProg, current_time / anime_time);
				long set_bar = set_value % 100;
				long set_level = set_value / 100;
				resultSpecialLwf.SetBar("lvGaugeMC", set_bar, 100);
				
				if(beforLevel < set_level) {
					isLevelUp = true;
					resultSpecialLwf.SetText("text_lv", set_level.ToString());
					resultSpecialLwf.SetBar("lvGaugeMC", 100, 100);
					statusUpTxtMC.SetVisible(true);
					statusUpTxtMC.GotoAndPlay(2);
					yield return new WaitForSeconds(1.0f);
					statusUpTxtMC.SetVisible(false);
					statusUpTxtMC.GotoAndStop(1);
					
					set_value = set_level * 100;
				}
				else {
					yield return null;
					current_time += Time.deltaTime;
				}
				
				beforLevel = set_level;
			} while (set_value < afterExpProg);
		}
		// Only this panel plays the title clip's "animStart" on level-up, swapping the displayed
		// title.
		if (isLevelUp) {
			upArrowMC.SetVisible(true);
			upArrowMC.GotoAndPlay("animStart");
			anotherNameMC.GotoAndPlay("animStart");
		}
		yield return new WaitForSeconds(1.0f);
		
		// The next skip() starts resultRewardAnimation from this state.
		this._eResultDispType = eResultDispType.ResultLeaderExpAnimEnd;
	}

	/// <summary>
	/// 報酬アニメーション
	/// </summary>
	private IEnumerator resultRewardAnimation() {
		float frameInSeconds = 0.3f;
		
		moveTo(this._resultSpecialSkillExpObject, this._baseResultSpecialSkillPosition, false, frameInSeconds, null);
		this._resultRewardNextBtn.SetActive(true);
		
		yield return new WaitForSeconds(frameInSeconds);
		moveTo(this._resultRewardHeaderObject, new UnityEngine.Vector3(0, this._baseResultRewardPosition.y, this._baseResultRewardPosition.z), true, 0.4, null);
		
		yield return new WaitForSeconds(frameInSeconds);

		this._eResultDispType = eResultDispType.ResultRewardAnimEnd;
	}
	
	/// <summary>
	/// リザルトの種類ごとのスキップ挙動
	/// </summary>
	private void skip()
	{
		if(this._eResultDispType == eResultDispType.ResultRewardAnimEnd) {
			this.changeNextScene("gvgTop");
		}
		else if(this._eResultDispType == eResultDispType.ResultRewardAnimStart) {
			// Stopping by name works because the coroutine was started by name. The header is then
			// snapped to the end position of its slide.
			this.StopCoroutine("resultRewardAnimation");
			
			// 初期化しなおし&移動
			iTween.Stop(this._resultRewardHeaderObject);
			this._resultRewardHeaderObject.transform.position = new UnityEngine.Vector3(0, this._baseResultRewardPosition.y, this._baseResultRewardPosition.z);
			
			// ボタン表示
			this._resultRewardNextBtn.SetActive(true);
			
			this._eResultDispType = eResultDispType.ResultRewardAnimEnd;
		}
		else if(this._eResultDispType == eResultDispType.ResultLeaderExpAnimEnd) {
			this.StartCoroutine("resultRewardAnimation");
			this._eResultDispType = eResultDispType.ResultRewardAnimStart;
		}
		else if(this._eResultDispType == eResultDispType.ResultLeaderExpAnimStart) {
			// Finishes stage two at once: resets the guild and gvg panels to base with their
			// level-up parts hidden, and shows the popularity panel with its final values at x =
			// 0.
			this.StopCoroutine("resultSpecialSkillAnimation");
			
			// 初期化しなおし&移動
			iTween.Stop(this._resultGuildExpObject);
			this._resultGuildExpObject.transform.position = this._baseResultGuildPosition;
			LWFParts resultGuildExpLwf = this._resultGuildExpObject.GetComponent<LWFParts>();
			LWF.Movie statusUpTxtMC = resultGuildExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
			statusUpTxtMC.SetVisible(false);
			LWF.Movie fukidashi_expMC = resultGuildExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
			fukidashi_expMC.SetVisible(false);
			LWF.Movie upArrowMC = resultGuildExpLwf.lwfSearchMovieInstance("upArrowMC");
			upArrowMC.SetVisible(false);
			
			// 初期化しなおし&移動
			iTween.Stop(this._resultGvgExpObject);
			this._resultGvgExpObject.transform.position = this._baseResultGvgPosition;
			LWFParts resultGvgExpLwf = this._resultGvgExpObject.GetComponent<LWFParts>();
			statusUpTxtMC = resultGvgExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
			statusUpTxtMC.SetVisible(false);
			fukidashi_expMC = resultGvgExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
			fukidashi_expMC.SetVisible(false);
			upArrowMC = resultGvgExpLwf.lwfSearchMovieInstance("upArrowMC");
			upArrowMC.SetVisible(false);

			JSON.JsonParse titleData = MasterData.GetAll("charactor.title");
			// 神皇経験値の経験値反映
			int gain_leader_exp = this._gvgBattleResultData.GvgPopularityData.afterPop - this._gvgBattleResultData.GvgPopularityData.beforPop;
			LWFParts resultSpecialLwf = this._resultSpecialSkillExpObject.GetComponent<LWFParts>();
			resultSpecialLwf.SetText("text_lv", this._gvgBattleResultData.GvgPopularityData.afterLevel);
			resultSpecialLwf.SetText("text_exp", "+"+gain_leader_exp.ToString());
			// Bar shows the final progress. If it is 0 after a level change, a full bar is shown
			// instead, matching where the animation stops on an exact level boundary, e.g. level 4
			// → 5 at 0% shows 100.
			int set_bar = this._gvgBattleResultData.GvgPopularityData.afterPopProgress;
			if(set_bar == 0 && this._gvgBattleResultData.GvgPopularityData.afterLevel != this._gvgBattleResultData.GvgPopularityData.beforLevel) {
				set_bar = 100;
			}
			resultSpecialLwf.SetBar("lvGaugeMC", set_bar, 100);
			
			// 称号
			string beforAnotherName = string.Empty;
			string afterAnotherName = string.Empty;
			if (titleData.Contains(this._gvgBattleResultData.GvgPopularityData.beforTitleId.ToString())) {
				beforAnotherName = titleData[ this._gvgBattleResultData.GvgPopularityData.beforTitleId.ToString() ]["name"].ToString();
			}
			if (titleData.Contains(this._gvgBattleResultData.GvgPopularityData.afterTitleId.ToString())) {
				afterAnotherName = titleData[ this._gvgBattleResultData.GvgPopularityData.afterTitleId.ToString() ]["name"].ToString();
			}
			resultSpecialLwf.SetText("text_anotherName_now", beforAnotherName);
			resultSpecialLwf.SetText("text_anotherName_after", afterAnotherName);
			
			// 画像
			MCharactor charactorMaster = MCharactor.Get(this.data.PlayerInfo.LeaderCardCharaId);
			
			statusUpTxtMC = resultSpecialLwf.lwfSearchMovieInstance("statusUpTxtMC");
			statusUpTxtMC.SetVisible(false);
			fukidashi_expMC = resultSpecialLwf.lwfSearchMovieInstance("fukidashi_popularityMC");
			fukidashi_expMC.SetVisible(true);
			fukidashi_expMC.GotoAndPlay("in");
			upArrowMC = resultSpecialLwf.lwfSearchMovieInstance("upArrowMC");
			LWF.Movie anotherNameMC = resultSpecialLwf.lwfSearchMovieInstance("anotherNameMC");
			LWF.Movie anotherName = anotherNameMC.SearchMovieInstance("anotherName");
			iTween.Stop(this._resultSpecialSkillExpObject);
			this._resultSpecialSkillExpObject.transform.position = new UnityEngine.Vector3(0, this._baseResultSpecialSkillPosition.y, this._baseResultSpecialSkillPosition.z);
			
			// The arrow and title change play only when the level differs; otherwise the arrow is
			// hidden.
			if(this._gvgBattleResultData.GvgPopularityData.afterLevel != this._gvgBattleResultData.GvgPopularityData.beforLevel) {
				upArrowMC.SetVisible(true);
				upArrowMC.GotoAndPlay("animStart");
				anotherNameMC.GotoAndPlay("animStart");
			}
			else {
				upArrowMC.SetVisible(false);
			}
			
			this._eResultDispType = eResultDispType.ResultLeaderExpAnimEnd;
		}
		else if (this._eResultDispType == eResultDispType.ResultGvgExpAnimEnd) {
			this.StartCoroutine("resultSpecialSkillAnimation");
			this._eResultDispType = eResultDispType.ResultLeaderExpAnimStart;
		}
		else if(this._eResultDispType == eResultDispType.ResultStart) {
			// Finishes stage one at once: both experience panels get their "after" level, gain and
			// bar, bubbles play "in", and the panels are snapped to x = 50. The win/lose display
			// is not touched here.
			this.StopCoroutine("resultAnimation");
			
			// ギルド経験値の経験値反映
			int gain_guild_exp = this._gvgBattleResultData.GuildExpData.afterExp - this._gvgBattleResultData.GuildExpData.beforExp;
			LWFParts resultGuildExpLwf = this._resultGuildExpObject.GetComponent<LWFParts>();
			resultGuildExpLwf.SetText("text_lv", this._gvgBattleResultData.GuildExpData.afterLevel);
			resultGuildExpLwf.SetText("text_exp", "+"+gain_guild_exp.ToString());
			// Progress 0 with a changed level is shown as a full bar, the state the animated loop
			// ends on when the level is reached exactly.
			int set_bar = this._gvgBattleResultData.GuildExpData.afterExpProgress;
			if(set_bar == 0 && this._gvgBattleResultData.GuildExpData.afterLevel != this._gvgBattleResultData.GuildExpData.beforLevel) {
				set_bar = 100;
			}
			resultGuildExpLwf.SetBar("lvGaugeMC", set_bar, 100);
			
			LWF.Movie statusUpTxtMC = resultGuildExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
			statusUpTxtMC.SetVisible(false);
			LWF.Movie fukidashi_expMC = resultGuildExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
			fukidashi_expMC.SetVisible(true);
			fukidashi_expMC.GotoAndPlay("in");
			LWF.Movie upArrowMC = resultGuildExpLwf.lwfSearchMovieInstance("upArrowMC");
			if(this._gvgBattleResultData.GuildExpData.afterLevel != this._gvgBattleResultData.GuildExpData.beforLevel) {
				upArrowMC.SetVisible(true);
			}
			else {
				upArrowMC.SetVisible(false);
			}
			// "animStart" is played in both cases; when the level did not change, the arrow stays
			// hidden.
			upArrowMC.GotoAndPlay("animStart");
			
			iTween.Stop(this._resultGuildExpObject);
			this._resultGuildExpObject.transform.position = new UnityEngine.Vector3(50, this._baseResultGuildPosition.y, this._baseResultGuildPosition.z);
			
			// ギルド神皇戦経験値の経験値反映
			gain_guild_exp = this._gvgBattleResultData.GvgExpData.afterExp - this._gvgBattleResultData.GvgExpData.beforExp;
			LWFParts resultGvgExpLwf = this._resultGvgExpObject.GetComponent<LWFParts>();
			resultGvgExpLwf.SetText("text_lv", this._gvgBattleResultData.GvgExpData.afterLevel);
			resultGvgExpLwf.SetText("text_exp", "+"+gain_guild_exp.ToString());
			set_bar = this._gvgBattleResultData.GvgExpData.afterExpProgress;
			if(set_bar == 0 && this._gvgBattleResultData.GvgExpData.afterLevel != this._gvgBattleResultData.GvgExpData.beforLevel) {
				set_bar = 100;
			}
			resultGvgExpLwf.SetBar("lvGaugeMC", set_bar, 100);
			
			statusUpTxtMC = resultGvgExpLwf.lwfSearchMovieInstance("statusUpTxtMC");
			statusUpTxtMC.SetVisible(false);
			fukidashi_expMC = resultGvgExpLwf.lwfSearchMovieInstance("fukidashi_expMC");
			fukidashi_expMC.SetVisible(true);
			fukidashi_expMC.GotoAndPlay("in");
			upArrowMC = resultGvgExpLwf.lwfSearchMovieInstance("upArrowMC");
			if(this._gvgBattleResultData.GvgExpData.afterLevel != this._gvgBattleResultData.GvgExpData.beforLevel) {
				upArrowMC.SetVisible(true);
			}
			else {
				upArrowMC.SetVisible(false);
			}
			upArrowMC.GotoAndPlay("animStart");
			
			iTween.Stop(this._resultGvgExpObject);
			this._resultGvgExpObject.transform.position = new UnityEngine.Vector3(50, this._baseResultGvgPosition.y, this._baseResultGvgPosition.z);
			
			// State moves to ResultGvgExpAnimEnd, so the next skip() starts the popularity stage
			// rather than repeating this one.
			this._eResultDispType = eResultDispType.ResultGvgExpAnimEnd;
		}
	}
}

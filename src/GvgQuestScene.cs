/*
 * Runs the guild-battle quest screen. On entry it reads the quest state, card list and deck, loads
 * a Live2D model rendered to a texture, places chibi characters and fills the header gauges. Each
 * tap on a chibi or on the model runs one quest step locally: it adds AP spent, experience and
 * money to running totals, and the header shows them as if already applied. After the model speaks
 * a line, touching the balloon either brings the chibis back or posts the pending steps to
 * /api/gvgquest/execute/. UpdateLocalData then clears the totals, and level-up and drop animations
 * play before nextFunc runs. Update counts down the remaining time and steps the model fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GvgQuestScene : SceneBase, UIReceiver
{
	/// <summary>
	/// Builds one bulk request of three GETs. GvgQuestSceneInit reads sceneData["results"] by
	/// position: 0 is quest state, 1 is card_list, 2 is the deck, so this order must stay in step
	/// with those indexes.
	/// </summary>
	public static HTTP.RequestMessage GetSendAPI(object[] args)
	{
		var bulk = HTTP.RequestManager.API.bulk();
		bulk.AddGet("/api/gvgquest/enter/", null, null);
		bulk.AddGet("/api/card/list/", null, null);
		bulk.AddGet("/api/carddeck/detail/", null, null);
		return bulk;
	}

	public Live2DModel model;
	/// <summary>
	/// Character currently loaded into model. waitAnimeEnd compares it with a tapped chibi to
	/// decide whether to swap models, and FrameInChibiCharactor skips the chibi with this ID.
	/// </summary>
	private int modelCharaID;
	private MCharactor mcharactor;

	/// <summary>
	/// Assigned in order from the deck's Favorite entries starting at index 1, so the first chibi
	/// initially matches the model.
	/// </summary>
	public List<ScenarioQuestChibiCharaController> chibiCharaList;
	public LWFParts headerParts;
	public LWFParts acquireParts;
	public LWFParts textBoxParts;
	public LWFParts levelUpParts;
	public LWFParts dropApParts;
	public LWFParts dropHpParts;
	public LWFParts dropSeisyunPtParts;
	public LWFParts guideTextParts;
	public LWFParts continueParts;
	public LWFParts chibiProgress;
	public LWFParts gvgTimeParts;
	public TouchArea SerifTouchArea;
	public TouchArea live2DTouchArea;
	public GameObject chibiRoot;
	public GameObject eventRoot;

	const float QUEST_PROGRESS_ANIME_BASETIME = 2.0f;	//!< クエスト進捗プログレスアニメの基準時間
	const float EXP_PROGRESS_ANIME_BASETIME = 1.0f;		//!< 経験値ゲージアニメの基準時間

	/// <summary>
	/// -1 means no earlier value has been drawn, so SetQuestProgress places the progress marker
	/// directly instead of tweening it.
	/// </summary>
	private int prev_progress = -1;

    /// <summary>
    /// The progress chibi moves in local x from 20 at 0% to 180 at 100%.
    /// </summary>
    const float chibi_progress_start_x = 20f;
    const float chibi_progress_width = 160f;

    // アニメ付きゲージ用
	private int prev_experience;
	private int prev_activity_point;
    private int prev_battle_point;

    // Live2Dグラフィック用
    private Live2DToTextureHelper l2dTextureHelper = null;
    private MaterialPropertyBlock l2dProperty = null;
    private GameObject live2DPlaneObj = null;
	private MeshRenderer l2dMeshRenderer = null;
    /// <summary>
    /// Frames left in the current model fade. While it is 0 or more, IsLive2DFada reports a fade in
    /// progress, and the next UpdateLive2DFada call applies the final alpha.
    /// </summary>
    private int l2dFadeFrame = 0;
    private float l2dFadeAlphaAdd = 0.0f;
	private float l2dFadeAlphaCurr = 1.0f;
    private float l2dFadeAlphaNext = 1.0f;

	// QUEST_PROGRESS_ANIMEとEXP_PROGRESS_ANIMEのbtTimeは重なって
	// くる事があるので、時間配分は調整しておく。
	// 配分を考えて、１と２にしておいた

	const string TransImagePath = "Images/1x1transparent";
	const string baseTexturePath = "LWF/scenarioQuest/scenarioQuest/num/acquireNum_";

	const int defaultMotionPriority = 2;

	/// <summary>
	/// Master row for this quest (execute_count, consume, experience, money range, drop step);
	/// GvgQuestSceneInit loads it by gvgquest_id.
	/// </summary>
	public JSON.JsonParse gvgQuestData;
	/// <summary>
	/// Server copy of the player's progress; its current_execute_count is the last count the server
	/// confirmed.
	/// </summary>
	public JSON.JsonParse playerGvgQuestData;
	public int available_point;
	private MUser User = new MUser();
	private GetText uiTextDict;
	private GetText uiGvgTextDict;
	/// <summary>
	/// sub_ap, get_exp and get_money hold what local steps have spent and earned since the last
	/// sync; UpdateLocalData sets them back to 0.
	/// </summary>
	private int sub_ap;
	private int get_exp;
	private int get_money;
	private int gvgquest_id;
	/// <summary>
	/// Local step count, including steps not yet sent. The gap to the server's
	/// current_execute_count is the execute_count that gets posted.
	/// </summary>
	private int current_execute;
	private bool is_ap_empty;
	private bool is_levelup;
	private bool is_levelup_continue;
	private bool is_drop_item;
	private bool is_update;
	private bool is_guildbattle_end;
	private JSON.JsonParse raidBossData = null;

	/// <summary>
	/// Runs once the level-up and drop animations finish: FrameInChibiCharactor after a sync, or
	/// the held scene change from onSceneChange.
	/// </summary>
	private Action nextFunc;

	/// <summary>
	/// Seconds left in the battle. Update counts it down and clamps it at 0; each execute response
	/// resets it.
	/// </summary>
	private float restTime;

	/// <summary>
	/// Index of the next entry in drop_reward_list. It must be reset to 0 before the first
	/// PlayDropRewardAnime call of a chain.
	/// </summary>
	private int m_EntityAnime_EndCount = 0;

	/// <summary>
	/// Result of the last ExecuteQuest: true lets the player keep going without contacting the
	/// server.
	/// </summary>
	private bool is_continue;


	public override void Init ()
	{
		// Loads both text tables, finds the Live2D plane, and puts chibiRoot and eventRoot on the
		// upper render layer the render manager assigns.
		base.Init ();

		uiTextDict = new GetText("ui_scenarioquest");
		uiGvgTextDict = new GetText("ui_gvgquest");
		live2DPlaneObj = GameObject.Find("gvgQuest/Live2DPlane");

		Singleton<RenderManager>.instance.createUpperRenderData(chibiRoot, (RenderData rd) => {
			UpperRenderData upperRenderData = rd as UpperRenderData;
			UIParts.setLayer(chibiRoot, upperRenderData.layer);
			return true;
		}, null);

		Singleton<RenderManager>.instance.createUpperRenderData(eventRoot, (RenderData rd) => {
			UpperRenderData upperRenderData = rd as UpperRenderData;
			UIParts.setLayer(eventRoot, upperRenderData.layer);
			return true;
		}, null);

		returnButtonCallback = returnBtnCallback;
	}

	public override void startTo (object[] args)
	{
		// startTo and backTo both rebuild the whole screen from sceneData.
		base.startTo(args);
		GvgQuestSceneInit ();
	}

	public override void backTo (object[] args)
	{
		base.backTo (args);
		GvgQuestSceneInit ();
	}

	public override bool onSceneChange (System.Action continueFunc)
	{
		// Nothing is pending, so the scene change goes ahead at once. Otherwise the pending steps
		// are posted and false holds the change until continueFunc runs.
		if (current_execute == playerGvgQuestData["current_execute_count"].ToInt()) {
			return true;
		}

		var request = HTTP.RequestManager.API.post("/api/gvgquest/execute/");
		request.SetData("gvgquest_id", gvgquest_id);
		// Sends only the steps since the last sync: a server count of 5 and a local count of 8
		// send 3.
		request.SetData("execute_count", current_execute - playerGvgQuestData["current_execute_count"].ToInt());
		request.SetData("is_drop_item", is_drop_item);
		request.SetData("money", get_money);
		is_update = false;
		request.Send(response => {
			// When the server reports AP empty, the player data is kept, so UpdateLocalData
			// rewinds current_execute to the old server count.
			if (!response.data["is_ap_empty"].ToBoolean()) {
				playerGvgQuestData = response.data["player_gvgquest"];
			}
			UpdateLocalData();
			// Stored so the end of the level-up or drop animation chain can finish the held scene
			// change.
			nextFunc = continueFunc;
			if (response.data["is_levelup"].ToBoolean()) {
				PlayLevelUpAnime(response.data["drop_reward_list"]);
			} else if (response.data["drop_reward_list"].Count > 0) {
				m_EntityAnime_EndCount = 0;
				PlayDropRewardAnime(response.data["drop_reward_list"]);
			} else {
				continueFunc();
			}
		}, null);
		return false;
	}

	void GvgQuestSceneInit()
	{
		Singleton<SceneManager>.instance.enableGlobalMenu();

		gvgquest_id = sceneData["results"][0]["gvgquest_id"].ToInt();
		gvgQuestData = MasterData.Get("gvgquest.gvgquest", gvgquest_id);
		playerGvgQuestData = sceneData["results"][0]["player_gvgquest"];
		restTime = sceneData["results"][0]["rest_second"].ToFloat();

		// Cards keyed by their id string; Dictionary.Add throws if the list repeats an id. The
		// deck resolves its entries against this map.
		Dictionary<string, MPlayerCard> playerCards = new Dictionary<string, MPlayerCard>();
		{
			JSON.JsonParse json = sceneData["results"][1];
			playerCards.Clear();
			for(int i = 0 ; i < json["card_list"].Count ; i++){
				MPlayerCard card = new MPlayerCard(json["card_list"][i]);
				playerCards.Add(card.Data["id"].ToString(), card);
			}
		}
		{
			JSON.JsonParse json = sceneData["results"][2];
			Singleton<MUserCore>.instance.CardDeck.SetData(json, playerCards);
		}

		GvgQuestSceneInitBase();
	}

	void GvgQuestSceneInitBase()
	{
		is_guildbattle_end = false;

		string bgPath = "Images/Background/back_gvg";
		Singleton<SceneManager>.instance.setBackground(bgPath, SceneManager.BackgroundType.IMAGE);
		// The model starts as the character at Favorite[1], which is also the first chibi.
		modelCharaID = Singleton<MUserCore>.instance.CardDeck.Favorite[1].pk;
		model.setPlane(720, 720);
		model.load(modelCharaID, 1);
		// Loops over a snapshot array so that removing reaction rects does not alter the
		// collection being enumerated.
		foreach(var reactionRect in model.reactions.ToArray())
			model.removeReactionRect(reactionRect);
		mcharactor = MCharactor.Get(modelCharaID);

		// Because the index starts at 1, Favorite must hold entries 1 through
		// chibiCharaList.Count. Every chibi starts hidden until FrameInChibiCharactor brings it
		// in.
		int charaIndex = 1;
		foreach(ScenarioQuestChibiCharaController chara in chibiCharaList) {
			int charaID = 0;
			charaID = Singleton<MUserCore>.instance.CardDeck.Favorite[charaIndex].pk;
			chara.SetCharactorID(charaID);

			chara.SetTouchCallback(TouchCallback);
			chara.gameObject.SetActive(false);
			charaIndex++;
		}

		// Sets the balloon to its top_R frame and forces it to apply before the box is hidden.
		var guideTextMovie = textBoxParts.lwfSearchMovieInstance("balloonMC");
		if (guideTextMovie != null) {
			guideTextMovie.GotoAndStop("top_R");
			textBoxParts.ForceExec();
		}

		textBoxParts.gameObject.SetActive(false);

		// Each effect part clears its sound cues and registers new ones at the given frames, so
		// repeated initialisation starts from a known set.
		levelUpParts.ClearSoundData();
		levelUpParts.SetSE("levelUp", "stamp", 7, false);
		levelUpParts.SetSE("levelUp", "evelup", 40, false);
		levelUpParts.gameObject.SetActive(false);
		is_levelup_continue = false;

		dropApParts.ClearSoundData();
		dropApParts.SetSE("drop_apMC", "yes", 4, false);
		dropApParts.gameObject.SetActive(false);
		dropHpParts.ClearSoundData();
		dropHpParts.SetSE("drop_hpMC", "yes", 4, false);
		dropHpParts.gameObject.SetActive(false);
		dropSeisyunPtParts.ClearSoundData();
		dropSeisyunPtParts.SetSE("drop_youthMC", "yes", 4, false);
		dropSeisyunPtParts.gameObject.SetActive(false);
		is_drop_item = false;

		continueParts.gameObject.SetActive(false);
		guideTextParts.gameObject.SetActive(false);


		SetAreaName();
		// Resetting prev_progress makes the first draw snap into place instead of animating.
		prev_progress = -1;
		current_execute = playerGvgQuestData["current_execute_count"].ToInt();
		SetQuestProgress();

		// Experience per percent of the bar. With next_experience 300 at 40%, that is 300/60 = 5,
		// so the bar spans 500 and prev_experience starts at 200.
		float exp_parameter = User.Data["next_experience"].ToFloat() / (100 - User.Data["exp_progress"].ToFloat());
		prev_experience = (int)(exp_parameter * User.Data["exp_progress"].ToInt());
		prev_activity_point = User.Data["activity_point"].ToInt();
        prev_battle_point = User.Data["guild_battle_point"].ToInt();
		SetProperty();

		// Turns on Update's refresh of the header and its fade stepping; it is switched off while
		// an execute request is in flight.
		is_update = true;

		// Places the chibis and arms the model touch area, which starts the tap cycle.
		FrameInChibiCharactor();

        // globalMenuはレイドに戻すと変更する。
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		chibiProgress.SetTexture("0_chibi", mcharactor.GetChibiCharaImagePath(), null);
		SetChibiProgress();

		// ヘッダーのゲージをギルドバトルゲージに変更する
        var gauge_gvgap = headerParts.lwfSearchMovieInstance("gaugeBpGvgap");
        gauge_gvgap.GotoAndStop("GvgAp");

        gvgTimeParts.SetTextFit("text_gvgtime", Utils.StringUtils.StringForSeconds((int)restTime));

		// Runs last so that the model loaded above is the one rendered to the new texture.
		CreateLive2DTex();
	}

	void SetAreaName()
	{
        headerParts.SetTextFit("text_area", gvgQuestData["name"].ToString());
        headerParts.SetTextFit("text_nextArea", string.Empty);
	}

	void SetQuestProgress()
	{
        // Returns early on a zero step count to avoid dividing by zero.
        int total_count = gvgQuestData["execute_count"].ToInt();
        if (total_count == 0)
            return;

        // Whole-number percent: 3 of 8 steps gives 37.
        int progress = current_execute * 100 / total_count;
        headerParts.SetTextFit("text_areaPer", uiTextDict.Trans("AREA_PER_LABEL", new Hashtable { { "progress", progress } }));

        // Snaps at 0% or when there is no earlier value; otherwise SetChibiProgress tweens from
        // prev_progress, which is updated only after that call.
        if (progress == 0 || prev_progress < 0)
        {
            SetChibiProgress();
        }
        else
        {
            int v = progress - prev_progress;
            float time = v / 100f * QUEST_PROGRESS_ANIME_BASETIME;

            SetChibiProgress(true);
        }

        prev_progress = progress;
	}

	void SetProperty()
	{
		// Shows values with pending local results applied. With 30 AP and sub_ap 12 it shows 18;
		// if one step costs 10, AP is not yet empty.
		if (gvgQuestData == null)
			return;

        headerParts.SetTextFit("text_level", User.Data["level"].ToString());

		int current_activity_point = Mathf.Max(User.Data["activity_point"].ToInt() - sub_ap, 0);
        // Becomes empty when the remaining AP cannot pay for one more step; ExecuteQuest and
        // TouchLive2DCallback stop on this flag.
        if (current_activity_point < gvgQuestData["consume"].ToInt()) {
			is_ap_empty = true;
		} else if (is_ap_empty) {
			is_ap_empty = false;
		}

		// ゲージ系
        headerParts.SetTextFit("text_ap", string.Format("{0}/{1}", current_activity_point, User.Data["max_activity_point"].ToInt()));
        headerParts.SetTextFit("text_gvgap", string.Format("{0}/{1}", User.Data["guild_battle_point"].ToInt(), User.Data["max_guild_battle_point"].ToInt()));

        int v;
        float time;

        v = current_activity_point - prev_activity_point;
		// Tween time scales with the share of the bar that changed: a change of 20 on a maximum of
		// 100 takes 0.2 seconds.
		time = Mathf.Abs(v) / User.Data["max_activity_point"].ToFloat() * EXP_PROGRESS_ANIME_BASETIME;
        headerParts.SetBarWithAnime("gaugeApMC", current_activity_point, User.Data["max_activity_point"].ToInt(), time);

        v = User.Data["guild_battle_point"].ToInt() - prev_battle_point;
        time = (float)Mathf.Abs(v) / (float)User.Data["max_guild_battle_point"].ToInt() * EXP_PROGRESS_ANIME_BASETIME;
        headerParts.SetBarWithAnime("gaugeGvgapMC", User.Data["guild_battle_point"].ToInt(), User.Data["max_guild_battle_point"].ToInt(), time);

		prev_activity_point = current_activity_point;
        prev_battle_point = User.Data["guild_battle_point"].ToInt();

		
		// Experience still needed after pending gains, clamped at 0. Reaching 0 sets is_levelup,
		// which makes ExecuteQuest force a sync.
		int next_experience = Mathf.Max(User.Data["next_experience"].ToInt() - get_exp, 0);


		// Playデータが無い場合はLevelUPしない
		if ((User.Data["next_experience"].ToInt() != 0) || (User.Data["exp_progress"].ToInt() != 100))
		{
			if (next_experience == 0)
			{
				is_levelup = true;
			} else {
				is_levelup = false;
			}
		} else {
			is_levelup = false;
		}

		// 経験値部分
		float exp_parameter = User.Data["next_experience"].ToFloat() / (100 - User.Data["exp_progress"].ToFloat());
		// Position on the bar within the current level. In the example above, 200 plus get_exp out
		// of a 500-wide bar.
		int exp_progress = (int)(exp_parameter * User.Data["exp_progress"].ToInt()) + get_exp;

		headerParts.SetTextFit("text_exp", uiTextDict.Trans("EXP_LABEL", new Hashtable { { "exp", next_experience } }));

		// Snaps when the level has been reached or nothing moved; otherwise tweens and remembers
		// the new value.
		if (next_experience == 0 || prev_experience == exp_progress) {
			headerParts.SetBar("gaugeExpMC", exp_progress, (int)(exp_parameter * 100));
		} else {
			v = exp_progress - prev_experience;
			time = Mathf.Abs(v) / (exp_parameter * 100) * EXP_PROGRESS_ANIME_BASETIME;
			headerParts.SetBarWithAnime("gaugeExpMC", exp_progress, (int)(exp_parameter * 100), time);
			prev_experience = exp_progress;
		}
	}


	void SetChibiProgress(bool is_anime = false)
	{
		// チビ君を有効化
		var movie = headerParts.lwfSearchMovieInstance("headerMC");
		if (movie != null) {
			movie.GotoAndStop(1);
		}

        chibiProgress.gameObject.SetActive(true);

		int progress = (current_execute) * 100 / gvgQuestData["execute_count"].ToInt();
		float value = (float)current_execute / gvgQuestData["execute_count"].ToFloat();
		// Local x of the marker: 3 of 8 steps gives 20 + 0.375 × 160 = 80.
		float now_progress_x = chibi_progress_start_x + value * chibi_progress_width;

		if (is_anime) {
			int v = progress - prev_progress;
			// Duration follows the progress change: going from 25% to 37% takes 0.12 × 2 = 0.24
			// seconds.
			float time = v / 100f * QUEST_PROGRESS_ANIME_BASETIME;


			iTween.MoveTo(chibiProgress.gameObject, iTween.Hash("x", now_progress_x, "islocal", true, "easetype", iTween.EaseType.linear, "time", time));
		} else {
			Vector3 pos_progress = chibiProgress.transform.localPosition;
			pos_progress.x = now_progress_x;
			chibiProgress.transform.localPosition = pos_progress;
		}

        headerParts.ForceExec();
	}

	/// <summary>
	/// Applies one step locally, then reports whether the player may keep going without syncing. It
	/// returns false on level-up, on empty AP, on the final step, on a drop roll or when time runs
	/// out, checked in that order.
	/// </summary>
	bool ExecuteQuest()
	{
		current_execute ++;

		int exp = gvgQuestData["experience"].ToInt();
		// Random.Range with ints excludes its upper bound, so the +1 makes max_money possible.
		int money = UnityEngine.Random.Range(gvgQuestData["min_money"].ToInt(), gvgQuestData["max_money"].ToInt() + 1);

		sub_ap += gvgQuestData["consume"].ToInt();
		get_exp += exp;
		get_money += money;

		PlayAcquireAnime(exp, money);

		SetQuestProgress();
		SetProperty();

		if (is_levelup == true)
		{
			return false;
		}

		int current_activity_point = Mathf.Max(User.Data["activity_point"].ToInt() - sub_ap, 0);
		if (is_ap_empty) {
			return false;
		}

		// The last step ends the local run before any drop roll.
		if (current_execute == gvgQuestData["execute_count"].ToInt())
		{
			// 最終問クリアしたので、帰還ボタンを作成する。
			// ドロップはさせない
			return false;
		}

		// The drop chance grows with steps since the last sync plus the server's carried count.
		// Three new steps plus 2 carried, at 4 per step, gives 20 and a 20% chance.
		int drop_count = current_execute - playerGvgQuestData["current_execute_count"].ToInt() + playerGvgQuestData["drop_bitween_execute_count"].ToInt();
		if (UnityEngine.Random.Range(0, 100) < drop_count * gvgQuestData["onestep_add_dropprobability"].ToInt()) {
			is_drop_item = true;
			return false;
		}

		if (restTime <= 0.0f) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Applied after a server response: throws away the pending totals and redraws the header and
	/// progress from playerGvgQuestData and User.
	/// </summary>
	void UpdateLocalData()
	{
		is_update = true;
		is_drop_item = false;
		sub_ap = 0;
		get_exp = 0;
		get_money = 0;

		SetAreaName();
		prev_progress = -1;
		current_execute = playerGvgQuestData["current_execute_count"].ToInt();
		SetQuestProgress();

		float exp_parameter = User.Data["next_experience"].ToFloat() / (100 - User.Data["exp_progress"].ToFloat());
		prev_experience = (int)(exp_parameter * User.Data["exp_progress"].ToInt());
		prev_activity_point = User.Data["activity_point"].ToInt();
		prev_battle_point = User.Data["guild_battle_point"].ToInt();
		SetProperty();

		gvgTimeParts.SetTextFit("text_gvgtime", Utils.StringUtils.StringForSeconds((int)restTime));
	}

	/// <summary>
	/// Posts the pending steps when the local run ends, and chooses what plays next based on the
	/// response.
	/// </summary>
	void ExcuteApiCall()
	{
		var req = HTTP.RequestManager.API.post("/api/gvgquest/execute/");
		req.SetData("gvgquest_id", gvgquest_id);
		req.SetData("execute_count", current_execute - playerGvgQuestData["current_execute_count"].ToInt());
		req.SetData("is_drop_item", is_drop_item);
		req.SetData("money", get_money);


        req.SetLoadingBackColor(new Color(0f, 0f, 0f, 0f));

		// Pauses Update's header refresh until UpdateLocalData turns it back on.
		is_update = false;

		is_guildbattle_end = false;

		req.Send((HTTP.ResponseMessage response) => {
			restTime = response.data["rest_second"].ToFloat();

			// When AP is empty, only restTime and is_ap_empty change: the callback returns without
			// resetting the totals or bringing the chibis back.
			if (response.data["is_ap_empty"].ToBoolean()) {
				is_ap_empty = true;
				return;
			}

			// Stored before the drop animation, because the gachapoint drop works out its before
			// value from this figure.
			User.Data.Set("gachapoint", response.data["gachapoint"].value);

			playerGvgQuestData = response.data["player_gvgquest"];

			this.available_point= response.data["available_point"].ToInt();
			
			is_guildbattle_end = response.data["is_guildbattle_end"].ToBoolean();

			UpdateLocalData();

			// Every animation path in this response ends by bringing the chibis back in.
			nextFunc = new Action(FrameInChibiCharactor);

			if (response.data["is_levelup"].ToBoolean()) {
				PlayLevelUpAnime(response.data["drop_reward_list"]);
			} else if (response.data["drop_reward_list"].Count > 0) {
				m_EntityAnime_EndCount = 0;
				PlayDropRewardAnime(response.data["drop_reward_list"]);
			} else {
				FrameInChibiCharactor();
			}
		}, null);
	}

	/// <summary>
	/// Queues the level-up "in" then "out" chains. The end of "out" hides the part and continues to
	/// drops or to nextFunc. is_levelup_continue makes FrameInChibiCharactor show the continue
	/// button in the meantime.
	/// </summary>
	void PlayLevelUpAnime(JSON.JsonParse drop_reward_list)
	{
		is_levelup_continue = true;
		levelUpParts.gameObject.SetActive(true);

		var movie = levelUpParts.lwfSearchMovieInstance("levelUp");
		if (movie != null) {

			List<ChainData> chainDataList = new List<ChainData>();
			ChainData chainData = new ChainData(movie, "in");
			chainDataList.Add(chainData);
			levelUpParts.AddChain(chainDataList);

			chainDataList = new List<ChainData>();
			chainData = new ChainData(movie, "out");
			chainData.m_EndCallback = delegate(LWF.Movie target, string playLabel, object[] args) {
				levelUpParts.gameObject.SetActive(false);
				if (drop_reward_list.Count > 0)
				{
					m_EntityAnime_EndCount = 0;
					PlayDropRewardAnime(drop_reward_list);
				} else {
					nextFunc();
				}
			};
			chainDataList.Add(chainData);
			levelUpParts.AddChain(chainDataList);
		}
	}

	/// <summary>
	/// Plays rewards one at a time, each recognised one's end callback calling this method again.
	/// Unrecognised rewards move straight to the next entry, and nextFunc runs once the index
	/// passes the end of the list.
	/// </summary>
	void PlayDropRewardAnime(JSON.JsonParse drop_reward_list)
	{
		if (m_EntityAnime_EndCount < drop_reward_list.Count) {
			List<ChainData> chainDataList = null;
			JSON.JsonParse drop_reward = drop_reward_list[m_EntityAnime_EndCount ++];
			if (drop_reward["entity_type"].ToInt() == (int)MBindItem.EntityType.ITEM) {
				if (drop_reward["entity_id"].ToInt() == 1) {

					// ドロップアイテムは体力
					dropHpParts.gameObject.SetActive(true);

					// The after value comes from the current User data, the before value from the
					// reward entry.
					int afterValue = User.Data["activity_point"].ToInt();
					int beforeValue = drop_reward["before_value"].ToInt();
					dropHpParts.SetTextFit("text_beforeHp", beforeValue);
					dropHpParts.SetTextFit("text_afterHp", afterValue);

					var movie = dropHpParts.lwfSearchMovieInstance("drop_hpMC");

					chainDataList = new List<ChainData>();
					ChainData chainData = new ChainData(movie, "animStart");
					chainData.m_EndCallback = delegate(LWF.Movie target, string playLabel, object[] args) {
						dropHpParts.gameObject.SetActive(false);
						PlayDropRewardAnime(drop_reward_list);
					};
					chainDataList.Add(chainData);
					dropHpParts.AddChain(chainDataList);
					return;

				} else if (drop_reward["entity_id"].ToInt() == 3) {

					// ドロップアイテムは戦術
					dropApParts.gameObject.SetActive(true);

					int afterValue = User.Data["guild_battle_point"].ToInt();
					int beforeValue = drop_reward["before_value"].ToInt();
					dropApParts.SetTextFit("text_beforeAp", beforeValue);
					dropApParts.SetTextFit("text_afterAp", afterValue);

					var movie = dropApParts.lwfSearchMovieInstance("drop_apMC");

					chainDataList = new List<ChainData>();
					ChainData chainData = new ChainData(movie, "animStart");
					chainData.m_EndCallback = delegate(LWF.Movie target, string playLabel, object[] args) {
						dropApParts.gameObject.SetActive(false);
						PlayDropRewardAnime(drop_reward_list);
					};
					chainDataList.Add(chainData);
					dropApParts.AddChain(chainDataList);
					return;
				}
			} else if (drop_reward["entity_type"].ToInt() == (int)MBindItem.EntityType.PLAYER_INFO) {
				if (drop_reward["entity_id"].ToInt() == (int)MBindItem.EntityPlayerType.GA_CHA_POINT) {

					// ドロップした晴れ着ぽいんと
					dropSeisyunPtParts.gameObject.SetActive(true);

					int afterValue = User.Data["gachapoint"].ToInt();
					// The before value is derived: 120 gachapoint with a quantity of 20 shows 100
					// → 120.
					int beforeValue = afterValue - drop_reward["quantity"].ToInt();
					dropSeisyunPtParts.SetTextFit("text_beforeYouth", beforeValue);
					dropSeisyunPtParts.SetTextFit("text_afterYouth", afterValue);

					var movie = dropSeisyunPtParts.lwfSearchMovieInstance("drop_youthMC");

					chainDataList = new List<ChainData>();
					ChainData chainData = new ChainData(movie, "animStart");
					chainData.m_EndCallback = delegate(LWF.Movie target, string playLabel, object[] args) {
						dropSeisyunPtParts.gameObject.SetActive(false);
						PlayDropRewardAnime(drop_reward_list);
					};
					chainDataList.Add(chainData);
					dropSeisyunPtParts.AddChain(chainDataList);
					return;
				}
			}
			PlayDropRewardAnime(drop_reward_list);
		} else {
			nextFunc();
		}
	}

	protected IEnumerator waitImageLoadAndPlay(string nameMC, string label, string se)
	{
		// Waits a frame at a time until every LWF asset has loaded, then plays the sound and the
		// label.
		while (!Singleton<LWFManager>.instance.isAllLoadingEnd()) {
			yield return null;
		}

		Singleton<SoundManager>.instance.playSE(se, false);
		MC(nameMC, null).GotoAndPlay(label);
	}

	/// <summary>
	/// Hides the guide and starts waitAnimeEnd by name for the tapped chibi.
	/// </summary>
	private void TouchCallback(ScenarioQuestChibiCharaController controller) {
		guideTextParts.gameObject.SetActive(false);
		StartCoroutine("waitAnimeEnd", controller);
	}

	/// <summary>
	/// Ignored while AP is empty. Otherwise it disarms this area and every chibi, so each cycle
	/// accepts only one tap.
	/// </summary>
	private void TouchLive2DCallback(TouchArea touch) {
		if (is_ap_empty) {
			return;
		}
		guideTextParts.gameObject.SetActive(false);

		touch.removeListener();
		touch.setEvent(null);

		foreach (ScenarioQuestChibiCharaController chibiCharaController in chibiCharaList) {
			chibiCharaController.SetDontActive();
			chibiCharaController.RemoveTouch();
		}

		StartCoroutine("waitExecute");
	}

	IEnumerator waitExecute()
	{
		// Arms the balloon touch area; DispAreaComment sets its handler once the motion callback
		// fires.
		SerifTouchArea.setListener();
		is_continue = ExecuteQuest();
		yield return new WaitForSeconds(0.5f);
		DispAreaComment();
	}

	/// <summary>
	/// Waits for the tapped chibi's animation, runs a step, and swaps the model to that chibi's
	/// character if they differ. It fades the model out over 10 frames, loads the new model, fades
	/// it back in, and then speaks.
	/// </summary>
	IEnumerator waitAnimeEnd(ScenarioQuestChibiCharaController target = null)
	{
		SerifTouchArea.setListener();
		foreach (ScenarioQuestChibiCharaController chibiCharaController in chibiCharaList) {
			chibiCharaController.RemoveTouch();
		}
		while (target != null && target.is_playing) {
			yield return null;
		}
		foreach (ScenarioQuestChibiCharaController chibiCharaController in chibiCharaList) {
			chibiCharaController.SetDontActive();
		}

		is_continue = ExecuteQuest();
		yield return new WaitForSeconds(0.5f);

		// モデルが変わるときは、フェードアウトのアニメを入れる
		if (modelCharaID != target.GetCharactorID()) {
			SetLive2DFada(0f, 10);
		}

		// Only moves forward while is_update lets Update step the fade.
		while(IsLive2DFada()) {
			yield return null;
		}

		if (modelCharaID != target.GetCharactorID()) {
			modelCharaID = target.GetCharactorID();
			model.load(modelCharaID, 1);
			foreach(var reactionRect in model.reactions.ToArray())
				model.removeReactionRect(reactionRect);
			mcharactor = MCharactor.Get(modelCharaID);

			//テクスチャを再描画する
			SetLive2DFada(1f, 10);
		}
		DispAreaComment();
	}

	/// <summary>
	/// Closes the balloon. The next step is either another local cycle or a sync, depending on
	/// is_continue.
	/// </summary>
	private void SerifTouchCallback(TouchArea touch)
	{
		iTween.Stop(textBoxParts.gameObject);
		touch.removeListener();
		touch.setEvent(null);
		textBoxParts.gameObject.SetActive(false);

		if (is_continue) {
			FrameInChibiCharactor();
		} else {
			ExcuteApiCall();
		}
	}

	void FrameInChibiCharactor()
	{
		// Battle end takes priority and sends the player to gvgTop. Empty AP or a pending level-up
		// shows only the continue button.
		if (is_guildbattle_end) {
			Singleton<PopupManager>.instance.showPopup(uiGvgTextDict["ENDGUILDBATTLE"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, string.Empty, (string button_name, PopupParts popup) =>
			{
				popup.hide();
                Singleton<SceneManager>.instance.changeScene("gvgTop");
			}, null);
			return;
		} else if (is_ap_empty || is_levelup_continue) {
			continueParts.gameObject.SetActive(true);
			return;
		} else {
			continueParts.gameObject.SetActive(false);
			guideTextParts.gameObject.SetActive(true);
		}

		// Picks a random starting spot from 0 to 2; the spots then rotate. Starting at 2, the
		// first chibi goes near (-300, -100) and the next near (240, 130).
		int cnt = UnityEngine.Random.Range(0, 3);
		int[] picup = new int[3]{-1, -1, -1};

		foreach (ScenarioQuestChibiCharaController chibiCharaController in chibiCharaList) {
            if (chibiCharaController.GetCharactorID() == modelCharaID)
            {
				continue;
            }
			// picup holds the IDs already placed, so a character appears at most once per round.
			if (Array.IndexOf(picup, chibiCharaController.GetCharactorID()) >= 0)
			{
				continue;
			}
			Vector3 pos = base_pos[cnt];
			// Adds jitter of up to ±40 in x and ±20 in y so the chibis do not stand in exactly the
			// same place each round.
			pos.x = pos.x + UnityEngine.Random.Range(-40.0f, 40.0f);
			pos.y = pos.y + UnityEngine.Random.Range(-20.0f, 20.0f);
			chibiCharaController.FrameIn(pos);
			picup[cnt] = chibiCharaController.GetCharactorID();
			cnt = (cnt + 1) % 3;
		}

		live2DTouchArea.setListener();
		live2DTouchArea.setEvent (TouchLive2DCallback);
	}

	void PlayAcquireAnime(int exp, int money)
	{
		// Fills both digit strips before playing, so the animation starts with the new numbers.
		var movie = acquireParts.lwfSearchMovieInstance("acquireTextMC");
		if (movie != null) {
			SetAcqireTexture("yen", money);
			SetAcqireTexture("exp", exp);

			movie.GotoAndPlay("animStart");
		}
	}

	void SetAcqireTexture(string base_name, int value)
	{
		string nameMC = string.Format("0_{0}Num", base_name);

		// Draws right-aligned into four slots, with the plus sign just before the digits. For 57,
		// slot 0 is transparent, slot 1 is the plus, then 5 and 7. Only the last three digits are
		// drawn.
		int value100 = (value / 100) % 10;
		int value10 = (value / 10) % 10;
		int value1 = (value / 1) % 10;

		// "+"はダミー
		if (value >= 100) {
			acquireParts.SetTexture(nameMC + "0", baseTexturePath + "plus", null);
			acquireParts.SetTexture(nameMC + "1", baseTexturePath + value100, null);
			acquireParts.SetTexture(nameMC + "2", baseTexturePath + value10, null);
			acquireParts.SetTexture(nameMC + "3", baseTexturePath + value1, null);
		} else if (value >= 10) {
			acquireParts.SetTexture(nameMC + "0", TransImagePath, null);
			acquireParts.SetTexture(nameMC + "1", baseTexturePath + "plus", null);
			acquireParts.SetTexture(nameMC + "2", baseTexturePath + value10, null);
			acquireParts.SetTexture(nameMC + "3", baseTexturePath + value1, null);
		} else {
			acquireParts.SetTexture(nameMC + "0", TransImagePath, null);
			acquireParts.SetTexture(nameMC + "1", TransImagePath, null);
			acquireParts.SetTexture(nameMC + "2", baseTexturePath + "plus", null);
			acquireParts.SetTexture(nameMC + "3", baseTexturePath + value1, null);
		}
	}

	void DispAreaComment()
	{
		// The new motion's priority is at least 2 and above whatever is playing, so it takes over
		// from the current motion.
		int currentP = model.getMotionManager().getCurrentPriority();
		int newP;
		if (currentP >= 2) {
			newP = currentP + 1;
		} else {
			newP = 2;
		}

		ModelSettingJson settingJson = model.getModelSetting();
		if (settingJson == null) return;
		string motionName = "tap_body";
		int num = settingJson.getMotionNum(motionName);
		// Picks a random tap_body motion. The callback maps its file to a motion ID with the
		// UserHomeScene helpers, looks up the character's comment and arms the balloon touch.
		int no = UnityEngine.Random.Range(0, num - 1);
		model.startMotion(
			motionName,
			no,
			newP,
			(int obj) =>
			{
				//現在再生中のモーションの取得[UserHomeScene参考]
				int motionID = UserHomeScene.CalcMotionID(settingJson.getMotionFile(motionName, no));
				DispTextBox(mcharactor.Comments[UserHomeScene.GetDictionary(motionID)].ToString());
				SerifTouchArea.setListener();
				SerifTouchArea.setEvent (SerifTouchCallback);
			},
			false
		);
	}

	void DispTextBox(string text)
	{
		textBoxParts.gameObject.SetActive(true);
		textBoxParts.SetText("text_tutorial", text);
		// Resets the scale so ScaleFrom grows the box from half size to full every time.
		textBoxParts.transform.localScale = Vector3.one;
		iTween.ScaleFrom(textBoxParts.gameObject, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.3f));
	}

#region UIRECEIVER
	public GameObject getDelegateUIReceiver ()
	{
		return null;
	}
	public void UIReceiverReset()
	{
	}

	private void e_continueBT (UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp())
			return;

		// Clears the level-up hold. Empty AP opens the recovery popup; otherwise the chibis come
		// back.
		is_levelup_continue = false;
        Singleton<LWFManager>.instance.SetPushedButton();
		if (is_ap_empty)
        {
			Singleton<PopupManager>.instance.showRecoveryApPopup();
		} else {
			FrameInChibiCharactor();
		}
	}

	private void e_teacherSkillBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp())
			return;

        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<SceneManager>.instance.changeScene("skillTree");
	}

    void returnBtnCallback(UIEvent ev)
    {
        // Once the battle is over or time is 0, it goes straight to gvgTop instead of stepping
        // back.
        if (ev.touchEventp()) {
			if (is_guildbattle_end || restTime <= 0.0f) {
				Singleton<SceneManager>.instance.changeScene("gvgTop", null, true);
			} else {
				Singleton<SceneManager>.instance.backScene();
			}
        }
    }

#endregion

	void Update()
	{
		if (is_update) {
			// Redraws the header only when User reports a change.
			if (User.IsModified()) {
				SetProperty();
			}
			UpdateLive2DFada();
		}

		// Counts down in real time, clamps at 0 and redraws the timer every frame.
		restTime -= UnityEngine.Time.deltaTime;
		if (restTime < 0) {
			restTime = 0;
		}
		gvgTimeParts.SetTextFit("text_gvgtime", Utils.StringUtils.StringForSeconds((int)restTime));
	}

	void OnDisable()
	{
		// Releases the model texture only when is_enable_destroy is set; the touch handlers are
		// always cleared.
		if (is_enable_destroy) {
			DeleteLive2DTex();
		}

		live2DTouchArea.removeListener();
		live2DTouchArea.setEvent(null);

		SerifTouchArea.removeListener();
		SerifTouchArea.setEvent(null);
	}

	void CreateLive2DTex()
	{
		// まず削除する
		DeleteLive2DTex();

		l2dTextureHelper = new Live2DToTextureHelper();
		// The 720×720 render size matches model.setPlane and the plane mesh built below.
		l2dTextureHelper.setup(model, 720, 720, "Other16");

		CreateMesh.createPlaneMesh2(live2DPlaneObj, 720f, 720f, new Material(Shader.Find("LWF/Normal")),
									l2dTextureHelper.getTexture(), "Live2DPlane");

		l2dMeshRenderer = live2DPlaneObj.GetComponent<MeshRenderer>();
		l2dProperty = new MaterialPropertyBlock();
		l2dProperty.Clear();
		// Starts fully opaque, in line with l2dFadeAlphaCurr.
		l2dProperty.AddColor("_Color", Color.white);
		l2dMeshRenderer.SetPropertyBlock(l2dProperty);

		l2dFadeAlphaCurr = 1.0f;
    }

    void DeleteLive2DTex()
    {
		// モデルが変わったら古いテクスチャを破棄する
		if (l2dTextureHelper != null) {
			l2dTextureHelper.cleanup();
			l2dTextureHelper = null;
		}
		l2dProperty = null;
    }

	/// <summary>
	/// Clamps alpha to 0–1. A frame count of 0 or less applies at once; otherwise a fade from 1 to
	/// 0 over 10 frames steps by -0.1 each update.
	/// </summary>
	void SetLive2DFada(float alpha, int frame)
	{
		if (l2dProperty == null) {
			return;
		}

		if (alpha < 0.0f) {
			alpha = 0.0f;
		}
		if (alpha > 1.0f) {
			alpha = 1.0f;
		}

		l2dFadeAlphaNext = alpha;

		if (frame <= 0) {
			l2dFadeFrame = 1;
			UpdateLive2DFada();
		} else {
			l2dFadeFrame = frame;
			l2dFadeAlphaAdd = (alpha - l2dFadeAlphaCurr) / frame;
		}
	}

	void UpdateLive2DFada()
	{
		if (l2dProperty == null) {
			return;
		}

		// Nine updates step the alpha down to 0.1; the tenth sets the target value. Another update
		// at frame 0 applies the target once more and leaves the count at -1, which ends the fade.
		if (l2dFadeFrame >= 0) {
			if (--l2dFadeFrame <= 0) {
				l2dFadeAlphaCurr = l2dFadeAlphaNext;
			} else {
				l2dFadeAlphaCurr += l2dFadeAlphaAdd;
				if (l2dFadeAlphaCurr < 0.0f) {
					l2dFadeAlphaCurr = 0.0f;
				}
				if (l2dFadeAlphaCurr > 1.0f) {
					l2dFadeAlphaCurr = 1.0f;
				}
			}
			l2dProperty.Clear();
			Color color = new Color(1.0f, 1.0f, 1.0f, l2dFadeAlphaCurr);

			l2dProperty.AddColor("_Color", color);
			l2dMeshRenderer.SetPropertyBlock(l2dProperty);
		}
	}

	bool IsLive2DFada()
	{
		return l2dFadeFrame >= 0;
	}

	/// <summary>
	/// The three spots FrameInChibiCharactor cycles through.
	/// </summary>
	Vector3[] base_pos = new Vector3[3]{
		new Vector3(240f, 130f, -200f),
		new Vector3(240f, -100f, -200f),
		new Vector3(-300f, -100f, -200f),
	};

	private static PopupParts.PopupHandler popupHandler;
}

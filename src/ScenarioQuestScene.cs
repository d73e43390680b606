/*
 * Runs the scenario quest screen. Tapping the Live2D character or a chibi character performs one
 * quest execution locally, adds up AP cost, experience and money, animates the header gauges and
 * the progress marker, and then shows a spoken comment. Episode, area, player and raid data sit in
 * static fields that SetData fills before the scene starts, and startTo may refresh them from
 * sceneData. Executions are batched locally and sent to the execute API when a stop condition is
 * met or when the scene is left, and the response picks the follow-up: a reward popup, story
 * playback, the level-up animation, the area clear popup, a raid encounter or resuming play. The
 * Live2D model is drawn to a texture on a plane whose alpha Update fades one step per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ScenarioQuestScene : SceneBase, UIReceiver
{
	/// <summary>
	/// Seconds the chibi progress marker takes to cross a whole floor. SetChibiProgress scales this
	/// by the percentage gained, so a 25-point step lasts 25/100*2 = 0.5 s.
	/// </summary>
	private const float QUEST_PROGRESS_ANIME_BASETIME = 2f;
	/// <summary>
	/// Seconds for a full-gauge animation. SetProperty scales this by the changed share of the
	/// gauge maximum, so 10 of 100 AP lasts 0.1 s.
	/// </summary>
	private const float EXP_PROGRESS_ANIME_BASETIME = 1f;
	/// <summary>
	/// The marker's local x runs from 20 at 0% to 20+160 = 180 at 100%. For example, 3 of 10
	/// executions gives 20 + 0.3*160 = 68.
	/// </summary>
	private const float chibi_progress_start_x = 20f;
	private const float chibi_progress_width = 160f;
	private const string TransImagePath = "Images/1x1transparent";
	/// <summary>
	/// SetAcqireTexture appends a digit or "plus" to this prefix to pick each number image.
	/// </summary>
	private const string baseTexturePath = "LWF/scenarioQuest/scenarioQuest/num/acquireNum_";
	/// <summary>
	/// DispAreaComment uses at least this priority, or one above the running motion's priority, so
	/// a comment motion can replace what is playing.
	/// </summary>
	private const int defaultMotionPriority = 2;

	/// <summary>
	/// Players at or below this level pay half the floor's AP cost, rounded up (see CalcConsume).
	/// </summary>
	public static int BEGINNER_LEVEL = 20;

	public Live2DModel model;
	private int modelCharaID;
	private MCharactor mcharactor;
	/// <summary>
	/// Entry 0 shows the episode character. Entry i takes the favorite card at the same index i.
	/// </summary>
	public List<ScenarioQuestChibiCharaController> chibiCharaList;
	public LWFParts headerParts;
	public LWFParts acquireParts;
	public LWFParts textBoxParts;
	public LWFParts levelUpParts;
	public LWFParts guideTextParts;
	public LWFParts continueParts;
	public LWFParts goMyRaid;
	public LWFParts goRaidHelp;
	public LWFParts teacherSkillBtn;
	public LWFParts chibiProgress;
	public TouchArea SerifTouchArea;
	public TouchArea live2DTouchArea;
	public GameObject chibiRoot;
	public GameObject eventRoot;

	private Live2DToTextureHelper l2dTextureHelper;
	private MaterialPropertyBlock l2dProperty;
	private GameObject live2DPlaneObj;
	private MeshRenderer l2dMeshRenderer;
	/// <summary>
	/// Counts the fade frames left. It starts at 0, so the first UpdateLive2DFada call applies
	/// l2dFadeAlphaNext and leaves it at -1, which means idle.
	/// </summary>
	private int l2dFadeFrame;
	private float l2dFadeAlphaCurr = 1.0f;
	private float l2dFadeAlphaNext = 1.0f;
	/// <summary>
	/// Alpha change per frame, set by SetLive2DFada.
	/// </summary>
	private float l2dFadeAlphaAdd;

	/// <summary>
	/// These are static so data given to SetData before the scene is created is there when startTo
	/// runs. ResetData clears all four.
	/// </summary>
	private static JSON.JsonParse episodeData;
	private static JSON.JsonParse areaData;
	private static JSON.JsonParse playerAreaData;
	private static JSON.JsonParse raidData;

	/// <summary>
	/// Skill points available. SetTeacherSkillBtn shows its button only when this is positive.
	/// </summary>
	public static int available_point;

	private JSON.JsonParse floorData;
	private List<JSON.JsonParse> areaCommentList;
	/// <summary>
	/// Shuffled indices into areaCommentList. DispAreaComment takes them from the front and builds
	/// a new shuffle when the list is empty.
	/// </summary>
	private List<int> playIndexList;
	private GetText uiTextDict;

	/// <summary>
	/// Gates the work in Update. It is false while an execute request is pending and becomes true
	/// again in UpdateLocalData.
	/// </summary>
	private bool is_update = false;
	private int prev_progress = -1;
	/// <summary>
	/// sub_ap, get_exp and get_money hold the totals of executions not yet sent to the server.
	/// UpdateLocalData sets them back to zero.
	/// </summary>
	private int sub_ap = 0;
	private int get_exp = 0;
	private int get_money = 0;
	/// <summary>
	/// Executions done on this floor, counting unsent ones. Its difference from player_area's
	/// current_execute_count is the execute_count sent to the API.
	/// </summary>
	private int current_execute = 0;
	private bool is_ap_empty = false;
	private bool is_levelup = false;
	/// <summary>
	/// Set while the level-up animation runs. FrameInChibiCharactor keeps showing the continue
	/// button until e_continueBT clears it.
	/// </summary>
	private bool is_levelup_continue = false;
	private bool is_encount_raid = false;
	private JSON.JsonParse raidBossData = null;
	/// <summary>
	/// Follow-up to run after popups and animations finish. onSceneChange stores its continuation
	/// here, and ExcuteApiCall stores FrameInChibiCharactor.
	/// </summary>
	private Action nextFunc;

	private int prev_experience = 0;
	private int prev_activity_point = 0;
	private int prev_battle_point = 0;

	/// <summary>
	/// Result of the latest ExecuteQuest. When true, the next serif tap resumes local play. When
	/// false, it sends the batch.
	/// </summary>
	private bool is_continue = false;
	private MUser User = new MUser();

	private int max_floor_count;
	/// <summary>
	/// One-based floor number shown in the header, capped at the area's floor_count.
	/// </summary>
	private int current_floor_count;

	/// <summary>
	/// Anchor points for chibi frame-in. FrameInChibiCharactor cycles through them from a random
	/// start and adds jitter.
	/// </summary>
	private Vector3[] base_pos = new Vector3[]{
		new Vector3(240f, 130f, -200f),
		new Vector3(240f, -100f, -200f),
		new Vector3(-300f, -100f, -200f)
	};

	/// <summary>
	/// Returns a reset_data request for the current area only when args[0] is true and area data is
	/// set. Otherwise it returns null. A non-bool args[0] throws at the cast.
	/// </summary>
	public static HTTP.RequestMessage GetAPI(object[] args)
	{
		if(args != null && areaData != null){
			if(args.Length >= 1 && (bool)args[0]){
				HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/scenarioquest/reset_data/");
				request.SetData("area_id", areaData["id"].ToInt());
				return request;
			}
		}

		return null;
	}

	public override void Init()
	{
		base.Init();

		uiTextDict = new GetText("ui_scenarioquest");

		live2DPlaneObj = GameObject.Find("scenarioQuest/Live2DPlane");
		Singleton<RenderManager>.instance.createUpperRenderData(chibiRoot, delegate(RenderData rd) {
			var _rd = rd as UpperRenderData;
			UIParts.setLayer(chibiRoot, _rd.layer);
			return true;
		});
		Singleton<RenderManager>.instance.createUpperRenderData(eventRoot, delegate(RenderData rd) {
			var _rd = rd as UpperRenderData;
			UIParts.setLayer(eventRoot, _rd.layer);
			return true;
		});
	}

	public override void startTo(object[] args)
	{
		base.startTo(args);

		// When args[0] is true, the player area, raid data and skill points are replaced from this
		// scene's loaded sceneData.
		if(args != null && args.Length >= 1){
			if((bool)args[0]){
				playerAreaData = sceneData["player_area"];
				raidData = sceneData["encount_data"];
				available_point = sceneData["available_point"].ToInt();
			}
		}

		// Floor data and comments must be ready before init, which reads floorData and sets the
		// progress from it.
		GetCurrentFloorData();
		SetAreaCommentList();
		ScenarioQuestSceneInit();
	}

	public override void backTo(object[] args)
	{
		// Unlike startTo, this rebuilds only the UI and state and keeps the floor data and comment
		// list from the earlier startTo.
		base.backTo(args);
		ScenarioQuestSceneInit();
	}

	public override bool onSceneChange(Action continueFunc)
	{
		// With no unsent executions the scene may change at once. Otherwise the batch is sent and
		// false defers the change; continueFunc runs later, directly or at the end of the popup or
		// animation chain. For example, a server count of 4 and a local count of 7 sends
		// execute_count 3.
		if(current_execute == playerAreaData["current_execute_count"].ToInt()){
			return true;
		}

		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/scenarioquest/execute/");
		request.SetData("episode_id", episodeData["id"].ToInt());
		request.SetData("area_id", areaData["id"].ToInt());
		request.SetData("execute_count", (current_execute - playerAreaData["current_execute_count"].ToInt()));
		request.SetData("is_encount_raid", is_encount_raid);
		request.SetData("money", get_money);
		is_update = false;
		request.Send(delegate (HTTP.ResponseMessage response) {
			// Unlike ExcuteApiCall, only player_area is refreshed here, and only when the response
			// is in time and AP is not empty.
			if(response.data["is_time"].ToBoolean()){
				if(!response.data["is_ap_empty"].ToBoolean()){
					playerAreaData = response.data["player_area"];
				}
			}
			UpdateLocalData();

			nextFunc = continueFunc;
			// The first matching outcome wins. A time-out comes before rewards, and rewards come
			// before the story. ShowArrivalRewardPopup then applies the story, level-up and
			// area-clear checks after its popup closes.
			if(!response.data["is_time"].ToBoolean()){
				Singleton<PopupManager>.instance.showPopup(uiTextDict["EVENT_TIME_OUT_SELECT"].ToString(),
					Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, string.Empty,
					delegate(string button_name, PopupParts popup){
						popup.hide();
						Singleton<SceneManager>.instance.changeScene("scenarioSelect");
					});
			}else if(response.data["area_arrival_reward_list"].ToList().Count > 0){
				ShowArrivalRewardPopup(
					response.data["area_arrival_reward_list"],
					response.data["is_levelup"].ToBoolean(),
					response.data["is_area_clear"].ToBoolean());
			}else if(response.data["is_area_clear"].ToBoolean() && areaData["clear_scenario_id"].ToInt() > 0){
				// The story player gets the episode id plus a fixed offset, the clear scenario id,
				// false, and "scenarioSelect" as the scene to return to.
				Singleton<SceneManager>.instance.changeScene("storyPlayer", new object[]{ episodeData["id"].ToInt() + 8000000, areaData["clear_scenario_id"].ToInt(), false, "scenarioSelect"});
			}else if(response.data["is_levelup"].ToBoolean()){
				PlayLevelUpAnime(response.data["is_area_clear"].ToBoolean());
			}else if(response.data["is_area_clear"].ToBoolean()){
				ShowAreaClearPopup();
			}else if(response.data["raid_boss"].Contains("id")){
				PlayRaidEncountAnime(response.data["raid_boss"]);
			}else{
				continueFunc();
			}
		});

		return false;
	}

	private void ScenarioQuestSceneInit()
	{
		// The tutorial movie plays only while this scene's tutorial is unseen. LookTutorial marks
		// it seen, and init continues in the movie's end callback.
		if(Singleton<SceneManager>.instance.IsTutorial("ScenarioQuestScene")) {
			MovieChainer mc = MovieManager.NewChain();
			TutorialMovie movie = new TutorialMovie(TutorialMovie.TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_QUEST);
			mc.Add(movie);
			mc.Play(null, true, () => {
				ScenarioQuestSceneInitBase();
			});
			Singleton<SceneManager>.instance.LookTutorial("ScenarioQuestScene");
		}
		else {
			ScenarioQuestSceneInitBase();
		}
	}
	
	/// <summary>
	/// Resets all per-visit UI and state. It requires episodeData, areaData, playerAreaData,
	/// raidData and floorData to be set already.
	/// </summary>
	private void ScenarioQuestSceneInitBase()
	{
		string bgfile = "Images/ScenarioQuest/Background/" + areaData ["id"].ToInt ();
		Singleton<SceneManager>.instance.setBackground(bgfile, SceneManager.BackgroundType.IMAGE);

		modelCharaID = episodeData["charactor_id"].ToInt();

		model.setPlane (720, 720);
		model.load(episodeData["charactor_id"].ToInt(), episodeData["live2d_model_kind"].ToInt());

		// Iterating over an array copy lets removeReactionRect change the model's reaction list
		// without breaking the loop. Every tap reaction area is removed, so touches go through the
		// scene's own TouchAreas.
		ReactionRect[] rectList = model.reactions.ToArray();
		foreach(ReactionRect rect in rectList) {
			model.removeReactionRect(rect);
		}

		mcharactor = MCharactor.Get(modelCharaID);

		int i = 0;
		foreach(ScenarioQuestChibiCharaController chibi in chibiCharaList){
			// Favorite must have at least as many entries as chibiCharaList, or the index lookup
			// fails.
			int cid = (i == 0 ? modelCharaID : Singleton<MUserCore>.instance.CardDeck.Favorite[i].pk);
			chibi.SetCharactorID(cid);
			chibi.SetTouchCallback(TouchCallback);
			chibi.gameObject.SetActive(false);
			++i;
		}

		LWF.Movie textBoxLwfMovie = textBoxParts.lwfSearchMovieInstance("balloonMC");
		if(textBoxLwfMovie != null){
			textBoxLwfMovie.GotoAndStop("top_R");
			textBoxParts.ForceExec();
		}
		textBoxParts.gameObject.SetActive(false);

		levelUpParts.ClearSoundData();
		levelUpParts.SetSE("levelUp", "stamp", 7, false); //0フレームから流すとプリロードが間に合わないことがあるので、ちょっとだけ遅らせる
		levelUpParts.SetSE("levelUp", "evelup", 40, false);//硬直ちょいブレすぎないように
		levelUpParts.gameObject.SetActive(false);
		is_levelup_continue = false;

		GetLWFParts("EncountRaidBoss").ClearSoundData();
		GetLWFParts("EncountRaidBoss").gameObject.SetActive(false);
		GetLWFParts("EncountRareRaidBoss").ClearSoundData();
		GetLWFParts("EncountRareRaidBoss").SetSE("encountRareRaidBoss", "combine", 21, false);//硬直ちょいブレすぎないように
		GetLWFParts("EncountRareRaidBoss").gameObject.SetActive(false);
		is_encount_raid = false;

		continueParts.gameObject.SetActive(false);
		guideTextParts.gameObject.SetActive(false);

		SetAreaName();

		//クエスト進捗XX%を表示した後にレベルアップしたら%が変わるため、ダミーの-1を入れておく
		prev_progress = -1;

		// The local count restarts from the server count, so no unsent executions are left over.
		current_execute = playerAreaData["current_execute_count"].ToInt();

		SetQuestProgress();

		// EXP per percent of the level is the remaining EXP divided by the remaining percent. For
		// example, 300 remaining at 40% gives 300/60 = 5, so 5*40 = 200 EXP is already earned and
		// the gauge maximum is 500.
		float next_experience_per = User.Data["next_experience"].ToFloat() / (100f - User.Data["exp_progress"].ToFloat());
		// 前回の値をint型にキャストした値を保存
		this.prev_experience = (int)(next_experience_per * User.Data["exp_progress"].ToInt());
		// ゲージにA、B、Pの現在値をセット
		this.prev_activity_point = User.Data["activity_point"].ToInt();
		this.prev_battle_point = User.Data["battle_point"].ToInt();

		SetProperty();
		is_update = true;

		FrameInChibiCharactor();

		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		Singleton<SceneManager>.instance.getGlobalMenuParts().setReturnButtonCallback(delegate(UIEvent obj) {
			Singleton<SceneManager>.instance.changeScene("scenarioSelect");
		});

		SetRaidBtn();
		SetTeacherSkillBtn();

		chibiProgress.SetTexture("0_chibi", mcharactor.GetChibiCharaImagePath(), null);
		// The marker is placed only when the floor has a non-zero execute count, because
		// SetChibiProgress divides by it.
		if(floorData["execute_count"].ToInt() > 0){
			SetChibiProgress();
		}

		// The render texture is rebuilt after the model load above, so the plane shows this model.
		CreateLive2DTex();
	}

	private void SetTeacherSkillBtn()
	{
		if(available_point > 0){
			teacherSkillBtn.gameObject.SetActive(true);
		}else{
			teacherSkillBtn.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The own-raid button appears when my_encount has an id. The help button appears when
	/// is_rescue is set, and its combo notice and "not attacked yet" notice follow is_combo and
	/// is_attacked.
	/// </summary>
	private void SetRaidBtn()
	{
		if(raidData["my_encount"].Contains("id")){
			goMyRaid.gameObject.SetActive(true);
		}else{
			goMyRaid.gameObject.SetActive(false);
		}

		if(raidData["is_rescue"].ToBoolean()){
			goRaidHelp.gameObject.SetActive(true);

			LWF.Movie combo = goRaidHelp.lwfSearchMovieInstance("noticeComboMC");
			if(combo != null){
				combo.SetVisible(raidData["is_combo"].ToBoolean());
			}

			LWF.Movie notAttack = goRaidHelp.lwfSearchMovieInstance("noticeNewMC");
			if(notAttack != null){
				notAttack.SetVisible(!raidData["is_attacked"].ToBoolean());
			}
		}else{
			goRaidHelp.gameObject.SetActive(false);
		}
	}

	private void SetAreaName()
	{
		// The area name gets the current floor count through the "count" parameter. Multi-floor
		// areas also show the name of the master area whose id is this one plus one.
		headerParts.SetTextFit("text_area", areaData["name_with_floor"].Trans(new Hashtable(){ {"count", current_floor_count} }));
		if(areaData["floor_count"].ToInt() > 1){
			JSON.JsonParse next_area = MasterData.Get("scenarioquest.area", areaData["id"].ToInt() + 1);
			headerParts.SetTextFit("text_nextArea", next_area["name"].ToString());
		}else{
			headerParts.SetTextFit("text_nextArea", string.Empty);
		}
	}

	private void SetQuestProgress()
	{
		// The existing comment's case: after arrival, floorData can be the empty fallback, and
		// returning here avoids dividing by zero.
		int maxCount = floorData["execute_count"].ToInt();
		if(maxCount == 0){//到着！！時にまだSetDataが実行されてないが完了したことになっていてエリア情報を持っていない
			return;
		}

		// Integer percentage, truncated. For example, 7 of 12 executions gives 58.
		int per = current_execute * 100 / maxCount;
		headerParts.SetTextFit("text_areaPer", uiTextDict.Trans("AREA_PER_LABEL", new Hashtable(){ {"progress", per} }));

		// A negative prev_progress, set at init and after each server sync, makes the marker jump
		// into place instead of animating from a stale position.
		if(per == 0 || this.prev_progress < 0){
			SetChibiProgress();
		}else{
			int progress_dif = per - prev_progress;
			float time = progress_dif / 100f * QUEST_PROGRESS_ANIME_BASETIME;
			SetChibiProgress(true);
		}
		prev_progress = per;
	}

	/// <summary>
	/// Rebuilds the header from User.Data minus the unsent totals. It runs after each execution and
	/// from Update whenever the user data changes. It returns early until floor data exists.
	/// </summary>
	private void SetProperty()
	{
		if(floorData == null){
			return;
		}

		headerParts.SetTextFit("text_level", User.Data["level"].ToString());

		// Displayed AP is server AP minus unsent cost, floored at 0. is_ap_empty turns on once
		// this cannot pay for one more execution.
		int current_ap = Mathf.Max(User.Data["activity_point"].ToInt() - sub_ap, 0);
		if(current_ap < CalcConsume()){
			is_ap_empty = true;
		}else if(is_ap_empty){
			is_ap_empty = false;
		}

		headerParts.SetTextFit("text_ap", string.Format("{0}/{1}", current_ap, User.Data["max_activity_point"].ToInt()));
		headerParts.SetTextFit("text_bp", string.Format("{0}/{1}", User.Data["battle_point"].ToInt(), User.Data["max_battle_point"].ToInt()));

		// prev_activity_point is the AP shown last time, so the gauge animates only the change.
		// For example, 20 AP spent of a 100 maximum animates for 0.2 s.
		int ap_dif = current_ap - prev_activity_point;
		Debug.Log(ap_dif);
		float AP_time = Mathf.Abs(ap_dif) / User.Data["max_activity_point"].ToFloat() * EXP_PROGRESS_ANIME_BASETIME;
		headerParts.SetBarWithAnime("gaugeApMC", current_ap, User.Data["max_activity_point"].ToInt(), AP_time);

		int bp_dif = User.Data["battle_point"].ToInt() - prev_battle_point;
		AP_time = (float)Mathf.Abs(bp_dif) / (float)User.Data["max_battle_point"].ToInt() * EXP_PROGRESS_ANIME_BASETIME;
		headerParts.SetBarWithAnime("gaugeBpMC", User.Data["battle_point"].ToInt(), User.Data["max_battle_point"].ToInt(), AP_time);

		// 差分保存
		this.prev_activity_point = current_ap;
		this.prev_battle_point = User.Data["battle_point"].ToInt();


		// A level-up is flagged when unsent EXP covers the remaining requirement. The state with
		// next_experience 0 and exp_progress 100 never flags one.
		int next_experience = Mathf.Max(User.Data["next_experience"].ToInt() - get_exp, 0);
		if(User.Data["next_experience"].ToInt() != 0 || User.Data["exp_progress"].ToInt() != 100) {
			if(next_experience == 0) {
				is_levelup = true;
			}
			else {
				is_levelup = false;
			}
		}
		else {
			is_levelup = false;
		}


		float next_experience_per = User.Data["next_experience"].ToFloat() / (100f - User.Data["exp_progress"].ToFloat());
		// int型にキャストした値を格納
		int add_experience = (int)(next_experience_per * User.Data["exp_progress"].ToInt()) + get_exp;

		// クエスト後の値をセット
		headerParts.SetTextFit("text_exp", uiTextDict.Trans("EXP_LABEL", new Hashtable(){ {"exp", next_experience} }));

		// prev_experience changes only in the animated branch, so after a bar set here the next
		// animation starts from the last animated value.
		if(next_experience == 0 || prev_experience == add_experience){
			// 差が出ないのでそのままセット
			headerParts.SetBar("gaugeExpMC", add_experience, (int)(next_experience_per * 100));
		}
		else {
			// 前回の値から差分でゲージのアニメ
			int exp_dif = add_experience - prev_experience;
			AP_time = Mathf.Abs(exp_dif) / (next_experience_per * 100f) * EXP_PROGRESS_ANIME_BASETIME;
			headerParts.SetBarWithAnime("gaugeExpMC", add_experience, (int)(next_experience_per * 100), AP_time);
			// 差分保存
			this.prev_experience = add_experience;
		}
	}

	/// <summary>
	/// Requires a non-zero execute_count on the floor. It also shows the marker and sets headerMC
	/// to frame 1.
	/// </summary>
	private void SetChibiProgress(bool is_anime = false)
	{
		int floor_count = areaData["floor_count"].ToInt();
		int curr_floor = playerAreaData["current_floor"].ToInt();

		LWF.Movie mov = headerParts.lwfSearchMovieInstance("headerMC");
		if(mov != null){
			mov.GotoAndStop(1);
		}

		chibiProgress.gameObject.SetActive(true);
		int per = current_execute * 100 / floorData["execute_count"].ToInt();

		float anim_rate = (float)current_execute / floorData["execute_count"].ToFloat();
		float anim_x = chibi_progress_start_x + (anim_rate * chibi_progress_width);

		if(is_anime){
			int progress_dif = per - prev_progress;
			float time = progress_dif / 100f * QUEST_PROGRESS_ANIME_BASETIME;

			iTween.MoveTo(chibiProgress.gameObject, iTween.Hash(
				"x", anim_x,
				"islocal", true,
				"easetype", iTween.EaseType.linear,
				"time", time
			));
		}else{
			Vector3 progress_pos = chibiProgress.transform.localPosition;
			progress_pos.x = anim_x;
			chibiProgress.transform.localPosition = progress_pos;
		}

		headerParts.ForceExec();
	}

	/// <summary>
	/// For example, a cost of 5 at level 20 becomes ceil(2.5) = 3, while level 21 pays the full 5.
	/// </summary>
	private int CalcConsume()
	{
		int activity = floorData["consume"].ToInt();
		if(User.Data["level"].ToInt() <= BEGINNER_LEVEL) {
			activity = (int)Math.Ceiling(activity / 2.0f);
		}
		return activity;
	}

	/// <summary>
	/// Runs one execution locally and returns whether another may follow without contacting the
	/// server. It returns false when a level-up is reached, when AP cannot pay the next run, when
	/// the floor's execute count is complete, or when the raid roll hits, in that order.
	/// </summary>
	private bool ExecuteQuest()
	{
		current_execute++;
		int experience = floorData["experience"].ToInt();
		// Unity's integer Random.Range excludes the maximum, so the +1 makes max_money possible.
		int money = UnityEngine.Random.Range(floorData["min_money"].ToInt(),floorData["max_money"].ToInt()+1);
		sub_ap += CalcConsume();
		get_exp += experience;
		get_money += money;

		PlayAcquireAnime(experience, money);
		SetQuestProgress();
		SetProperty();
		if(is_levelup){
			return false;
		}
		int current_ap = Mathf.Max(User.Data["activity_point"].ToInt() - sub_ap, 0);
		if(is_ap_empty){
			return false;
		}
		if(current_execute == floorData["execute_count"].ToInt()){
			return false;
		}

		if(!raidData["my_encount"].Contains("id")){
			// The encounter chance is 10% per unsent execution plus the server's carried count.
			// For example, 2 unsent plus 3 carried gives 50%, and a sum of 10 or more always
			// encounters. The roll is skipped while the player already has their own encounter.
			int diff = current_execute - playerAreaData["current_execute_count"].ToInt() + playerAreaData["encount_bitween_execute_count"].ToInt();
			is_encount_raid = UnityEngine.Random.Range(0, 100) < (10 * diff);
			if(is_encount_raid){
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Drops the unsent totals and re-syncs floor, header, gauges and buttons from playerAreaData
	/// and User.Data. It must run after the response has replaced the server data, because it reads
	/// the new counts.
	/// </summary>
	private void UpdateLocalData()
	{
		is_update = true;

		is_encount_raid = false;
		sub_ap = 0;
		get_exp = 0;
		get_money = 0;
		GetCurrentFloorData();
		SetAreaName();

		//クエスト進捗XX%を表示した後にレベルアップしたら%が変わるため、ダミーの-1を入れておく
		prev_progress = -1;

		current_execute = playerAreaData["current_execute_count"].ToInt();

		SetQuestProgress();

		float next_experience_per = User.Data["next_experience"].ToFloat() / (100f - User.Data["exp_progress"].ToFloat());
		// 前回の値をint型にキャストした値を保存
		this.prev_experience = (int)(next_experience_per * User.Data["exp_progress"].ToInt());
		// ゲージにA、B、Pの現在値をセット
		this.prev_activity_point = User.Data["activity_point"].ToInt();
		this.prev_battle_point = User.Data["battle_point"].ToInt();

		SetProperty();
		SetRaidBtn();
		SetTeacherSkillBtn();
	}

	/// <summary>
	/// Sends the pending batch during play. Its branches mirror onSceneChange, with
	/// FrameInChibiCharactor as the follow-up.
	/// </summary>
	private void ExcuteApiCall()
	{
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/scenarioquest/execute/");
		request.SetData("episode_id", episodeData["id"].ToInt());
		request.SetData("area_id", areaData["id"].ToInt());
		request.SetData("execute_count", (current_execute - playerAreaData["current_execute_count"].ToInt()));
		request.SetData("is_encount_raid", is_encount_raid);
		request.SetData("money", get_money);
		is_update = false;
		request.Send(delegate (HTTP.ResponseMessage response) {
			bool server_ap_empty = false;
			if(response.data["is_time"].ToBoolean()){
				// When stamina ran out server-side the returned player data is ignored and the
				// local copy is kept.
				if(response.data["is_ap_empty"].ToBoolean()){
					is_ap_empty = true;
					server_ap_empty = true;
				}
			}
			// Raid data and skill points are refreshed here too, which drives SetRaidBtn and
			// SetTeacherSkillBtn inside UpdateLocalData.
			if(!server_ap_empty){
				playerAreaData = response.data["player_area"];
				raidData = response.data["encount_data"];
				available_point = response.data["available_point"].ToInt();
			}
			UpdateLocalData();

			nextFunc = FrameInChibiCharactor;
			if(!response.data["is_time"].ToBoolean()){
				Singleton<PopupManager>.instance.showPopup(uiTextDict["EVENT_TIME_OUT_SELECT"].ToString(),
					Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, string.Empty,
					delegate(string button_name, PopupParts popup){
						popup.hide();
						Singleton<SceneManager>.instance.changeScene("scenarioSelect");
					});
			}else if(response.data["area_arrival_reward_list"].ToList().Count > 0){
				ShowArrivalRewardPopup(
					response.data["area_arrival_reward_list"],
					response.data["is_levelup"].ToBoolean(),
					response.data["is_area_clear"].ToBoolean());
			}else if(response.data["is_area_clear"].ToBoolean() && areaData["clear_scenario_id"].ToInt() > 0){
				Singleton<SceneManager>.instance.changeScene("storyPlayer", new object[]{ episodeData["id"].ToInt() + 8000000, areaData["clear_scenario_id"].ToInt(), false, "scenarioSelect"});
			}else if(response.data["is_levelup"].ToBoolean()){
				PlayLevelUpAnime(response.data["is_area_clear"].ToBoolean());
			}else if(response.data["is_area_clear"].ToBoolean()){
				ShowAreaClearPopup();
			}else if(response.data["raid_boss"].Contains("id")){
				PlayRaidEncountAnime(response.data["raid_boss"]);
			}else{
				FrameInChibiCharactor();
			}
		});
	}

	/// <summary>
	/// When the reward popup closes, this applies the same story, level-up and area-clear order as
	/// the response handler, without the raid check, and falls back to nextFunc.
	/// </summary>
	private void ShowArrivalRewardPopup(JSON.JsonParse reward_list, bool is_levelup, bool is_area_clear)
	{
		Singleton<PopupManager>.instance.showGetRewardPopup(reward_list, uiTextDict["AREA_ARRIVALE_REWARD_TITLE"].ToString(), delegate(string name, PopupParts popup) {
			popup.hide();
			if(is_area_clear && areaData["clear_scenario_id"].ToInt() > 0){
				Singleton<SceneManager>.instance.changeScene("storyPlayer", new object[]{ episodeData["id"].ToInt() + 8000000, areaData["clear_scenario_id"].ToInt(), false, "scenarioSelect"});
			}else if(is_levelup){
				PlayLevelUpAnime(is_area_clear);
			}else if(is_area_clear){
				ShowAreaClearPopup();
			}else{
				nextFunc();
			}
		}, false);
	}

	/// <summary>
	/// Queues the "in" label and then the "out" label. When "out" ends, the parts are hidden and
	/// either the area-clear popup or nextFunc follows. is_levelup_continue stays set, so the
	/// continue button appears afterwards.
	/// </summary>
	private void PlayLevelUpAnime(bool is_area_clear)
	{
		is_levelup_continue = true;
		levelUpParts.gameObject.SetActive(true);
		LWF.Movie mov = levelUpParts.lwfSearchMovieInstance("levelUp");
		if(mov != null){
			List<ChainData> chain = new List<ChainData>();
			ChainData inChainData = new ChainData(mov, "in");
			chain.Add(inChainData);
			levelUpParts.AddChain(chain);

			chain = new List<ChainData>();
			ChainData outChainData = new ChainData(mov, "out");
			outChainData.m_EndCallback = delegate(LWF.Movie target, string playLabel, object[] args) {
				levelUpParts.gameObject.SetActive(false);
				if(is_area_clear){
					ShowAreaClearPopup();
				}else{
					nextFunc();
				}
			};
			chain.Add(outChainData);
			levelUpParts.AddChain(chain);
		}
	}

	private void ShowAreaClearPopup()
	{
		// The first callback returns to scenario select with the episode id. The second keeps
		// playing through nextFunc.
		Singleton<PopupManager>.instance.showPopup(uiTextDict["AREA_CLEAR"].ToString(),
			Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, string.Empty,
			delegate (string name, PopupParts popup) {
				popup.hide();
				Singleton<SceneManager>.instance.changeScene("scenarioSelect", new object[]{ episodeData["id"].ToInt() });
			},
			delegate(string name, PopupParts popup) {
				popup.hide();
				nextFunc();
			}
		);
	}

	/// <summary>
	/// Stores the boss for e_raidBossNextBT. The rare flag chooses between the two parts sets, the
	/// title image suffix and the serif field. Playback waits in waitImageLoadAndPlay.
	/// </summary>
	private void PlayRaidEncountAnime(JSON.JsonParse raidBoss)
	{
		raidBossData = raidBoss;

		LWFParts part = null;
		int raidbossID = raidBoss["raidboss_id"].ToInt();
		JSON.JsonParse raidboss_master = MasterData.Get("raid.raidboss", raidbossID);
		MCard card = MCard.Get(raidboss_master["card_id"].ToInt());
		if(raidBoss["is_rare"].ToBoolean()){
			part = GetLWFParts("EncountRareRaidBoss");
			// Jumps to frame 2 and forces an update before textures and text are set on the movie.
			part.lwfSearchMovieInstance("encountRareRaidBoss").GotoAndStop(2);
			part.lwfObject.lwf.ForceExec();
			part.SetTexture("0_charaImg", card.GetImagePathNF(ImageSize.Medium, 1));
			part.SetTexture("0_titleImg", string.Format("Images/RaidTitle/{0}_titleimg_rare", raidbossID));
			part.SetText("text_charaName", card.Charactor.Name);
			part.SetText("text_serif", raidboss_master["rare_serif"].ToString());
			part.gameObject.SetActive(true);
			StartCoroutine(waitImageLoadAndPlay("encountRareRaidBoss", "in", "Sound/SE/raidboss"));
		}else{
			part = GetLWFParts("EncountRaidBoss");
			part.lwfSearchMovieInstance("encountRaidBoss").GotoAndStop(2);
			part.lwfObject.lwf.ForceExec();
			part.SetTexture("0_charaImg", card.GetImagePathNF(ImageSize.Medium, 1));
			part.SetTexture("0_titleImg", string.Format("Images/RaidTitle/{0}_titleimg", raidbossID));
			part.SetText("text_charaName", card.Charactor.Name);
			part.SetText("text_serif", raidboss_master["serif"].ToString());
			part.gameObject.SetActive(true);
			StartCoroutine(waitImageLoadAndPlay("encountRaidBoss", "in", "Sound/SE/raidboss"));
		}
	}

	/// <summary>
	/// Polls once per frame until all LWF loading has ended, then plays the sound and the label, so
	/// the encounter does not start with missing images.
	/// </summary>
	protected IEnumerator waitImageLoadAndPlay(string nameMC, string label, string se) {
		while(!Singleton<LWFManager>.instance.isAllLoadingEnd()) {
			yield return null;
		}
		Singleton<SoundManager>.instance.playSE(se);
		MC(nameMC).GotoAndPlay(label);
	}

	private void TouchCallback(ScenarioQuestChibiCharaController controller)
	{
		guideTextParts.gameObject.SetActive(false);
		// Starting the coroutine by name passes the tapped controller as its argument.
		StartCoroutine("waitAnimeEnd", controller);
	}

	private void TouchLive2DCallback(TouchArea touch)
	{
		// Taps are ignored when AP is empty. Otherwise the listener is detached and every chibi is
		// disabled, so one tap starts exactly one execution.
		if(is_ap_empty){
			return;
		}

		guideTextParts.gameObject.SetActive(false);
		touch.removeListener();
		touch.setEvent(null);

		foreach(ScenarioQuestChibiCharaController chibi in chibiCharaList){
			chibi.SetDontActive();
			chibi.RemoveTouch();
		}
		StartCoroutine("waitExecute");
	}

	private IEnumerator waitExecute()
	{
		// The serif area listens from here on. DispAreaComment attaches SerifTouchCallback once
		// the comment appears.
		SerifTouchArea.setListener();

		is_continue = ExecuteQuest();

		yield return new WaitForSeconds(0.5f);

		DispAreaComment();
	}

	/// <summary>
	/// Waits for the tapped chibi's animation, runs an execution, and, if that chibi is a different
	/// character, fades the Live2D model out over 10 frames, loads the new one and fades it back in
	/// before the comment.
	/// </summary>
	private IEnumerator waitAnimeEnd(ScenarioQuestChibiCharaController target = null)
	{
		SerifTouchArea.setListener();

		foreach(ScenarioQuestChibiCharaController chibi in chibiCharaList){
			chibi.RemoveTouch();
		}

		while(target != null && target.is_playing){
			yield return null;
		}

		foreach(ScenarioQuestChibiCharaController chibi in chibiCharaList){
			chibi.SetDontActive();
		}

		is_continue = ExecuteQuest();

		yield return new WaitForSeconds(0.5f);

		if(modelCharaID != target.GetCharactorID()){
			SetLive2DFada(0, 10);
		}

		// Update drives the fade counter, so this loop ends only while is_update is true.
		while(IsLive2DFada()){
			yield return null;
		}

		if(modelCharaID != target.GetCharactorID()){
			// Model kind 1 is used for every character except the episode character, which uses
			// the episode's live2d_model_kind.
			int type = 1;
			modelCharaID = target.GetCharactorID();
			if(modelCharaID == episodeData["charactor_id"].ToInt()){
				type = episodeData["live2d_model_kind"].ToInt();
			}
			model.load(modelCharaID, type);

			ReactionRect[] rectList = model.reactions.ToArray();
			foreach(ReactionRect rect in rectList) {
				model.removeReactionRect(rect);
			}

			mcharactor = MCharactor.Get(modelCharaID);

			SetLive2DFada(1, 10);
		}

		DispAreaComment();
	}

	private void SerifTouchCallback(TouchArea touch)
	{
		// Stopping the bubble's tween before hiding it keeps an unfinished ScaleFrom from going
		// on.
		iTween.Stop(textBoxParts.gameObject);

		touch.removeListener();
		touch.setEvent(null);
		textBoxParts.gameObject.SetActive(false);

		// Closing the bubble either resumes local play or sends the batch and continues from the
		// response.
		if(is_continue){
			FrameInChibiCharactor();
		}else{
			ExcuteApiCall();
		}
	}

	private void FrameInChibiCharactor()
	{
		// When AP is empty or a level-up is pending, only the continue button appears. Otherwise
		// chibis enter and the Live2D tap area is armed.
		if(is_ap_empty || is_levelup_continue){
			continueParts.gameObject.SetActive(true);
		}else{
			continueParts.gameObject.SetActive(false);
			guideTextParts.gameObject.SetActive(true);

			int firstIndex = UnityEngine.Random.Range(0,3);
			int[] added = new int[3]{ -1, -1, -1 };
			// The chibi matching the current model is skipped, and so is any id already placed.
			// Anchors cycle from the random start, so with three entries placed starting at anchor
			// 2 the order is 2, 0, 1.
			foreach(ScenarioQuestChibiCharaController chibi in chibiCharaList){
				if(chibi.GetCharactorID() == modelCharaID){
					continue;
				}
				if(Array.IndexOf(added, chibi.GetCharactorID()) >= 0){
					continue;
				}
				Vector3 pos = base_pos[firstIndex];
				pos.x += UnityEngine.Random.Range(-40f, 40f);
				pos.y += UnityEngine.Random.Range(-20f, 20f);
				chibi.FrameIn(pos);
				added[firstIndex] = chibi.GetCharactorID();
				firstIndex = (++firstIndex)%3;
			}

			live2DTouchArea.setListener();
			live2DTouchArea.setEvent(TouchLive2DCallback);
		}
	}

	private void PlayAcquireAnime(int exp, int money)
	{
		LWF.Movie mc = acquireParts.lwfSearchMovieInstance("acquireTextMC");
		if(mc != null){
			SetAcqireTexture("yen", money);
			SetAcqireTexture("exp", exp);
			mc.GotoAndPlay("animStart");
		}
	}

	/// <summary>
	/// Shows up to three digits, right-aligned, with a leading plus; unused slots get the
	/// transparent image. For example, 45 gives blank, plus, 4, 5. Values over 999 keep only the
	/// last three digits, so 1234 shows plus, 2, 3, 4.
	/// </summary>
	private void SetAcqireTexture(string base_name, int value)
	{
		string btn_name = string.Format("0_{0}Num", base_name);
		int num0 = value / 100 % 10;
		int num1 = value / 10 % 10;
		int num2 = value / 1 % 10;
		if(value >= 100){
			acquireParts.SetTexture(btn_name + "0", baseTexturePath + "plus");
			acquireParts.SetTexture(btn_name + "1", baseTexturePath + num0);
			acquireParts.SetTexture(btn_name + "2", baseTexturePath + num1);
			acquireParts.SetTexture(btn_name + "3", baseTexturePath + num2);
		}else if(value >= 10){
			acquireParts.SetTexture(btn_name + "0", TransImagePath);
			acquireParts.SetTexture(btn_name + "1", baseTexturePath + "plus");
			acquireParts.SetTexture(btn_name + "2", baseTexturePath + num1);
			acquireParts.SetTexture(btn_name + "3", baseTexturePath + num2);
		}else{
			acquireParts.SetTexture(btn_name + "0", TransImagePath);
			acquireParts.SetTexture(btn_name + "1", TransImagePath);
			acquireParts.SetTexture(btn_name + "2", baseTexturePath + "plus");
			acquireParts.SetTexture(btn_name + "3", baseTexturePath + num2);
		}
	}

	private void DispAreaComment()
	{
		int priority;
		int current_motion = model.getMotionManager().getCurrentPriority();
		if(current_motion >= defaultMotionPriority){
			priority = current_motion + 1;
		}else{
			priority = defaultMotionPriority;
		}

		// The episode character speaks the next shuffled area comment: the voice loads, the motion
		// starts, and the voice, bubble and serif touch come in the motion callback. Other
		// characters play a random tap_body motion, and their comment is looked up from the motion
		// file through UserHomeScene.
		if(modelCharaID == episodeData["charactor_id"].ToInt()){
			// Refilling only when the list is empty plays each comment once before any repeats.
			if(playIndexList.Count == 0){
				SetAreaCommentPlayIndexList();
			}
			int playIndex = playIndexList[0];
			playIndexList.RemoveAt(0);
			JSON.JsonParse areaComment = areaCommentList[playIndex];
			string voice_file = "Sound/Voice/ScenarioQuest/" + episodeData["id"].ToString() + "/" + areaComment["voice_id"].ToString();

			GlobalObject.Disk.LoadAudioClip(voice_file, delegate(AudioClip clip) {
				model.startMotion(areaComment["motion"].ToString(), 0, priority, delegate(int obj) {
					model.playVoice(clip);
					DispTextBox(areaComment["comment"].ToString());
					SerifTouchArea.setListener();
					SerifTouchArea.setEvent(SerifTouchCallback);
				});
			});
		}else{
			ModelSettingJson setting = model.getModelSetting();
			string motionName = "tap_body";
			if(setting == null){
				return;
			}
			int num = setting.getMotionNum(motionName);
			int index = UnityEngine.Random.Range(0, num-1);
			
			model.startMotion(motionName, index, priority, delegate(int obj) {
				int motionID = UserHomeScene.CalcMotionID(setting.getMotionFile(motionName, index));
				DispTextBox(mcharactor.Comments[UserHomeScene.GetDictionary(motionID)].ToString());
				SerifTouchArea.setListener();
				SerifTouchArea.setEvent(SerifTouchCallback);
			});
		}
	}

	private void DispTextBox(string text)
	{
		textBoxParts.gameObject.SetActive(true);
		textBoxParts.SetText("text_tutorial", text);

		// ScaleFrom animates from half size to the current scale, so the scale is set to one
		// first.
		textBoxParts.transform.localScale = Vector3.one;
		iTween.ScaleFrom(textBoxParts.gameObject, iTween.Hash(
			"x", 0.5f,
			"y", 0.5f,
			"time", 0.3f
		));
	}

	private void GetCurrentFloorCount()
	{
		// The floor after the player's current_floor, capped at the area's floor count. For
		// example, with 3 floors, current_floor 1 gives 2, and current_floor 3 stays 3.
		current_floor_count = Mathf.Min(playerAreaData["current_floor"].ToInt() + 1, areaData["floor_count"].ToInt());
	}

	/// <summary>
	/// Scans every floor master record for this area's record whose start_floor to end_floor range
	/// holds the current floor. If none matches, floorData becomes an empty object instead of null.
	/// </summary>
	private void GetCurrentFloorData()
	{
		GetCurrentFloorCount();
		int currentFloor = current_floor_count;
		int area_id = areaData["id"].ToInt();
		JSON.JsonParse floor = MasterData.GetAll("scenarioquest.floor");
		foreach(KeyValuePair<string, JSON.JsonParse> item in floor.Items){
			if(item.Value["area_id"].ToInt() == area_id &&
			   item.Value["start_floor"].ToInt() <= currentFloor &&
			   currentFloor <= item.Value["end_floor"].ToInt()){
				floorData = item.Value;
				return;
			}
		}
		floorData = new JSON.JsonParse("{}");
	}

	private void SetAreaCommentList()
	{
		areaCommentList = new List<JSON.JsonParse>();
		int area_id = areaData["id"].ToInt();
		JSON.JsonParse area_comment = MasterData.GetAll("scenarioquest.areacomment");
		foreach(KeyValuePair<string, JSON.JsonParse> item in area_comment.Items){
			if(item.Value["area_id"].ToInt() == area_id){
				areaCommentList.Add(item.Value);
			}
		}
		SetAreaCommentPlayIndexList();
	}

	/// <summary>
	/// Fisher–Yates shuffle: each position from the end is swapped with a random position at or
	/// below it, so every order of the comment indices is equally likely.
	/// </summary>
	private void SetAreaCommentPlayIndexList()
	{
		playIndexList = new List<int>();
		for(int i =0;i<areaCommentList.Count;i++){
			playIndexList.Add(i);
		}

		System.Random rand = new System.Random();
		int n = areaCommentList.Count;
		while(n > 1) {
			n--;
			int m = rand.Next(n+1);
			int work = playIndexList[m];
			playIndexList[m] = playIndexList[n];
			playIndexList[n] = work;
		}
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	public void UIReceiverReset()
	{
	}

	private void e_raidBossNextBT(UIEvent ev)
	{
		// Each button handler reacts only to a single tap or a long press.
		if(!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();

		// Opens raid preparation for the boss just encountered, marked as the player's own and
		// returning to this scene. The raid countdown timers are then reset.
		RaidPrepareScene.ARGS args = new RaidPrepareScene.ARGS();
		args.data           = raidBossData;
		args.isMyEncount    = true;
		args.encountList    = null;
		args.isBackScenarioQuest = true;
		Singleton<SceneManager>.instance.changeScene("raidPrepare", new object[]{args}, true);
		Singleton<SceneManager>.instance.resetRaidCountDownTime();
		Singleton<SceneManager>.instance.resetRaidComboCountdownTime();
	}

	private void e_continueBT(UIEvent ev)
	{
		if(!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		// Clears the level-up hold. When AP is still empty, the AP recovery popup opens and the
		// continue button stays.
		is_levelup_continue = false;
		Singleton<LWFManager>.instance.SetPushedButton();
		if(is_ap_empty){
			Singleton<PopupManager>.instance.showRecoveryApPopup();
		}else{
			FrameInChibiCharactor();
		}
	}

	private void e_retryBattleBT(UIEvent ev)
	{
		if(!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();

		// Opens raid preparation for the player's existing encounter from raidData.
		RaidPrepareScene.ARGS args = new RaidPrepareScene.ARGS();
		args.data           = raidData["my_encount"];
		args.isMyEncount    = true;
		args.encountList    = null;
		args.isBackScenarioQuest = true;
		Singleton<SceneManager>.instance.changeScene("raidPrepare", new object[]{args});
	}

	private void e_goHelpBT(UIEvent ev)
	{
		if(!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("raidGoHelp");
	}

	private void e_teacherSkillBT(UIEvent ev)
	{
		if(!ev.singleTapEventp() && !ev.longPressEventp()) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("skillTree");
	}

	void Update()
	{
		// Once per frame, refreshes the header when the user data has changed and steps the Live2D
		// fade.
		if(is_update){
			if(User.IsModified()){
				SetProperty();
			}

			UpdateLive2DFada();
		}
	}

	void OnDisable()
	{
		// The render texture is freed only when is_enable_destroy is set. The touch listeners are
		// always detached.
		if(is_enable_destroy){
			DeleteLive2DTex();
		}

		live2DTouchArea.removeListener();
		live2DTouchArea.setEvent(null);
		SerifTouchArea.removeListener();
		SerifTouchArea.setEvent(null);
	}

	//Live2DModelが切り替わるこたもきれいに表示できる方法をとる
	private void CreateLive2DTex()
	{
		// Frees any earlier helper, so repeated init does not keep the previous render texture.
		DeleteLive2DTex();

		l2dTextureHelper = new Live2DToTextureHelper();
		l2dTextureHelper.setup(model, 720, 720, "Other16");

		CreateMesh.createPlaneMesh2(live2DPlaneObj,
		                            720,
		                            720,
		                            new Material(Shader.Find("LWF/Normal")),
		                            l2dTextureHelper.getTexture(),
		                            "Live2DPlane");

		l2dMeshRenderer = live2DPlaneObj.GetComponent<MeshRenderer>();
		l2dProperty = new MaterialPropertyBlock();
		l2dProperty.Clear();
		l2dProperty.AddColor("_Color", Color.white);
		l2dMeshRenderer.SetPropertyBlock(l2dProperty);

		l2dFadeAlphaCurr = 1.0f;
	}

	private void DeleteLive2DTex()
	{
		if(l2dTextureHelper != null){
			l2dTextureHelper.cleanup();
			l2dTextureHelper = null;
		}
		l2dProperty = null;
	}

	/// <summary>
	/// Clamps the target alpha to 0..1. A frame count of zero or less applies it at once. Otherwise
	/// the per-frame step is spread evenly, so going from 1 to 0 over 10 frames moves -0.1 per
	/// frame.
	/// </summary>
	private void SetLive2DFada(float alpha, int frame)
	{
		if(l2dProperty == null){
			return;
		}
		if(alpha < 0){
			alpha = 0;
		}
		if(alpha > 1.0f){
			alpha = 1.0f;
		}

		l2dFadeAlphaNext = alpha;

		if(frame <= 0){
			l2dFadeFrame = 1;
			UpdateLive2DFada();
		}else {
			l2dFadeFrame = frame;
			l2dFadeAlphaAdd = (alpha - l2dFadeAlphaCurr) / frame;
		}
	}

	private void UpdateLive2DFada()
	{
		if(l2dProperty == null){
			return;
		}
		if(l2dFadeFrame >= 0){
			l2dFadeFrame--;
			// The last frame snaps to the target instead of adding the step, so float rounding
			// cannot leave the alpha short. The counter then reaches -1 on the next call.
			if(l2dFadeFrame <= 0){
				l2dFadeAlphaCurr = l2dFadeAlphaNext;
			}else {
				l2dFadeAlphaCurr += l2dFadeAlphaAdd;
				if(l2dFadeAlphaCurr < 0){
					l2dFadeAlphaCurr = 0;
				}
				if(l2dFadeAlphaCurr > 1.0f){
					l2dFadeAlphaCurr = 1.0f;
				}
			}
			l2dProperty.Clear();
			Color col = new Color(1.0f, 1.0f, 1.0f, l2dFadeAlphaCurr);
			l2dProperty.AddColor("_Color", col);
			l2dMeshRenderer.SetPropertyBlock(l2dProperty);
		}
	}

	private bool IsLive2DFada()
	{
		// True while a fade is still counting down. waitAnimeEnd polls this.
		return l2dFadeFrame >= 0;
	}

	public static void SetData(JSON.JsonParse episode, JSON.JsonParse area, JSON.JsonParse plyaer, JSON.JsonParse raid)
	{
		// Must be called before the scene starts, since startTo and init read these fields.
		// IsSetData reports whether all four are set.
		episodeData = episode;
		areaData = area;
		playerAreaData = plyaer;
		raidData = raid;
	}

	public static bool IsSetData()
	{
		return episodeData != null && areaData != null && playerAreaData != null && raidData != null;
	}

	public static void ResetData()
	{
		episodeData = null;
		areaData = null;
		playerAreaData = null;
		raidData = null;
	}

	public static int GetAreaID()
	{
		// Falls back to area 1 when no area data is set.
		if(areaData == null){
			return 1;
		}
		return areaData["id"].ToInt();
	}
}

/*
 * Holds game-wide settings and lookup tables: the 1080×720 world size, the audio channel counts
 * that SoundManager reads, default z depths and build identifiers. It also sets up the
 * orthographic main camera and works out how much of the world the screen shows. The three scene
 * dictionaries stay null until initSceneBgmList and initSceneFuncList run. Each call to those
 * methods builds fresh dictionaries in place of the old ones.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Seisyunhime
{
	/// <summary>
	/// Width and height of the design area in world units. setDefaultCameraSetting derives the
	/// orthographic size from the height, and getScreenWorldSize scales from both.
	/// </summary>
	public static float worldWidth = 1080;  // ワールドの幅
	public static float worldHeight = 720;  // ワールドの高さ
	
	// BGMクロスフェードの時間
	public static float BgmCrossFadeTime = 0.5f;
	// 同時再生可能なBGM数
	public static int MaxBGM = 2;
	// 同時再生可能なSE数
	public static int MaxSE = 4;
	public const int PartyTrackEvent_SelectedChara = 16719;
	public const int PartyTrackEvent_EndTutorial = 16718;
	//Voiceの同時発生数は最大４つ
	public static int MaxVoice = 4;
	/// <summary>
	/// With the default camera at z -5000 looking toward +z, lower z values lie nearer the camera.
	/// Popups at -1000 therefore sit in front of the global menu at -500.
	/// </summary>
	public static float globalMenuDefaultZ = -500.0f;
	public static float popupDefaultZ = -1000.0f;
	//androidで使用するビルドバージョンコード
	public static int androidBundleVersionCode = 1009;
	public static string bundleVersion = "1.1.4";
	public static string opMovieFile = "op-west.mp4";
	public static string SenderID = "YOUR_SENDER_ID";
	public static string AppleId = "YOUR_APPLE_ID";
	public static string BundleIdentifier = "com.example.shnative";
	/// <summary>
	/// シーン名とそれに対応するBGMパスのマッピング
	/// </summary>
	public static Dictionary<string, string> SceneBGMList { get; private set; }
	/// <summary>
	/// シーンに対応したデフォルトのサーバーAPI送信Taskのリスト 
	/// </summary>
	public static Dictionary<string, SceneManager._GetSendAPIFunction> SceneSendAPIList { get; private set; }
	/// <summary>
	/// シーン遷移をチェックするためのTaskリスト
	/// </summary>
	public static Dictionary<string, SceneManager._CheckChangeNextScene> CheckNextSceneList { get; private set; }
	
	/// <summary>
	/// カメラのデフォルト設定
	/// </summary>
	public static void setDefaultCameraSetting(Camera camera) {
		// A null camera is ignored rather than causing an exception.
		if(camera == null) {
			return;
		}
		
		camera.transform.position = new Vector3(0f,0f,-5000f);
		camera.orthographic = true;
		// Half of worldHeight, 360, so exactly 720 world units are visible vertically on any
		// screen. The visible width follows the aspect ratio, as getScreenWorldSize computes.
		camera.orthographicSize = worldHeight/2f;
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.backgroundColor = new Color (0f, 0f, 0f);
		camera.nearClipPlane = 0.1f;
		// With the camera at z -5000, a near plane of 0.1 and a far plane of 10000 cover world z
		// from about -4999.9 to 5000.
		camera.farClipPlane = 10000;
		// Bits 0 to 4 give a mask of 31, so only objects on layers 0 through 4 are drawn.
		camera.cullingMask = 1 << 0 | 1 << 1 | 1 << 2 | 1 << 3 | 1 << 4;
	}
	/// <summary>
	/// メインカメラを生成して、デフォルト設定を適応する
	/// </summary>
	public static void createMainCamera() {
		// The MainCamera tag lets Camera.main find this camera. SoundManager reads Camera.main
		// when it first initialises, so such a camera must exist before SoundManager.instance is
		// first used.
		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<AudioListener>();
		Camera mainCameraComponent = mainCamera.AddComponent<Camera>();
		setDefaultCameraSetting(mainCameraComponent);
	}
	
	/// <summary>
	/// 各シーンに対応させるBGMのリスト化
	/// </summary>
	public static void initSceneBgmList() {
		// Dictionary.Add throws on a repeated key, so each scene name may appear only once. Keys
		// match case-sensitively, so "PresentBox" must be looked up with that exact casing.
		SceneBGMList = new Dictionary<string, string>();
		SceneBGMList.Add("album",				"BGM/class03");		// アルバム
		SceneBGMList.Add("album_detail",		"BGM/class03");		// アルバム　ディテール
		SceneBGMList.Add("album_bonus",			"BGM/class03");		// アルバム　おたから
		SceneBGMList.Add("blog",				"BGM/class03");		// ブログ
		SceneBGMList.Add("cardList",			"BGM/class03");		// カードリスト
		SceneBGMList.Add("gacha",				"BGM/top02");		// ガチャ
		SceneBGMList.Add("gachaResult",			"BGM/top02");		// ガチャ結果
		SceneBGMList.Add("help",				"BGM/top04");		// ヘルプ
		SceneBGMList.Add("serialCode",			"BGM/top04");		// シリアルコード入力
		SceneBGMList.Add("news",				"BGM/top04");		// お知らせ
		SceneBGMList.Add("newsInfo",			"BGM/top04");		// お知らせ情報
		SceneBGMList.Add("option",				"BGM/top04");		// オプション
		SceneBGMList.Add("othersPage",			"BGM/top04");		// プレイヤページ
		SceneBGMList.Add("playerStatus",		"BGM/top04");		// プレイヤー情報
		SceneBGMList.Add("PresentBox",			"BGM/top04");		// プレゼント
		SceneBGMList.Add("referral",			"BGM/top04");		// 師弟届
		SceneBGMList.Add("shop",				"BGM/top04");		// お店
		SceneBGMList.Add("subject",				"BGM/top04");		// 科目選択
		SceneBGMList.Add("treasure",			"BGM/top04");		// 宝物室
		SceneBGMList.Add("userHome",			"BGM/top01");		// ユーザーホーム
		SceneBGMList.Add("story",				"BGM/class03");		// 回想イベント
		// An empty path means this scene has no BGM. SoundManager.playBGMWithCrossFade fades out
		// the current track when it is given an empty path.
		SceneBGMList.Add("storyPlayer",			string.Empty);		// 回想イベント再生
		SceneBGMList.Add("bossBattle",			"BGM/battle01");	// 授業バトル(ボス)
		SceneBGMList.Add("ranking",				"BGM/class03");		// ランキング
		SceneBGMList.Add("rankingAnnounce",		"BGM/class03");		// ランキング発表
		SceneBGMList.Add("combine",				"BGM/class03");		// 合成画面
		SceneBGMList.Add("skillTree",			"BGM/class03");		// スキルツリー
		SceneBGMList.Add("friend",				"BGM/class03");		// フレンドリスト
		SceneBGMList.Add("freeGuild",			"BGM/class03");		// 部活(未加入)
		SceneBGMList.Add("guildInfo",			"BGM/class03");		// 部活情報
		SceneBGMList.Add("guildManage",			"BGM/class03");		// 部活管理
		SceneBGMList.Add("guildStructure",		"BGM/class03");		// 部活階層
		SceneBGMList.Add("guildTop",			"BGM/class03");		// 部活TOP
		SceneBGMList.Add("otherGuild",			"BGM/class03");		// 他部活
		SceneBGMList.Add("pvpTop",				"BGM/top03");		// 対戦
		SceneBGMList.Add("pvpPrepare",			"BGM/top03");		// 対戦準備
		SceneBGMList.Add("pvpResult",			"BGM/top03");		// 対戦結果
		SceneBGMList.Add("pvpBattle",			"BGM/battle01");	// 対戦バトル
		SceneBGMList.Add("questSelect",			"BGM/top01");		// クエストセレクト
		SceneBGMList.Add("questLesson",			"BGM/class01");		// 授業
		SceneBGMList.Add("questRestTime",		"BGM/class03");		// 授業休憩
		SceneBGMList.Add("raidBattle",			"BGM/battle04");	// 一掃バトル
		SceneBGMList.Add("raidPrepare",			"BGM/top03");		// 一掃準備
		SceneBGMList.Add("raidTop",				"BGM/top01");		// 一掃トップ
		SceneBGMList.Add("raidResult",			"BGM/top03");		// 一掃リザルト
		SceneBGMList.Add("tutorial",			"BGM/top01");		// チュートリアル
		SceneBGMList.Add("tutorialEndScene",	"BGM/top01");		// チュートリアルエンド
		SceneBGMList.Add("tutorialRaidPrepare",	"BGM/top03");		// チュートリアル一掃準備
		SceneBGMList.Add("tutorialRaidResult",	"BGM/top03");		// チュートリアル一掃結果
		SceneBGMList.Add("tutorialQuestSelect",	"BGM/top01");		// チュートリアルクエストセレクト
		SceneBGMList.Add("tutorialQuestLesson",	"BGM/class01");		// チュートリアル授業
		SceneBGMList.Add("tutorialSkillTree",	"BGM/class03");		// チュートリアルスキルツリー
		SceneBGMList.Add("tutorialGachaResult",	"BGM/top02");		// チュートリアルガチャ
		SceneBGMList.Add("deck",				"BGM/class03");		// デッキ
		SceneBGMList.Add("gvgTop",				"BGM/top03");		// 部活対戦TOP
		SceneBGMList.Add("scenarioSelect",		"BGM/top02");		// シナリオ授業セレクト
		SceneBGMList.Add("scenarioQuest",		"BGM/top01");		// シナリオ授業クエスト
	}
	
	/// <summary>
	/// 各シーンに対応させるサーバーAPI取得用Taskのリスト化
	/// </summary>
	public static void initSceneFuncList() {
		// Each entry refers to a scene's static method. freeGuild appears here with GetAPI and in
		// CheckNextSceneList with GetSendAPI, so the two tables hold different methods for that
		// scene.
		SceneSendAPIList = new Dictionary<string, SceneManager._GetSendAPIFunction>();
		SceneSendAPIList.Add("userHome",		UserHomeScene.GetData);
		SceneSendAPIList.Add("raidGoHelp",		RaidGoHelpScene.GetSendAPI);
		SceneSendAPIList.Add("raidRecordList",	RaidRecordListScene.GetSendAPI);
		SceneSendAPIList.Add("deck",			DeckScene.GetSendAPI);
		SceneSendAPIList.Add("questSelect",		QuestSelectScene.GetSendAPI);
		SceneSendAPIList.Add("treasure",		TreasureScene.GetSendAPI);
		SceneSendAPIList.Add("raidPrepare",		RaidPrepareScene.GetSendAPI);
		SceneSendAPIList.Add("gvgTop",			GvgTopScene.GetSendAPI);
		SceneSendAPIList.Add("GvgBattle",		GvgBattle.GetSendAPI);
		SceneSendAPIList.Add("scenarioSelect",	ScenarioSelectScene.GetAPI);
		SceneSendAPIList.Add("scenarioQuest",	ScenarioQuestScene.GetAPI);
		SceneSendAPIList.Add("scenarioQuestEvent",	ScenarioQuestEventScene.GetAPI);
		SceneSendAPIList.Add("freeGuild",		FreeGuildScene.GetAPI);
		SceneSendAPIList.Add("subject",			SubjectScene.GetSendAPI);
		SceneSendAPIList.Add("gvgQuest",		GvgQuestScene.GetSendAPI);
		SceneSendAPIList.Add("option",			OptionScene.GetSendAPI);
		SceneSendAPIList.Add("othersPage",		OthersPageScene.GetSendAPI);
		SceneSendAPIList.Add("gacha",			GachaScene.GetSendAPI);
		SceneSendAPIList.Add("pvpTop",			PvpTopScene.GetSendAPI);
		SceneSendAPIList.Add("skillTree",		SkillTreeScene.GetSendAPI);
		SceneSendAPIList.Add("playerStatus",	PlayerStatusScene.GetSendAPI);
		SceneSendAPIList.Add("friend", 			FriendScene.GetSendAPI);
		SceneSendAPIList.Add("blessList",		BlessListScene.GetSendAPI);
		SceneSendAPIList.Add("referral",		ReferralScene.GetSendAPI);
		SceneSendAPIList.Add("combine",			CombineScene.GetSendAPI);
		SceneSendAPIList.Add("blog",			BlogScene.GetSendAPI);
		SceneSendAPIList.Add("album",			AlbumScene.GetSendAPI);
		SceneSendAPIList.Add("album_bonus",		AlbumBonusScene.GetSendAPI);
		SceneSendAPIList.Add("story",			StoryScene.GetSendAPI);
		SceneSendAPIList.Add("shop",			ShopScene.GetSendAPI);
		SceneSendAPIList.Add("PresentBox",		PresentBoxScene.GetSendAPI);
		SceneSendAPIList.Add("loginBonusList",	LoginBonusListScene.GetSendAPI);
		SceneSendAPIList.Add("serialCode",		SerialCodeScene.GetSendAPI);
		SceneSendAPIList.Add("pvpPrepare",		PvpPrepareScene.GetSendAPI);
		SceneSendAPIList.Add("cardList",		CardListScene.GetSendAPI);
		
		// Transition checks are kept in their own table, separate from the API senders, and are
		// registered only for the guild scenes.
		CheckNextSceneList = new Dictionary<string, SceneManager._CheckChangeNextScene>();
		CheckNextSceneList.Add("guildTop",		GuildTopScene.GetSendAPI);
		CheckNextSceneList.Add("freeGuild",		FreeGuildScene.GetSendAPI);
		CheckNextSceneList.Add("otherGuild",	OtherGuildScene.GetSendAPI);
		CheckNextSceneList.Add("guildManage",	GuildManageScene.GetSendAPI);
		CheckNextSceneList.Add("guildInfo",		GuildInfoScene.GetSendAPI);
		CheckNextSceneList.Add("guildStructure",GuildStructureScene.GetSendAPI);
	}
	/// <summary>
	/// 作品単位ワールドサイズを取得する
	/// </summary>
	/// <returns>
	/// ワールドサイズ
	/// </returns>
	public static Vector2 getScreenWorldSize() {
		float w;
		float h;
		
		// This is the scale each axis would need to match the world exactly. The branch below
		// keeps the smaller scale, so the whole design area always fits and the other axis is
		// extended.
		float base_x_scale = (float)Screen.width / worldWidth;
		float base_y_scale = (float)Screen.height / worldHeight;
		
		// Example: a 1920×1080 screen gives 1.78 and 1.5, so the width becomes 1920/1.5 = 1280 and
		// the height stays 720. A 1024×768 screen gives 0.95 and 1.07, so the width stays 1080 and
		// the height becomes 768×1080/1024 = 810. Equal scales take the else branch.
		if (base_x_scale > base_y_scale) {
			w = (float)Screen.width / base_y_scale;
			h = worldHeight;
		}
		else {
			w = worldWidth;
			h = (float)Screen.height / base_x_scale;
		}
		
		return new Vector2(w, h);
	}
}

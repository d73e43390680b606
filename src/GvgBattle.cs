/*
 * Runs the guild-versus-guild battle scene. startTo reads the scene data and, while the battle is
 * on, starts the doInStartTo coroutine, which loads the saved per-user data, builds the battle
 * data and UI, and then turns on the timers. Update runs every frame: it alternates the combo and
 * time displays, counts down an auto-reload timer, the battle clock, the combo cooldowns and each
 * guild's performance phases. Every server call passes through sendHttpRequestMessageBase. It
 * checks the connection flags, wipe state and battle state, pauses auto-reload, and on reply
 * either re-arms reload and passes the response on, or stops the timers and moves the wipe toward
 * the result.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LWF;

public partial class GvgBattle : SceneBase, UIReceiver
{
				//	Resource
				private const string _transImagePath = "Images/1x1transparent";
				private const string _baseImageDirectory = "LWF/gvgBattle/images/";
				private const string _timeImageFileName = "_{0}_gvgTime";
				private const string _pinkImageFileName = "_{0}_pink";
				private const string _blueImageFileName = "_{0}_blue";
				private const string _yellowImageFileName = "_{0}_yellow";
				private const string _comboImageFileName = "command_attentionNum{0}";
				
				//	Const
				private const int RareAnimationCardRarity = 5;
				
				/// <summary>
				/// Seconds between flips of the combo-rest-time and remaining-time displays in
				/// Update; the timer restarts at this value, so each view stays up for 3 seconds.
				/// </summary>
				private static float _CHANGE_COMBO_TIME_DISP		= 3f;
				/// <summary>
				/// Seconds between automatic reloads. Update counts _fixedReloadTime down from this
				/// value, and a successful response resets it here while the battle clock is still
				/// running.
				/// </summary>
				private static float _RELOAD_TIME		= 10f;
				
				private static float _TARGET_PERFORMANCE_X_POS = -460;
				private static float _MY_PERFORMANCE_X_POS = 460;
				
				/// <summary>
				/// Frame label handed to SetEnableButtonMC when the performance button is disabled.
				/// </summary>
				private static string _COMMAND_BTN_DEACTIVATE = "deactivate";
				
				//	Position
				private static Vector3 posCenter = new Vector3(0f, 70f, -700f);
				private static Vector3 basePosBackLeft = new Vector3(-700f, 70f, -700f);
				private static Vector3 basePosBackRight = new Vector3(700f, 70f, -700f);
				private static Vector3 posCenterLeft = new Vector3(-50f, 70f, -700f);
				private static Vector3 posCenterRight = new Vector3(50f, 70f, -700f);
				/// <summary>
				/// Entries after the first are offsets added to posCenter; for example the second
				/// is (0,70,-700) + (-125,70,200) = (-125,140,-500).
				/// </summary>
				private static List<Vector3> posCenterList = new List<Vector3>()
				{
								posCenter,
								posCenter + new Vector3(-125f, 70f, 200f),
								posCenter + new Vector3(125f, 70f, 200f),
								posCenter + new Vector3(-250f, 50f, 100f),
								posCenter + new Vector3(250f, 50f, 100f),
								posCenter + new Vector3(0f, 90f, 300f)
				};
				private static Vector2 wirePosRight = new Vector2(520f, 0f);
				private static Vector2 wirePosLeft = new Vector2(-520f, 0f);
				private static Vector3 myGuildPointPos = new Vector3(450f, 330f, 0f);
				private static Vector3 enemyGuildPointPos = new Vector3(-450f, 330f, 0f);
				
				//========================================//
				// Field																	//
				//========================================//
				
				//	Dict
				private GetText _textDict;			//	テキスト辞書
				private GetText _unitDict;			//	ユニット辞書

				private int 	_preBattleLeastSeconds;
				
				/// <summary>
				/// Seconds left in the battle, seeded from entry_info.rest_second_until_battle_end
				/// and lowered by Time.deltaTime each frame; it is set to -1 when a response
				/// reports that the battle is over.
				/// </summary>
				private float	_battleLeastSeconds;
				
				/// <summary>
				/// Combo cooldowns in seconds for the normal, assist and heal buttons; Update shows
				/// each one rounded on its button and lowers it only while it is positive.
				/// </summary>
				private float	_normalComboRestTime;
				private float	_assistComboRestTime;
				private float	_supportComboRestTime;

				/// <summary>
				/// For each guild, PreTime counts down to a performance's start and DoneTime to its
				/// end. Both fall together during the pre phase, so DoneTime is measured from the
				/// same moment; with pre 5 and done 35, the start info appears after 5 s with 30 s
				/// shown.
				/// </summary>
				private float	_enemyGuildPerformancePreTime;
				private float	_enemyGuildPerformanceDoneTime;
				private float	_myGuildPerformancePreTime;
				private float	_myGuildPerformanceDoneTime;
				
				/// <summary>
				/// Mirrors the server's is_battle_going; once it is false, Update stops after
				/// updating the wipe and sendHttpRequestMessageBase refuses every request.
				/// </summary>
				private bool	_is_battle_going;
				/// <summary>
				/// While true, Update calls changeNextScene("gvgTop") every frame and does nothing
				/// else; startTo sets it when the battle is not going.
				/// </summary>
				private bool goToGvgTop = false;
				
				private bool _isCleared		= true;
				//	クリアパラメータアップタイム
				private float _restSecUntilClearParaUp			= 0;
				//	定期切り替えタイム
				private float _fixedUpdatTime 			= 0;
				
				/// <summary>
				/// Auto-reload countdown; -1 marks that a reload has already been requested, so
				/// Update stops counting until a response or a _canReload change puts it back to
				/// _RELOAD_TIME.
				/// </summary>
				private float _fixedReloadTime 			= 0;
				
				private float _baseBgmVolume = 0;
				
				/// <summary>
				/// Guards make the performance-start info run once per guild; Init and doInStartTo
				/// clear them.
				/// </summary>
				private bool 	_doneEnemyGuildPerformanceInfo = false;
				private bool 	_doneMyGuildPerformanceInfo = false;
				/// <summary>
				/// False while a request is in flight and after the battle ends; while it is false,
				/// Update holds _fixedReloadTime at _RELOAD_TIME.
				/// </summary>
				private bool _canReload = true;
				/// <summary>
				/// The battle clock in Update runs only while this is true; it turns off when the
				/// clock reaches zero or the server reports the battle over.
				/// </summary>
				private bool _canBattleTimeCountDown = true;
				
				private bool _isComboRestTimeDisp		= false;
				
				/// <summary>
				/// OnApplicationPause reloads only when this is true; doInStartTo clears it when
				/// the matching id changes.
				/// </summary>
				private bool _doInitialize = false;
				
				//	リソースdb
				private JSON.JsonParse _comboDict;
				private JSON.JsonParse _commandDict;
				private JSON.JsonParse _performanceList;
				
				
				private List<string> _helpList = null;
				
				private eResultDispType	_eResultDispType    = eResultDispType.ResultStart;
				
				/// <summary>
				/// _isConnectHttp marks a foreground (LOADING) request in flight and
				/// _isConnectHttpBack a background one. A foreground request cancels a pending
				/// background one, while a new background request is dropped if either kind is
				/// pending.
				/// </summary>
				private bool	_isConnectHttp = false;
				private bool	_isConnectHttpBack = false;
				
				private bool	_isPlayHistoryAnimation		= false;
				
				private bool 	_isReloadHistoryData		= false;
				
				private bool	_isRest5min		= false;
				
				/// <summary>
				/// Newest history id from the scene data; it is adopted only when positive and is
				/// never written to the saved user data.
				/// </summary>
				private int	_historyId = 0;
				private int	_commentId = 0;
				
				private int _retryCheckBattleEndCount = 0;
				
				private List<GvgBattleCommentData> _commentDataList = null;
				
				//	ちびチャラ Idキー辞書.
				private Dictionary<string, GvgChibiCharaController> _chibiCharaDict = null;
				
				//	履歴データリスト
				private List<GvgBattleActiveHistoryData>	_historyDataList = null;
				
				private Vector3 _baseCommentPosition;
				private Vector3 _baseInfoPosition;
				private Vector3 _basePlayerSkillInfoPosition;
				private Vector3 _baseEnemySkillInfoPosition;
				private Vector3 _basePlayerPerformancePosition;
				private Vector3 _baseEnemyPerformancePosition;
				
				private Vector3 _baseWipePosition;

				private Vector3 _baseResultGuildPosition;
				private Vector3 _baseResultGvgPosition;
				private Vector3 _baseResultSpecialSkillPosition;
				private Vector3 _baseResultRewardPosition;
				
				//	サーバーから飛んでくるデータ
				private GvgBattleUserData _gvgBattleUserData 				= null;
				private GvgBattleResultData _gvgBattleResultData 			= null;

				private long _playerScore = 0;
				private long _enemyScore = 0;
				private int _playerHp = 0;
								
				//	ワイプ状態
				private WIPE_STATE _wipeState = WIPE_STATE.NONE;						//リザルト通信のワイプ用
				/// <summary>
				/// Response stored by SetWipeData when the battle-end reply arrives, for use by the
				/// result wipe.
				/// </summary>
				private HTTP.ResponseMessage _wipeResponse	= null;
				
				private wipeCallback _wipeCallback			= null;
				private wipeIsCallback _wipeIsCallback		= null;
				private int _wipeResultWaitCnt				= 0;						//リザルトワイプ状態でのwait数
				
				private string _changePlayerId = string.Empty;
				
				/// <summary>
				/// World positions of the chibi characters taken in Init, in the same order as
				/// myChibiCharaList and enemyChibiCharaList.
				/// </summary>
				private List<Vector3> myChibiCharaDefaultPos = new List<Vector3>();
				private List<Vector3> enemyChibiCharaDefaultPos = new List<Vector3>();
				
				private MUser User = MUser.Get();
				
				/// <summary>
				/// Replaced with a fresh instance when the matching id changes; member and
				/// changeMember are pointed at the same instance in doInStartTo.
				/// </summary>
				private GvgBattleData data = new GvgBattleData();
				
				private GetText errorText;
				
				private bool _isConnectingCommentWrite;
				
				private GvgBattleCommandItem selectedCommand;
				
				private List<string> _coroutineList;
				
				private GvgBattleCommentData currentComment;
				
				private int _chimeSeChannel = -1;
				
				public string comment = string.Empty;
				
				//========================================//
				// Inspector																//
				//========================================//
				public AudioClip _leastFiveMinSE;
				
				//	Background
				public GameObject _objectRoot;
				public GameObject _background;
				public GameObject _chibiCharaRoot;
				public GameObject _audienceRoot;
				
				public List<GvgChibiCharaController> myChibiCharaList;
				public List<GvgChibiCharaController> enemyChibiCharaList;
				
				public GvgChibiCharaController backChibiChara;
				
				public GvgChibiTeacherController chibiTeacher;
				
				public GvgPowerGauge powerGauge;
				
				public GvgRecoveryAp recoveryAp;
				
				public GvgMember member;
				public GvgMember changeMember;
				
				//	自分のゲージ
				public GameObject _playerGaugeObject;
				//	ヘッダー
				public LWFParts _headerArea;
				//	フッター
				public GameObject _footerGameObject;
				
				//	コメントエリア
				public GameObject _commentGameObject;
				//	Command
				public GameObject _commandGameObject;
				//	情報ウィンドウ
				public GameObject _infoGameObject;
				//	攻撃スキル発動
				public GameObject _playerSkillArrowObject;
				public GameObject _enemySkillArrowObject;
				//	スポットライト
				public GameObject _spotlightObject;
				//	コラボ発動時のイベント用
				public LWFParts _collaboObject;
				
				//	パフォーマンス
				public GameObject _playerPerformanceInfoObject;
				public GameObject _enemyPerformanceInfoObject;
				//	勝敗
				public GameObject _wipeObject;
				//	ゲームエンドリザルト
				public GameObject _resultScoreObject;
				public GameObject _resultGuildExpObject;
				public GameObject _resultGvgExpObject;
				public GameObject _resultSpecialSkillExpObject;
				
				public GameObject _resultRewardHeaderObject;
				
				public GameObject _resultRewardNextBtn;
				public ScrollParts _resultRewardScrollParts;
				public LWFParts	_resultRewardHeaderLwf;
				
				//	カオスルーレット
				public GameObject _rouletteRootObject;
				//	紙吹雪
				public GameObject _kamifubukiObject;
				//	カットイン
				public GameObject _cutInObject;
				
				//	客席
				public GameObject _audienceSoundEffectObject;
				
				//	Menu
				public GameObject _menuRootObject;
				
				//	Popup
				public LWFParts _commentPopup;

				public LWFParts	commandBtnLwf;
				
				public GvgBattleCommandList _commandList;
				
				//========================================//
				// Method																	//
				//========================================//
				public static HTTP.RequestMessage GetSendAPI(object[] args)
				{
								// Builds the GET request for the guild battle index endpoint and
								// returns it unsent.
								HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/guildbattle/battle/index");
								return request;
				}

				//	Initialize
				public override void Init()
				{
								// Resets every flag and timer so a reused scene starts clean;
								// _canReload and _canBattleTimeCountDown stay false until
								// doInStartTo turns them on, so Update cannot reload or count down
								// before the data is loaded.
								base.Init();
								
								_eResultDispType = eResultDispType.ResultStart;
								
								_doneEnemyGuildPerformanceInfo = _doneMyGuildPerformanceInfo = false;
								
								_isConnectHttp = false;
								_isConnectHttpBack = false;
								
								_doInitialize = false;
								
								_canReload = false;
								_canBattleTimeCountDown = false;
								
								_battleLeastSeconds = 0;
								_restSecUntilClearParaUp = 0;
								
								_isCleared = true;
												
								_preBattleLeastSeconds = -1;
								
								_normalComboRestTime = _assistComboRestTime = _supportComboRestTime = 0;
								
								_fixedUpdatTime = _CHANGE_COMBO_TIME_DISP;
								
								_fixedReloadTime = _RELOAD_TIME;
								
								//	Dict
								_textDict = new GetText("ui_gvg_battle");
								_unitDict = new GetText("label_unit");
								
								_isPlayHistoryAnimation = false;
				
								_isReloadHistoryData = false;
								
								_isRest5min = false;
								
								_is_battle_going = true;
								
								foreach (GvgChibiCharaController chara in myChibiCharaList)
								{
												// Records each chibi's current world position in
												// list order.
												myChibiCharaDefaultPos.Add(chara.transform.position);
								}
								
								foreach (GvgChibiCharaController chara in enemyChibiCharaList)
								{
												enemyChibiCharaDefaultPos.Add(chara.transform.position);
								}
								
								//	貴族以外表示無し
								backChibiChara.SetVisible(false);
								
								_wipeObject.SetActive(false);
								_wipeState = WIPE_STATE.NONE;
								
								//	ゲーム終了演出削除--
								createMask(Seisyunhime.worldWidth * 2f, Seisyunhime.worldHeight * 2f, _resultScoreObject);
								_resultScoreObject.SetActive(false);
								
								_resultGvgExpObject.SetActive(false);
								_resultGuildExpObject.SetActive(false);
								_resultSpecialSkillExpObject.SetActive(false);
								
								_resultRewardNextBtn.SetActive(false);
								
								//	カオスルーレット
								createMask(Seisyunhime.worldWidth * 2f, Seisyunhime.worldHeight * 2f, _rouletteRootObject);
								_rouletteRootObject.SetActive(false);
								
								_cutInObject.SetActive(false);
								_kamifubukiObject.SetActive(false);
								
								// Stops the footer's HP gauge set movie on frame 1.
								LWFParts hpGauge = _footerGameObject.GetComponent<LWFParts>();
				LWF.Movie hpGaugeSet = hpGauge.lwfSearchMovieInstance("hpGaugeSetMC");
				hpGaugeSet.GotoAndStop(1);
								
								_commentDataList = new List<GvgBattleCommentData>();
								_chibiCharaDict = new Dictionary<string, GvgChibiCharaController>();
								_historyDataList = new List<GvgBattleActiveHistoryData>();
								
								//	バックボタン押下時用のヘルプ一覧を作成
								foreach(JSON.JsonParse helpParse in MasterData.GetAll("help.globalmenuhelp").Values)
								{
												string sceneName = helpParse["scene_name"].ToString();
												
												if (sceneName.Equals("gvg"))
												{
																if (_helpList == null)
																{
																				_helpList = new List<string>();
																}
																
																_helpList.Add(helpParse["category_id"].ToString());
																
												}
								}
								
								//	座標のセット
								_baseCommentPosition = _commentGameObject.transform.position;
								_baseInfoPosition = _infoGameObject.transform.position;
								_basePlayerSkillInfoPosition = _playerSkillArrowObject.transform.position;
								_baseEnemySkillInfoPosition = _enemySkillArrowObject.transform.position;
								
								_basePlayerPerformancePosition = _playerPerformanceInfoObject.transform.position;
								_baseEnemyPerformancePosition = _enemyPerformanceInfoObject.transform.position;
								 
								_baseWipePosition = _wipeObject.transform.position;

								_baseResultGuildPosition = _resultGuildExpObject.transform.position;
								_baseResultGvgPosition = _resultGvgExpObject.transform.position;
								_baseResultSpecialSkillPosition = _resultSpecialSkillExpObject.transform.position;
								_baseResultRewardPosition = _resultRewardHeaderObject.transform.position;
				}

				void OnApplicationPause (bool pauseStatus)
				{
								// On resume (pauseStatus false), reloads only if the clock is
								// running, the scene is initialized and no request has paused
								// reloading.
								if (!pauseStatus && _canBattleTimeCountDown && _doInitialize && _canReload) {
												reloadGvgBattleScene ();
								}
				}
				
				private void OnDisable()
				{
				}

				//	Scene First
				public override void 
						startTo(object[] args)
				{
								base.startTo(args);
								
								SceneManager scene = Singleton<SceneManager>.instance;
								
								scene.setBackground("Images/Background/back_gvg", backgroundType);
								
								// Loads the same background path with a ".png" extension onto the
								// scene's own background renderer.
								_background.renderer.material.mainTexture = GlobalObject.Disk.LoadTexture("Images/Background/back_gvg", ".png");
								_background.SetActive(true);
								
								//	バトル状態
								_is_battle_going = sceneData["is_battle_going"].ToBoolean();
								
								
								// A running battle shows the object root and starts setup; a
								// finished one hides the root and sets goToGvgTop, so the next
								// Update leaves for gvgTop.
								if (_is_battle_going) {
									
												//	ゲーム終了判断
												goToGvgTop = false;
												
												_objectRoot.SetActive(true);
												// Started by its method name, so Unity's
												// StopCoroutine can also stop it by that name.
												StartCoroutine("doInStartTo");
									
								} else {
												
												goToGvgTop = true;
												_objectRoot.SetActive(false);
												
								}
				}
				
				public override void backTo(object[] args)
				{
								base.backTo(args);
								
								// Returning to this scene reruns the whole startTo path, so it
								// refreshes exactly like a first entry.
								startTo(args);
				}
				
				private IEnumerator doInStartTo()
				{
								//	AssetBundle切り替えTweenが停止してしまう場合があるので処理
			    iTween.Stop();

								// Waits one frame after stopping all tweens before it touches BGM
								// and scene state.
								yield return null;
								
								//	BGM再生
								if (sceneData["entry_info"]["rest_second_until_battle_end"].ToFloat() > 300f) {
												// More than 300 seconds left picks battle01 and
												// clears _isRest5min; otherwise battle01_01 plays
												// and the flag is set. For example, 301 s gives
												// battle01 and 300 s gives battle01_01.
												Singleton<SoundManager>.instance.playBGMWithCrossFade("BGM/battle01");
												_isRest5min = false;
								} else {
												Singleton<SoundManager>.instance.playBGMWithCrossFade("BGM/battle01_01");
												_isRest5min = true;
								}
								
								SoundManager.SoundVolume soundManagerVolume = Singleton<SoundManager>.instance.getVolume();
								_baseBgmVolume = soundManagerVolume.bgmVolume;
								
								_eResultDispType = eResultDispType.ResultStart;
								
								_isConnectHttp = false;
								_isConnectHttpBack = false;
								_isConnectingCommentWrite = false;
								
				_isReloadHistoryData = false;
								
								_isCleared		= true;
				
								_chimeSeChannel = -1;
								
								_retryCheckBattleEndCount = 0;
								
								bool isGvgBattleUserDataUpdate = false;

								//	ユーザー毎のゲーム履歴データ
								_gvgBattleUserData = GvgBattleUserData.Load();
								
								//	マッチングデータ読込
								var matchingId = sceneData["matching_id"].ToString();
								// A saved matching id that differs from the current one throws
								// away the saved user data and the battle data and clears
								// _doInitialize, so nothing from an earlier match carries over; it
								// also marks the new user data for saving.
								if (!_gvgBattleUserData.matching_id.Equals(matchingId)) {
												_gvgBattleUserData = new GvgBattleUserData();
												_gvgBattleUserData.matching_id = matchingId;
												
												data = null;
												data = new GvgBattleData();
												
												_doInitialize = false;
												
												isGvgBattleUserDataUpdate = true;
								}
								
								//	リソース
								_comboDict	= sceneData["combo_dict"];
								_commandDict	= sceneData["command_dict"];
								_performanceList	= sceneData["performance_list"];
								
								//	ゲーム情報データ
								data.setMyGuildInfo(sceneData["my_guild"]);
								data.setEnemyGuildInfo(sceneData["target_guild"]);
								data.setPlayerInfo(sceneData["gvg_player"]);
								
								// Command counts come from the same command_dict stored above.
								data.CommandManager.initCount(sceneData["command_dict"]);
								// Both member views share this data object, so this assignment
								// must come after data may have been replaced above.
								member.BattleData = data;
								changeMember.BattleData = data;
								
								//	Scene Reset
								resetScene();
				
								//	最新の履歴IDと返信用コメントIDの取得し、共通化
								_historyId = 0;
								
								// The comment id starts from the saved value and is replaced and
								// saved only when the server sends a positive comment_history_id.
								_commentId = _gvgBattleUserData.comment_id;
								
								int newestHistoryId = sceneData["latest_history_id"].ToInt();
								int newestCommentId = sceneData["comment_history_id"].ToInt();
								
								// A zero or negative latest_history_id leaves _historyId at 0.
								if (newestHistoryId > 0) {
												
												_historyId = newestHistoryId;
												//	ここはサーバーから返ってくるデータが0だとエラーなので保存対象にしません。
								}
								
								if (newestCommentId > 0) {
												
												_commentId = _gvgBattleUserData.comment_id = newestCommentId;
												isGvgBattleUserDataUpdate = true;
								}
								
								// Writes the user data only when the match was reset or the
								// comment id changed.
								if (isGvgBattleUserDataUpdate) {
												_gvgBattleUserData.Save();
								}
								
								//	ユーザーの英語圏対応
								SetTextFit("text_playerGuildName", data.MyGuildInfo.GuildName);
								
								SetTextFit("text_enemyGuildName", data.TargetGuildInfo.GuildName);
								
								SetPosition();
								
								_doneEnemyGuildPerformanceInfo = _doneMyGuildPerformanceInfo = false;
								
								//	スタートシーン開始
								GvgBattleSceneInit(true);
								
								// The clock is set after GvgBattleSceneInit and shown rounded;
								// 125.6 s displays as 126.
								_battleLeastSeconds = sceneData["entry_info"]["rest_second_until_battle_end"].ToFloat();
								SetLeastTime(Mathf.RoundToInt(_battleLeastSeconds));
								
								// The countdown and auto-reload turn on only here, after data and
								// UI are built, so Update starts from fresh values.
								_canBattleTimeCountDown = true;
								
								_fixedUpdatTime = _CHANGE_COMBO_TIME_DISP;
								
								_fixedReloadTime = _RELOAD_TIME;
								
								_canReload = true;

								_gvgBattleResultData = null;
								
								SetGuidBattlePoint(data.PlayerInfo.GuildBattlePoint, data.PlayerInfo.MaxGuildBattlePoint);
								
				// Clears any wipe state, stored response, callbacks and wait count left from a
				// previous visit.
				_wipeObject.SetActive(false);
								_wipeState = WIPE_STATE.NONE;
								_wipeResponse = null;
								_wipeCallback = null;
								_wipeIsCallback = null;
								_wipeResultWaitCnt = 0;
								
				}
				
				public override bool onSceneChange(Action continueFunc)
				{
								return base.onSceneChange(continueFunc);
				}
				
				public override void SetSceneData(HTTP.ResponseMessage response)
				{
								base.SetSceneData(response);
								
				}
				
				// Update.
				void Update()
				{
								if (goToGvgTop) {
												changeNextScene("gvgTop");
												return;
								}

								//	ワイプ UPDATE
								UpdateWipe();

								// After the battle ends, only the wipe keeps updating each frame.
								if (!_is_battle_going) {
												
												return;
								}
								
				// Every _CHANGE_COMBO_TIME_DISP seconds, flips _isComboRestTimeDisp and passes the
				// new value to setDisplayComboOrLeastTime.
				_fixedUpdatTime -= Time.deltaTime;
				if(_fixedUpdatTime < 0) {
					_fixedUpdatTime = _CHANGE_COMBO_TIME_DISP;
					_isComboRestTimeDisp = !_isComboRestTimeDisp;
					
					setDisplayComboOrLeastTime(_isComboRestTimeDisp);
				}
				
				// The reload timer fires once when it crosses zero: setting -1 stops further
				// counting until a response resets it, so a single reloadGvgBattleSceneAuto call
				// is made.
				if (_canReload) {
					if (_fixedReloadTime > 0) {
							_fixedReloadTime -= Time.deltaTime;
							
							if (_fixedReloadTime <= 0) {
								
									_fixedReloadTime = -1;
									
									UnityEngine.Debug.Log("> auto...");
									
									//	リロードフラグを立てる
									reloadGvgBattleSceneAuto();
							}
					}
				} else {
								_fixedReloadTime = _RELOAD_TIME;
				}
				
				//	終了ゲージ制御
				if(_canBattleTimeCountDown) {
					// When the clock runs out it is clamped to 0, one reload is forced if no wipe
					// is in progress so the server can report the end, and the countdown switches
					// off so this happens once.
					_battleLeastSeconds -= Time.deltaTime;
					if(_battleLeastSeconds < 0) {
						
						_battleLeastSeconds = 0;
							
							if (_wipeState == WIPE_STATE.NONE) {
									//	直前にリロードを呼ぶ
									_fixedReloadTime = -1;
									
									reloadGvgBattleSceneAuto();
							}
							
							_canBattleTimeCountDown = false;
						
						} else {
							
							// This branch runs only while the clock is positive, so the combo and
							// performance timers below freeze once it reaches zero; the
							// clear-parameter-up timer is clamped at 0.
							_restSecUntilClearParaUp -= Time.deltaTime;
							if(_restSecUntilClearParaUp < 0) {
								_restSecUntilClearParaUp = 0;
							}
							
							SetLeastTime(Mathf.RoundToInt(_battleLeastSeconds));
							
							setRestSecUntilClearParaUp();
							
							// Each cooldown is displayed before it is lowered, so its last shown
							// value can be 0; 0.4 s rounds to 0.
							if(_normalComboRestTime > 0) {
								
												LWF.Movie attackBtnLwfMovie = commandBtnLwf.lwfSearchMovieInstance("normalAttackBtnMC");

													setComboTime(attackBtnLwfMovie, Mathf.RoundToInt(_normalComboRestTime), "text_comboTime_normal");
												_normalComboRestTime -= Time.deltaTime;
											}
											if(_assistComboRestTime > 0) {
							
												LWF.Movie attackBtnLwfMovie = commandBtnLwf.lwfSearchMovieInstance("assistBtnMC");

													setComboTime(attackBtnLwfMovie, Mathf.RoundToInt(_assistComboRestTime), "text_comboTime_all");
												_assistComboRestTime -= Time.deltaTime;
											}
											if(_supportComboRestTime > 0) {
							
												LWF.Movie attackBtnLwfMovie = commandBtnLwf.lwfSearchMovieInstance("healBtnMC");

													setComboTime(attackBtnLwfMovie, Mathf.RoundToInt(_supportComboRestTime), "text_comboTime_heal");
												_supportComboRestTime -= Time.deltaTime;
											}
											
											// For a boot-attack performance only the done time is
											// shown. When it ends, the guild waits for a reload,
											// and meanwhile the text alternates between -1 and 0
											// on the parity of the rounded clock, so 120 gives -1
											// and 121 gives 0.
											if (data.TargetGuildInfo.IsPerformanceBootAttack)
											{
															if (_enemyGuildPerformanceDoneTime > 0) {
																			setPerformanceTimeText (false, Mathf.RoundToInt (_enemyGuildPerformanceDoneTime));
																			
																			_enemyGuildPerformancePreTime -= Time.deltaTime;
																			_enemyGuildPerformanceDoneTime -= Time.deltaTime;
																			if (_enemyGuildPerformanceDoneTime <= 0) {
																							_enemyGuildPerformanceDoneTime = 0;
																							//	ここからは、座標がリセットされるのを待ってからセットしますが、
																							//	BootPerformanceを解除するまで次のパフォーマンス起動しないでください。
																							data.TargetGuildInfo.IsWaitPerformanceBootAttackReload = true;
																			}
															} else if (data.TargetGuildInfo.IsWaitPerformanceBootAttackReload) {
															int nowSeconds = Mathf.RoundToInt (_battleLeastSeconds);
															
															if (nowSeconds % 2 == 0) {
																			setPerformanceTimeText (false, -1);
															} else {
																setPerformanceTimeText (false, 0);
															}
											}
								} else {
												// For a normal performance, the pre time is shown
												// first. When it runs out, the info text switches to
												// "left", the remaining done time is shown and the
												// start animation plays once. The done phase then
												// runs down to startPerformanceEndAnimation.
												if(_enemyGuildPerformancePreTime > 0) {
																setPerformanceTimeText (false, Mathf.RoundToInt (_enemyGuildPerformancePreTime));

																_enemyGuildPerformancePreTime -= Time.deltaTime;
																_enemyGuildPerformanceDoneTime -= Time.deltaTime;
																if (_enemyGuildPerformancePreTime <= 0) {
																				_enemyGuildPerformancePreTime = 0;
																				
																				if (!_doneEnemyGuildPerformanceInfo) {
																								_doneEnemyGuildPerformanceInfo = true;
																								
																								LWFParts _lwfParts = _enemyPerformanceInfoObject.GetComponent<LWFParts> ();
                        LWF.Movie infoSetLwf = _lwfParts.lwfSearchMovieInstance ("performanceInfoTxtMC");
                        infoSetLwf.GotoAndStop ("left");
                        
                        setPerformanceTimeText (false, Mathf.RoundToInt (_enemyGuildPerformanceDoneTime));
																				
																				startPerformanceInfoAnimation (data.TargetGuildInfo, true);
																				}
																}
												} else if (_enemyGuildPerformanceDoneTime > 0) {
																setPerformanceTimeText (false, Mathf.RoundToInt (_enemyGuildPerformanceDoneTime));

																_enemyGuildPerformanceDoneTime -= Time.deltaTime;
																if (_enemyGuildPerformanceDoneTime <= 0) {
																				startPerformanceEndAnimation(false);
																				_enemyGuildPerformanceDoneTime = 0;
																}
												}
												setPerformanceIcon();
								}
											
											// Same phases as the enemy block for the player's
											// guild. The "during" attention frame is shown at
											// start and hidden at the end, and then the
											// performance button comes back only if HP is above 0
											// and the saved data shows no performance done.
											if (data.MyGuildInfo.IsPerformanceBootAttack)
											{
															if (_myGuildPerformanceDoneTime > 0) {
																			setPerformanceTimeText (true, Mathf.RoundToInt (_myGuildPerformanceDoneTime));

																			_myGuildPerformancePreTime -= Time.deltaTime;
																			_myGuildPerformanceDoneTime -= Time.deltaTime;
																			if (_myGuildPerformanceDoneTime <= 0) {
																							_myGuildPerformanceDoneTime = 0;
																							//	ここからは、座標がリセットされるのを待ってからセットしますが、
																							//	BootPerformanceを解除するまで次のパフォーマンス起動しないでください。
																							data.MyGuildInfo.IsWaitPerformanceBootAttackReload = true;
																			}
															} else if (data.MyGuildInfo.IsWaitPerformanceBootAttackReload) {
															int nowSeconds = Mathf.RoundToInt (_battleLeastSeconds);
															
															if (nowSeconds % 2 == 0) {
																			setPerformanceTimeText (true, -1);
															} else {
																setPerformanceTimeText (true, 0);
															}
											}
								} else {
												if(_myGuildPerformancePreTime > 0) {
																setPerformanceTimeText (true, Mathf.RoundToInt (_myGuildPerformancePreTime));

																_myGuildPerformancePreTime -= Time.deltaTime;
																_myGuildPerformanceDoneTime -= Time.deltaTime;
																if (_myGuildPerformancePreTime <= 0) {
																				_myGuildPerformancePreTime = 0;
																				if (!_doneMyGuildPerformanceInfo) {
																					_doneMyGuildPerformanceInfo = true;
																				
																					LWFParts _lwfParts = _playerPerformanceInfoObject.GetComponent<LWFParts> ();
                        LWF.Movie infoSetLwf = _lwfParts.lwfSearchMovieInstance ("performanceInfoTxtMC");
                        infoSetLwf.GotoAndStop ("left");

                        setPerformanceTimeText (true, Mathf.RoundToInt (_myGuildPerformanceDoneTime));
																				
                        LWF.Movie performanceAttentionMovie = commandBtnLwf.lwfSearchMovieInstance ("attentionPerformanceMC");
                        performanceAttentionMovie.GotoAndStop ("during");
																		
																					startPerformanceInfoAnimation(data.MyGuildInfo, true);
																				}
																}
												} else if (_myGuildPerformanceDoneTime > 0){
																setPerformanceTimeText (true, Mathf.RoundToInt (_myGuildPerformanceDoneTime));

																_myGuildPerformanceDoneTime -= Time.deltaTime;
																if (_myGuildPerformanceDoneTime <= 0) {
																				_myGuildPerformanceDoneTime = 0;
																				startPerformanceEndAnimation(true);
																				
																				LWF.Movie performanceAttentionMovie = commandBtnLwf.lwfSearchMovieInstance ("attentionPerformanceMC");
                        								performanceAttentionMovie.SetVisible(false);

												setPerformanceBtnEnable(data.PlayerInfo.CurrentHp > 0 && !_gvgBattleUserData.done_performance);		//	パフォーマンス有効判断
																}
												}
											}
				}
				}
				}
				
				/// <summary>
				/// コマンド有効判断
				/// </summary>
				private void setPerformanceBtnEnable(bool isEnable) {
					// When enabled, the button goes to frame 1; otherwise it goes to the
					// deactivate label.
					if (isEnable) {
						commandBtnLwf.SetEnableButtonMC  ("specialSkillBtnMC", true, 1);
					} else {
						commandBtnLwf.SetEnableButtonMC  ("specialSkillBtnMC", false, _COMMAND_BTN_DEACTIVATE);
					}
				}
				
				/// <summary>
				/// Httpリクエストを送信する共通処理
				/// </summary>
				/// <param name="request">リクエストメッセージ</param>
				/// <param name="successCallback">成功時Action</param>
				/// <param name="failureCallback">失敗(エラー発生)時Action</param>
				private void sendHttpRequestMessage(HTTP.RequestMessage request, Action<HTTP.ResponseMessage> successCallback, Action<HTTP.ResponseMessage> failureCallback = null)
				{
								// Foreground request with the loading indicator and a wipe.
								sendHttpRequestMessageBase(request, LOADING_TYPE.LOADING, Color.clear, true, successCallback, failureCallback);
				}
				
				private void sendHttpRequestMessageNoWipe(HTTP.RequestMessage request, Action<HTTP.ResponseMessage> successCallback, Action<HTTP.ResponseMessage> failureCallback = null)
				{
								// Foreground request with the loading indicator but no wipe.
								sendHttpRequestMessageBase(request, LOADING_TYPE.LOADING, Color.clear, false, successCallback, failureCallback);
				}
				
				
				private void sendHttpRequestMessageBack(HTTP.RequestMessage request, Action<HTTP.ResponseMessage> successCallback, Action<HTTP.ResponseMessage> failureCallback = null)
				{
								// Background request with no loading indicator and no wipe; it
								// yields to any foreground request.
								sendHttpRequestMessageBase(request, LOADING_TYPE.NONE, Color.clear, false, successCallback, failureCallback);
				}
				
				
				private void sendHttpRequestMessageBase(HTTP.RequestMessage request, LOADING_TYPE loadingType, Color loadingBackgroundColor, bool wipe, Action<HTTP.ResponseMessage> successCallback, Action<HTTP.ResponseMessage> failureCallback = null)
				{
					// A pending background request is aborted, together with its wipe, when a
					// foreground request arrives; a second background request is simply dropped.
					if (_isConnectHttpBack) {
						if (loadingType == LOADING_TYPE.LOADING) {
							_isConnectHttpBack = false;
							AbortWipe();
						} else {
							return;
						}
					}
					
					// Only one foreground request at a time; no request during a wipe or after the
					// battle ends.
					if (_isConnectHttp) {
						UnityEngine.Debug.Log("> warning! sendHttpRequestMessage()...");
						return;
					}
					
					if (_wipeState != WIPE_STATE.NONE) {
						
						UnityEngine.Debug.Log("> warning! sendHttpRequestMessage()...");
						return;
					}

					if (!_is_battle_going) {
						UnityEngine.Debug.Log("> warning! sendHttpRequestMessage()...");
						return;
					}

					if (loadingType == LOADING_TYPE.LOADING) {
						_isConnectHttp = true;
					} else {
						_isConnectHttpBack = true;
					}
					
					// Reload is paused while the request is in flight, so Update cannot fire an
					// auto-reload that would be rejected here.
					StartWipe(wipe);
								_canReload = false;
								
								request.SetLoading(loadingType);
								request.SetLoadingBackColor(loadingBackgroundColor);
				request.Send(
					(HTTP.ResponseMessage response) => {
						
					
							// A background reply that arrives after a foreground request cancelled
							// it is ignored.
							if (loadingType != LOADING_TYPE.LOADING && !_isConnectHttpBack)
							{
								UnityEngine.Debug.Log("> back connect stop...");
								return;
							}
							if (!_is_battle_going) {
								return;
							}
							
							// Replies that arrive while the scene object is inactive are dropped.
							if (!gameObject.activeInHierarchy) {
								return;
							}
							
							// バトル状態.
							_is_battle_going = response.data["is_battle_going"].ToBoolean();
							
							if (_is_battle_going) {
								
								// Reload is re-armed only while the clock still runs, so it stays
								// off once the battle time has run out.
								if (_canBattleTimeCountDown) {
									_fixedReloadTime = _RELOAD_TIME;
									_canReload = true;
								}
								
								_isConnectHttp = false;
								_isConnectHttpBack = false;

								// New comments are added before successCallback runs, so the
								// callback sees them.
								AddNewComment( response.data["comment_list"].ToList());
								
								if (successCallback != null)
								{
									successCallback(response);
								}
							} else {
								// The server says the battle is over: timers stop, the clock shows
								// 0, popups close and the response is stored for the wipe.
								// CONNECT_WAIT moves straight to RESULT, APPEAR_WAIT and APPEAR
								// stay as they are, and any other state becomes APPEAR_WAIT.
								_canReload = false;
								_canBattleTimeCountDown = false;
								
								_battleLeastSeconds = -1;
								
								SetLeastTime (0);
								
								_isConnectHttp = false;
								_isConnectHttpBack = false;
								
												Singleton<PopupManager>.instance.hidePopup();
												
								SetWipeData(response, null, null);
												
												switch(_wipeState) {
													case GvgBattle.WIPE_STATE.APPEAR_WAIT:
														break;
													case GvgBattle.WIPE_STATE.APPEAR:
														break;
													case GvgBattle.WIPE_STATE.CONNECT_WAIT:
														_wipeState = WIPE_STATE.RESULT;
														break;
													default:
														_wipeState = WIPE_STATE.APPEAR_WAIT;
														break;
												}
												
							}
				}, (HTTP.ResponseMessage error) => {

					// On failure only the foreground flag is cleared, then the error goes to
					// failureCallback if one was given.
					UnityEngine.Debug.LogError("HttpRequestMessage Error");
					
					_isConnectHttp = false;
					
					if (failureCallback != null)
					{
						failureCallback(error);
					}
				});
				}
}

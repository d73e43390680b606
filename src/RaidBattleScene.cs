/*
 * Plays a raid boss battle as an animation built in advance, then runs the win, lose, retry and
 * purchase flow that follows it. startTo reads the battle result JSON and the routing arguments,
 * and RaidBattleInit turns that JSON into an ordered series of LWF chain groups on the
 * "raidBattle" parts: bonuses, cut-ins, skills, each turn's attacks, and the win or lose ending.
 * While the chain is built, the struct entries in playerDeck and bossDeck have their hp lowered
 * turn by turn, and each damage item carries the HP at that moment as callback arguments, so the
 * bars show the right values when the animation plays later. After playback, the win and lose
 * handlers show RaidBattleResult, send the quest data, or change scene. A lost quest battle
 * instead opens a popup flow whose current step is kept in showedPopupType, and retry requests and
 * purchases return to that flow through SendSuccess, SendFailed and the button handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
レイドバトル演出のクラス
 */

public class RaidBattleScene : SceneBase, UIReceiver
{
    /*
    ユーザーデータ受信クラス
     */
    MUser User = MUser.Get();

    /*
     レイドバトルの勝利時の次シーン情報
     */
    public string nextWinSceneName;

    /*
     レイドバトルの敗北時の次シーン情報
     */
    public string nextLoseSceneName;

    /*
     リザルト表示オブジェクト
     */
    public GameObject resultObj;

    /// <summary>
    /// Popups of the lost-quest flow; each is shown through PopupManager with this scene's
    /// gameObject, and RaidBattleInit writes the texts of the first LWFParts under each one.
    /// </summary>
    public PopupParts buyPopup;
    public PopupParts continuePopup;
    public PopupParts continueConfirmPopup;
    public PopupParts giveupPopup;
    /// <summary>
    /// Step of the lost-quest popup flow: 1 continue, 2 continue confirm, 3 buy, 4 give up. The
    /// button handlers check it to decide whether a tap applies; at the initial 0 only e_cancelBT
    /// acts.
    /// </summary>
    int showedPopupType;
    bool isWin;
    /// <summary>
    /// MovieChainer taken from args[3]; e_winBT plays its movies before leaving, then sets it to
    /// null or destroys its gameObject.
    /// </summary>
    MovieChainer mm;
    GetText popupText;
    /// <summary>
    /// Return flags from args[4] and args[5], reset to false on every startTo; after a win they
    /// choose between scenarioQuest, raidGoHelp and scenarioSelect, and after a loss they are
    /// handed on to raidPrepare.
    /// </summary>
    bool m_isBackScenarioQuest;
    bool m_isBackHelp;
    /// <summary>
    /// The whole battle JSON from startTo; kept for the result screen, for building raidPrepare
    /// arguments and as the next scene's argument.
    /// </summary>
    JSON.JsonParse resultData;
    /// <summary>
    /// Boss and player cards keyed by the integer form of the JSON keys. The animation builders
    /// lower hp while queueing damage, so once RaidBattleInit returns these hold the end-of-battle
    /// HP, not the starting values.
    /// </summary>
    Dictionary<int, BattleDeckData> bossDeck;
    Dictionary<int, BattleDeckData> playerDeck;
    /// <summary>
    /// Product picked by chargeSet; kept across the agreement popup so e_agreementBT can buy it
    /// after consent.
    /// </summary>
    PaymentProduct m_product;
    /// <summary>
    /// Cleared by the win and lose handlers so only the first valid tap is acted on; startTo and
    /// the retry callbacks set it again.
    /// </summary>
    private bool is_enable_touch = true;
    /// <summary>
    /// True while a retry request is in flight, so e_okBT ignores repeated taps until SendSuccess
    /// or SendFailed clears it.
    /// </summary>
    private bool is_sending_retry = false;
    /// <summary>
    /// Indexed by raidboss_state param_type; indexes 1 to 3 have labels and 0 gives an empty label.
    /// </summary>
    string[] zokuseiEffectLabel = new string[] { "", "blue", "red", "green" };
    /// <summary>
    /// Indexed by battle_data result_rank from 0 to 4; RaidBattleInit stops questResultBonusMC on
    /// the matching label.
    /// </summary>
    string[] questResultLabel = new string[] { "", "bad", "good", "great", "excellent" };

    /// <summary>
    /// レイドバトル参加時の初期化
    /// </summary>
    public override void Init()
    {
        // popupText is loaded once here and used for every popup text in this scene except the
        // error popup in SendFailed, which loads its own table.
        base.Init();
        
        // テキスト取得
        popupText = new GetText("ui_quest_battle_popup");
    }

    /// <summary>
    /// Argument layout: args[0] is the battle JSON, args[1] and args[2] the win and lose scene
    /// names, args[3] an optional MovieChainer, args[4] and args[5] the scenarioQuest and help
    /// return flags. With fewer than three entries the scene names and mm keep what they held
    /// before. With null args the bundled raidbattle.json resource is played. SendSuccess uses this
    /// to restart with {result, "quest", "quest"}, which sets mm to null.
    /// </summary>
    public override void startTo(object[] args)
    {
        // カウントダウンUIを初期化
        Singleton<SceneManager>.instance.resetRaidCountDownTime();
        Singleton<SceneManager>.instance.resetRaidComboCountdownTime();

        base.startTo(args);

        m_isBackScenarioQuest = false;
        m_isBackHelp = false;

        // 初期化関数呼び出し
        if (args != null)
        {
            // フリーバトルの引数追加
            if (args.Length >= 3)
            {
                // A null or empty name makes the matching button show the RaidBattleResult screen
                // instead of changing scene directly; the name quest selects the quest flows.
                nextWinSceneName = (String)args[1];
                nextLoseSceneName = (String)args[2];

                //ムービーが存在する場合は引数から取得し、存在しない場合はNULL
                if(args.Length >= 4)
                {
                    mm = (MovieChainer)args[3];
                }
                else
                {
                    mm = null;
                }
            }
            // The scene names must be set before this call, because RaidBattleInit reads
            // nextWinSceneName to decide whether to prepare the continue popups.
            RaidBattleInit((JSON.JsonParse)args[0]);

            // シナリオクエストからの起動の場合はフラグを立てる
            if (args.Length >= 5)
            {
                // Unboxing with (bool) throws unless args[4] holds a boxed bool; the same holds
                // for args[5].
                m_isBackScenarioQuest = (bool)args[4];
            }
            // ヴァンガードからの起動の場合はフラグを立てる
            if (args.Length >= 6)
            {
                m_isBackHelp = (bool)args[5];
            }
        }
        else
        {
            // 引数がない場合はリソースのデータを読み込む
            TextAsset textAsset = Resources.Load("raidbattle.json") as TextAsset;
            RaidBattleInit(new JSON.JsonParse(textAsset.text));
        }
        // Re-enables the win and lose buttons, which an earlier battle on this instance may have
        // disabled.
        is_enable_touch = true;
    }

    public override void backTo(object[] args)
    {
        base.backTo(args);
    }

    void OnDisable()
    {
        // is_enable_destroy comes from SceneBase; when it is set, disabling the scene also
        // destroys its gameObject.
        if (is_enable_destroy)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 戦闘演出の初期化
    /// </summary>
    /// <param name="data">データ</param>
    void RaidBattleInit(JSON.JsonParse data)
    {
        // Builds the entire battle animation at once: every AddChain group is queued here in order
        // on the raidBattle LWFParts, and only the callbacks attached to chain items run later,
        // during playback. The result object stays hidden until a win or lose button shows it.
        resultObj.SetActive(false);

        isWin = false;

        resultData = data;
        // The raidboss record is looked up by raidboss_id. A missing record or an empty background
        // falls back to the schoolroom image, and rare_background is used only when is_rare is set
        // and it is non-empty.
        JSON.JsonParse raidboss = MasterData.Get("raid.raidboss", data["raidboss_state"]["raidboss_id"].ToInt());
        if (raidboss == null || (raidboss != null && string.IsNullOrEmpty(raidboss["background"].ToString())))
        {
            // 背景セット
            Singleton<SceneManager>.instance.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.IMAGE);
        }
        else
        {
            if(data["raidboss_state"]["is_rare"].ToBoolean() && !string.IsNullOrEmpty(raidboss["rare_background"].ToString()))
            {
                // レア背景セット
                Singleton<SceneManager>.instance.setBackground(raidboss["rare_background"].ToString(), SceneManager.BackgroundType.IMAGE);
            }
            else
            {
                // 背景セット
                Singleton<SceneManager>.instance.setBackground(raidboss["background"].ToString(), SceneManager.BackgroundType.IMAGE);
            }
        }

        // ParamSE Setting
        LWFParts lwfParts_raidBattle = Singleton<LWFManager>.instance.GetLWFParts("raidBattle");

        //Reset SE.
        lwfParts_raidBattle.ClearSoundData();

        //Set SE.
        lwfParts_raidBattle.SetSE("cutInContainer", "battle_renkei", 3, false);
        // Together with the previous call, battle_renkei is registered on three frames of
        // cutInContainer; the sound list was emptied just before, so these entries replace any
        // from an earlier battle on the same parts rather than adding to them.
        lwfParts_raidBattle.SetSE("cutInContainer", "battle_renkei", 26, false);
        lwfParts_raidBattle.SetSE("cutInContainer", "battle_renkei", 53, false);
        lwfParts_raidBattle.SetSE("bossParamMC", "received", 3, false);
        lwfParts_raidBattle.SetSE("", "win", 11, false);
        lwfParts_raidBattle.SetSE("", "lose", 36, false);
        // The turn sound is tied to the animStart label, which is the label each player turn plays
        // on turnStarContainer.
        lwfParts_raidBattle.SetSE("turnStarContainer", "turn", "animStart", false);

        // チェイン初期化
        lwfParts_raidBattle.ClearChain();

        // コンテニューポップ設定
        if (!String.IsNullOrEmpty(nextWinSceneName) && nextWinSceneName == "quest" && data["battle_data"]["result"].ToString() != "win")
        {
            // ポップアップ文言設定(続ける確認)
            LWFParts popup = continuePopup.gameObject.GetComponentsInChildren<LWFParts>(true)[0];
            // Popup texts are prepared only when a lost battle will route into the quest continue
            // flow (win scene quest and result not win); text_haveNum stays empty until e_loseBT
            // or Update writes the current balance.
            popup.SetText("text_title", popupText["CONTINUE_POPUP_TITLE"].ToString());
            popup.SetText("text_comment", popupText["CONTINUE_POPUP_COMMENT"].ToString());
            popup.SetText("text_haveText", popupText["HAVE_SEISYUNISI"].ToString());
            popup.SetText("text_haveNum", "");

            // ポップアップ文言設定(続ける確定)
            popup = continueConfirmPopup.gameObject.GetComponentsInChildren<LWFParts>(true)[0];
            // The confirm popup's count is written later by e_continueBT, showing the balance
            // before and after one use.
            popup.SetText("text_title", popupText["CONTINUECONFIRM_POPUP_TITLE"].ToString());
            popup.SetText("text_comment", popupText["CONTINUECONFIRM_POPUP_COMMENT"].ToString());
            popup.SetText("text_haveText", popupText["HAVE_SEISYUNISI"].ToString());
            popup.SetText("text_haveNum", "");

            // ポップアップ文言設定(あきらめる)
            List<IEntityModel> itemList = Singleton<Quest.QuestManager>.instance.GetRestTimeRewardList();
            popup = giveupPopup.gameObject.GetComponentsInChildren<LWFParts>(true)[0];
            popup.SetText("text_title", popupText["CONTINUEGIVEUP_POPUP_TITLE"].ToString());
            popup.SetText("text_comment", popupText["CONTINUEGIVEUP_POPUP_COMMENT"].ToString());
            popup.SetText("text_expTxt", popupText["CONTINUEGIVEUP_POPUP_EXPTEXT"].ToString());
            // Experience and money come from QuestManager and are inserted through the Trans
            // placeholders exp and yen.
            popup.SetText("text_exp", popupText.Trans("CONTINUEGIVEUP_POPUP_EXP", new Hashtable { { "exp", Singleton<Quest.QuestManager>.instance.GetQuestExperience() } }));
            popup.SetText("text_yenTxt", popupText["CONTINUEGIVEUP_POPUP_YENTEXT"].ToString());
            popup.SetText("text_yen", popupText.Trans("CONTINUEGIVEUP_POPUP_YEN", new Hashtable { { "yen", Singleton<Quest.QuestManager>.instance.GetQuestMoney() } }));
            popup.SetText("text_other", popupText["CONTINUEGIVEUP_POPUP_OTHER"].ToString());
            // At most two reward thumbnails are shown: with two or more items only the first two
            // are used, and an empty slot gets the 1x1 transparent image so no stale thumbnail
            // remains.
            if (itemList.Count >= 2)
            {
                popup.SetTexture("itemImg", itemList[0].GetThumbnailPath(ImageSize.Small), popup.lwfSearchMovieInstance("itemMC1"));
                popup.SetTexture("itemImg", itemList[1].GetThumbnailPath(ImageSize.Small), popup.lwfSearchMovieInstance("itemMC2"));
            }
            else if(itemList.Count == 1)
            {
                popup.SetTexture("itemImg", itemList[0].GetThumbnailPath(ImageSize.Small), popup.lwfSearchMovieInstance("itemMC1"));
                popup.SetTexture("itemImg", "Images/1x1transparent", popup.lwfSearchMovieInstance("itemMC2"));
            }
            else
            {
                popup.SetTexture("itemImg", "Images/1x1transparent", popup.lwfSearchMovieInstance("itemMC1"));
                popup.SetTexture("itemImg", "Images/1x1transparent", popup.lwfSearchMovieInstance("itemMC2"));
            }
            // ポップアップ文言設定(購入)
            popup = buyPopup.gameObject.GetComponentsInChildren<LWFParts>(true)[0];
            // Only the buy popup title is set here; its stone image and product rows are filled
            // when it is opened.
            popup.SetText("text_title", popupText["CONTINUEBUY_POPUP_TITLE"].ToString());
        }

        // アニメセット
        lwfParts_raidBattle.Root().GotoAndPlay(1);
        lwfParts_raidBattle.lwfObject.lwf.ForceExec();
        // アニメ中にスキップボタンがあれば消す
        LWF.Movie skipButtonMC = lwfParts_raidBattle.lwfSearchMovieInstance("skipButtonMC");
        // skipButtonMC may be absent from the movie, so it is hidden only when found.
        if (skipButtonMC != null)
        {
            skipButtonMC.SetVisible(false);
        }
        
        // カードアニメ初期化
        playerDeck = new Dictionary<int, BattleDeckData>();
        // Each playerdeck_cards key is parsed as an int and must also exist in max_playerdeck,
        // before_playerdeck and after_playerdeck; hp starts at the before value. A key that does
        // not parse as an int throws here.
        foreach (var deck in data["battle_data"]["playerdeck_cards"].Items)
        {
            int index = int.Parse(deck.Key);
            BattleDeckData setData = new BattleDeckData(
                BattleSkillCommon.GetTargetPosition(index),
                data["battle_data"]["max_playerdeck"][deck.Key].ToInt(),
                data["battle_data"]["before_playerdeck"][deck.Key].ToInt(),
                data["battle_data"]["after_playerdeck"][deck.Key].ToInt(),
                deck.Value
                );
            playerDeck.Add(index, setData);
        }
        // Slots cardMC1 to cardMC9 are shown only for player keys 101 to 109 (100 plus the slot
        // number) and hidden otherwise. Each shown card's HP bar starts at full scale, whatever
        // its before value is. The sound effects are registered on every slot either way.
        for (int i = 1; i <= 9; i++)
        {
            lwfParts_raidBattle.SetSE("cardMC"+i, "boost2", 14, false);
            lwfParts_raidBattle.SetSE("cardMC"+i, "battle_up", 38, false);
            lwfParts_raidBattle.SetSE("cardMC"+i, "battle_down", 50, false);
            lwfParts_raidBattle.SetSE("cardMC"+i, "attack", 74, false);
            lwfParts_raidBattle.SetSE("cardMC"+i, "g_dash", 84, false);
            LWF.Movie cardMC = lwfParts_raidBattle.lwfSearchMovieInstance("cardMC"+i);
            int targetNo = 100 + i;
            if (playerDeck.ContainsKey(targetNo))
            {
                cardMC.GotoAndPlay(1);
                SetTexture("0_cardImg", playerDeck[targetNo].GetImagePath(ImageSize.Short), "raidBattle", cardMC);
                // HP設定
                LWF.Movie barMC = cardMC.SearchMovieInstance("playerBar", true);
                barMC.scaleX = 1.0f;
            }
            else
            {
                cardMC.SetVisible(false);
            }
        }
        // 吹き出し
        LWF.Movie balloonContainerMC = lwfParts_raidBattle.lwfSearchMovieInstance("balloonContainer");
        balloonContainerMC.GotoAndPlay(1);

        bossDeck = new Dictionary<int,BattleDeckData>();
        // ボスデッキ
        foreach (var deck in data["battle_data"]["bossdeck_cards"].Items)
        {
            // Boss entries are built the same way. Key 201 is the entry the code displays and
            // attacks, so the data must contain it or the dictionary indexer below throws
            // KeyNotFoundException.
            int index = int.Parse(deck.Key);
            BattleDeckData setData = new BattleDeckData(
                BattleSkillCommon.GetTargetPosition(index),
                data["battle_data"]["max_bossdeck"][deck.Key].ToInt(),
                data["battle_data"]["before_bossdeck"][deck.Key].ToInt(),
                data["battle_data"]["after_bossdeck"][deck.Key].ToInt(),
                deck.Value
                );
            bossDeck.Add(index, setData);
        }
        SetTexture("0_bossImg", bossDeck[201].GetImagePath(ImageSize.Medium), "raidBattle");
        // HP text and bar start at the before value; bossDamageAnimeEnd updates them as each hit
        // plays.
        SetText("text_bossHpDefault", bossDeck[201].hp + "/" + bossDeck[201].maxHp);
        SetText("text_bossName", bossDeck[201].charactor.Name);
        SetText("text_bossLevel", "Lv." + data["raidboss_state"]["level"].ToString());
        SetBar("bossBar", (long)bossDeck[201].hp, (long)bossDeck[201].maxHp);
        // The icon paths end in the boss character's bad_subject_id and in the raid boss
        // param_type.
        SetTexture("0_skillIcon", "Images/Subject/Large/" + bossDeck[201].charactor.Data["bad_subject_id"].ToInt(), "raidBattle");
        SetTexture("0_zokuseiIcon", "Images/ParamType/Large/" + data["raidboss_state"]["param_type"].ToInt(), "raidBattle");

        List<ChainData> chain_list = new List<ChainData>();
        // The opening announcement is the first chain group; every later group is queued after it.
        chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("announceStartMC"), "animStart"));
        lwfParts_raidBattle.AddChain(chain_list);

        // Skip points are placed between sections throughout this method; SkipChain in e_skipBT
        // and AllSkipChain in e_skipButtonBT act on the chain built this way.
        lwfParts_raidBattle.SetSkipPoint();

        // 戦闘開始時カード演出
        if (data["battle_data"].Contains("result_rank"))
        {
            // The rank banner plays as its own group. For ranks above 1 (good and better in
            // questResultLabel), every player card still above 0 hp then gets upEffect in one
            // further group. Example: result_rank 1 shows bad with no card effects.
            lwfParts_raidBattle.SetSkipPoint();
            chain_list = new List<ChainData>();

            LWF.Movie resultMC = lwfParts_raidBattle.lwfSearchMovieInstance("questResultBonusMC");
            resultMC.GotoAndStop(this.questResultLabel[data["battle_data"]["result_rank"].ToInt()]);
            chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("questResultBonusContainer"), "gakunenBonusAnimStart"));
            lwfParts_raidBattle.AddChain(chain_list);
            
            chain_list = new List<ChainData>();
            if (data["battle_data"]["result_rank"].ToInt() > 1)
            {
                foreach (var playerDeckData in playerDeck.Keys)
                {
                    BattleDeckData deck = playerDeck[playerDeckData];
                    if (deck.hp > 0)
                    {
                        int targetPosition = BattleSkillCommon.GetTargetPosition(playerDeckData);
                        chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("cardMC" + targetPosition), "upEffect"));
                    }
                }
                lwfParts_raidBattle.AddChain(chain_list);
            }
            lwfParts_raidBattle.SetSkipPoint();
        }
        
        // 背景属性ボーナス
        if (data["battle_data"]["is_param_type_bonus"].ToBoolean())
        {
            // Example: param_type 2 plays red on zokuseiEffectSetMC inside bossContainer and
            // zokuseiEffect2 on each listed living card.
            int zokuseiIndex = data["raidboss_state"]["param_type"].ToInt();
            lwfParts_raidBattle.SetSkipPoint();
            {
                chain_list = new List<ChainData>();
                LWF.Movie resultMC = lwfParts_raidBattle.lwfSearchMovieInstance("zokuseiBonusContainer");
                chain_list.Add(new ChainData(resultMC, "zokuseiBonusAnimStart"));
                lwfParts_raidBattle.AddChain(chain_list);

                chain_list = new List<ChainData>();
                // 属性エフェクト
                ChainData zokuseiAnimData = new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("bossContainer"), "zokusei");
                zokuseiAnimData.m_StartCallbackArgs = new object[] { zokuseiEffectLabel[zokuseiIndex] };
                // The label travels as a callback argument, so the inner movie switches only when
                // the bossContainer item starts playing, not while the chain is being built.
                zokuseiAnimData.m_StartCallback = delegate(LWF.Movie target, string playLabel, object[] args) {
                    LWF.Movie zokuseiSetMC = target.SearchMovieInstance( "zokuseiEffectSetMC", true);
                    zokuseiSetMC.GotoAndPlay((string)args[0]);
                };
                chain_list.Add(zokuseiAnimData);

                // パラメータ強化アニメ追加
                foreach (JSON.JsonParse indexData in data["battle_data"]["param_type_bonus_index_list"])
                {
                    int targetPosition = BattleSkillCommon.GetTargetPosition(indexData.ToInt());
                    // Each index in the bonus list must be a playerDeck key, or the indexer
                    // throws; cards at 0 hp get no effect.
                    BattleDeckData deck = playerDeck[indexData.ToInt()];
                    if (deck.hp > 0)
                    {
                        chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("cardMC" + targetPosition), "zokuseiEffect" + zokuseiIndex));
                    }
                }
                lwfParts_raidBattle.AddChain(chain_list);
            }
        }
        // 属性ボーナス
        if (data["battle_data"]["is_element_bonus"].ToBoolean())
        {
            // The element bonus uses the gakunenBonusContainer banner and upEffect, again only for
            // listed cards above 0 hp.
            lwfParts_raidBattle.SetSkipPoint();
            {
                chain_list = new List<ChainData>();
                LWF.Movie resultMC = lwfParts_raidBattle.lwfSearchMovieInstance("gakunenBonusContainer");
                chain_list.Add(new ChainData(resultMC, "gakunenBonusAnimStart"));
                lwfParts_raidBattle.AddChain(chain_list);
                chain_list = new List<ChainData>();

                // node上昇アニメ追加
                foreach (JSON.JsonParse indexData in data["battle_data"]["element_bonus_index_list"])
                {
                    int targetPosition = BattleSkillCommon.GetTargetPosition(indexData.ToInt());
                    BattleDeckData deck = playerDeck[indexData.ToInt()];
                    if (deck.hp > 0)
                    {
                        chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("cardMC" + targetPosition), "upEffect"));
                    }
                }
                lwfParts_raidBattle.AddChain(chain_list);
            }
        }
        // 得意科目ボーナス
        if (data["battle_data"]["is_good_subject_bonus"].ToBoolean())
        {
            int subjectId = bossDeck[201].Card.Charactor.Data["good_subject_id"].ToInt();
            // The good subject bonus plays the subject label on the boss in the same group as
            // subjectEffect on each listed living card.
            lwfParts_raidBattle.SetSkipPoint();
            {
                chain_list = new List<ChainData>();
                LWF.Movie resultMC = lwfParts_raidBattle.lwfSearchMovieInstance("subjectBonusContainer");
                chain_list.Add(new ChainData(resultMC, "subjectBonusAnimStart"));
                lwfParts_raidBattle.AddChain(chain_list);
                chain_list = new List<ChainData>();

                chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("bossContainer"), "subject"));

                // node上昇アニメ追加
                foreach (JSON.JsonParse indexData in data["battle_data"]["good_subject_bonus_index_list"])
                {
                    int targetPosition = BattleSkillCommon.GetTargetPosition(indexData.ToInt());
                    BattleDeckData deck = playerDeck[indexData.ToInt()];
                    if (deck.hp > 0)
                    {
                        chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("cardMC" + targetPosition), "subjectEffect"));
                    }
                }
                lwfParts_raidBattle.AddChain(chain_list);
            }
        }

        // A relation with targets produces one cut-in group that shows at most two characters,
        // followed by a skip point.
        if (data["relation"].Contains("target"))
        {
            RelationBonus relation = new RelationBonus(data["relation"]);
            int cutinCount = relation.targetList.Count;
            int targetCharaID = 0;
            int targetRare = 0;
            int targetIndex = 0;
            int targetCharaID2 = 0;
            int targetRare2 = 0;
            int targetIndex2 = 0;
            // Picks up to two different characters from targetList. For each one it keeps the
            // index of the card with the highest Rarity pk, and ties keep the earliest. A third
            // distinct character is ignored. Example: targets 101 (character 5, rarity 2), 102
            // (character 5, rarity 4), 103 (character 7, rarity 1) and 104 (character 9, rarity 3)
            // give 102 and 103.
            for (int i = 0; i < cutinCount; i++)
            {
                BattleDeckData deck = playerDeck[relation.targetList[i]];
                int charaID = deck.Card.Charactor.pk;

                // A character id of 0 marks a slot that has not been filled yet.
                if (targetCharaID != 0)
                {
                    if (targetCharaID == charaID)
                    {
                        if (targetRare < deck.Card.Rarity.pk)
                        {
                            targetRare = deck.Card.Rarity.pk;
                            targetIndex = relation.targetList[i];
                        }
                    }
                    else
                    {
                        if(targetCharaID2 != 0)
                        {
                            if (targetCharaID2 == charaID)
                            {
                                if (targetRare2 < deck.Card.Rarity.pk)
                                {
                                    targetRare2 = deck.Card.Rarity.pk;
                                    targetIndex2 = relation.targetList[i];
                                }
                            }
                        }
                        else
                        {
                            targetCharaID2 = charaID;
                            targetRare2 = deck.Card.Rarity.pk;
                            targetIndex2 = relation.targetList[i];
                        }
                    }
                }
                else
                {
                    targetCharaID = charaID;
                    targetRare = deck.Card.Rarity.pk;
                    targetIndex = relation.targetList[i];
                }
            }
            // One entry per matched character, so setCutinAnime plays "cutIn1" or "cutIn2".
            List<int> relationCutinCharaList = new List<int>();
            relationCutinCharaList.Add(targetIndex);
            if (targetCharaID2 != 0)
            {
                relationCutinCharaList.Add(targetIndex2);
            }
            // カットインアニメ追加
            setCutinAnime(lwfParts_raidBattle, "announceBoostStart", "text_boost", relation.name, relationCutinCharaList);
            lwfParts_raidBattle.SetSkipPoint();
        }

        // Only chain entries that have a target key are animated, and each one gets its own skip
        // point.
        if (data["chain_list"].ToArray().Length > 0)
        {
            foreach (JSON.JsonParse chain in data["chain_list"])
            {
                if (chain.Contains("target"))
                {
                    // 戦闘開始時スキル
                    setChainSkillAnime(lwfParts_raidBattle, chain);
                    lwfParts_raidBattle.SetSkipPoint();
                }
            }
        }
        // Every skill_list entry is passed on; setCardSkillAnime itself queues nothing for an
        // entry whose effects list is empty.
        if (data["skill_list"].ToArray().Length > 0)
        {
            // スキル
            foreach (JSON.JsonParse skill in data["skill_list"])
            {
                setCardSkillAnime(lwfParts_raidBattle, skill);
                lwfParts_raidBattle.SetSkipPoint();
            }
        }

        // Displayed turn number. It rises only after an enemy turn, so a player turn and the enemy
        // turn after it share one number. Example: turn_data player, enemy, player shows turn 1
        // and then turn 2.
        int testTurnID = 1;
        int turnCount = (data["turn_data"].Count + 1) / 2;
        foreach (JSON.JsonParse turn in data["turn_data"].ToArray()) // 戦闘ターン
        {
            lwfParts_raidBattle.SetSkipPoint();
            // An action_turn other than player or enemy adds only the skip point above.
            if (turn["action_turn"].ToString() == "player")
            {
                // ターン数
                int turnNum = testTurnID;
                chain_list = new List<ChainData>();
                ChainData turnData = new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("turnStarContainer"), "animStart");
                turnData.m_StartCallback = turnAnimeStart;
                // Both turn movies receive the same number, which turnAnimeStart draws when each
                // one starts.
                turnData.m_StartCallbackArgs = new object[]{ turnNum };
                chain_list.Add(turnData);
                turnData = new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("turnContainer"), "turnAnimStart");
                turnData.m_StartCallback = turnAnimeStart;
                turnData.m_StartCallbackArgs = new object[]{turnNum};
                chain_list.Add(turnData);
                lwfParts_raidBattle.AddChain(chain_list);

                // プレイヤー攻撃
                setPlayerAttcakAnime(lwfParts_raidBattle, turn["damage_list"]);
            }
            else if (turn["action_turn"].ToString() == "enemy")
            {
                lwfParts_raidBattle.SetSkipPoint();

                // ボス攻撃
                Dictionary<int, int> damage_list = new Dictionary<int, int>();
                // Enemy damage is read from the second element of the first damage_list entry, a
                // map from player key to damage. Keys missing from playerDeck, and cards already
                // at 0 hp from earlier turns, are left out.
                foreach (KeyValuePair<string, JSON.JsonParse> damageData in turn["damage_list"][0][1].Items)
                {
                    int index = int.Parse(damageData.Key);
                    if (playerDeck.ContainsKey(index))
                    {
                        if (playerDeck[index].hp > 0)
                        {
                            damage_list.Add(index, damageData.Value.ToInt());
                        }
                    }
                }
                setBossAttcakAnime(lwfParts_raidBattle, damage_list);
                chain_list = new List<ChainData>();
                // turnContainer's animEnd closes the turn after the boss attack groups.
                chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("turnContainer"), "animEnd"));
                lwfParts_raidBattle.AddChain(chain_list);

                testTurnID++;
            }
        }
        // ボス撃破時 or ヘルス切れ時
        SetText("text_charaname", bossDeck[201].charactor.Name);
        // Any result other than win is treated as a loss.
        if (data["battle_data"]["result"].ToString() == "win")
        {
            chain_list = new List<ChainData>();
            // 討伐成功
            chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("bossContainer"), "dead"));
            chain_list.Add(new ChainData(lwfParts_raidBattle.lwfObject.lwf.rootMovie, "win"));
            chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("balloonMC"), "winBalloon"));
            SetText("text_serif", bossDeck[201].charactor.Comments["win"].ToString());
            // A win uses the boss character's battle-win voice and win comment; a loss uses the
            // sad voice and lose comment.
            lwfParts_raidBattle.SetVoice("", bossDeck[201].charactor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_BATTLE_WIN), 30);
            lwfParts_raidBattle.AddChain(chain_list);
        }
        else
        {
            chain_list = new List<ChainData>();
            // 討伐失敗
            chain_list.Add(new ChainData(lwfParts_raidBattle.lwfObject.lwf.rootMovie, "lose"));
            chain_list.Add(new ChainData(lwfParts_raidBattle.lwfSearchMovieInstance("balloonMC"), "loseBalloon"));
            SetText("text_serif", bossDeck[201].charactor.Comments["lose"].ToString());
            lwfParts_raidBattle.SetVoice("", bossDeck[201].charactor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_SAD), 63);
            lwfParts_raidBattle.AddChain(chain_list);
        }
    }

    /// <summary>
    /// The cutIn label follows the list size (two indexes give cutIn2), and the start arguments are
    /// the Medium image paths in the same order, which cutInAnimeStart assigns to cutInMC1,
    /// cutInMC2. The cut-in and its announce box are queued as one group.
    /// </summary>
    void setCutinAnime(LWFParts lwfParts, string frame, string titleLabel, string title, List<int> cutinList)
    {
        // 枠内に背景付きテキスト
        List<ChainData> chain_list = new List<ChainData>();

        // カットイン演出
        ChainData cutInCharaData = new ChainData(lwfParts.lwfSearchMovieInstance("cutInContainer"), "cutIn" + cutinList.Count);
        cutInCharaData.m_StartCallback = cutInAnimeStart;
        cutInCharaData.m_StartCallbackArgs = new object[cutinList.Count];
        for (var i = 0; i < cutinList.Count; i++)
        {
            cutInCharaData.m_StartCallbackArgs[i] = playerDeck[cutinList[i]].GetImagePath(ImageSize.Medium);
        }
        chain_list.Add(cutInCharaData);

        setAnnounnceBoxAnime(lwfParts, chain_list, title);

        lwfParts.AddChain(chain_list);
    }
    /// <summary>
    /// Only appends to the caller's list and never calls AddChain, so the announce joins whatever
    /// group the caller queues next.
    /// </summary>
    void setAnnounnceBoxAnime(LWFParts lwfParts, List<ChainData> chain_list, string title)
    {
        // 枠内に背景付きテキスト
        ChainData textData = new ChainData(lwfParts.lwfSearchMovieInstance("announceBoxMC"), "announceStart");
        textData.m_StartCallback = annunnceBoxStart;
        textData.m_StartCallbackArgs = new object[2];
        textData.m_StartCallbackArgs[0] = "text_announce";
        textData.m_StartCallbackArgs[1] = title;

        chain_list.Add(textData);
    }
    void setAnnounnceCardSkillAnime(LWFParts lwfParts, List<ChainData> chain_list, string title, string effect)
    {
        // スキル発動 カードスキル
        List<ChainData> skillList = new List<ChainData>();

        // 枠内に背景付きテキスト
        ChainData textData = new ChainData(lwfParts.lwfSearchMovieInstance("announceBoxMC"), "announceSkillStart");
        textData.m_StartCallback = annunnceBoxStart;
        textData.m_StartCallbackArgs = new object[2];
        textData.m_StartCallbackArgs[0] = "text_announce";
        textData.m_StartCallbackArgs[1] = title;

        skillList.Add(textData);
        lwfParts.AddChain(skillList);
        skillList = new List<ChainData>();

        // 枠内に背景付きテキスト
        textData = new ChainData(lwfParts.lwfSearchMovieInstance("announceBoxMC"), "announceEffectStart");
        textData.m_StartCallback = annunnceBoxStart;
        textData.m_StartCallbackArgs = new object[2];
        textData.m_StartCallbackArgs[0] = "text_skillEffect";
        textData.m_StartCallbackArgs[1] = effect;

        skillList.Add(textData);
        lwfParts.AddChain(skillList);
    }
    /// <summary>
    /// Like setAnnounnceBoxAnime it only appends; the skill name is written into text_skillName
    /// when skillNameMC starts.
    /// </summary>
    void setSkillNameAnime(LWFParts lwfParts, List<ChainData> chain_list, string title)
    {
        // 枠内に背景付きテキスト
        ChainData textData = new ChainData(lwfParts.lwfSearchMovieInstance("skillNameMC"), "animStart");
        textData.m_StartCallback = annunnceBoxStart;
        textData.m_StartCallbackArgs = new object[2];
        textData.m_StartCallbackArgs[0] = "text_skillName";
        textData.m_StartCallbackArgs[1] = title;

        chain_list.Add(textData);
    }

    /// <summary>
    /// Each damage_list entry is [attacker key, {"201": damage}], and each attack queues one group
    /// with the card's attack and the boss damage. Boss hp is lowered as each group is built, and
    /// the value clamped at 0 is stored as the end callback argument. Example: hp 1000 with attacks
    /// of 300 and 800 gives end values 700 and 0, and the loop stops there, so later attacks in
    /// that turn are not queued.
    /// </summary>
    void setPlayerAttcakAnime(LWFParts lwfParts, JSON.JsonParse attackDataList)
    {
        foreach (JSON.JsonParse attackData in attackDataList)
        {
            int targePosition = BattleSkillCommon.GetTargetPosition(attackData[0].ToInt());
            int damage = attackData[1]["201"].ToInt();
            // カードアタック演出
            List<ChainData> chain_list = new List<ChainData>();
            chain_list.Add(new ChainData(lwfParts.lwfSearchMovieInstance("cardMC"+targePosition), "attack"));
            // BattleDeckData is a struct, so the entry is copied, changed and written back;
            // changing the copy alone would leave bossDeck unchanged.
            BattleDeckData damegedData = bossDeck[201];
            damegedData.hp -= damage;
            bossDeck[201] = damegedData;
            // ダメージ演出
            ChainData damageAnimeData = new ChainData(lwfParts.lwfSearchMovieInstance("bossParamMC"), "dmg");
            damageAnimeData.m_StartCallback = bossDamageAnimeStart;
            damageAnimeData.m_StartCallbackArgs = new object[] { damage };
            damageAnimeData.m_EndCallback = bossDamageAnimeEnd;
            damageAnimeData.m_EndCallbackArgs = new object[] { bossDeck[201].hp > 0 ? bossDeck[201].hp : 0 };
            chain_list.Add(damageAnimeData);
            lwfParts.AddChain(chain_list);
            lwfParts.SetSkipPoint();
            if (bossDeck[201].hp <= 0)
            {
                break;
            }
        }
    }
    /// <summary>
    /// ボス攻撃演出
    /// </summary>
    /// <param name="lwfParts">LWFParts.</param>
    /// <param name="damageList">Damage list.</param>
    void setBossAttcakAnime(LWFParts lwfParts, Dictionary<int, int> damageList)
    {
        // Queues the boss action, one group with damage on every hit card, a group of dead
        // animations only if some card reached 0, then actionEnd. Player hp is clamped at 0 and
        // written back, so later turns and skills leave that card out. Example: hp 50 of 200
        // taking 80 becomes 0, the end callback gets (200, 0) and the bar scales to 0.
        bool isDead = false;
        // ボスアタック
        List<ChainData> chain_list = new List<ChainData>();
        chain_list.Add(new ChainData(lwfParts.lwfSearchMovieInstance("bossContainer"), "action"));
        lwfParts.AddChain(chain_list);

        // ダメージ演出
        chain_list = new List<ChainData>();
        foreach (KeyValuePair<int, int> damageList2 in damageList)
        {
            int targePosition = BattleSkillCommon.GetTargetPosition(damageList2.Key);
            int damage = damageList2.Value;
            if (playerDeck[damageList2.Key].hp > 0)
            {
                BattleDeckData damagedData = playerDeck[damageList2.Key];
                damagedData.hp -= damage;
                if (damagedData.hp <= 0)
                {
                    damagedData.hp = 0;
                    isDead = true;
                }
                ChainData damageCardData = new ChainData(lwfParts.lwfSearchMovieInstance("cardMC" + targePosition), "damage");
                damageCardData.m_EndCallback = playerDamageAnimeEnd;
                damageCardData.m_EndCallbackArgs = new object[] { damagedData.maxHp, damagedData.hp };
                chain_list.Add(damageCardData);

                playerDeck[damageList2.Key] = damagedData;
            }
        }
        lwfParts.AddChain(chain_list);

        //死亡演出追加
        if (isDead)
        {
            chain_list = new List<ChainData>();
            // The cards at 0 hp found here are the ones this attack brought down, because
            // RaidBattleInit passes in only cards that were above 0.
            foreach (KeyValuePair<int, int> damageList2 in damageList)
            {
                int targePosition = BattleSkillCommon.GetTargetPosition(damageList2.Key);
                if (playerDeck[damageList2.Key].hp <= 0)
                {
                    chain_list.Add(new ChainData(lwfParts.lwfSearchMovieInstance("cardMC" + targePosition), "dead"));
                }
            }
            lwfParts.AddChain(chain_list);
        }

        // 受けたダメージ演出
        chain_list = new List<ChainData>();
        chain_list.Add(new ChainData(lwfParts.lwfSearchMovieInstance("bossContainer"), "actionEnd"));
        lwfParts.AddChain(chain_list);
    }

    /// <summary>
    /// The announce text plus useEffect on living targets form one group, and upEffect on the same
    /// living targets forms the next. An empty target list queues nothing.
    /// </summary>
    void setChainSkillAnime(LWFParts lwfParts, JSON.JsonParse chain_skill)
    {
        List<ChainData> chain_list = new List<ChainData>();
        if (chain_skill["target"].Count > 0)
        {
            // 枠内に背景付きテキスト
            setAnnounnceBoxAnime(lwfParts, chain_list, chain_skill["name"].ToString());

            // 使用
            foreach (JSON.JsonParse playerDeckData in chain_skill["target"].ToArray())
            {
                int targetPosition = BattleSkillCommon.GetTargetPosition(playerDeckData.ToInt());
                
                if (playerDeck[playerDeckData.ToInt()].hp > 0)
                {
                    chain_list.Add(new ChainData(lwfParts.lwfSearchMovieInstance("cardMC" + targetPosition), "useEffect"));
                }
            }
            lwfParts.AddChain(chain_list);
            chain_list = new List<ChainData>();
            // 効果
            foreach (JSON.JsonParse playerDeckData in chain_skill["target"].ToArray())
            {
                int targetPosition = BattleSkillCommon.GetTargetPosition(playerDeckData.ToInt());

                if (playerDeck[playerDeckData.ToInt()].hp > 0)
                {
                    chain_list.Add(new ChainData(lwfParts.lwfSearchMovieInstance("cardMC" + targetPosition), "upEffect"));
                }
            }
            lwfParts.AddChain(chain_list);
        }
    }
    /// <summary>
    /// Queues three groups: a cut-in of the first invocater with its skill text and name, useEffect
    /// on every invocater, then upEffect on the living targets of effects whose value is above 0.
    /// The skill text and name come from the first invocater's card skill, not from the JSON.
    /// </summary>
    void setCardSkillAnime(LWFParts lwfParts, JSON.JsonParse card_skill)
    {
        List<ChainData> chain_list = new List<ChainData>();

        if (card_skill["effects"].Count > 0)
        {
            // 使用
            // カットイン演出
            BattleDeckData cutInData = playerDeck[card_skill["invocater"][0].ToInt()];
            ChainData cutInCharaData = new ChainData(lwfParts.lwfSearchMovieInstance("cutInContainer"), "cutIn1");
            cutInCharaData.m_StartCallback = cutInAnimeStart;
            cutInCharaData.m_StartCallbackArgs = new object[] { cutInData.GetImagePath(ImageSize.Medium) };
            chain_list.Add(cutInCharaData);

            setAnnounnceBoxAnime(lwfParts, chain_list, cutInData.CardSkill.NSkillText);
            setSkillNameAnime(lwfParts, chain_list, cutInData.CardSkill.Name);

            lwfParts.AddChain(chain_list);
            chain_list = new List<ChainData>();

            foreach (JSON.JsonParse invocateData in card_skill["invocater"].ToArray())
            {
                int targetPosition = BattleSkillCommon.GetTargetPosition(invocateData.ToInt());
                chain_list.Add(new ChainData(lwfParts.lwfSearchMovieInstance("cardMC" + targetPosition), "useEffect"));
            }
            lwfParts.AddChain(chain_list);
            chain_list = new List<ChainData>();

            // 効果
            foreach (JSON.JsonParse effectData in card_skill["effects"])
            {
                if (effectData["value"].ToFloat() > 0)
                {
                    foreach (JSON.JsonParse targetData in effectData["target"].ToArray())
                    {
                        int targetPosition = BattleSkillCommon.GetTargetPosition(targetData.ToInt());
                        BattleDeckData cardData = playerDeck[targetData.ToInt()];
                        if (cardData.hp > 0)
                        {
                            chain_list.Add(new ChainData(lwfParts.lwfSearchMovieInstance("cardMC" + targetPosition), "upEffect"));
                        }
                    }
                }
            }
            lwfParts.AddChain(chain_list);
        }
    }

    /// <summary>
    /// Draws a two-digit turn number from the numN textures: turn 12 sets 0_num0 to num1 and 0_num1
    /// to num2, and below 10 the tens slot is transparent. Digits above the tens place are not
    /// drawn.
    /// </summary>
    void turnAnimeStart(LWF.Movie target, string playLabel, object[] args)
    {
        if (args != null)
        {
            int turn = (int)args[0];
            string targetPath = "LWF/raidBattle/num";
            string defaultPath = "Images/1x1transparent";
            int num1 = turn / 10 % 10; // 10の位
            int num2 = turn / 1 % 10; // 1の位
            SetTexture("0_num0", turn >= 10 ? targetPath + num1 : defaultPath, "raidBattle", target);
            SetTexture("0_num1", targetPath + num2, "raidBattle", target);
        }
    }
    /// <summary>
    /// args holds {text field name, text}. Writing it only when the item starts lets several queued
    /// announcements share text_announce, each showing its own title as it plays.
    /// </summary>
    void annunnceBoxStart(LWF.Movie target, string playLabel, object[] args)
    {
        if (args != null)
        {
            // テキストを設定
            string type = (string)args[0];
            string title = (string)args[1];
            SetText(type, title);
        }
    }
    /// <summary>
    /// The label tells how many image paths args holds: cutIn1 sets one image and cutIn2 two,
    /// matching the arguments built by setCutinAnime and setCardSkillAnime. Each image goes to
    /// 0_cardImgCutIn inside cutInMC1, cutInMC2 and so on.
    /// </summary>
    void cutInAnimeStart(LWF.Movie target, string playLabel, object[] args)
    {
        if (args != null)
        {
            if (playLabel == "cutIn1")
            {
                // カットイン画像を設定
                SetTexture("0_cardImgCutIn", (string)args[0], "raidBattle", target.SearchMovieInstance("cutInMC1", true));
            }
            else if (playLabel == "cutIn2")
            {
                // カットイン画像を設定
                SetTexture("0_cardImgCutIn", (string)args[0], "raidBattle", target.SearchMovieInstance("cutInMC1", true));
                SetTexture("0_cardImgCutIn", (string)args[1], "raidBattle", target.SearchMovieInstance("cutInMC2", true));
            }
            else if (playLabel == "cutIn3")
            {
                // カットイン画像を設定
                SetTexture("0_cardImgCutIn", (string)args[0], "raidBattle", target.SearchMovieInstance("cutInMC1", true));
                SetTexture("0_cardImgCutIn", (string)args[1], "raidBattle", target.SearchMovieInstance("cutInMC2", true));
                SetTexture("0_cardImgCutIn", (string)args[2], "raidBattle", target.SearchMovieInstance("cutInMC3", true));
            }
        }
    }
    /// <summary>
    /// Writes the damage into slots 0_numUp9 (ones) down to 0_numUp0, one digit per slot. d3 is the
    /// place value of the current slot, and a place above the leading digit gets the transparent
    /// image. Example: 345 fills slots 9, 8 and 7 with 5, 4 and 3 and blanks slots 6 to 0; a damage
    /// of 0 blanks every slot.
    /// </summary>
    void bossDamageAnimeStart(LWF.Movie target, string playLabel, object[] args)
    {
        if (args != null)
        {
            int damage = (int)args[0];

            // 動的表示
            int num = damage;
            int d3 = 1;
            string targetPath = "LWF/raidBattle/numUp";
            string defaultPath = "Images/1x1transparent";
            for (int i = 9; i >= 0; i--)
            {
                int setNum = num % 10;
                num = num / 10;
                SetTexture("0_numUp"+i, damage >= d3 ? targetPath + setNum : defaultPath, "raidBattle", target);
                d3 *= 10;
            }
        }
    }
    /// <summary>
    /// args[0] is the boss hp after this hit, already clamped at 0 by setPlayerAttcakAnime; maxHp
    /// is read from bossDeck, which the build step never changes.
    /// </summary>
    void bossDamageAnimeEnd(LWF.Movie target, string playLabel, object[] args)
    {
        if (args != null)
        {
            int current = (int)args[0];
            SetText("text_bossHpDefault", current + "/" + bossDeck[201].maxHp);
            SetBar("bossBar", (long)current, (long)bossDeck[201].maxHp);
        }
    }
    /// <summary>
    /// Scales the card's playerBar to current over max, e.g. 150 of 200 gives 0.75; the bar is left
    /// as it is if the movie has no playerBar.
    /// </summary>
    void playerDamageAnimeEnd(LWF.Movie target, string playLabel, object[] args)
    {
        if (args != null)
        {
            int maxHp = (int)args[0];
            int currentHp = (int)args[1];
            LWF.Movie barMC = target.SearchMovieInstance("playerBar", true);
            if (barMC != null)
            {
                barMC.scaleX = (float)currentHp / (float)maxHp;
            }
        }
    }
    
    /// <summary>
    /// Returns null, so this scene offers no separate delegate object.
    /// </summary>
    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    public void UIReceiverReset()
    {

    }

    /// <summary>
    /// スキップボタンアクション
    /// </summary>
    /// <param name="ev"></param>
    void e_skipBT(UIEvent ev)
    {
        // Like every handler here, it ignores events that are neither a single tap nor a long
        // press; it then skips within the chain built by RaidBattleInit.
        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;
        LWFParts lwfParts_raidBattle = Singleton<LWFManager>.instance.GetLWFParts("raidBattle");
        lwfParts_raidBattle.SkipChain();
    }
    /// <summary>
    /// 勝利時の画面遷移アクション
    /// </summary>
    /// <param name="ev"></param>
    void e_winBT(UIEvent ev)
    {
        // Routes a win. An empty nextWinSceneName shows RaidBattleResult and, when that finishes,
        // goes to scenarioQuest (IsSetData and the flag both set), raidGoHelp (help flag) or
        // scenarioSelect, in that order of priority. The name quest sends the quest data, and any
        // other name is opened with resultData.
        if (!is_enable_touch)
        {
            return;
        }

        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;
        // Touch is disabled only after the tap check passes, so other event types do not use up
        // the single allowed activation.
        is_enable_touch = false;

        if (string.IsNullOrEmpty(nextWinSceneName))
        {
            resultObj.SetActive(true);
            RaidBattleResult result = resultObj.GetComponent<RaidBattleResult>();
            result.StartAnim(resultData, () =>
            {
                // With a MovieChainer holding movies, its movies and story popup play first and
                // the scene change happens in the popup callback. With zero movies the scene
                // changes at once and the chainer's gameObject is destroyed.
                if (mm != null)
                {
                    if (mm.MovieListCount > 0)
                    {
                        mm.Play(() =>
                        {
                            mm.showStoryPopup(true, () =>
                            {
                                if (ScenarioQuestScene.IsSetData() && m_isBackScenarioQuest)
                                {
                                    Singleton<SceneManager>.instance.changeScene("scenarioQuest", new object[]{
                                        true}, false);
                                }
                                else if (m_isBackHelp)
                                {
                                    Singleton<SceneManager>.instance.changeScene("raidGoHelp", new object[]
                                    {
                                        false
                                    }, false, false);
                                }
                                else
                                {
                                    Singleton<SceneManager>.instance.changeScene("scenarioSelect", null, false);
                                }
                            });
                            // mm is set to null once Play's completion callback runs.
                            mm = null;
                        });
                    }
                    else
                    {
                        if (ScenarioQuestScene.IsSetData() && m_isBackScenarioQuest)
                        {
                            Singleton<SceneManager>.instance.changeScene("scenarioQuest", new object[]{
                                true}, false);
                        }
                        else if (m_isBackHelp)
                        {
                            Singleton<SceneManager>.instance.changeScene("raidGoHelp", new object[]
                            {
                                false
                            }, false, false);
                        }
                        else
                        {
                            Singleton<SceneManager>.instance.changeScene("scenarioSelect", null, false);
                        }

                        Destroy(mm.gameObject);
                    }
                }
                else
                {
                    if (ScenarioQuestScene.IsSetData() && m_isBackScenarioQuest)
                    {
                        Singleton<SceneManager>.instance.changeScene("scenarioQuest", new object[]{
                            true}, false);
                    }
                    else if (m_isBackHelp)
                    {
                        Singleton<SceneManager>.instance.changeScene("raidGoHelp", new object[]
                        {
                            false
                        }, false, false);
                    }
                    else
                    {
                        Singleton<SceneManager>.instance.changeScene("scenarioSelect", null, false);
                    }
                }

                result.EndAnim();
            });
        }
        else if (nextWinSceneName == "quest")
        {
            Singleton<Quest.QuestManager>.instance.SendQuestData();
        }
        else
        {
            Singleton<SceneManager>.instance.changeScene(nextWinSceneName, new object[] { resultData}, true);
        }
    }
    /// <summary>
    /// 敗北時の画面遷移アクション
    /// </summary>
    /// <param name="ev"></param>
    void e_loseBT(UIEvent ev)
    {
        // Routes a loss. An empty nextLoseSceneName returns to raidPrepare after the result
        // animation, carrying the boss state, encounter data and both return flags. The name quest
        // opens the continue popup at step 1 with the current balance, and any other name is
        // opened with resultData.
        if (!is_enable_touch)
        {
            return;
        }
        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;
        is_enable_touch = false;

        if (string.IsNullOrEmpty(nextLoseSceneName))
        {
            resultObj.SetActive(true);
            RaidBattleResult result = resultObj.GetComponent<RaidBattleResult>();
            result.StartAnim(resultData, () =>
            {
                RaidPrepareScene.ARGS setData = new RaidPrepareScene.ARGS();
                setData.data = resultData["raidboss_state"];
                setData.isMyEncount = resultData["is_myencount"].ToBoolean();
                setData.encountList = resultData["encount_list"];
                setData.isBackScenarioQuest = m_isBackScenarioQuest;
                setData.isBackHelp = m_isBackHelp;
                setData.isSelectDeckPopup = false;
                Singleton<SceneManager>.instance.changeScene("raidPrepare", new object[] { setData }, true, false);
                result.EndAnim();
            });
        }
        else if (nextLoseSceneName == "quest")
        {
            Singleton<PopupManager>.instance.show(continuePopup, gameObject);
            // ポップアップ文言設定，所持数更新
            LWFParts popup = continuePopup.gameObject.GetComponentsInChildren<LWFParts>(true)[0];
            // The balance is read from the user's wallet when the popup opens; Update rewrites it
            // later if the user data changes.
            popup.SetText("text_haveNum", popupText.Trans("NUM_SEISYUNISI", new Hashtable { { "count", User.Data["wallet"]["balance"].ToInt() } }));
            showedPopupType = 1;
        }
        else
        {
            Singleton<SceneManager>.instance.changeScene(nextLoseSceneName, new object[] { resultData }, true);
        }
    }
    /// <summary>
    /// リトライ成功時の処理
    /// </summary>
    /// <param name="response">Response.</param>
    private void SendSuccess(HTTP.ResponseMessage response)
    {
        // Both flags are released first so either branch leaves the buttons usable. On success
        // raidBattle starts again with the new result and quest for both routes, so another loss
        // leads back to the continue popup; otherwise the continue popup is shown again.
        is_enable_touch = true;
        is_sending_retry = false;
        // レスポンスが成功していればバトル演出を再生
        if (response.data["is_succeeded"].ToBoolean())
        {
            Singleton<SceneManager>.instance.changeScene("raidBattle", new object[] { response.data["result"]["result"], "quest", "quest" }, true);
            Singleton<PopupManager>.instance.hidePopup();
        }
        else
        {
            // リトライのお手伝いポップに戻る
            Singleton<PopupManager>.instance.show(continuePopup, gameObject);
            showedPopupType = 1;
        }
    }
    /// <summary>
    /// リトライ失敗時の処理
    /// </summary>
    /// <param name="response">Response.</param>
    private void SendFailed(HTTP.ResponseMessage response)
    {
        is_enable_touch = true;
        is_sending_retry = false;
        // A separate error text table is used here, and this local popupText hides the field
        // within this method.
        GetText popupText = new GetText("ui_quest_send_error");
        Singleton<PopupManager>.instance.showPopup(popupText["MESSAGE"].ToString(),
                                                   popupText["TITLE"].ToString(),
                                                   Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, "", (name, popup) =>
                                                   {
                                                       // 再送
                                                       var message = HTTP.RequestManager.API.post("/api/quest/boss/retry/");
                                                       // The resend uses the same quest id, type and deck
                                                       // as e_okBT and the same callbacks, so each repeated
                                                       // failure returns here.
                                                       message.SetData("quest_id", Singleton<Quest.QuestManager>.instance.GetQuestID());
                                                       message.SetData("quest_type", Singleton<Quest.QuestManager>.instance.GetQuestType());
                                                       message.SetData("deck_name", Singleton<Quest.QuestManager>.instance.GetCurrentDeck().Type);
                                                       is_sending_retry = true;
                                                       message.Send(SendSuccess, SendFailed);

                                                       // ポップアップを閉じる
                                                       popup.hide();
                                                   },
                                                  (name, popup) =>
                                                   {
                                                       //　クエスト選択へ遷移
                                                       Singleton<SceneManager>.instance.changeScene("questSelect", null);
                                                       popup.hide();
                                                   }
                                                  );
    }
    /// <summary>
    /// 続行アクション
    /// </summary>
    /// <param name="ev"></param>
    void e_continueBT(UIEvent ev)
    {
        // 引き止めポップアップ
        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;
        // Acts only from the continue popup (step 1). With a balance above 0 it opens the confirm
        // popup (step 2) showing before and after one use, e.g. 3 then 2. Otherwise it opens the
        // buy popup (step 3), first waiting for product data if PaymentProductManager is still
        // loading. The continue popup is hidden in both cases.
        if (showedPopupType == 1)
        {
            Singleton<LWFManager>.instance.SetPushedButton();

            // 所持数が0より多ければ続行確定ポップ
            if (User.Data["wallet"]["balance"].ToInt() > 0)
            {
                // ポップアップ文言設定，所持数更新
                Singleton<PopupManager>.instance.show(continueConfirmPopup, gameObject);
                showedPopupType = 2;
                LWFParts popup = continueConfirmPopup.gameObject.GetComponentsInChildren<LWFParts>(true)[0];
                int count = User.Data["wallet"]["balance"].ToInt();
                popup.SetText("text_haveNum", popupText.Trans("USE_SEISYUNISI", new Hashtable { { "defore", count }, { "after", count - 1 } }));
            }
            else
            {
                PaymentProductManager.CreateProductData();
                // 課金情報を取得してない場合はネットワークから取得しに行く。おわったらPopupを表示。
                if (PaymentProductManager.is_wait)
                {
                    Singleton<LoadingManager>.instance.StartLoading(LOADING_TYPE.LOADING);
                    // The coroutine opens the buy popup once product data is ready, so it is not
                    // opened on this path.
                    StartCoroutine("WaitPaymentProductManagerInit");
                }
                else
                {
                    Singleton<PopupManager>.instance.show(buyPopup, gameObject);
                    // 購入ポップの石の画像を設定
                    LWFParts popup = buyPopup.gameObject.GetComponentsInChildren<LWFParts>(true)[0];
                    popup.SetTexture("stoneImg", "Images/Item/Large/3");
                    processPaymentOfItem(popup);
                }
                // Step 3 is set at once, even while the buy popup is still waiting on product
                // data.
                showedPopupType = 3;
            }
            // リトライのお手伝いポップを閉じる
            Singleton<PopupManager>.instance.hide(continuePopup);
        }
    }

    /// <summary>
    /// Checks is_wait once per frame; when it clears, removes the loading indicator and opens the
    /// buy popup with the same setup as the direct path in e_continueBT.
    /// </summary>
    IEnumerator WaitPaymentProductManagerInit()
    {
        while (PaymentProductManager.is_wait)
        {
            yield return null;
        }

        Singleton<LoadingManager>.instance.RemoveLoading();
        // 課金情報を表示
        Singleton<PopupManager>.instance.show(buyPopup, gameObject);
        // 購入ポップの石の画像を設定
        LWFParts popup = buyPopup.gameObject.GetComponentsInChildren<LWFParts>(true)[0];
        popup.SetTexture("stoneImg", "Images/Item/Large/3");
        processPaymentOfItem(popup);
    }

    /// <summary>
    /// 課金商品を表示
    /// </summary>
    /// <param name="newpopup">Newpopup.</param>
    private void processPaymentOfItem(LWFParts newpopup)
    {
        // 課金商品を取得し，ポップへ設定
        int count = 1;
        // Products fill charge1MC, charge2MC and so on in list order, and a null product list
        // fills nothing. e_charge1BT to e_charge6BT use the same order, as indexes 0 to 5.
        foreach (PaymentProduct product in PaymentProductManager.products ?? new List<PaymentProduct>())
        {
            LWF.Movie mc = newpopup.lwfSearchMovieInstance("charge" + count.ToString() + "MC");
            newpopup.SetTextFit(mc, "text_chargeNum", product.Title);
            newpopup.SetTextFit(mc, "text_price", product.Price);
            count++;
        }
    }

    /// <summary>
    /// あきらめるボタンアクション
    /// </summary>
    /// <param name="ev"></param>
    void e_giveupBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;

        // From the continue popup it switches to the give-up popup (step 4); a second tap at step
        // 4 confirms and goes to userHome. Other steps ignore it.
        if (showedPopupType == 1)
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            Singleton<PopupManager>.instance.show(giveupPopup, gameObject);
            Singleton<PopupManager>.instance.hide(continuePopup);
            showedPopupType = 4;
        }
        else if (showedPopupType == 4)
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            // トップ画面に遷移
            Singleton<SceneManager>.instance.changeScene("userHome", null, true);
            Singleton<PopupManager>.instance.hide(giveupPopup);
        }
    }
    /// <summary>
    /// キャンセルボタンアクション
    /// </summary>
    /// <param name="ev"></param>
    void e_cancelBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;

        // 引き止めポップが閉じられていた（かつキャンセルを引き止めじゃない時）場合閉じる処理，引き止めポップが閉じている場合開く
        if (showedPopupType != 1)
        {
            // Any step other than 1 returns to the continue popup, including step 0 before that
            // popup was ever shown.
            Singleton<LWFManager>.instance.SetPushedButton();
            Singleton<PopupManager>.instance.show(continuePopup, gameObject);
            showedPopupType = 1;
        }
    }
    /// <summary>
    /// OKボタンアクション(続行確定ポップ)
    /// </summary>
    /// <param name="ev"></param>
    void e_okBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;

        // is_sending_retry blocks a second request until SendSuccess or SendFailed runs, and the
        // win and lose buttons also stay disabled until then.
        if (is_sending_retry)
            return;
        is_sending_retry = true;

        Singleton<LWFManager>.instance.SetPushedButton();
        is_enable_touch = false;
        // The retry request carries the current quest id, quest type and deck type from
        // QuestManager.
        var message = HTTP.RequestManager.API.post("/api/quest/boss/retry/");
        message.SetData("quest_id", Singleton<Quest.QuestManager>.instance.GetQuestID());
        message.SetData("quest_type", Singleton<Quest.QuestManager>.instance.GetQuestType());
        message.SetData("deck_name", Singleton<Quest.QuestManager>.instance.GetCurrentDeck().Type);
        message.Send(SendSuccess, SendFailed);
    }

    /// <summary>
    /// 購入ボタンを押した時の処理(一個目)
    /// </summary>
    /// <param name="ev">Ev.</param>
    void e_charge1BT(UIEvent ev)
    {
        chargeSet(ev, 0);
    }

    /// <summary>
    /// 購入ボタンを押した時の処理(二個目)
    /// </summary>
    /// <param name="ev">Ev.</param>
    void e_charge2BT(UIEvent ev)
    {
        chargeSet(ev, 1);
    }

    /// <summary>
    /// 購入ボタンを押した時の処理(三個目)
    /// </summary>
    /// <param name="ev">Ev.</param>
    void e_charge3BT(UIEvent ev)
    {
        chargeSet(ev, 2);
    }
    /// <summary>
    /// 購入ボタンを押した時の処理(四個目)
    /// </summary>
    /// <param name="ev">Ev.</param>
    void e_charge4BT(UIEvent ev)
    {
        chargeSet(ev, 3);
    }
    /// <summary>
    /// 購入ボタンを押した時の処理(五個目)
    /// </summary>
    /// <param name="ev">Ev.</param>
    void e_charge5BT(UIEvent ev)
    {
        chargeSet(ev, 4);
    }
    /// <summary>
    /// 購入ボタンを押した時の処理(六個目)
    /// </summary>
    /// <param name="ev">Ev.</param>
    void e_charge6BT(UIEvent ev)
    {
        chargeSet(ev, 5);
    }
    /// <summary>
    /// 各商品ボタンアクション
    /// </summary>
    /// <param name="ev">イベント.</param>
    /// <param name="productNo">商品番号.</param>
    void chargeSet(UIEvent ev, int productNo)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;

        Singleton<LWFManager>.instance.SetPushedButton();
        // A missing product list or an out-of-range number is ignored, so buttons beyond the
        // product count do nothing.
        if (PaymentProductManager.products == null || productNo >= PaymentProductManager.products.Count) { return; }
        m_product = PaymentProductManager.products[productNo];
        exexutePayment();
    }
    /// <summary>
    /// 課金購入処理
    /// </summary>
    private void exexutePayment()
    {
        // The agreement counts as given when shop_agree exists in the saved user data, whatever
        // its value. Without it, a product whose PriceInt is 3000 or more opens the agreement
        // popup and m_product waits for e_agreementBT. Otherwise the purchase starts and the flow
        // returns to the continue popup. The buy popup is hidden on both paths.
        var userData = GlobalObject.Config.userData;
        bool shopAgree = false;
        if (userData.ContainsKey("shop_agree"))
        {
            shopAgree = true;
        }

        if (!shopAgree && m_product.PriceInt >= 3000)
        {
            List<string> texts = new List<string>();

            JSON.JsonParse jp = MasterData.GetAll("shop.agreement_message");
            // The agreement text is a single string from master data, shown in the scroll area as
            // one item.
            texts.Add(jp["MESSAGE"]["text"].ToString());
            
            PopupParts popup = Singleton<PopupManager>.instance.show("Popup.StartStartPopUp_LFirst_RaidBattle", gameObject);
            ScrollParts scroll = ScrollParts.setScroll<string>("ScrollAreaFirst_shop_RaidBattle", texts, (item, uiParts) =>
            {
                var text = (uiParts as TextParts);
                text.setText(item, 24, new Rect(-435f, 0f, 865f, 0f), 1f);
            });
            scroll.resetScrollSize();
        }
        else
        {
            // 課金処理呼び出し
            Singleton<PaymentManager>.instance.purchaseProduct(m_product.ProductId);
            // リトライのお手伝いポップに戻る
            Singleton<PopupManager>.instance.show(continuePopup, gameObject);
            showedPopupType = 1;
        }

        // 課金ポップを閉じる
        Singleton<PopupManager>.instance.hide(buyPopup);
    }

    /// <summary>
    /// 課金同意しない
    /// </summary>
    /// <param name="ev"></param>
    void e_notAgreementBT(UIEvent ev)
    {
        // Declining closes the agreement popup without buying and returns to the continue popup at
        // step 1.
        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;
        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<PopupManager>.instance.hide("Popup.StartStartPopUp_LFirst_RaidBattle");
        // リトライのお手伝いポップに戻る
        Singleton<PopupManager>.instance.show(continuePopup, gameObject);
        showedPopupType = 1;
    }
    /// <summary>
    /// 課金同意する
    /// </summary>
    /// <param name="ev"></param>
    void e_agreementBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;
        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<PopupManager>.instance.hide("Popup.StartStartPopUp_LFirst_RaidBattle");
        var userData = GlobalObject.Config.userData;
        // Storing shop_agree and saving the config makes exexutePayment skip the agreement on
        // later purchases.
        userData["shop_agree"] = "true";
        GlobalObject.Config.Save();
        // 課金処理呼び出し
        Singleton<PaymentManager>.instance.purchaseProduct(m_product.ProductId);
        // リトライのお手伝いポップに戻る
        Singleton<PopupManager>.instance.show(continuePopup, gameObject);
        showedPopupType = 1;
    }

    /// <summary>
    /// 全体スキップ
    /// </summary>
    /// <param name="ev"></param>
    void e_skipButtonBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
            return;
        LWFParts lwfParts_raidBattle = Singleton<LWFManager>.instance.GetLWFParts("raidBattle");
        // Uses AllSkipChain where e_skipBT uses SkipChain.
        lwfParts_raidBattle.AllSkipChain();
    }

    /// <summary>
    /// Runs every frame; whenever User reports a change, the continue popup's balance text is
    /// rewritten, so a balance that changes while the popups are open is shown there.
    /// </summary>
    void Update()
    {
        // ポップアップの表示中にユーザー情報が更新されたら更新する
        if (User.IsModified())
        {
            LWFParts popup = continuePopup.gameObject.GetComponentsInChildren<LWFParts>(true)[0];
            popup.SetText("text_haveNum", popupText.Trans("NUM_SEISYUNISI", new Hashtable { { "count", User.Data["wallet"]["balance"].ToInt() } }));
        }
    }

    /// <summary>
    /// バトル用デッキデータ
    /// </summary>
    private struct BattleDeckData
    {
        /// <summary>
        /// A value type, so a change to hp made through a copy takes effect only when the copy is
        /// stored back into its dictionary. position holds the GetTargetPosition result for the
        /// key, and hp starts at the before value and is lowered while the battle is built.
        /// </summary>
        public int position;
        public MCard card;
        public int rank_id;
        public int maxHp;
        public int hp;
        public int endHp;

        /// <summary>
        /// card comes from MCard.Get with the entry's card_id, and rank_id selects the image
        /// variant in GetImagePath.
        /// </summary>
        public BattleDeckData(int index, int max, int now, int end, JSON.JsonParse data)
        {
            position = index;
            maxHp = max;
            hp = now;
            endHp = end;
            card = MCard.Get(data["card_id"].ToInt());
            rank_id = data["rank_id"].ToInt();
        }

        /// <summary>
        /// The boss name, comments, voices and subject ids used by the scene are all read through
        /// this property.
        /// </summary>
        public MCharactor charactor
        {
            get { return card.Charactor; }
        }

        public MCard Card
        {
            get { return card; }
        }

        public string GetImagePath(ImageSize size)
        {
            return card.GetImagePathNF(size, rank_id);
        }

        public MCard.MCardSkill CardSkill
        {
            get { return card.Skill; }
        }
    }
}

/*
 * Fills one LWF command list entry. SetItem takes a command's JSON and picks the skill master
 * table by command type. It shows the skill name and level and the AP cost, which is reduced and
 * tagged red while a matching guild performance is running. It then chooses the commandMC frame
 * for a specialty, attribute or plain command, shows the remaining use count, and sets the button
 * frame. SetPerformanceItem fills the entry for a player guild skill with its description and time
 * strings instead, and SetVisibleInfomation switches between the main and info frames. BattleData
 * must be assigned before SetItem, because the cost and target checks read both guild infos.
 */
using System.Collections.Generic;

using JSON;

using UnityEngine;

/// <summary>GVGバトルシーン_行動アイテムパーツ</summary>
public class GvgBattleCommandItem : MonoBehaviour
{
    private const string typeImageDir = "Images/ParamType/Medium/";

    public LWFParts _lwfParts;
    public JsonParse commandData;
    public JsonParse performanceData;

    /// <summary>プロパティ</summary>
    public GvgBattleData BattleData { private get; set; }

    /// <summary>設定</summary>
    /// <param name="data">各行動アイテムのデータ</param>
    /// <param name="count">行動回数</param>
    /// <param name="currentGbp">現在のGBP</param>
    public void SetItem(JsonParse data, int count, int currentGbp, GvgPlayerInfo playerInfo, string frameName)
    {
        GetText text = new GetText("ui_gvg_battle");

        this.commandData = data;

        LWF.Movie actionListMC = _lwfParts.lwfSearchMovieInstance("actionListMC");
        actionListMC.GotoAndStop(1);
        // ForceExec follows frame changes throughout, so the newly shown frame is applied before
        // its child movies are searched or its fields are filled.
        _lwfParts.ForceExec();

        // スキルIDからマスタ取得
        JsonParse masterList = null;
        int command_id = data["command"].ToInt();
        switch ((GvgBattle.CommandType)command_id)
        {
            // 攻撃行動の場合
            case GvgBattle.CommandType.FrontNormal:
            case GvgBattle.CommandType.FrontAll:
            case GvgBattle.CommandType.FrontHeal:
                // The three front command types read forwardskill, the three back types read
                // backskill, and every other value, including unknown ones, reads specialtyskill.
                masterList = MasterData.GetAll("cardskill.forwardskill");
                break;
            // 支援行動の場合
            case GvgBattle.CommandType.BackNormal:
            case GvgBattle.CommandType.BackCheer:
            case GvgBattle.CommandType.BackHeal:
                masterList = MasterData.GetAll("cardskill.backskill");
                break;
            // 特殊行動の場合
            default:
                masterList = MasterData.GetAll("cardskill.specialtyskill");
                break;
        }

        // The skill is looked up by skill_id as an integer index. The same lookup is repeated
        // later for no_limit and text.
        JsonParse skillData = masterList[data["skill_id"].ToInt()];

        string attribute = skillData["attribute"].ToString();

        // 0:初期値 1:理知, 2:武闘, 3:魅力
        int attributeType = skillData["attribute_type"].ToInt();

        //スキル名
        _lwfParts.SetTextFitLineCount("text_title", 2, skillData["name"].ToString());

        //スキルレベル
        _lwfParts.SetTextFit("text_lv", data["skill_level"].ToString());

        // スキルオーナーの属性と場所が合っていて、開始前の場合、GA効果で下げる
        int consumePoint = skillData["consume_point"].ToInt();
        string consumePointStr = consumePoint.ToString();
        if (checkPerformanceLossAP(attribute))
        {
            // PerformanceEffectValue is read in ten-thousandths. For example, a cost of 30 with a
            // value of 2000 gives 30 × 0.8 = 24, with any fraction truncated by the int cast, and
            // it is shown as "<color=red>24</color>".
            consumePoint = (int)(consumePoint * (1.0f - BattleData.MyGuildInfo.PerformanceEffectValue / 10000.0f));
            consumePointStr = colorTagString(consumePoint.ToString());
        }

        // APコスト表示
        _lwfParts.SetText("text_usePoint", consumePointStr);

        LWF.Movie commandMC = _lwfParts.lwfSearchMovieInstance("commandMC");

        LWF.Movie iconMC = null;
        LWF.Movie supportLvMC = null;
        //特殊スキルならそう表示
        if (data["is_specialty_skill"].ToBoolean())
        {
            //objectコントロール
            commandMC.GotoAndStop("special");
            _lwfParts.ForceExec();
            //アイコン画像
            iconMC = commandMC.SearchMovieInstance("iconMC");
            iconMC.GotoAndStop("fase");

            // A specialty skill shows the player's thumbnail and a small attribute icon at
            // "Images/ParamType/Small/" plus the attribute number.
            _lwfParts.SetTexture("0_itemImg", playerInfo.ThumbnailImagePath);

            LWF.Movie itemMC = _lwfParts.lwfSearchMovieInstance("zokuseiIconMC");
            _lwfParts.SetTexture("0_type", "Images/ParamType/Small/" + attributeType, itemMC);
        }
        // 属性スキル
        else if (!string.IsNullOrEmpty(attribute) && attributeType > 0)
        {
            // An attributeType above 3 leaves commandMC on its current frame, but the card
            // thumbnail is still set.
            switch(attributeType)
            {
                case 1: commandMC.GotoAndStop("brain"); break;
                case 2: commandMC.GotoAndStop("sports"); break;
                case 3: commandMC.GotoAndStop("sense"); break;
            }
            _lwfParts.ForceExec();

            //アイコン画像
            iconMC = commandMC.SearchMovieInstance("iconMC");
            iconMC.GotoAndStop("fase");

            MCard card = MCard.Get(data["card_id"].ToInt());
            _lwfParts.SetTexture("0_itemImg", card.GetThumbnailPath(ImageSize.Small, data["rank_id"].ToInt()));
        }
        //コマンドの種類によっての表示分け
        else
        {
            switch ((GvgBattle.CommandType)command_id)
            {
                case GvgBattle.CommandType.FrontNormal:		//攻撃 特殊なしの場合
                case GvgBattle.CommandType.BackNormal:		//支援 特殊なしの場合
                    //objectコントロール
                    commandMC.GotoAndStop("normal");
                    break;
                case GvgBattle.CommandType.FrontAll:		//攻撃 全体行動の場合
                case GvgBattle.CommandType.BackCheer:		//支援 鼓舞の場合
                    //objectコントロール
                    commandMC.GotoAndStop("all");
                    break;
                case GvgBattle.CommandType.FrontHeal:		//攻撃 回復行動の場合
                case GvgBattle.CommandType.BackHeal:		//支援 撤退の場合
                    //objectコントロール
                    commandMC.GotoAndStop("support");
                    _lwfParts.ForceExec();

                    //アイコン画像
                    iconMC = commandMC.SearchMovieInstance("iconMC");

                    //LvMC
                    supportLvMC = commandMC.SearchMovieInstance("supportLvMC");

                    // A support-frame command with a card shows the card's thumbnail and level
                    // frame 1. Without a card it shows the generic support icon and the "none"
                    // level frame.
                    if (data["card_id"].ToInt() > 0)
                    {
                        iconMC.GotoAndStop("fase");
                        MCard card = MCard.Get(data["card_id"].ToInt());
                        _lwfParts.SetTexture("0_itemImg", card.GetThumbnailPath(ImageSize.Small, data["rank_id"].ToInt()));

                        //LvMC
                        supportLvMC.GotoAndStop(1);
                    }
                    else
                    {
                        iconMC.GotoAndStop("support");
                        supportLvMC.GotoAndStop("none");
                    }
                    break;
                default:
                    //objectコントロール
                    commandMC.GotoAndStop("normal");
                    break;
            }
            _lwfParts.ForceExec();
        }

        // 前衛に生存しているカードが何枚ダマルかを調べる
        bool frontAllDead = false;
        // Set to true as soon as any opponent front player has HP above zero.
        foreach (var info in BattleData.TargetGuildInfo.PlayerDict)
        {
            if (info.Value.IsFront && 0 < info.Value.CurrentHp)
            {
                frontAllDead = true;
                break;
            }
        }

        // 条件
        // (パラメータが半分以下かの判定用 かつ 最大体力の半分以下のカードが1枚以上いること)
        bool useSkill_down_parameter = true;
        // The flag stays true only if, for every opponent front player, each targeted parameter is
        // at most half its base value. Skills without is_down_parameter set it to false.
        if (skillData["is_down_parameter"].ToBoolean())
        {
            foreach (KeyValuePair<string, GvgPlayerInfo> info in BattleData.TargetGuildInfo.PlayerDict)
            {
                if (info.Value.IsFront)
                {
                    float value = 0.0f;
                    float max = 0.0f;

                    if (skillData["effect_target_parameter"].Count == 0 ||
                        skillData["effect_target_parameter"][0].ToString() == "all")
                    {
                        // For example, base values Int 100, Vit 80 and Chr 60 with adds of -50,
                        // -40 and -30 give a value of 40 and a max of 80. Since 40 is not greater
                        // than 40, the flag stays true.
                        value = (info.Value.Int + info.Value.Int_Add + info.Value.Vit + info.Value.Vit_Add + info.Value.Chr + info.Value.Chr_Add) / 3.0f;
                        max = (info.Value.Int + info.Value.Vit + info.Value.Chr) / 3.0f;
                        if (value > max / 2.0f)
                        {
                            useSkill_down_parameter = false;
                        }
                    }
                    else
                    {
                        // Each listed parameter is checked, and any name other than "int" or "vit"
                        // is treated as "chr".
                        for (int target = 0; target < skillData["effect_target_parameter"].Count; ++target)
                        {
                            string param = skillData["effect_target_parameter"][target].ToString();
                            if (param == "int")
                            {
                                value = info.Value.Int + info.Value.Int_Add;
                                max = info.Value.Int;
                            }
                            else if (param == "vit")
                            {
                                value = info.Value.Vit + info.Value.Vit_Add;
                                max = info.Value.Vit;
                            }
                            else
                            {
                                value = info.Value.Chr + info.Value.Chr_Add;
                                max = info.Value.Chr;
                            }
                            if (value > max / 2.0f)
                            {
                                useSkill_down_parameter = false;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            useSkill_down_parameter = false;
        }

        // バックに生存しているカードが何枚ダマルかを調べる
        bool backAllDead = false;
        foreach (var info in BattleData.TargetGuildInfo.PlayerDict)
        {
            // Set to true as soon as any opponent front player has HP of zero or less.
            if (info.Value.IsFront && 0 >= info.Value.CurrentHp)
            {
                backAllDead = true;
                break;
            }
        }

        string Cnt = count.ToString();

        //回数制限なしのスキル
        if (masterList[data["skill_id"].ToInt()]["no_limit"].ToBoolean())
        {
            // Unlimited skills display "-" instead of a number.
            count = 99;
            Cnt = "-";
        }

        _lwfParts.SetText("text_afterPoint", Cnt);

        Debug.Log("######## frameName:" + frameName);
        // With no frame name, the button is enabled on frame 1; otherwise it is disabled and shown
        // on the named frame.
        if (frameName == null)
        {
            //アクティブを解除する
            _lwfParts.SetEnableButtonMC("actionListMC", true, 1);
        }
        else
        {
            //Skillによって色が変わるように
            _lwfParts.SetEnableButtonMC("actionListMC", false, frameName);
        }

        //設定
        _lwfParts.ForceExec();

        //解説テキストを作る 
        _lwfParts.SetText("text_actionInfo", masterList[data["skill_id"].ToInt()]["text"].ToString());
    }

    /// <summary>ギルドパフォーマンスのAP消費効果が対象か判定</summary>
    /// <param name="attribute">使用しようとしたスキルの属性</param>
    /// <returns>対象だったらtrue</returns>
    private bool checkPerformanceLossAP(string attribute)
    {
        // Returns true only when the performance has no boot time left, still has time before it
        // ends, has boot type 3, and its skill attribute equals the given attribute.
        bool ret = false;
        
		// 現在のパフォーマンスが開始しているか
        if (this.BattleData.MyGuildInfo.PerformanceRestBootSec == 0.0f && 0 < this.BattleData.MyGuildInfo.PerformanceRestEndSec)
        {
            // パフォーマンスが対象となる場所のスキルを使用しようとしているか
            if (this.BattleData.MyGuildInfo.PerformanceBootType == 3)
            {
                // パフォーマンスが対象となる属性スキルを使用しようとしているか
                if (this.BattleData.MyGuildInfo.PerformanceSkillAttribute.Equals(attribute))
                {
                    ret = true;
                }
            }
        }

        return ret;
    }

    /// <summary>パフォーマンスアイテム設定</summary>
    /// <param name="data">パフォーマンスのデータ</param>
    /// <param name="playerInfo">プレイヤー情報</param>
    public void SetPerformanceItem(JsonParse data, GvgPlayerInfo playerInfo)
    {
        GetText text = new GetText("ui_gvg_battle");

        performanceData = data;

        LWF.Movie commandMC = _lwfParts.lwfSearchMovieInstance("commandMC");
        commandMC.GotoAndStop("playerGvgSkill");
        _lwfParts.ForceExec();

        // Player skills are looked up by skill_id as a string key, unlike the integer index used
        // in SetItem.
        JsonParse plMasterList = MasterData.GetAll("player.playerskill");
        //ギルドスキルID
        JsonParse plSkillData = plMasterList[data["skill_id"].ToString()];

        //スキル名
        _lwfParts.SetTextFitLineCount("text_title", 2, plSkillData["name"].ToString());

        //スキルレベル
        _lwfParts.SetTextFit("text_lv", data["skill_level"].ToString());

        LWF.Movie iconMC = _lwfParts.lwfSearchMovieInstance("iconMC");
        iconMC.GotoAndStop("face");

        _lwfParts.SetTexture("0_itemImg", playerInfo.ThumbnailImagePath);

        //インフォメーション説明文セット
        _lwfParts.SetText("text_specialSkillInfo", plSkillData["description"].ToString());

        //有効時間
        int bootTime = data["boot_time"].ToInt();
        // For example, 125 seconds shows as "2:05". Zero or negative times use the localized zero
        // text.
        string BootStr = bootTime > 0 ? SecondsToTimeString(bootTime) : text["PERFORMANCE_TIME_ZERO"].ToString();
        _lwfParts.SetText("text_skillTime", BootStr);

        //効果開始待ち時間
        int preTime = data["pre_boot_time"].ToInt();
        string preStr = preTime > 0 ? SecondsToTimeString(preTime) : text["PERFORMANCE_TIME_ZERO"].ToString();
        _lwfParts.SetText("text_skillWaitTime", preStr);
    }

    /// <summary>インフォメーション表示を状態切り替えする</summary>
    /// <param name="visible">trueの場合表示 falseの場合非表示</param>
    public void SetVisibleInfomation(bool visible)
    {
        //status管理
        LWF.Movie commandMC = _lwfParts.lwfSearchMovieInstance("commandMC");

        // Only the commandMC frame changes; the texts already set stay in place.
        if(visible)
        {
            //インフォメーションを表示
            commandMC.GotoAndStop("info");
        }
        else
        {
            //メインを表示
            commandMC.GotoAndStop("main");
        }
    }

    //===========================
    //ローカルパーツ
    //===========================

    /// <summary>秒数を時間文字列に変換する</summary>
    private string SecondsToTimeString(int seconds)
    {
        int minute = seconds / 60;
        int second = seconds % 60;
        // The seconds are padded to two digits and the minutes are not capped, so 3725 gives
        // "62:05".
        return minute.ToString() + ":" + second.ToString("D2");
    }

    /// <summary>文字列を色付きにする</summary>
    /// <param name="str">対象の文字列</param>
    /// <param name="colorStr">RGB値の文字列</param>
    /// <returns>指定文字列の前後に色付けタグをつけた文字列</returns>
    private string colorTagString(string str, string colorStr = "red")
    {
        // A null or empty colour falls back to red.
        if (colorStr == null || colorStr.Length == 0)
        {
            colorStr = "red";
        }
        return "<color=" + colorStr+ ">" + str + "</color>";
    }
}

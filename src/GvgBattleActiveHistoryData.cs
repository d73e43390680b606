/*
 * Turns one guild-battle history record, a parsed JSON object, into display data and a list of
 * rich-text log lines. SetHistoryData first copies the fields for the record's action type (skill
 * use, member swap, performance skill, parameter clear) and looks up names in master data. It then
 * resolves the acting player through the shared battle data. Unless told not to, it builds the
 * localized log lines, using create_effect_data_text for skill effects and colorTagString for
 * coloring. The image and voice properties read the stored card and player state, so they only
 * give meaningful results after SetHistoryData has run.
 */
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// ギルドバトル　アクティブ戦歴データ.
/// </summary>
public class GvgBattleActiveHistoryData
{

	// ギルドバトル少しの情報.
	private const string c_my_guild_text_color = "blue";
	/// <summary>
	/// Opposing-guild color; colorTagString also falls back to it when given a null or empty color.
	/// </summary>
	private const string c_target_guild_text_color = "red";
	private const string c_damage_my_guild_text_color = "blue";
	private const string c_damage_target_guild_text_color = "red";
	/// <summary>
	/// Parameter increases, heal amounts and the popularity value share this color, while decreases
	/// use blue.
	/// </summary>
	private const string c_para_up_heal_text_color = "red";
	private const string c_para_down_text_color = "blue";


	/// <summary>
	/// Read from the skill master row's is_heal flag; only action type 1 sets it.
	/// </summary>
	public bool IsHealSkill
	{
		get;
		private set;
	}

	/// <summary>
	/// Set from is_collaboration on skill records; when true, a collaboration line follows the
	/// skill line in the log.
	/// </summary>
	public bool IsCollaboration
	{
		get;
		private set;
	}

	public string CollaborationPlayerId
	{
		get;
		private set;
	}

	/// <summary>
	/// When true, the skill log line uses the leader character's name with the specialty template,
	/// ahead of the card and plain-skill cases.
	/// </summary>
	public bool IsSpesialtySkill
	{
		get;
		private set;
	}

	/// <summary>
	/// Stays -1 from initialize until SetHistoryData reads action_type; the code handles 1 (skill),
	/// 2 (swap), 3 and 4 (performance skill) and 5 (parameter clear).
	/// </summary>
	public int ActionType
	{
		get;
		private set;
	}

	public int CommandId
	{
		get;
		private set;
	}

	/// <summary>
	/// -1 until a skill record sets it; create_effect_data_text adds a popularity line only when it
	/// is above 0.
	/// </summary>
	public int AcquirePopularity
	{
		get
		{
			return _acquirePopularity;
		}
	}

	public int AttributeType
	{
		get
		{
			return _attributeType;
		}
	}

	public int SkillLevel
	{
		get;
		private set;
	}

	/// <summary>
	/// Copied from the record's id field for every action type.
	/// </summary>
	public int HistoryDataIndex
	{
		get;
		private set;
	}


	/// <summary>
	/// コンボ数
	/// </summary>
	/// <value>The combo count.</value>
	public int ComboCount
	{
		// Taken from combo_count, but a FrontAll command forces it to 0.
		get;
		private set;
	}

	/// <summary>
	/// 技名取得.
	/// </summary>
	/// <value>技名</value>
	public string SkillName
	{
		get;
		private set;
	}


	/// <summary>
	/// スキルカードのレア度
	/// </summary>
	/// <value>The skill card rarity.</value>
	public int SkillCardRarity
	{
		get
		{
			// The rarity is read only after a skill has set both the attribute and a positive
			// attribute type and a skill card is set; otherwise -1 is returned, which is also the
			// value from initialize.
			if (!string.IsNullOrEmpty(_attribute) && _attributeType > 0 && _skillCardId > 0)
			{
				MCard card = MCard.Get(_skillCardId);
				return card.Rarity.pk;
			}

			return -1;
		}
	}


	/// <summary>
	/// プレイヤーID取得.
	/// </summary>
	/// <value>プレイヤーID</value>
	public string PlayerId
	{
		get;
		private set;
	}

	/// <summary>
	/// 交代先のプレイヤーID取得.
	/// </summary>
	/// <value>交代先のプレイヤーID</value>
	public string ToPlayerId
	{
		get;
		private set;
	}


	/// <summary>
	/// プレイヤー名取得.
	/// </summary>
	/// <value>プレイヤー名</value>
	public string PlayerName
	{
		get;
		private set;
	}


	/// <summary>
	/// 発動した技カードのNormalフレーム画像パス.
	/// </summary>
	/// <value>The skill card NF image path.</value>
	public string SkillCardNFImagePath
	{
		get
		{
			// Uses the card id and rank stored by a skill record; before one is set these are 0
			// and -1 from initialize.
			MCard card = MCard.Get(_skillCardId);
			return card.GetImagePathNF(ImageSize.Medium, _skillCardRank);
		}
	}


	/// <summary>
	/// 発動した技カードの戦闘開始ボイス.
	/// </summary>
	/// <value>The skill card battle voice path.</value>
	public string SkillCardBattleVoicePath
	{
		get
		{
			MCard card = MCard.Get(_skillCardId);
			return card.Charactor.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_BATTLE_START);
		}
	}


	/// <summary>
	/// リーダーのサムネイル画像パス取得.
	/// </summary>
	/// <value>The leader thumbnail image path.</value>
	public string LeaderThumbnailImagePath
	{
		get
		{
			// Depends on _playerInfo, which SetHistoryData fills, so reading this first
			// dereferences null; it uses the player's leader card, not the leader_charactor_id
			// field.
			MCharactor chara = MCharactor.Get(_playerInfo.LeaderCardCharaId);
			return chara.GetThumbnailPath(ImageSize.Small);
		}
	}


	/// <summary>
	/// リーダーのNormalフレーム画像パス.
	/// </summary>
	/// <value>The leader NF image path.</value>
	public string LeaderNFImagePath
	{
		get
		{
			MCharactor chara = MCharactor.Get(_playerInfo.LeaderCardCharaId);
			return chara.GetImagePath(ImageSize.Medium);
		}
	}


	/// <summary>
	/// リーダーの戦闘開始ボイス取得.
	/// </summary>
	/// <value>The leader battle voice path.</value>
	public string LeaderBattleVoicePath
	{
		get
		{
			MCharactor chara = MCharactor.Get(_playerInfo.LeaderCardCharaId);
			return chara.GetVoicePath(CommonConst.VOICE_TYPE.VOICE_TYPE_BATTLE_START);
		}
	}


	/// <summary>
	/// 自ギルドの戦歴か.
	/// </summary>
	/// <value>The is my guid member history.</value>
	public bool IsMyGuidMemberHistory
	{
		// True when the record's guild_id equals the battle's own guild id; it picks blue or red
		// for the acting player's lines and damage totals.
		get;
		private set;
	}


	/// <summary>
	/// 後衛使用だったか.
	/// </summary>
	/// <value><c>true</c> if is front; otherwise, <c>false</c>.</value>
	public bool IsFront
	{
		// Read from is_front on every record; the swap log line chooses its position label from
		// it.
		get;
		private set;
	}

	/// <summary>
	/// 戦歴が生成された日付
	/// </summary>
	private Utils.DateTime _createAt;

	/// <summary>
	/// 戦歴が生成された時間を返す
	/// </summary>
	/// <value>The create time.</value>
	public string CreateTime
	{
		get
		{
			// Hour is space-padded to width 2 and minute zero-padded, so 9:05 renders as " 9:05"
			// and 13:40 as "13:40".
			return _createAt.Hour.ToString().PadLeft(2) + ":" + _createAt.Minute.ToString("D2");
		}
	}


	/// <summary>
	/// ギルドID.
	/// </summary>
	private string _guildId;

	/// <summary>
	/// スキルの属性.
	/// </summary>
	private string _attribute;

	/// <summary>
	/// カードスキル属性タイプ (マスターデータから)
	/// </summary>
	private int _attributeType;

	/// <summary>
	/// ポイント
	/// </summary>
	private int _acquirePopularity;

	/// <summary>
	/// 戦歴テキスト一覧
	/// </summary>
	private List<string> _historyTextList;

	/// <summary>
	/// プレイヤー情報.
	/// </summary>
	private GvgPlayerInfo _playerInfo;

	/// <summary>
	/// リーダーのキャラID
	/// </summary>
	private int _leaderCharaId;

	/// <summary>
	/// カードスキルカードID.
	/// </summary>
	private int _skillCardId;
	
	/// <summary>
	/// カードスキルカードのランク.
	/// </summary>
	private int _skillCardRank;

	/// <summary>
	/// カードスキルのID.
	/// </summary>
	private int _skillId;

	/// <summary>
	/// 得意技系のID.
	/// </summary>
	private int _performanceSkillId;
	
	/// <summary>
	/// 得意技系のレベル
	/// </summary>
	private int _performanceSkillLevel;

	/// <summary>
	/// ポイントを超える要塞ダメージのアクション
	/// </summary>
	private JSON.JsonParse _effectDataNormal;

	/// <summary>
	/// ポイント未満要塞ダメージアクション
	/// </summary>
	private JSON.JsonParse _effectDataDown;

	/// <summary>
	/// 多言語化テキスト.
	/// </summary>
	private GetText textDict;
	
	/// <summary>
	/// 得意技名称
	/// </summary>
	/// <value>The name of the performance skill.</value>
	public string PerformanceSkillName
	{
		// Filled for action types 3 and 4 from the player.playerskill master row keyed by the
		// performance skill id.
		get;
		private set;
	}

	/// <summary>
	/// 撃破したかどうか
	/// </summary>
	private bool _isWipeAnimation;

	/// <summary>
	/// 得意技の撃破状態
	/// </summary>
	/// <value><c>true</c> if this instance is boot performance skill; otherwise, <c>false</c>.</value>
	public bool IsBootPerformanceSkill
	{
		// True only when performance_status is 2; it selects the done template instead of the pre
		// template.
		get;
		private set;
	}


	/// <summary>
	/// 得意技の属性
	/// </summary>
	/// <value>The performance attribute.</value>
	public string PerformanceAttribute
	{
		// Taken from the first guildbattleperformance row whose skill_id matches; stays empty if
		// no row matches.
		get;
		private set;
	}

	/// <summary>
	/// バトル設定情報.
	/// </summary>
	private GvgBattleData _battleData;

	/// <summary>
	/// 戦歴のテキスト
	/// </summary>
	/// <value>The history text list.</value>
	public List<string> HistoryTextList
	{
		get
		{
			// Returns the live list, which SetHistoryData appends to and never clears, so a second
			// call adds its lines after the first call's.
			return _historyTextList;
		}
	}


	/// <summary>
	/// ポイントを超えた要塞のアクションデータ
	/// </summary>
	/// <value>The effect data normal.</value>
	public JSON.JsonParse EffectDataNormal
	{
		get
		{
			// For skill records this is effect_data_normal; performance records overwrite it with
			// effect_data only when that key is present.
			return _effectDataNormal;
		}
	}
	
	
	/// <summary>
	/// ポイント未満要塞のアクションデータ
	/// </summary>
	/// <value>The effect data down.</value>
	public JSON.JsonParse EffectDataDown
	{
		get
		{
			return _effectDataDown;
		}
	}

	/// <summary>
	/// ダメージエフェクトのサイズ
	/// </summary>
	/// <value>The size of the effect.</value>
	public int EffectSize {
		get;
		private set;
	}

	/// <summary>
	/// サポートスキル情報
	/// </summary>
	/// <value>The support skill list.</value>
	public List<JSON.JsonParse> SupportSkillList {
		// initialize never assigns this, so it is null until a skill record sets it;
		// create_effect_data_text iterates it on its main pass.
		get;
		private set;
	}

	/// <summary>
	/// ダメージ増加分
	/// </summary>
	/// <value>The damage up.</value>
	public int UpDamage {
		get;
		private set;
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="battleData">バトル設定情報.</param>
	public GvgBattleActiveHistoryData(GvgBattleData battleData)
	{
		// The battle data must be non-null before SetHistoryData, which uses it for player lookup,
		// guild comparison and name search.
		_battleData = battleData;
		initialize();
	}


	/// <summary>
	/// 戦歴データ設定.
	/// </summary>
	/// <param name="jsonData">戦歴データ.</param>
    /// <param name="doCreateLogText">Do create log text.</param>
	public void SetHistoryData(JSON.JsonParse jsonData, bool doCreateLogText = true)
	{
		// Fields are read in two passes: this switch stores data, and the later switch builds text
		// from what was stored.
		ActionType = jsonData["action_type"].ToInt();
		string logText = string.Empty;
		JSON.JsonParse masterData = null;
		switch (ActionType)
		{
		// 技発動.
		case 1:
			
			_skillId = jsonData["skill_id"].ToInt();
			_skillCardId = jsonData["skill_card_id"].ToInt();
			_skillCardRank = jsonData["skill_rank_id"].ToInt();
			SkillLevel = jsonData["skill_level"].ToInt();
			_acquirePopularity = jsonData["acquire_popularity"].ToInt();
			CommandId = jsonData["command"].ToInt();
			_leaderCharaId = jsonData["leader_charactor_id"].ToInt();
			IsCollaboration = jsonData["is_collaboration"].ToBoolean();
			CollaborationPlayerId = jsonData["collaboration_player_id"].ToString();

			// The same command value is read again as an enum so it can choose the master table
			// and the FrontAll combo rule.
			GvgBattle.CommandType commandType = (GvgBattle.CommandType)jsonData["command"].ToInt();
			ComboCount = jsonData["combo_count"].ToInt();
			if(commandType == GvgBattle.CommandType.FrontAll)
			{
				ComboCount = 0;
			}
			EffectSize = jsonData["effect_size"].ToInt();
			_effectDataNormal = jsonData["effect_data_normal"];
			_effectDataDown = jsonData["effect_data_down"];
			SupportSkillList = jsonData["support_skill_list"].ToList();
			UpDamage = jsonData["up_damage"].ToInt();

			IsSpesialtySkill = jsonData["is_specialty_skill"].ToBoolean();
			
			// Front commands read forwardskill, back commands read backskill, and any other
			// command value falls through to specialtyskill; the skill row is then indexed by
			// _skillId.
			switch(commandType)
			{
				case GvgBattle.CommandType.FrontNormal:
				case GvgBattle.CommandType.FrontAll:
				case GvgBattle.CommandType.FrontHeal:
					masterData = MasterData.GetAll("cardskill.forwardskill");
					break;
				case GvgBattle.CommandType.BackNormal:
				case GvgBattle.CommandType.BackCheer:
				case GvgBattle.CommandType.BackHeal:
					masterData = MasterData.GetAll("cardskill.backskill");
					break;
				default:
					masterData = MasterData.GetAll("cardskill.specialtyskill");
					break;
			}
			SkillName = masterData[_skillId]["name"].ToString();
			_attribute = masterData[_skillId]["attribute"].ToString();
			_attributeType = masterData[_skillId]["attribute_type"].ToInt();
			IsHealSkill = masterData[_skillId]["is_heal"].ToBoolean();
			break;

		// 交代.
		case 2:
			ToPlayerId = jsonData["to_player_id"].ToString();
			break;

		// 得意技開始、ヒール実行
		case 3:
		case 4:
			_performanceSkillId = jsonData["performance_skill_id"].ToInt();
			_performanceSkillLevel = jsonData["performance_skill_level"].ToInt();
            // Status 2 marks the skill as started; any other value counts as the preparation
            // stage.
            IsBootPerformanceSkill = jsonData["performance_status"].ToInt() == 2;

			JSON.JsonParse dict = MasterData.GetAll("guildbattle.guildbattleperformance");
			// Linear scan over every performance row; break keeps the first match's attribute.
			foreach(KeyValuePair<string, JSON.JsonParse> perform in dict.Items)
			{
				if(perform.Value["skill_id"].ToInt() == _performanceSkillId)
				{
					PerformanceAttribute = perform.Value["boot_attribute"].ToString();
					break;
				}
			}

			// Without effect_data the field keeps its previous value, null after initialize.
			if(jsonData.Contains("effect_data"))
			{
				_effectDataNormal = jsonData["effect_data"];
			}
			masterData = MasterData.GetAll("player.playerskill");
			PerformanceSkillName = masterData[_performanceSkillId]["name"].ToString();

			break;
		}

		// These common fields are read for every action type, including 5, which has no case in
		// the first switch.
		_createAt = jsonData["created_at"].ToDateTime();
		IsFront = jsonData["is_front"].ToBoolean();
		PlayerId = jsonData["player_id"].ToString();
		_guildId = jsonData["guild_id"].ToString();
		HistoryDataIndex = jsonData["id"].ToInt();


		// Resolves the acting player; PlayerName and the leader image and voice properties all go
		// through this object.
		_playerInfo = _battleData.getPlayerInfo(PlayerId);


		IsMyGuidMemberHistory = _battleData.MyGuildId.Equals(_guildId);
		PlayerName = _playerInfo.NickName;


        // With doCreateLogText false, the data fields are filled but textDict stays unset and no
        // log lines are added.
        if (!doCreateLogText)
        {
            return;
        }

		// textDict must exist before create_effect_data_text runs, because that method reads every
		// template through it.
		textDict = new GetText("ui_gvg_history");

		// 戦歴のテキスト生成.
		string colorString = c_my_guild_text_color;
		// Lines about the acting player use blue for the own guild and red for the opponent.
		if(!IsMyGuidMemberHistory)
		{
			colorString = c_target_guild_text_color;
		}

		switch(ActionType)
		{
		// 技発動.
		case 1:
			MCharactor lcardChara = MCharactor.Get(_leaderCharaId);
			// Template choice order: specialty skill with the leader name, then a skill card with
			// card character, name and level, otherwise the leader name and skill name only.
			if(IsSpesialtySkill == true)
			{
				logText = textDict["HISTORY_GOOD_TECHNIQUE"].Trans (new Hashtable() {
					{"chara", lcardChara.Name},
				});
			}
			// カードスキルあり.
			else if(_skillCardId > 0)
			{				
				MCard card = MCard.Get(_skillCardId);
				logText = textDict["HISTROY_SKILL_NAME_LV"].Trans (new Hashtable() {
					{"chara", card.Charactor.Name},
					{"name", SkillName},
					{"level", SkillLevel},
				});
			}
			// カードスキルなし(リーダー or フレンド).
			else
			{
				logText = textDict["HISTORY_SKILL_NAME"].Trans (new Hashtable() {
					{"chara", lcardChara.Name},
					{"name", SkillName},
				});
			}
			
			_historyTextList.Add(colorTagString(logText, colorString));
			
			if(IsCollaboration == true)
			{
				_historyTextList.Add(textDict["HISTORY_COLLABORATION"].ToString());
			}
			
			// A single effect_data block takes precedence; otherwise the normal effects are
			// listed, and any down effects follow under a title line.
			if(jsonData.Contains("effect_data"))
			{
				_historyTextList.AddRange(create_effect_data_text(jsonData["effect_data"], lcardChara));
			}
			else
			{
				_historyTextList.AddRange(create_effect_data_text(jsonData["effect_data_normal"], lcardChara));
				
				if(jsonData["effect_data_down"].Count > 0)
				{
					_historyTextList.Add(textDict["TITLE_ADD_DOWN_EFFECT"].ToString());
					// The third argument marks this as the extra pass, which suppresses the
					// support-skill and popularity lines so they are not listed twice.
					_historyTextList.AddRange(create_effect_data_text(jsonData["effect_data_down"], lcardChara, true));
				}
			}
			break;
			
		// 交代.
		case 2:
			// The target player's name is colored by the acting player's guild, not by the
			// target's own membership.
			string playerName = colorTagString(_battleData.SearchPlayerName(ToPlayerId), colorString);
			string position = textDict["POSITION_FRONT"].ToString();
			if(IsFront == true)
			{
				position = textDict["POSITION_BACK"].ToString();
			}
			logText = textDict["HISTORY_CHANGE_MEMBER"].Trans (new Hashtable() {
				{"name", playerName},
				{"position", position},
			});
			
			_historyTextList.Add(logText);
			break;
			
		// 得意技開始、ヒール実行
		case 3:
		case 4:
			// Performance records log one header line, then aggregated effect lines in the same
			// order that create_effect_data_text uses, but without down bonus, support skills or
			// popularity.
			if(IsBootPerformanceSkill == true)
			{
				logText = textDict["HISTORY_PERFORMANCE_DONE"].Trans (new Hashtable() {
					{"name", PerformanceSkillName},
					{"level", _performanceSkillLevel},
				});
			}
			else
			{
				logText = textDict["HISTORY_PERFORMANCE_PRE"].Trans (new Hashtable() {
					{"name", PerformanceSkillName},
					{"level", _performanceSkillLevel},
				});
			}
			
			_historyTextList.Add(colorTagString(logText, colorString));

			List<string> heals       = new List<string>();
			List<string> paraDownDex = new List<string>();
			List<string> paraDownLuk = new List<string>();
			List<string> paraDownStr = new List<string>();
			List<string> paraUpDex = new List<string>();
			List<string> paraUpLuk = new List<string>();
			List<string> paraUpStr = new List<string>();

			int downCnt           = 0;
			int damageCount       = 0;
			int tiredDamageCount  = 0;
			int damageSum         = 0;
			int tiredDamageSum    = 0;
			int triCount          = 0;
			
			string damageColor      = c_damage_my_guild_text_color;
			
			if(!IsMyGuidMemberHistory)
			{
				damageColor = c_damage_target_guild_text_color;
			}
			
			// Each entry's key is a player id; the color for that player's own lines depends on
			// membership in the own guild's player dictionary.
			foreach(KeyValuePair<string, JSON.JsonParse> data in jsonData["effect_data"].Items)
			{
				int paraDownVit          = data.Value["para_down_vit"].ToInt();
				int paraUpVit            = data.Value["para_up_vit"].ToInt();
				int paraDownChr          = data.Value["para_down_chr"].ToInt();
				int paraUpChr            = data.Value["para_up_chr"].ToInt();
				int paraDownInt          = data.Value["para_down_int"].ToInt();
				int paraUpInt            = data.Value["para_up_int"].ToInt();

				// ヒール用
				int heal                 = data.Value["heal"].ToInt();

				// 攻撃(バフ)用
				int damage               = data.Value["damage"].ToInt();
				bool isCritical          = data.Value["is_critical"].ToBoolean();
				bool isTired             = data.Value["is_tired"].ToBoolean();

				// デバフ用
				bool isDown              = data.Value["down"].ToBoolean();


				string playerNameOther   = _battleData.SearchPlayerName(data.Key);
				bool isOtherMyGuildMenber = _battleData.MyGuildInfo.PlayerDict.ContainsKey(data.Key);
				
				string otherColorString = c_my_guild_text_color;
				if(!isOtherMyGuildMenber)
				{
					otherColorString = c_target_guild_text_color;
				}

				if(paraUpVit > 0)
				{
					paraUpStr.Add(colorTagString(playerNameOther, otherColorString) + textDict["HISTORY_SPORTS"].ToString() + colorTagString(paraUpVit + textDict["HISTORY_PARAM_UP"].ToString(), c_para_up_heal_text_color));
				}
				
				if(paraDownVit > 0)
				{
					paraDownStr.Add(colorTagString(playerNameOther, otherColorString) + textDict["HISTORY_SPORTS"].ToString() + colorTagString(paraDownVit + textDict["HISTORY_PARAM_DOWN"].ToString(), c_para_down_text_color));
				}
				
				if(paraUpInt > 0)
				{
					paraUpDex.Add(colorTagString(playerNameOther, otherColorString) + textDict["HISTORY_KNOWLEDGE"].ToString() + colorTagString(paraUpInt + textDict["HISTORY_PARAM_UP"].ToString(), c_para_up_heal_text_color));
				}
				
				if(paraDownInt > 0)
				{
					paraDownDex.Add(colorTagString(playerNameOther, otherColorString) + textDict["HISTORY_KNOWLEDGE"].ToString() + colorTagString(paraDownInt + textDict["HISTORY_PARAM_DOWN"].ToString(), c_para_down_text_color));
				}
				
				if(paraUpChr > 0)
				{
					paraUpLuk.Add(colorTagString(playerNameOther, otherColorString) + textDict["HISTORY_SENSE"].ToString() + colorTagString(paraUpChr + textDict["HISTORY_PARAM_UP"].ToString(), c_para_up_heal_text_color));
				}
				
				if(paraDownChr > 0)
				{
					paraDownLuk.Add(colorTagString(playerNameOther, otherColorString) + textDict["HISTORY_SENSE"].ToString() + colorTagString(paraDownChr + textDict["HISTORY_PARAM_DOWN"].ToString(), c_para_down_text_color));
				}
				
				if(heal > 0)
				{
					heals.Add(colorTagString(playerNameOther, otherColorString) + textDict["HISTORY_HEAL_HEADER"].ToString() + colorTagString(heal.ToString(), c_para_up_heal_text_color) + textDict["HISTORY_HEAL_FOOTER"].ToString());
				}
				
				// Damage is split by the tired flag. For example, entries 100, 200 and tired 50
				// give damageCount 2 with sum 300 (multi header) and tiredDamageCount 1 with sum
				// 50 (single header).
				if(damage > 0)
				{
					if(isTired == true)
					{
						tiredDamageCount++;
						tiredDamageSum += damage;
					}
					else
					{
						damageCount++;
						damageSum += damage;
					}
				}
				
				// Critical and down flags are counted per entry, whatever the entry's damage is.
				if(isCritical == true)
				{
					triCount++;
				}
				
				if(isDown == true)
				{
					downCnt++;
				}
			}

			if(triCount > 0)
			{
				_historyTextList.Add(textDict["HISTORY_CRITICAL"].Trans (new Hashtable() {
					{"count", triCount.ToString()}
				}));
			}

			// More than one hit uses the multi template and exactly one uses the single template;
			// zero adds no line.
			if(damageCount > 1)
			{
				_historyTextList.Add(textDict["HISTORY_MULTI_DAMAGE_HEADER"].Trans (new Hashtable() {
					{"count", damageCount.ToString()}
				}) + colorTagString(damageSum.ToString(), damageColor) + textDict["HISTORY_DAMAGE_FOOTER"].ToString());
			}
			else if(damageCount > 0)
			{
				_historyTextList.Add(textDict["HISTORY_DAMAGE_HEADER"].Trans (new Hashtable() {
					{"count", damageCount.ToString()}
				}) + colorTagString(damageSum.ToString(), damageColor) + textDict["HISTORY_DAMAGE_FOOTER"].ToString());
			}

			if(tiredDamageCount > 1)
			{
				_historyTextList.Add(textDict["HISTORY_MULTI_TIRED_DAMAGE_HEADER"].Trans (new Hashtable() {
					{"count", tiredDamageCount.ToString()}
				}) + colorTagString(tiredDamageSum.ToString(), damageColor) + textDict["HISTORY_DAMAGE_FOOTER"].ToString());
			}
			else if(tiredDamageCount > 0)
			{
				_historyTextList.Add(textDict["HISTORY_TIRED_DAMAGE_HEADER"].Trans (new Hashtable() {
					{"count", tiredDamageCount.ToString()}
				}) + colorTagString(tiredDamageSum.ToString(), damageColor) + textDict["HISTORY_DAMAGE_FOOTER"].ToString());
			}
			
			if(downCnt > 0)
			{
				_historyTextList.Add(textDict["HISTORY_DOWN"].Trans (new Hashtable() {
					{"count", downCnt.ToString()}
				}));
			}
			
			// Per-player lines are grouped by stat, vit then chr then int, with ups before downs
			// in each stat, and heals last.
			foreach(var paraUp in paraUpStr)
			{
				_historyTextList.Add(paraUp);
			}
			
			foreach(var paraDown in paraDownStr)
			{
				_historyTextList.Add(paraDown);
			}
			
			foreach(var paraUp in paraUpLuk)
			{
				_historyTextList.Add(paraUp);
			}
			
			foreach(var paraDown in paraDownLuk)
			{
				_historyTextList.Add(paraDown);
			}
			
			foreach(var paraUp in paraUpDex)
			{
				_historyTextList.Add(paraUp);
			}
			
			foreach(var paraDown in paraDownDex)
			{
				_historyTextList.Add(paraDown);
			}
			
			foreach(var healStr in heals)
			{
				_historyTextList.Add(healStr);
			}
			
			break;
			
			// パラメータ解除
		case 5:
			
			// A parameter clear logs two lines, both naming the acting player in the acting
			// guild's color.
			string playerNamePVRemover = colorTagString(_battleData.SearchPlayerName(PlayerId), colorString);
			
			_historyTextList.Add(textDict["PARA_CLEAR_1"].Trans(new Hashtable() {
				{"name", playerNamePVRemover}
			}));
			
			_historyTextList.Add(textDict["PARA_CLEAR_2"].Trans(new Hashtable() {
				{"name", playerNamePVRemover}
			}));
			
			break;
		}
	}

	/// <summary>
	/// Wraps text in a rich-text color tag, so ("x", "blue") returns "&lt;color=x-colored
	/// markup&gt;" as "&lt;color=blue&gt;x&lt;/color&gt;".
	/// </summary>
	private string colorTagString(string str, string colorStr)
	{
		// A null or empty color becomes the opposing-guild red rather than producing an empty tag.
		if(colorStr == null || colorStr.Length == 0)
		{
			colorStr = c_target_guild_text_color;
		}
		return "<color=" + colorStr + ">" + str + "</color>";
	}



	/// <summary>
	/// 初期化.
	/// </summary>
	private void initialize()
	{
		// -1 marks unset popularity, attribute type and card rank; the SkillCardRarity and
		// popularity checks rely on values not above 0.
		_acquirePopularity = -1;
		_attribute = string.Empty;
		_attributeType = -1;
		_guildId = string.Empty;
		// The text list is created only here, which runs only from the constructor, so later
		// SetHistoryData calls append to it.
		_historyTextList = new List<string>();
		_playerInfo = null;

		_leaderCharaId = 0;
		_skillCardId = 0;
		_skillCardRank = -1;
		_skillId = 0;

		_performanceSkillId = 0;
		_performanceSkillLevel = 0;

		_effectDataNormal = null;
		_effectDataDown = null;

		IsCollaboration = false;
		IsSpesialtySkill = false;
		IsHealSkill = false;
		IsMyGuidMemberHistory = false;
		IsBootPerformanceSkill = false;
		ActionType = -1;
		ComboCount = 0;
		CommandId = 0;
		HistoryDataIndex = 0;
		EffectSize = 0;
		PlayerId = string.Empty;
		ToPlayerId = string.Empty;
		PlayerName = string.Empty;
		SkillLevel = 0;
		SkillName = string.Empty;
		PerformanceSkillName = string.Empty;
		PerformanceAttribute = string.Empty;
	}

	/// <summary>
	/// Builds the log lines for one effect block keyed by player id. It sums damage, critical, down
	/// and bonus values across players, keeps stat and heal lines per player, and returns them in a
	/// fixed order.
	/// </summary>
	private List<string> create_effect_data_text(JSON.JsonParse effect_data, MCharactor leaderCharactor, bool is_add_effect = false)
	{
		List<string> texts             = new List<string>();
		List<string> heals             = new List<string>();
		List<string> paraUpDex         = new List<string>();
		List<string> paraUpLuk         = new List<string>();
		List<string> paraUpStr         = new List<string>();
		List<string> paraDownDex       = new List<string>();
		List<string> paraDownLuk       = new List<string>();
		List<string> paraDownStr       = new List<string>();

		// DEBUF用
		int dwonCnt              = 0;
		int damageBonusSum       = 0;

		// バフ用
		int damageCount          = 0;
		int tiredDamageCount     = 0;
		int damageSum            = 0;
		int tiredDamageSum       = 0;
		int criticalCount        = 0;

		string damageColor      = c_damage_my_guild_text_color;

		if(!IsMyGuidMemberHistory)
		{
			damageColor = c_damage_target_guild_text_color;
		}

		string otherDamageColor = c_damage_my_guild_text_color;
		
		if(!IsMyGuidMemberHistory)
		{
			otherDamageColor = c_damage_target_guild_text_color;
		}

		foreach(KeyValuePair<string, JSON.JsonParse> data in effect_data.Items)
		{
			int paraDownVit		     = data.Value["para_down_vit"].ToInt();
			int paraUpVit		     = data.Value["para_up_vit"].ToInt();
			int paraDownChr		     = data.Value["para_down_chr"].ToInt();
			int paraUpChr		     = data.Value["para_up_chr"].ToInt();
			int paraDownInt		     = data.Value["para_down_int"].ToInt();
			int paraUpInt		     = data.Value["para_up_int"].ToInt();
			int heal                 = data.Value["heal"].ToInt();
			int damage               = data.Value["damage"].ToInt();
			bool isCritical          = data.Value["is_critical"].ToBoolean();
			bool isTired             = data.Value["is_tired"].ToBoolean();
			bool isDown              = data.Value["down"].ToBoolean();
			// Bonuses are summed over all entries but shown only when at least one entry is
			// flagged down.
			damageBonusSum          += data.Value["down_bonus"].ToInt();
			string playerName        = _battleData.SearchPlayerName(data.Key);
			// The per-player name color follows that player's own guild membership, not the acting
			// player's.
			bool isMyGuidMenber      = _battleData.MyGuildInfo.PlayerDict.ContainsKey(data.Key);
			
			string colorString       = c_my_guild_text_color;
			
			if(!isMyGuidMenber)
			{
				colorString = c_target_guild_text_color;
			}

			if(paraUpVit > 0)
			{
				paraUpStr.Add(colorTagString(playerName, colorString) + textDict["HISTORY_SPORTS"].ToString() + colorTagString(paraUpVit + textDict["HISTORY_PARAM_UP"].ToString(), c_para_up_heal_text_color));
			}
			
			if(paraDownVit > 0)
			{
				paraDownStr.Add(colorTagString(playerName, colorString) + textDict["HISTORY_SPORTS"].ToString() + colorTagString(paraDownVit + textDict["HISTORY_PARAM_DOWN"].ToString(), c_para_down_text_color));
			}
			
			if(paraDownChr > 0)
			{
				paraDownLuk.Add(colorTagString(playerName, colorString) + textDict["HISTORY_SENSE"].ToString() + colorTagString(paraDownChr + textDict["HISTORY_PARAM_DOWN"].ToString(), c_para_down_text_color));
			}
			
			if(paraUpChr > 0)
			{
				paraUpLuk.Add(colorTagString(playerName, colorString) + textDict["HISTORY_SENSE"].ToString() + colorTagString(paraUpChr + textDict["HISTORY_PARAM_UP"].ToString(), c_para_up_heal_text_color));
			}
			
			if(paraUpInt > 0)
			{
				paraUpDex.Add(colorTagString(playerName, colorString) + textDict["HISTORY_KNOWLEDGE"].ToString() + colorTagString(paraUpInt + textDict["HISTORY_PARAM_UP"].ToString(), c_para_up_heal_text_color));
			}
			
			if(paraDownInt > 0)
			{
				paraDownDex.Add(colorTagString(playerName, colorString) + textDict["HISTORY_KNOWLEDGE"].ToString() + colorTagString(paraDownInt + textDict["HISTORY_PARAM_DOWN"].ToString(), c_para_down_text_color));
			}
			
			if(heal > 0)
			{
				heals.Add(colorTagString(playerName, colorString) + textDict["HISTORY_HEAL_HEADER"].ToString() + colorTagString(heal.ToString(), c_para_up_heal_text_color) + textDict["HISTORY_HEAL_FOOTER"].ToString());
			}
			
			if(damage > 0)
			{
				if(isTired == true)
				{
					tiredDamageCount++;
					tiredDamageSum += damage;
				}
				else
				{
					damageCount++;
					damageSum += damage;
				}
			}
			if(isCritical == true)
			{
				criticalCount++;
			}
			if(isDown == true)
			{
				dwonCnt++;
			}
		}

		if(criticalCount > 0)
		{
			texts.Add(textDict["HISTORY_CRITICAL"].Trans (new Hashtable() {
				{"count", criticalCount.ToString()}
			}));
		}
		
		// Same single-versus-multi template rule as in the performance branch; hit totals use the
		// acting guild's damage color.
		if(damageCount > 1)
		{
			texts.Add(textDict["HISTORY_MULTI_DAMAGE_HEADER"].Trans (new Hashtable() {
				{"count", damageCount.ToString()}
			}) + colorTagString(damageSum.ToString(), otherDamageColor) + textDict["HISTORY_DAMAGE_FOOTER"].ToString());
		}
		else if(damageCount > 0)
		{
			texts.Add(textDict["HISTORY_DAMAGE_HEADER"].Trans (new Hashtable() {
				{"count", damageCount.ToString()}
			}) + colorTagString(damageSum.ToString(), otherDamageColor) + textDict["HISTORY_DAMAGE_FOOTER"].ToString());
		}
		
		if(tiredDamageCount > 1)
		{
			texts.Add(textDict["HISTORY_MULTI_TIRED_DAMAGE_HEADER"].Trans (new Hashtable() {
				{"count", tiredDamageCount.ToString()}
			}) + colorTagString(tiredDamageSum.ToString(), otherDamageColor) + textDict["HISTORY_DAMAGE_FOOTER"].ToString());
		}
		else if(tiredDamageCount > 0)
		{
			texts.Add(textDict["HISTORY_TIRED_DAMAGE_HEADER"].Trans (new Hashtable() {
				{"count", tiredDamageCount.ToString()}
			}) + colorTagString(tiredDamageSum.ToString(), otherDamageColor) + textDict["HISTORY_DAMAGE_FOOTER"].ToString());
		}
		
		if(dwonCnt > 0)
		{
			texts.Add(textDict["HISTORY_DOWN"].Trans (new Hashtable() {
				{"count", dwonCnt.ToString()}
			}));
			
			// The bonus line appears only inside the down branch, so a bonus with no down entries
			// is never shown.
			if(damageBonusSum > 0)
			{
				texts.Add(textDict["HISTORY_DOWN_BONUS"].Trans (new Hashtable() {
					{"point", damageBonusSum.ToString()}
				}));
			}
		}
		
		// Support skills are listed only on the main pass. The first card gets a plain suffix,
		// each later card is wrapped in header and footer text, and every card line is followed by
		// its skill name and level.
		if(!is_add_effect)
		{
			for(int i = 0; i < SupportSkillList.Count; i++)
			{
				JSON.JsonParse skill = SupportSkillList[i];
				JSON.JsonParse support = MasterData.GetAll("cardskill.cardskill");
				// The skill name comes from the cardskill.cardskill row indexed by the support
				// entry's card_id.
				string skillName = support[skill["card_id"].ToInt()]["name"].ToString();
				MCard card = MCard.Get(skill["card_id"].ToInt());
				string cardname = colorTagString(card.Charactor.Name, damageColor);
				
				string supportSkillName = textDict["HISTORY_SUPPORT_SKILL_NAME_LV"].Trans (new Hashtable() {
					{"name", skillName},
					{"level", skill["skill_level"].ToInt()},
				});
				
				
				if(i == 0)
				{
					texts.Add(cardname + textDict["HISTORY_SUPPORT_SKILL_NAME"].ToString());
				}
				else
				{
					texts.Add(textDict["HISTORY_MORE_SUPPORT_SKILL_NAME_HEADER"].ToString() + cardname + textDict["HISTORY_MORE_SUPPORT_SKILL_NAME_FOOTER"].ToString());
				}
				
				texts.Add(colorTagString(supportSkillName, damageColor));
			}
		}
		
		foreach(var paraUp in paraUpStr)
		{
			texts.Add(paraUp);
		}
		
		foreach(var paraDown in paraDownStr)
		{
			texts.Add(paraDown);
		}
		
		foreach(var paraUp in paraUpLuk)
		{
			texts.Add(paraUp);
		}
		
		foreach(var paraDown in paraDownLuk)
		{
			texts.Add(paraDown);
		}
		
		foreach(var paraUp in paraUpDex)
		{
			texts.Add(paraUp);
		}
		
		foreach(var paraDown in paraDownDex)
		{
			texts.Add(paraDown);
		}
		
		foreach(var healStr in heals)
		{
			texts.Add(healStr);
		}
		
		// The popularity line uses the leader character passed in, and appears only on the main
		// pass when the value is positive; the -1 default keeps it hidden.
		if(_acquirePopularity > 0 && !is_add_effect)
		{
			string actTmp = colorTagString(leaderCharactor.Name, damageColor) + textDict["HISTORY_POPULAR_HEADER"].ToString() + colorTagString(_acquirePopularity.ToString(), c_para_up_heal_text_color) + textDict["HISTORY_POPULAR_FOOTER"].ToString();
			texts.Add(actTmp);
		}

		return texts;
	}
}

/*
 * Guild state built from server JSON and updated partially: setData overwrites only fields whose
 * keys are present and leaves the rest as they were. It also keeps the guild's players by id. It
 * resolves the performance skill against two master-data tables. It can swap two players'
 * front/back flags from a shift history entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class GvgGuildInfo {
	private int _numEntryMemberFront;
	private int _numEntryMemberBack;
	private long _point;
	private int _performanceSkillId;
	private int _performanceSkillLevel;
	private Utils.DateTime _performanceBootDate;
	private Utils.DateTime _performanceEndDate;
	private float _performanceRestBootSec;
	private float _pertformaceRestEndSec;
	private int _performanceBootType;
	private bool _isPerformanceBootAttack;
	private int _performanceEffectValue;

	private string _name = string.Empty;
	private string _guild_id = string.Empty;
	private string _performanceSkillName = string.Empty;
	private string _performanceAttribute = string.Empty;
	/// <summary>
	/// Player id to GvgPlayerInfo; this class only adds or updates entries in place, so references
	/// held elsewhere see the new values.
	/// </summary>
	private Dictionary<string, GvgPlayerInfo> _playerDict;

	public GvgGuildInfo() {
		_playerDict = new Dictionary<string, GvgPlayerInfo>();
	}

	public GvgGuildInfo(JSON.JsonParse jsonData) {
		_playerDict = new Dictionary<string, GvgPlayerInfo>();
		setData(jsonData);
	}

	public string GuildName { get { return _name; } }

	public string GuildId { get { return _guild_id; } }

	public int NumEntryMemberFront { get { return _numEntryMemberFront; } }

	public int NumEntryMemberBack { get { return _numEntryMemberBack; } }

	// 点数を計算して呼び出されるので、値を更新する際に使用される
	public long Point {
		// Settable so callers can store a recalculated score.
		get { return _point; }
		set { _point = value; }
	}

	public Dictionary<string, GvgPlayerInfo> PlayerDict { get { return _playerDict; } }

	public int PerformanceSkillId { get { return _performanceSkillId; } }

	public string PerformanceSkillName { get { return _performanceSkillName; } }

	public string PerformanceSkillAttribute { get { return _performanceAttribute; } }

	public int PerformanceSkillLevel { get { return _performanceSkillLevel; } }

	public Utils.DateTime PerformanceBootDate { get { return _performanceBootDate; } }

	public Utils.DateTime PerformanceEndDate { get { return _performanceEndDate; } }

	public float PerformanceRestBootSec { get { return _performanceRestBootSec; } }

	public float PerformanceRestEndSec { get { return _pertformaceRestEndSec; } }

	public int PerformanceBootType { get { return _performanceBootType; } }

	public bool IsPerformanceBootAttack { get { return _isPerformanceBootAttack; } }

	// trueの場合、データのロードを行う
	public bool IsWaitPerformanceBootAttackReload { get; set; }

	public int PerformanceEffectValue {  get { return _performanceEffectValue; } } 

	/// <summary>
	/// データをセットする
	/// </summary>
	public void setData(JSON.JsonParse jsonData) {
		if(jsonData.Contains("name")) {
			_name = jsonData["name"].ToString();
		}

		// player_matchingとplayer_entryでkeyが異なるため
		if(jsonData.Contains("guild_id")) {
			_guild_id = jsonData["guild_id"].ToString();
		} else if(jsonData.Contains("id")) {
			_guild_id = jsonData["id"].ToString();
		}

		if(jsonData.Contains("point")) {
			// Read with ToInt, so the long field holds an int-range value.
			_point = jsonData["point"].ToInt();
		}

		if(jsonData.Contains("player_list")) {
			// All known players are set to rear before the list is merged, so only listed players
			// can end up front.
			SetPlayerInfoList(jsonData["player_list"]);
		}

		if(jsonData.Contains("entry_front")) {
			_numEntryMemberFront = jsonData["entry_front"].ToInt();
		}
		if(jsonData.Contains("entry_back")) {
			_numEntryMemberBack = jsonData["entry_back"].ToInt();
		}

		if(jsonData.Contains("performance_skill_id")) {
			_performanceSkillId = jsonData["performance_skill_id"].ToInt();

			// idが0なら強化無し
			if(_performanceSkillId > 0) {
				// The skill name comes from the player skill master by id. The performance master
				// is then scanned in order, and the first row with the same skill_id supplies
				// attribute and boot type.
				JSON.JsonParse query = MasterData.GetAll("player.playerskill");
				JSON.JsonParse playerSkillParam = query[_performanceSkillId];
				_performanceSkillName = playerSkillParam["name"].ToString();

				// 該当する技能演舞スキルデータを探す
				JSON.JsonParse performanceParam = MasterData.GetAll("guildbattle.guildbattleperformance");
				foreach(KeyValuePair<string, JSON.JsonParse> param in performanceParam.Items) {
					if(param.Value["skill_id"].ToInt() == _performanceSkillId) {
						_performanceAttribute = param.Value["boot_attribute"].ToString();
						_performanceBootType = param.Value["boot_type"].ToInt();
						// The boot-attack flag is simply boot_type equal to 5; if no row matches,
						// the previous attribute, boot type and flag are kept.
						_isPerformanceBootAttack = param.Value["boot_type"].ToInt() == 5;
						break;
					}
				}
			}
			else {
				_performanceSkillName = string.Empty;
				_performanceAttribute = string.Empty;
				// An id of 0 or below clears the skill fields and sets boot type to -1.
				_performanceBootType = -1;
				_isPerformanceBootAttack = false;
			}
		}
		if(jsonData.Contains("performance_skill_level")) {
			_performanceSkillLevel = jsonData["performance_skill_level"].ToInt();
		}
		if(jsonData.Contains("performance_boot_at")) {
			System.DateTime d;
			// The string is test-parsed first; an unparseable value stores null instead of a date.
			if(System.DateTime.TryParse(jsonData["performance_boot_at"].ToString(), out d)) {
				_performanceBootDate = jsonData["performance_boot_at"].ToDateTime();
			}
			else {
				_performanceBootDate = null;
			}
				
		}
		if(jsonData.Contains("performance_end_at")) {
			System.DateTime d;
			if(System.DateTime.TryParse(jsonData["performance_end_at"].ToString(), out d)) {
				_performanceEndDate = jsonData["performance_end_at"].ToDateTime();
			}
			else {
				_performanceEndDate =null;
			}
		}
		if(jsonData.Contains("rest_second_until_boot")) {
			_performanceRestBootSec = jsonData["rest_second_until_boot"].ToFloat();
		}
		if(jsonData.Contains("rest_second_until_boot_end")) {
			_pertformaceRestEndSec = jsonData["rest_second_until_boot_end"].ToFloat();
		}

		if(jsonData.Contains("performance_effect_value")) {
			_performanceEffectValue = jsonData["performance_effect_value"].ToInt();
		}

		// Every setData call clears the reload flag, even when no performance key was present.
		IsWaitPerformanceBootAttackReload = false;
	}

	public void SetPlayerInfoList(JSON.JsonParse playerList) {
		// Players absent from the new list keep their records but become rear.
		foreach(var it in _playerDict.Values) {
			it.IsFront = false;
		}

		foreach(JSON.JsonParse player in playerList) {
			SetPlayerInfo(player);
		}
	}

	public void SetPlayerInfo(JSON.JsonParse player) {
		string playerId = player["player_id"].ToString();
		if(_playerDict.ContainsKey(playerId)) {
			_playerDict[playerId].setData(player);
		} else {
			_playerDict[playerId] = new GvgPlayerInfo(player);
		}
	}

	public string SearchPlayerName(string playerId) {
		string name = null;
		if(_playerDict.ContainsKey(playerId)) {
			name = _playerDict[playerId].NickName;
		}
		return name;
	}

	/// <summary>
	/// シフトする前のポジション情報にセットする
	/// </summary>
	public void SetPositionBeforeShift(JSON.JsonParse data) {
		// Both ids must already be in the table. is_front true makes player_id front and
		// to_player_id rear; false does the opposite.
		string playerId = data["history"]["player_id"].ToString();
		string toPlayerId = data["history"]["to_player_id"].ToString();
		if(data["history"]["is_front"].ToBoolean()) {
			_playerDict[playerId].IsFront = true;
			_playerDict[toPlayerId].IsFront = false;
		} else {
			_playerDict[playerId].IsFront = false;
			_playerDict[toPlayerId].IsFront = true;
		}
	}
}

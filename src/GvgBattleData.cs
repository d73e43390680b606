/*
 * Holds one battle's state: both guilds, a merged player table covering both sides, the current
 * player's id and the command item counts. The guild setters update each guild's own player table
 * and then, separately, the merged table. The two tables therefore hold distinct GvgPlayerInfo
 * objects for the same player, and changes to one are not seen in the other.
 */
using UnityEngine;
using System.Collections.Generic;

public class GvgBattleData {
	// 自分のチームの情報
	private GvgGuildInfo _myGuildInfo;
	public GvgGuildInfo MyGuildInfo { get { return _myGuildInfo; } }

	// 相手のチームの情報
	private GvgGuildInfo _targetGuildInfo;
	public GvgGuildInfo TargetGuildInfo { get { return _targetGuildInfo; } }

	// 自分のPlayerId
	private string _myPlyerId;
	public string MyPlyerId { get { return _myPlyerId; } }

	// 自分のPlayerInfo
	public GvgPlayerInfo PlayerInfo { get { return MyGuildInfo.PlayerDict[_myPlyerId]; } }

	// 自分のguild_id
	private string _myGuildId;
	public string MyGuildId {
		get { return _myGuildId; }
		set { _myGuildId = value; }
	}

	// プレイヤーリスト
	// 自分のチームと、相手のチームを合わせたリスト
	private Dictionary<string, GvgPlayerInfo> _playerDict;

	// 全国決戦コマンド
	private GvgCommandManager _commandManager;
	public GvgCommandManager CommandManager { get { return _commandManager; } }

	public GvgBattleData() {
		_myGuildInfo = new GvgGuildInfo();
		_targetGuildInfo = new GvgGuildInfo();
		_playerDict = new Dictionary<string, GvgPlayerInfo>();
		_commandManager = new GvgCommandManager();
	}

	// 自分のGuildInfoを更新
	public void setMyGuildInfo(JSON.JsonParse myGuild) {
		if(myGuild == null) {
			return;
		}

		MyGuildInfo.setData(myGuild);

		// ポジションの情報は、is_frontが常にfalseになるので別途設定しなおす
		foreach(var it in MyGuildInfo.PlayerDict.Values) {
			// Merged-table players of this guild are first set to rear, so anyone missing from
			// this player_list stays rear; the loop below restores is_front for those listed.
			if(_playerDict.ContainsKey(it.PlayerId)) {
				_playerDict[it.PlayerId].IsFront = false;
			}
		}



		// myGuild must contain player_list; each entry updates the existing merged record field by
		// field or adds a new one.
		foreach(JSON.JsonParse player in myGuild["player_list"]) {
			string playerId = player["player_id"].ToString();
			if(_playerDict.ContainsKey(playerId)) {
				_playerDict[playerId].setData(player);
			} else {
				_playerDict[playerId] = new GvgPlayerInfo(player);
			}
		}

		_myGuildId = MyGuildInfo.GuildId;
	}
	
	// 対戦GuildInfoを更新
	public void setEnemyGuildInfo(JSON.JsonParse enemyGuild) {
		if(enemyGuild == null) {
			return;
		}

		TargetGuildInfo.setData(enemyGuild);

		// ポジションの情報は、全部falseになるので、別途設定しなおす
		foreach(var it in TargetGuildInfo.PlayerDict.Values) {
			if(_playerDict.ContainsKey(it.PlayerId)) {
				_playerDict[it.PlayerId].IsFront = false;
			}
		}

		foreach(JSON.JsonParse player in enemyGuild["player_list"]) {
			string playerId = player["player_id"].ToString();

			if(_playerDict.ContainsKey(playerId)) {
				_playerDict[playerId].setData(player);
			} else {
				_playerDict[playerId] = new GvgPlayerInfo(player);
			}
		}
	}

	// 自分のプレイヤー情報をセット
	public void setPlayerInfo(JSON.JsonParse player) {
		if(player == null) {
			return;
		}

		// Must run before the PlayerInfo property is read, since that property indexes the own
		// guild's table with this id.
		_myPlyerId = player["player_id"].ToString();

		// Only the own guild's table is updated, not the merged one.
		MyGuildInfo.SetPlayerInfo(player);
	}

	public void setPlayerList(JSON.JsonParse jsonData) {
		if(jsonData == null) {
			return;
		}

		// Merges without resetting IsFront first, unlike the guild setters.
		foreach(JSON.JsonParse player in jsonData["player_list"]) {
			string playerId = player["player_id"].ToString();
			if(_playerDict.ContainsKey(playerId)) {
				_playerDict[playerId].setData(player);
			} else {
				_playerDict[playerId] = new GvgPlayerInfo(player);
			}
		}
	}

	/// <summary>
	/// プレイヤー名を取得する
	/// </summary>
	/// <param name="playerId">Player identifier.</param>
	public string SearchPlayerName(string playerId) {
		string name = null;
		// Unknown ids give null rather than throwing.
		if(_playerDict.ContainsKey(playerId)) {
			name = _playerDict[playerId].NickName;
		}
		return name;
	}

	public GvgPlayerInfo getPlayerInfo(string playerId) {
		GvgPlayerInfo playerInfo = null;
		if(_playerDict.ContainsKey(playerId)) {
			playerInfo = _playerDict[playerId];
		}

		return playerInfo;
	}
}

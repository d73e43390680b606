/*
 * Holds GvG battle result data taken from JSON. It covers guild and personal experience before and
 * after the battle, popularity with title ids, both sides' points and the reward list. The JSON
 * constructors start every field at 0 and overwrite only the keys present, so missing keys or a
 * null section leave zeros. The parameterless constructors instead fill fixed non-zero sample
 * values. GvgBattleResultData builds two experience records and one popularity record from
 * sections of a single response. It joins the "win" and "enter" reward lists, and IsPlayerGuildWin
 * compares the two point totals.
 */
using UnityEngine;
using System.Collections.Generic;

//ギルドのexp, 自分のexp, popularity をデータとして格納
public class GvgBattleResultExpData {
	public int beforExp;
	public int beforExpProgress;
	public int beforLevel;
	public int afterExp;
	public int afterExpProgress;
	public int afterLevel;
	/// <summary>
	/// Fixed sample numbers, unlike the JSON constructor, which starts from zeros.
	/// </summary>
	public GvgBattleResultExpData() {
		this.beforExp = 0;
		this.beforExpProgress = 100;
		this.beforLevel = 300;
		this.afterExp = 1500;
		this.afterExpProgress = 100;
		this.afterLevel = 300;
	}
	/// <summary>
	/// For example, {"after_level": 5} gives afterLevel 5 and 0 for every other field; a null
	/// jsonData leaves all zeros.
	/// </summary>
	public GvgBattleResultExpData(JSON.JsonParse jsonData) {
		this.beforExp = 0;
		this.beforExpProgress = 0;
		this.beforLevel = 0;
		this.afterExp = 0;
		this.afterExpProgress = 0;
		this.afterLevel = 0;
		if (jsonData != null) {
			if (jsonData.Contains("before_experience")) this.beforExp = jsonData ["before_experience"].ToInt ();
			if (jsonData.Contains("before_exp_progress")) this.beforExpProgress = jsonData ["before_exp_progress"].ToInt ();
			if (jsonData.Contains("before_level")) this.beforLevel = jsonData ["before_level"].ToInt ();
			if (jsonData.Contains("after_experience")) this.afterExp = jsonData ["after_experience"].ToInt ();
			if (jsonData.Contains("after_exp_progress")) this.afterExpProgress = jsonData ["after_exp_progress"].ToInt ();
			if (jsonData.Contains("after_level")) this.afterLevel = jsonData ["after_level"].ToInt ();
		}
	}
}

public class GvgBattleResultPopularityData {
	public int beforPop;
	public int beforPopProgress;
	public int beforLevel;
	public int beforTitleId;
	public int afterPop;
	public int afterPopProgress;
	public int afterLevel;
	public int afterTitleId;
	public GvgBattleResultPopularityData() {
		this.beforPop = 600;
		this.beforPopProgress = 0;
		this.beforLevel = 10;
		this.beforTitleId = 25;
		this.afterPop = 1500;
		this.afterPopProgress = 0;
		this.afterLevel = 12;
		this.afterTitleId = 26;
	}
	public GvgBattleResultPopularityData(JSON.JsonParse jsonData) {
		this.beforPop = 0;
		this.beforPopProgress =0 ;
		this.beforLevel = 0;
		this.beforTitleId = 0;
		this.afterPop = 0;
		this.afterPopProgress = 0;
		this.afterLevel= 0;
		this.afterTitleId = 0;
		if (jsonData != null) {
			if (jsonData.Contains("before_popularity")) this.beforPop = jsonData ["before_popularity"].ToInt ();
			// The progress fields read the same "before_exp_progress" and "after_exp_progress"
			// keys that GvgBattleResultExpData uses.
			if (jsonData.Contains("before_exp_progress")) this.beforPopProgress = jsonData ["before_exp_progress"].ToInt ();
			if (jsonData.Contains("before_level")) this.beforLevel = jsonData ["before_level"].ToInt ();
			if (jsonData.Contains("before_title_id")) this.beforTitleId = jsonData ["before_title_id"].ToInt ();
			if (jsonData.Contains("after_popularity")) this.afterPop = jsonData ["after_popularity"].ToInt ();
			if (jsonData.Contains("after_exp_progress")) this.afterPopProgress = jsonData ["after_exp_progress"].ToInt ();
			if (jsonData.Contains("after_level")) this.afterLevel = jsonData ["after_level"].ToInt ();
			if (jsonData.Contains("after_title_id")) this.afterTitleId = jsonData ["after_title_id"].ToInt ();
		}
	}
}

public class GvgBattleResultData {
	private GvgBattleResultExpData _guildExpData;
	private GvgBattleResultExpData _gvgExpData;
	private GvgBattleResultPopularityData _gvgPopularityData;
	private List<JSON.JsonParse> _rewardListData;
	
	//ここのデータはJson内では別関数で持たれてるため単体で持つ
	private long _myPoint;
	private long _targetPoint;
	
	public GvgBattleResultData () {
		this._guildExpData = new GvgBattleResultExpData ();
		this._gvgExpData = new GvgBattleResultExpData ();
		this._gvgPopularityData = new GvgBattleResultPopularityData ();
		// Both sides start at 1000, so IsPlayerGuildWin returns false for this default data.
		this._myPoint = this._targetPoint = 1000;
		this._rewardListData = new List<JSON.JsonParse>();
	}
	
	public  GvgBattleResultData (JSON.JsonParse jsonData) {
		//result
		this._guildExpData = new GvgBattleResultExpData (jsonData ["result_guild_exp"]);
		this._gvgExpData = new GvgBattleResultExpData (jsonData ["result_surmmary_exp"]);
		this._gvgPopularityData = new GvgBattleResultPopularityData (jsonData ["result_charactor"]);
		// "battle_point" takes priority over "battle_info"; if neither key exists, both points
		// keep the long default of 0.
		if (jsonData.Contains ("battle_point")) {
			this._targetPoint = jsonData ["battle_point"] ["target_point"].ToInt ();
			this._myPoint = jsonData ["battle_point"] ["point"].ToInt ();
		}else if (jsonData.Contains ("battle_info")) {
			this._targetPoint = jsonData ["battle_info"] ["target_point"].ToInt ();
			this._myPoint = jsonData ["battle_info"] ["point"].ToInt ();
		}
		if (this._rewardListData != null) {
			this._rewardListData.Clear ();
		}
		// Rewards for winning come first, and the "enter" rewards are appended after them.
		this._rewardListData = jsonData["rewarded_list"]["win"].ToList ();
		this._rewardListData.AddRange (jsonData["rewarded_list"]["enter"].ToList ()); 
	}
	public long MyPoint  {
		get {
			return this._myPoint;
		}
	}
	public long TargetPoint  {
		get {
			return this._targetPoint;
		}
	}
	
	public GvgBattleResultExpData GuildExpData {
		get {
			return _guildExpData;
		}
	}
	
	public GvgBattleResultExpData GvgExpData {
		get {
			return _gvgExpData;
		}
	}
	
	public GvgBattleResultPopularityData GvgPopularityData {
		get {
			return _gvgPopularityData;
		}
	}
	public List<JSON.JsonParse> RewardListData {
		get {
			return _rewardListData;
		}
	}

	public bool IsPlayerGuildWin () {
		// A strict comparison, so a tie such as 1200 against 1200 is not a win.
		return this._myPoint > this._targetPoint;
	}
	
}

/*
 * One player's battle record, filled from server JSON by setData. setData changes only fields
 * whose keys are present, so partial payloads merge into an existing record. Stats are kept as
 * default and additional parts, and HP against MaxHp gives the Dead/Tired/Fine status. Image paths
 * and guild battle points are looked up on demand from the character master and the logged-in
 * user's data.
 */
using UnityEngine;
using System.Collections.Generic;

public class GvgPlayerInfo {
	public enum Status {
		Dead = 0,
		Tired,
		Fine,
	}

	public enum ApRecoverType {
		/// <summary>
		/// Values start at 1; SetApRecoverDict casts the JSON keys to these numbers.
		/// </summary>
		Challenge = 1,
		PushNotification,
		LastChallege,
		LastPushNotification,
	}


	private int _vit_default;
	private int _chr_default;
	private int _int_default;

	private int _vit_additional;
	private int _chr_additional;
	private int _int_additional;

	private int _rest_second_until_clear_para_up;
	public bool IsClearedParaUp { get; set; }


	public bool IsFront { get; set; }
	private int _leaderCardCharaId;
	public bool CanBootSpecialtySkill { get; private set; }
	private int _position;

	private Utils.DateTime _entered_at;

	/// <summary>
	/// Captured once at construction; GuildBattlePoint and MaxGuildBattlePoint read from it, so
	/// every instance reports the same user's values rather than this player's.
	/// </summary>
	private MUser User = MUser.Get();

	public GvgPlayerInfo() {
		ApRecoverDict = new Dictionary<ApRecoverType, bool>();
	}

	public GvgPlayerInfo(JSON.JsonParse jsonData) {
		ApRecoverDict = new Dictionary<ApRecoverType, bool>();
		setData(jsonData);
	}

	/// <summary>
	/// 魔力
	/// </summary>
	public int Vit { get { return _vit_default; } }
	/// <summary>
	/// 敏捷
	/// </summary>
	public int Chr { get { return _chr_default; } }
	/// <summary>
	/// 器用
	/// </summary>
	public int Int { get { return _int_default; } }


	/// <summary>
	/// Additional amounts are exposed separately; Vit, Chr and Int return only the default part.
	/// </summary>
	public int Vit_Add { get { return _vit_additional; } }
	public int Chr_Add { get { return _chr_additional; } }
	public int Int_Add { get { return _int_additional; } }

	/// <summary>
	/// パラメーターが上昇開始までの時間
	/// </summary>
	public int RestSecUtilParaClear { get { return _rest_second_until_clear_para_up; } }

	/// <summary>
	/// ポジション
	/// </summary>
	public int Position { get { return _position; } }

	/// <summary>
	/// リーダーカードのキャラID
	/// </summary>
	public int LeaderCardCharaId { get { return _leaderCardCharaId; } }

	/// <summary>
	/// 集計レベル
	/// </summary>
	public int Level { get; set; }

	/// <summary>
	/// 今会戦で獲得した戦功
	/// </summary>
	public int Point { get; set; }

	/// <summary>
	/// 今会戦で獲得した特技点数
	/// </summary>
	public int SpecialtyPoint { get; private set; }

	/// <summary>
	/// 全国決戦での戦功
	/// </summary>
	public int GuildBattlePoint { get { return User.Data["guild_battle_point"].ToInt(); } }

	/// <summary>
	/// 全国決戦での最大戦功
	/// </summary>
	public int MaxGuildBattlePoint { get { return User.Data["max_guild_battle_point"].ToInt(); } }

	/// <summary>
	/// 現HP（現AP、現在APと表現している箇所もあり）
	/// </summary>
	public int CurrentHp { get; set; }

	/// <summary>
	/// 上限HP（上限AP、最大APと表現している箇所もあり）
	/// </summary>
	public int MaxHp { get; set; }

	/// <summary>
	/// 現Hpから計算した疲労状態を返す
	/// </summary>
	public Status CurrentStatus { get { return getStatus(CurrentHp); } }

	/// <summary>
	/// 自分がすでにエントリー済みかどうか
	/// </summary>
	public bool isEntered { get; private set; }

	/// <summary>
	/// プレイヤーID
	/// </summary>
	public string PlayerId { get; private set; }

	/// <summary>
	/// プレイヤーの名前
	/// </summary>
	public string NickName { get; private set; }

	/// <summary>
	/// ApRecoverの有無を確認するDict
	///	ApRecoverType : bool
	/// </summary>
	public Dictionary<ApRecoverType, bool> ApRecoverDict { get; private set; }

	/// <summary>
	/// 主カードパス
	/// </summary>
	public string ThumbnailImagePath { get {
			// Resolved from the leader character id through the character master on every read.
			MCharactor card = MCharactor.Get(_leaderCardCharaId);
			return card.GetThumbnailPath(ImageSize.Small);
		}
	}

	/// <summary>
	/// Partial update: each field changes only when its key is present, so missing keys keep the
	/// old value rather than resetting it.
	/// </summary>
	public void setData(JSON.JsonParse jsonData) {
		if(jsonData.Contains("vit_default")) {
			_vit_default = jsonData["vit_default"].ToInt();
		}
		if(jsonData.Contains("chr_default")) {
			_chr_default = jsonData["chr_default"].ToInt();
		}
		if(jsonData.Contains("int_default")) {
			_int_default = jsonData["int_default"].ToInt();
		}

		if(jsonData.Contains("vit_additional")) {
			_vit_additional = jsonData["vit_additional"].ToInt();
		}
		if(jsonData.Contains("chr_additional")) {
			_chr_additional = jsonData["chr_additional"].ToInt();
		}
		if(jsonData.Contains("int_additional")) {
			_int_additional = jsonData["int_additional"].ToInt();
		}

		if(jsonData.Contains("rest_second_until_clear_para_up")) {
			_rest_second_until_clear_para_up = jsonData["rest_second_until_clear_para_up"].ToInt();
		}

		if(jsonData.Contains("level")) {
			Level = jsonData["level"].ToInt();
		}
		
		if(jsonData.Contains("max_hp")) {
			MaxHp = jsonData["max_hp"].ToInt();
		}
		if(jsonData.Contains("is_front")) {
			// GvgGuildInfo and GvgBattleData reset this to false before merging player lists, so
			// only listed players come back front.
			IsFront = jsonData["is_front"].ToBoolean();
		}
		if(jsonData.Contains("is_cleared_para_up")) {
			IsClearedParaUp = jsonData["is_cleared_para_up"].ToBoolean();
		}
		if(jsonData.Contains("can_boot_specialty_skill")) {
			CanBootSpecialtySkill = jsonData["can_boot_specialty_skill"].ToBoolean();
		}
		if(jsonData.Contains("current_hp")) {
			CurrentHp = jsonData["current_hp"].ToInt();
		}
		if(jsonData.Contains("position")) {
			_position = jsonData["position"].ToInt();
		}
		// 集計情報
		if(jsonData.Contains("point")) {
			Point = jsonData["point"].ToInt();
		}
		if(jsonData.Contains("specialty_point")) {
			SpecialtyPoint = jsonData["specialty_point"].ToInt();
		}
		// ユーザーカード情報
		if(jsonData.Contains("leaderchara_id")) {
			_leaderCardCharaId = jsonData["leaderchara_id"].ToInt();
		}
		if(jsonData.Contains("entered_at")) {
			System.DateTime d;
			// isEntered follows whether entered_at parses as a date; when it does not, the
			// previous _entered_at is kept.
			isEntered = System.DateTime.TryParse(jsonData["entered_at"].ToString(), out d);
			if(isEntered) {
				_entered_at = jsonData["entered_at"].ToDateTime();
			}
		}
		if(jsonData.Contains("player_id")) {
			PlayerId = jsonData["player_id"].ToString();
		}
		if(jsonData.Contains("nickname")) {
			NickName = jsonData["nickname"].ToString();
		}
		if(jsonData.Contains("ap_recover_dict")) {
			SetApRecoverDict(jsonData["ap_recover_dict"]);
		}
	}

	public void SetApRecoverDict(JSON.JsonParse dict) {
		// The table is replaced wholesale, unlike setData's field-by-field merge.
		ApRecoverDict.Clear();
		foreach(KeyValuePair<string, JSON.JsonParse> item in dict.Items) {
			// Keys must be numeric strings or int.Parse throws; numbers outside the enum still
			// cast and are stored.
			ApRecoverType type = (ApRecoverType) int.Parse(item.Key);
			ApRecoverDict[type] = item.Value.ToBoolean();
		}
	}

	/// <summary>
	/// HPをstatusに変換する
	/// </summary>
	/// <returns>The status.</returns>
	/// <param name="hp">Hp.</param>
	public Status getStatus(int hp) {
		// Zero or negative HP is Dead before any ratio is taken.
		if(hp <= 0) {
			return Status.Dead;
		}
		// Tired at 30% of MaxHp or less: with MaxHp 100, hp 30 is Tired and hp 31 is Fine. With
		// MaxHp 0 and positive hp the float division gives infinity, so the result is Fine.
		if(((float) hp / (float) MaxHp) <= 0.3f) {
			return Status.Tired;
		}
		return Status.Fine;
	}

	// NFの絵を取得
	public string getLeaderNFImagePath(ImageSize size)
	{
		// The image comes from the leader character's master record at the requested size.
		MCharactor card = MCharactor.Get(LeaderCardCharaId);		// leaderカードIDからカードの絵NFを取得
		return card.GetImagePath(size);
	}
}

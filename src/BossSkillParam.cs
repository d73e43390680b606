/*
 * One boss skill read from JSON: when it may fire (condition, condition_param, use_limit) and what
 * it does (effect_id, power, attack_frame, disp_text). isEnable checks the use count and a
 * progress window, and addUsed records each firing.
 */
using UnityEngine;
using System.Collections.Generic;
using JSON;

public class BossSkillParam
{
	public int priority { get; private set; }
	public BossBattleUtils.BossAttackType effect_id{ get; private set; }
	public Dictionary<string, int> effect_param { get; private set; }
	public int condition{ get; private set; }
	public Dictionary<string, int> condition_param { get; private set; }
	public int power{ get; private set; }

	public int attack_frame{ get; private set; }
	public string disp_text{ get; private set; }

	public int use_limit{ get; private set; }
	public int used_count{get;private set;}

	public BossSkillParam(JsonParse json)
	{
		this.priority = json ["priority"].ToInt ();
		this.effect_id = (BossBattleUtils.BossAttackType)json ["effect_id"].ToInt ();

		// effect_param is read only for Debuff or Healing; for Normal it stays null.
		if (this.effect_id > 0) {
			this.effect_param = new Dictionary<string, int> ();

			foreach (var data in json["effect_param"].Items) {
				this.effect_param.Add (data.Key, data.Value.ToInt ());
			}
		}

		this.condition = json ["condition"].ToInt ();

		this.condition_param = new Dictionary<string, int> ();
		foreach (var data in json["condition_param"].Items) {
			this.condition_param.Add (data.Key, data.Value.ToInt ());
		}

		this.attack_frame = json ["attack_frame"].ToInt ();
		this.disp_text = json ["disp_text"].ToString ();

		this.power = json ["power"].ToInt ();

		this.use_limit = json ["use_limit"].ToInt ();
		this.used_count = 0;
	}

	/// <summary>
	/// A use_limit of 0 or less means no limit. Progress is an integer percent, so 45 of 60 gives
	/// 75. The skill is enabled when that percent lies within minPoint..maxPoint inclusive, which
	/// defaults to 0..100.
	/// </summary>
	public bool isEnable(int currentPoint, int clearPoint)
	{
		if (this.use_limit > 0) {
			if (this.used_count >= this.use_limit) {
				return false;
			}
		}

		int maxPopint = 100;
		int minPoint = 0;

		int currentPercent = currentPoint * 100 / clearPoint;

		if (this.condition_param.ContainsKey ("maxPoint")) {
			maxPopint = condition_param ["maxPoint"];
		}
		if (this.condition_param.ContainsKey ("minPoint")) {
			minPoint = condition_param ["minPoint"];
		}

		if (minPoint <= currentPercent && currentPercent <= maxPopint) {
			return true;
		}

		return false;
	}

	public void addUsed()
	{
		this.used_count++;
	}
}

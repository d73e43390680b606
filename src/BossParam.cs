/*
 * Holds one boss's parsed stats, its progress toward clearPoint and its skill list. The
 * constructor reads the JSON and sorts the skills. AddDamage and BossHealing move currentPoint,
 * and BossAttack picks the next skill from those isEnable allows at the current progress.
 */
using UnityEngine;
using System.Collections.Generic;
using JSON;

public class BossParam
{
	public string name { get; private set; }
	public int level{ get; private set; }
	public BossBattleUtils.SubjectID subject{ get; private set; }
	public int clearPoint{ get; private set; }
	public int currentPoint{ get; private set; }
	public float defense{ get; private set; }

	public bool isClear{ get; private set;}

	List<BossSkillParam> skill_list;

	public BossParam (JsonParse json)
	{
		this.name = json ["name"].ToString ();
		this.level = json ["level"].ToInt ();
		this.subject = (BossBattleUtils.SubjectID)json ["subject"].ToInt ();
		this.defense = json ["defense"].ToFloat ();
		this.clearPoint = json ["clear_point"].ToInt ();
		this.currentPoint = 0;
		this.isClear = false;
		this.skill_list = new List<BossSkillParam> ();

		foreach (JsonParse data in json["skill_list"]) {
			this.skill_list.Add (new BossSkillParam (data));
		}

		// Sorts by ascending priority, then by condition; two condition-1 skills of equal priority
		// go by ascending probability.
		this.skill_list.Sort (
			(x, y) => {
				if (x.priority == y.priority)
				{
					if (x.condition == y.condition)
					{
						if (x.condition == 1)
						{
							return x.condition_param["probability"] - y.condition_param["probability"];
						}
					}

					return x.condition - y.condition;
				}

				return x.priority - y.priority;
			}
		);
	}

	/// <summary>
	/// Clamps at clearPoint and sets isClear, which nothing here resets.
	/// </summary>
	public void AddDamage(int damage)
	{
		currentPoint += damage;
		if (currentPoint >= clearPoint) {
			isClear = true;
			currentPoint = clearPoint;
		}
	}

	/// <summary>
	/// The first enabled condition-2 skill in sorted order wins outright. Otherwise it makes a
	/// weighted draw over the enabled skills: with weights 30 and 70, a value of 45 passes 30 and
	/// falls under 100, so the second skill is chosen. Each choice increments that skill's used
	/// count.
	/// </summary>
	public BossSkillParam BossAttack()
	{
		int probability = 0;
		List<BossSkillParam> list = new List<BossSkillParam> ();
		foreach (var skill in this.skill_list) {
			if (skill.isEnable (this.currentPoint, this.clearPoint)) {
				if (skill.condition == 2) { // must condition
					Debug.Log (skill.use_limit + ":" + skill.used_count);
					skill.addUsed ();
					return skill;
				} else {
					list.Add (skill);

					probability += skill.condition_param ["probability"];
				}
			}
		}

		int value = BossBattleUtils.GetRandom (probability);
		int current = 0;

		foreach (var skill in list) {
			current += skill.condition_param ["probability"];
			if (value < current) {
				skill.addUsed ();
				return skill;
			}
		}

		list [0].addUsed ();
		return list [0];
	}

	/// <summary>
	/// Lowers currentPoint by the skill's power, with no floor at 0.
	/// </summary>
	public void BossHealing(BossSkillParam skill)
	{
		this.currentPoint -= skill.power;
	}
}

/*
 * Holds one skill read from a JSON object: its trigger string, its skill id, the integer list
 * under "invocater", and one ActorSkillEffect parsed from each element of "effects", kept in array
 * order.
 */
using UnityEngine;
using System.Collections.Generic;
using JSON;

public struct ActorSkill
{
	public ActorSkill (JsonParse data)
	{
		trigger = data["trigger"].ToString();
		skill_id = data["skill_id"].ToInt();

		invocaterList = new List<int>();
		foreach (JsonParse item in data["invocater"])
		{
			invocaterList.Add(item.ToInt());
		}

		effectList = new List<ActorSkillEffect>();
		foreach (JsonParse item in data["effects"])
		{
			effectList.Add(new ActorSkillEffect(item));
		}
	}


	public
	string trigger { get; private set; }
	public
	int skill_id { get; private set; }
	public
	List<int> invocaterList { get; private set;}
	public
	List<ActorSkillEffect> effectList { get; private set; }
}

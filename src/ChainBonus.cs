/*
 * Holds one chain bonus read from JSON: priority and effect levels, skill id, effect value, name,
 * description, the condition string and the integer target list.
 */
using UnityEngine;
using JSON;
using System.Collections.Generic;

public struct ChainBonus
{
	/// <summary>
	/// : this() zero-initializes the struct so its auto-properties can be assigned inside the
	/// constructor.
	/// </summary>
	public ChainBonus (JsonParse data) : this()
	{
		priorityLevel = data["priority_level"].ToInt();
		effectLevel = data["effect_level"].ToInt();
		skillID = data["skill_id"].ToInt();
		effectValue = data["effect_value"].ToInt();
		name = data["name"].ToString();
		description = data["description"].ToString();
		condition = data["condition"].ToString();

		targetList = new List<int>();
		foreach (JsonParse item in data["target"])
		{
			targetList.Add(item.ToInt());
		}
	}

	public int priorityLevel { get; private set; }
	public int effectLevel { get; private set; }
	public int skillID { get; private set; }
	public int effectValue { get; private set; }
	public string name { get; private set; }
	public string description { get; private set; }
	public string condition { get; private set; }
	public List<int> targetList { get; private set; }
}

/*
 * Holds one skill effect read from JSON: its name, text and integer value, the integer ids under
 * "target", and every key of the "result" object paired with its unparsed JsonParse value for
 * callers to read later.
 */
using UnityEngine;
using System.Collections.Generic;
using JSON;

public struct ActorSkillEffect
{

	public ActorSkillEffect(JsonParse data)
	{
		resultList = new Dictionary<string, JsonParse>();
		foreach (KeyValuePair<string, JsonParse> item in data["result"].Items)
		{
			resultList.Add(item.Key, item.Value);
		}
		text = data["text"].ToString();
		name = data["name"].ToString();
		effectValue = data["value"].ToInt();
		targetList = new List<int>();
		foreach (JsonParse item in data["target"])
		{
			targetList.Add(item.ToInt());
		}
	}

	public Dictionary<string, JsonParse> resultList { get; private set; }
	public string text { get; private set;}
	public string name { get; private set; }
	public int effectValue { get; private set; }
	public List<int> targetList { get; private set; }
}

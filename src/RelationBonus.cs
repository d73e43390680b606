/*
 * Holds one relation bonus read from JSON: its integer target ids, its name and its relationship
 * id.
 */
using UnityEngine;
using JSON;
using System.Collections.Generic;

public struct RelationBonus
{
	public RelationBonus (JsonParse data)
	{
		targetList = new List<int> ();
		foreach (JsonParse item in data["target"]) {
			targetList.Add (item.ToInt ());
		}

		name = data["name"].ToString ();
		relationshipID = data["relationship_id"].ToInt ();
	}

	public List<int> targetList { get; private set; }
	public string name { get; private set; }
	public int relationshipID { get; private set; }
}

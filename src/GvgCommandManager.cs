/*
 * Tracks remaining uses per command skill id: initCount rebuilds the table from every list in the
 * JSON, and consume subtracts one.
 */
using UnityEngine;
using System.Collections.Generic;

public class GvgCommandManager {
	// コマンドのアイテム数を算出
	public Dictionary<int, int> restCount { get; private set; }

	public GvgCommandManager() {
	}

	/// <summary>
	/// アイテム数を初期化する
	/// </summary>
	public void initCount(JSON.JsonParse json) {
		restCount = new Dictionary<int, int>();
		foreach(var it in json.Items) {
			foreach(JSON.JsonParse item in it.Value.ToList()) {
				restCount[item["skill_id"].ToInt()] = item["count"].ToInt();
			}
		}
	}

	/// <summary>
	/// アイテムを消費する
	/// </summary>
	public void consume(int commandId) {
		// Ids not loaded by initCount throw KeyNotFoundException; counts are not floored at zero.
		restCount[commandId]--;
	}
}

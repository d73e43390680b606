/*
 * Sets the name and line text on a character speech balloon drawn with LWF, and holds back any
 * text set before the movie is ready. OnEnable starts localInit, which waits one frame at a time
 * until lwfParts has a loaded lwf and then replays the cached text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserHomeCharaMessage : MonoBehaviour
{
	/// <summary>
	/// カード台詞枠のLWFParts
	/// </summary>
	public LWFParts lwfParts;
	/// <summary>
	/// 初期化が済んだかどうか
	/// </summary>
	private bool isInit = false;
	/// <summary>
	/// 初期化が済んでいない場合に、設定されたテキストを保存しておくキャッシュ。
	/// 初期化が済んでから中身を使用して貯めたデータを消す。
	/// </summary>
	private Dictionary<string, string> textCache = new Dictionary<string, string>();

	public void Awake() {
		// Falls back to an LWFParts on this object when none is assigned.
		if(null == lwfParts) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	public void OnEnable() {
		if(!isInit) {
			StartCoroutine(localInit());
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns></returns>
	private IEnumerator localInit() {
		while(true) {
			if(null != lwfParts.lwfObject && null != lwfParts.lwfObject.lwf) {
				break;
			}
			yield return null;
		}
		
		isInit = true;
		
		foreach(KeyValuePair<string ,string> kv in textCache) {
			this.SetText(kv.Key, kv.Value);
		}
		textCache.Clear();
	}
	
	public void setBalloonName(string text) {
		SetText("text_balloonName", text);
	}

	public void setBalloonSerif(string text) {
		SetText("text_balloonSerif", text);
	}

	private void SetText(string name, string text) {
		if(!isInit) {
			// Keyed by field name, so a later value for the same field replaces an earlier one.
			textCache[name] = text;
			return;
		}
		lwfParts.SetText(name, text);
	}
}

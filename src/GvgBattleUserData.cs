/*
 * Keeps a small record of GvG battle state (comment id, two flags and a matching id) as XML in
 * gvgBattle.data under Calc.DownloadDir. Save writes the whole object through XmlSerializer. Load
 * reads it back, and when the file is absent or fails to deserialize it returns a new default
 * instance, so the result is never null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using UnityEngine;

public class GvgBattleUserData{
	//VSに遷移したときの通信でのcommnetIDを格納
	public int comment_id;
	public bool done_performance;
	public bool check_result;
	public string matching_id = string.Empty;

	/// <summary>
	/// No indentation, an XML declaration is written, and the text is encoded as UTF-8.
	/// </summary>
	readonly System.Xml.XmlWriterSettings xmlWriterSettings = new System.Xml.XmlWriterSettings(){
		Indent = false,
		OmitXmlDeclaration = false,
		Encoding = System.Text.Encoding.UTF8
	};

	public GvgBattleUserData() {
	}

	public void Save(){
		var filepath = Calc.DownloadDir + "/gvgBattle.data";
		var serializer = new System.Xml.Serialization.XmlSerializer(typeof(GvgBattleUserData));
		// FileMode.Create replaces any earlier file, so each Save overwrites the whole record.
		using(var fs = new FileStream(filepath, FileMode.Create))
		using(var w = System.Xml.XmlWriter.Create(fs, xmlWriterSettings))  {
			serializer.Serialize(w, this);
		}
		Debug.Log ("gvgBattleUserData save ok path=" + Calc.MemorySavePath);
	}

	public static GvgBattleUserData Load() {
		var filepath = Calc.DownloadDir + "/gvgBattle.data";
		GvgBattleUserData data = null;
		if (File.Exists(filepath)){
			try {
				
				var serializer = new System.Xml.Serialization.XmlSerializer(typeof(GvgBattleUserData));
				using(var fs = new FileStream(filepath, FileMode.Open)) {
					data = (GvgBattleUserData) serializer.Deserialize(fs);
				}
			}
			catch {
				data = null;
			}
		} 

		if (data == null) {
			data = new GvgBattleUserData();
		}
		return data;
	}

	[Serializable]
	public struct KeyAndValue<TKey,TValue>{
		public TKey Key;
		public TValue Value;
		public KeyAndValue(KeyValuePair<TKey,TValue> pair) {Key = pair.Key; Value=pair.Value;}
	}

}

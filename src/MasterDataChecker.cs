/*
 * Caches master data tables by name. Each table is read lazily from a JSON file in the Master
 * folder of the download directory, and locale UI text is loaded from a Resources asset under keys
 * prefixed "ui.". Clear and RestartGame drop cached entries so the next GetAll reads the file
 * again.
 */
using	System;
using	System.Text;
using	System.Collections.Generic;
using	System.IO;

using	UnityEngine;


using	JSON;
using	HTTP;



public partial class MasterData : Singleton<MasterData> {
	public		int					downloadCounter;


	private	Dictionary<string, string>		versionList;
	public	bool							is_initQuestData;
	private	Dictionary<string, object>		dataList = new Dictionary<string, object>();
	private	Dictionary<string, string>		updateList = new Dictionary<string, string>();


	private	string						directory = Calc.DownloadDir + Path.DirectorySeparatorChar + "Master" + Path.DirectorySeparatorChar;

	#region define
	public		bool					isRunning { get; private set; }
	public		int						fileCount { get; private set; }
	#endregion

	#region system
	public override void init()
	{
		Directory.CreateDirectory(directory);
		InitLocaleText();
	}

	public	static	JsonParse			Get(string name, object key)
	{
		var	data	= GetAll(name);

		// The key is compared as a string, so 12 and "12" find the same record. A miss logs a
		// warning and returns null.
		var	s_key	= key.ToString();

		if (data.Contains(s_key)) {
			return data[s_key];
		}
		Logger.warn("Does Not Exists Data -> {0}:{1}", name, key);
		return null;
	}

	public	void					InitLocaleText()
	{
		var	text	= Resources.Load ("LocaleText") as TextAsset;

		var		parse	= new JsonParse(text.text);

		foreach (KeyValuePair<string, JsonParse> kv in parse.Items) {
			dataList["ui." + kv.Key]	= kv.Value;
		}
	}


	public	static	JsonParse			GetAll(string name)
	{
		if (!Singleton<MasterData>.instance.dataList.ContainsKey(name)) {
			string path = Singleton<MasterData>.instance.directory + name;

			// A missing file returns an empty parse without caching it, so the table is read once
			// it has been downloaded.
			if (!File.Exists(path)) {
				return new JsonParse(null);
			}

			
			// Only the nested data.data object of the file is cached.
			Singleton<MasterData>.instance.dataList[name] = new JsonParse(File.ReadAllText(path, Encoding.UTF8))["data"]["data"];

		}

		return (JsonParse)Singleton<MasterData>.instance.dataList[name];
	}

	public	static	void	RestartGame()
	{
		Singleton<MasterData>.instance.dataList.Clear();
		Singleton<MasterData>.instance.InitLocaleText ();
	}	

	public	static	void Clear(string name)
	{
		if (Singleton<MasterData>.instance.dataList.ContainsKey(name)) {
			Singleton<MasterData>.instance.dataList.Remove(name);
		}
	}

	#endregion
}

/*
 * Holds the user's settings and persists them as XML at Calc.MemorySavePath. Load deserializes
 * that file. When reading fails, it builds defaults with a fresh uuid and saves them at once, then
 * pushes the stored volumes onto the SoundManager volume object. Save does the reverse: it copies
 * the current SoundManager volumes into the fields before writing, so SoundManager.instance must
 * exist before either call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;

public class ConfigClass {
	
	/// <summary>
	/// Exposes a pair's key and value as public fields, a shape XmlSerializer can write, unlike the
	/// read-only properties of KeyValuePair.
	/// </summary>
	[Serializable]
	public struct KeyAndValue<TKey, TValue> {
		public TKey Key;
		public TValue Value;
		
		public KeyAndValue(KeyValuePair<TKey, TValue> pair) {
			this.Key = pair.Key;
			this.Value = pair.Value;
		}
	}
	
	public bool isFiveRocksToken = false;
	public long quest_id = 1;
	public float voiceVolume = 0.5f;
	public float bgmVolume = 0.5f;
	public float seVolume = 0.5f;
	public string userName = "こんちわ";
	public string userCode = "junesse";
	public bool noticeLife = true;
	public bool noticePassion = true;
	public bool noticeMissionHelp = true;
	public bool noticeMissionComp = true;
	public bool noticeFrined = true;
	public bool noticeGreet = true;
	public bool noticeMorning = true;
	public bool noticeDay = true;
	public bool noticeNight = true;
	public bool noticeMidnight = true;
	public string userComment = string.Empty;
	public string uuid = string.Empty;
	public string deviceToken = string.Empty;
	/// <summary>
	/// These maps are written through SerializableDictionary's own XML format, so they round-trip
	/// with the rest of the config.
	/// </summary>
	public SerializableDictionary<string, string> packageList
	= new SerializableDictionary<string, string>();
	public SerializableDictionary<string, string> masterdataList
	= new SerializableDictionary<string, string>();
	public SerializableDictionary<string, string> userData
	= new SerializableDictionary<string, string>();

	/// <summary>
	/// Because this field is private, XmlSerializer does not write it; it gives compact UTF-8
	/// output with an XML declaration.
	/// </summary>
	private readonly XmlWriterSettings xmlWriterSettings = new XmlWriterSettings {
		Indent = false, OmitXmlDeclaration = false, Encoding = Encoding.UTF8
	};

	/// <summary>
	/// アプリが持っているリソースのバージョンを消す ※マスタデータは消さない
	/// </summary>
	public void ResetResourceVersion()
	{
		// userData is also left untouched here.
		packageList.Clear();
	}

	public string DebugString()
	{
		// deviceToken, isFiveRocksToken and the three dictionaries are left out of this dump.
		return string.Format(
			"== Config ==\nquest_id    = {0}\nvoiceVolume = {1}\nbgmVolume   = {2}\nseVolume    = {3}\nuserName    = {4}\nuserCode    = {5}\nnoticeLife  = {6}\nnoticePassion = {7}\nnoticeMissionHelp = {8}\nnoticeMissionComp = {9}\nnoticeFrined = {10}\nnoticeGreet = {11}\nnoticeMorning = {12}\nnoticeDay = {13}\nnoticeNight = {14}\nnoticeMidnight = {15}\nuserComment = {16}\nuuid = {17}\n", 
			quest_id, voiceVolume, bgmVolume, seVolume, userName, 
			userCode, noticeLife, noticePassion, noticeMissionHelp, noticeMissionComp, noticeFrined, noticeGreet, noticeMorning, noticeDay, noticeNight, noticeMidnight, userComment, uuid
		);        
	}

	public void Save()
	{
		SoundManager.SoundVolume vol = SoundManager.instance.getVolume();
		bgmVolume = vol.bgmVolume;
		seVolume = vol.seVolume;
		voiceVolume = vol.voiceVolume;
		XmlSerializer serializer = new XmlSerializer(typeof(ConfigClass));
		// FileMode.Create replaces any earlier file; write errors are not caught here.
		using (FileStream stream = new FileStream(Calc.MemorySavePath, FileMode.Create)) {
			using (XmlWriter writer = XmlWriter.Create(stream, xmlWriterSettings)) {
				serializer.Serialize(writer, this);
			}
		}
		Debug.Log("config save ok path=" + Calc.MemorySavePath);
	}

	public static ConfigClass Load()
	{
		ConfigClass config = null;
		List<KeyAndValue<string, string>> list = null;
		
		try {
			XmlSerializer serializer = new XmlSerializer(typeof(ConfigClass));
			XmlSerializer dictionarySerializer = 
				new XmlSerializer(typeof(List<KeyAndValue<string, string>>));
			
			using (FileStream stream = new FileStream(Calc.MemorySavePath, FileMode.Open)) {
				config = (ConfigClass) serializer.Deserialize(XmlReader.Create(stream));
			}
		}
		catch {
			// Any failure, such as a missing file or malformed XML, is treated as having no
			// config.
			config = null;
		}
		
		if (config == null) {
			// Create new file or Override
			config = new ConfigClass();
			config.uuid = System.Guid.NewGuid().ToString();
			config.Save();
		} else {
			// A file saved with an empty uuid gets a new one and is rewritten, so the id stays
			// fixed on later loads.
			if (config.uuid == null || config.uuid == string.Empty) {
				Debug.LogWarning("config.uuid");
				Debug.LogWarning(config.uuid);
				config.uuid = System.Guid.NewGuid().ToString();
				config.Save();
			}
		}

		SoundManager.SoundVolume vol = SoundManager.instance.getVolume();
		vol.bgmVolume = config.bgmVolume;
		vol.seVolume = config.seVolume;
		vol.voiceVolume = config.voiceVolume;
		
		return config;
	}
}

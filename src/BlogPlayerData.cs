/*
 * Wraps one player-owned character's JSON record and derives display data from it. The constructor
 * reads the character id, reward flag and pose list at once. Text and voiceList are built on first
 * access and cached per instance, so later changes to Data are not reflected. The voice title
 * table is static and shared by every instance. VoiceData is the plain record that voiceList
 * produces.
 */
using System.Collections.Generic;
using HTTP;
using UnityEngine;

public class PlayerCharactor
{
    private Dictionary<string, string> _cachedDict;
	/// <summary>
	/// Data must hold charactor_id, is_reward_available and pose_list. Each pose entry is converted
	/// to int and added in order.
	/// </summary>
	public PlayerCharactor(JSON.JsonParse json)
	{
		Data = json;
		Charactor = MCharactor.Get(Data["charactor_id"].ToInt());
		hasRankReward = Data["is_reward_available"].ToBoolean();
		foreach(JSON.JsonParse jsonPose in Data["pose_list"])
		{
			poseList.Add(jsonPose.ToInt());
		}
	}

	public JSON.JsonParse Data { get; private set; }

	public MCharactor Charactor { get; private set; }

	public Dictionary<string, string> Text
	{
		get
		{
			// Built once from the title master record chosen by Data["title"]. Only the TITLE_NAME
			// key is provided.
			if (_cachedDict != null)
			{
				return _cachedDict;
			}
			var titleRecord = MasterData.Get("charactor.title", Data["title"].ToInt());
			_cachedDict = new Dictionary<string, string>
				{
                { "TITLE_NAME", titleRecord["name"].ToString() }
            };
			return _cachedDict;
		}
	}
	
	public bool isNewFlag = true;
	public bool isStoryAllRead = true;
	public IList<int> poseList = new List<int>();
	private static GetText _voiceTitle = null;
	private List<VoiceData> _voiceList;
	/// <summary>
	/// Created on first use and then shared by all instances.
	/// </summary>
	private static GetText voiceTitle
	{
		get
		{
			if (_voiceTitle == null)
			{
				_voiceTitle = new GetText("ui_blog_voice_title");
			}
			return _voiceTitle;
		}
	}

	public List<VoiceData> voiceList
	{
		get
		{
			if (_voiceList != null)
			{
				return _voiceList;
			}

			_voiceList = new List<VoiceData>();
			// The loop index serves as both the VOICE_TYPE value and the title key: i = 3 casts to
			// VOICE_TYPE 3 and reads title "3".
			for(int i = 0 ; i < CommonConst.VOICE_FILE_NAMES.Length ; i ++)
			{
				VoiceData voice = new VoiceData();
				bool add = false;
				voice.voice_type = (CommonConst.VOICE_TYPE)i;
                // The title is read for every index, including indexes the switch later drops.
                voice.title = voiceTitle[i.ToString()].ToString();
				// Each recognised type maps to one key of the character's Comments. An index with
				// no case keeps add false and is left out, so the list can be shorter than
				// VOICE_FILE_NAMES.
				switch((CommonConst.VOICE_TYPE)i)
				{
					case CommonConst.VOICE_TYPE.VOICE_TYPE_ABOUT_ME:				add = true; voice.serif = Charactor.Comments["about_me"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_APPEAL:				add = true; voice.serif = Charactor.Comments["appeal"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_ASPIRATION:			add = true; voice.serif = Charactor.Comments["aspiration"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_BATTLE_START:			add = true; voice.serif = Charactor.Comments["spirited"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_BATTLE_WIN:			add = true; voice.serif = Charactor.Comments["win"].ToString();				voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_GACHA:					add = true; voice.serif = Charactor.Comments["gacha"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_FREE_1:				add = true; voice.serif = Charactor.Comments["free_1"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_FREE_2:				add = true; voice.serif = Charactor.Comments["free_2"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_FREE_3:				add = true; voice.serif = Charactor.Comments["free_3"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_FREE_4:				add = true; voice.serif = Charactor.Comments["free_4"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_FREE_5:				add = true; voice.serif = Charactor.Comments["free_5"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_MONING:				add = true; voice.serif = Charactor.Comments["morning"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_AFTERNOON: 			add = true; voice.serif = Charactor.Comments["afternoon"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_EVENING:				add = true; voice.serif = Charactor.Comments["evening"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_NIGHT:					add = true; voice.serif = Charactor.Comments["night"].ToString();		voice.is_opened = true;	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_BUILD_UP:				add = true; voice.serif = Charactor.Comments["buildup"].ToString();		voice.is_opened = true;	break;
					// The two intimacy voices are opened only when Data["is_rankup"] is true.
					// Every other listed voice is opened unconditionally.
					case CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX_ACCOMPLISHMENT:	add = true; voice.serif = Charactor.Comments["intimacy_max_movie"].ToString();	voice.is_opened = Data["is_rankup"].ToBoolean();	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX:			add = true; voice.serif = Charactor.Comments["intimacy_max_ui"].ToString();	voice.is_opened = Data["is_rankup"].ToBoolean();	break;
					case CommonConst.VOICE_TYPE.VOICE_TYPE_LIMIT_BREAK:			add = true; voice.serif = Charactor.Comments["limitbreak"].ToString();		voice.is_opened = true;	break;
					default:
						break;
				}


				if (add)
				{
					_voiceList.Add(voice);
				}
			}

			
			return _voiceList;
		}
	}
	public bool hasRankReward;
}


public class VoiceData
{
	public CommonConst.VOICE_TYPE voice_type;
	public string title = string.Empty;
	public string serif = string.Empty;
	public bool is_opened = false;
	/// <summary>
	/// voiceList never sets this, so it stays false unless other code changes it.
	/// </summary>
	public bool is_listened = false;
}

/*
 * Holds the friend screens' shared text and sorting. The first read of friendTextDict or either
 * dropdown list loads the "ui.ui_friend" master data and splits its DROP_ entries into two label
 * lists, each with a matching key list. getCompareHimetomo and getCompareOther turn a dropdown
 * index into a key and then into a comparison built by setSortDict, so the key lists must be
 * loaded first. formatPastTime turns elapsed seconds into the largest whole unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class FriendUtil
{
	private static JSON.JsonParse m_friendTextDict = null;
	public static JSON.JsonParse friendTextDict
	{
		get { 
			if(m_friendTextDict == null)
			{
				loadDict();
			}
			return m_friendTextDict;
		}
	}

	/// <summary>
	/// 仲のいい人のリスト選択部分の文言のリスト
	/// </summary>
	private static List<string> m_listDropDownHimetomo;
	public static List<string> listDropDownHimetomo
	{
		get
		{
			if(m_listDropDownHimetomo == null)
			{
				loadDict();
			}
			return m_listDropDownHimetomo;
		}
	}

	/// <summary>
	/// 仲のいい人以外のリスト選択部分の文言のリスト
	/// </summary>
	private static List<string> m_listDropDownOther;
	public static List<string> listDropDownOther
	{
		get
		{
			if(m_listDropDownOther == null)
			{
				loadDict();
			}
			return m_listDropDownOther;
		}
	}

	/// <summary>
	/// 文言群を読み込む
	/// </summary>
	private static void loadDict()
	{
		m_friendTextDict = MasterData.GetAll("ui.ui_friend");

		KeyValuePair<string, JSON.JsonParse>[] items = m_friendTextDict.Items;

		List<KeyValuePair<string, JSON.JsonParse>> sortItems = new List<KeyValuePair<string, JSON.JsonParse>>(items);

		// Sorting by key fixes the dropdown order, so the numbers in the DROP_SORT_ keys decide
		// where each label appears.
		sortItems.Sort((KeyValuePair<string, JSON.JsonParse> kvs1, KeyValuePair<string, JSON.JsonParse> kvs2) =>
		{
			return string.Compare(kvs1.Key, kvs2.Key);
		});

		m_listDropDownHimetomo = new List<string>();
		m_listDropDownHimetomoKeys = new List<string>();
		m_listDropDownOther = new List<string>();
		m_listDropDownOtherKeys = new List<string>();

		foreach(KeyValuePair<string, JSON.JsonParse> item in sortItems)
		{
			if(item.Key.StartsWith("DROP_"))
			{
				m_listDropDownHimetomo.Add(item.Value.ToString());
				m_listDropDownHimetomoKeys.Add(item.Key.ToString());
				// The "other" lists skip the two friend_updated_at sorts. Label and key lists grow
				// together, so an index picks the matching key in either pair.
				if(item.Key != "DROP_SORT_3_NEW" && item.Key != "DROP_SORT_4_OLD")
				{
					m_listDropDownOther.Add(item.Value.ToString());
					m_listDropDownOtherKeys.Add(item.Key.ToString());
				}
			}
		}
	}

	/// <summary>
	/// 経過秒数を文言に変換
	/// </summary>
	public static string formatPastTime(int pastSeconds)
	{
		// Units are truncated and the largest non-zero one wins. For example, 90000 seconds gives
		// 1500 minutes, 25 hours and 1 day, so PAST_DAY with count 1; under 60 seconds gives
		// PAST_NOW.
		int pastMinute = pastSeconds / 60;
		int pastHour = pastMinute / 60;
		int pastDay = pastHour / 24;

		string pastStr = string.Empty;

		if(pastDay > 0)
		{
			pastStr = friendTextDict["PAST_DAY"].Trans(new Hashtable{{"count", pastDay.ToString()}});
		}
		else if(pastHour > 0)
		{
			pastStr = friendTextDict["PAST_HOUR"].Trans(new Hashtable{{"count", pastHour.ToString()}});
		}
		else if(pastMinute > 0)
		{
			pastStr = friendTextDict["PAST_MINUTE"].Trans(new Hashtable{{"count", pastMinute.ToString()}});
		}
		else
		{
			pastStr = friendTextDict["PAST_NOW"].ToString();
		}
		return pastStr;
	}

	/// <summary>
	/// 並び替え要素群
	/// </summary>
	private static Dictionary<string , System.Comparison<JSON.JsonParse>> m_compares = null;

	/// <summary>
	/// 仲のいい人のリストの並びかたを返す
	/// </summary>
	public static System.Comparison<JSON.JsonParse> getCompareHimetomo(int index)
	{
		if(m_compares == null)
		{
			setSortDict();
		}

		// The key list is only filled by loadDict; a DROP_ key without a comparison in setSortDict
		// makes this lookup throw KeyNotFoundException.
		return m_compares[m_listDropDownHimetomoKeys[index]];
	}

	/// <summary>
	/// 仲のいい人のリストの選択用キー配列
	/// </summary>
	private static List<string> m_listDropDownHimetomoKeys;

	/// <summary>
	/// 仲のいい人以外のリストの選択用キー配列
	/// </summary>
	private static List<string> m_listDropDownOtherKeys;

	/// <summary>
	/// 仲のいい人以外のリストの並びかたを返す
	/// </summary>
	public static System.Comparison<JSON.JsonParse> getCompareOther(int index)
	{
		if(m_compares == null)
		{
			setSortDict();
		}

		return m_compares[m_listDropDownOtherKeys[index]];
	}

	/// <summary>
	/// 並び替え要素群の初期化
	/// </summary>
	private static void setSortDict()
	{
		m_compares = new Dictionary<string, System.Comparison<JSON.JsonParse>>();
		// The level sorts subtract levels: y minus x puts high levels first and x minus y puts low
		// levels first. The login sorts order by lastlogin_seconds, ascending for LOGIN_NEW and
		// descending for LOGIN_OLD.
		m_compares.Add("DROP_SORT_1_LEVEL_HIGH", (JSON.JsonParse x, JSON.JsonParse y) => { return y["level"].ToInt() - x["level"].ToInt(); });
		m_compares.Add("DROP_SORT_2_LEVEL_LOW", (JSON.JsonParse x, JSON.JsonParse y) => { return x["level"].ToInt() - y["level"].ToInt(); });
		m_compares.Add("DROP_SORT_3_NEW", (JSON.JsonParse x, JSON.JsonParse y) => { return sortDatetime(y["friend_updated_at"].ToDateTime(), x["friend_updated_at"].ToDateTime()); });
		m_compares.Add("DROP_SORT_4_OLD", (JSON.JsonParse x, JSON.JsonParse y) => { return sortDatetime(x["friend_updated_at"].ToDateTime(), y["friend_updated_at"].ToDateTime()); });
		m_compares.Add("DROP_SORT_5_LOGIN_NEW", (JSON.JsonParse x, JSON.JsonParse y) => { return x["lastlogin_seconds"].ToInt() - y["lastlogin_seconds"].ToInt(); });
		m_compares.Add("DROP_SORT_6_LOGIN_OLD", (JSON.JsonParse x, JSON.JsonParse y) => { return y["lastlogin_seconds"].ToInt() - x["lastlogin_seconds"].ToInt(); });
	}

	/// <summary>
	/// 日時の比較結果を返す
	/// </summary>
	static int sortDatetime(Utils.DateTime x, Utils.DateTime y)
	{
		// Zero-padding every field to a fixed width makes string order match time order; for
		// example, month 3 becomes "03" and sorts before "11". The NEW sort passes y first to
		// reverse the order.
		string xStr = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", x.Year, x.Month, x.Day, x.Hour, x.Minute, x.Second);
		string yStr = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", y.Year, y.Month, y.Day, y.Hour, y.Minute, y.Second);
		return string.Compare(xStr, yStr);
	}

}

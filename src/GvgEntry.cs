/*
 * Builds the list of selectable entry times and lets the player pick one for the first battle and
 * one for the second. Awake fills _timeDataList so that index 0 is the "no join" label and index N
 * is the schedule string for master key N. That index is what _selectIndex1st and _selectIndex2nd
 * store. Tapping either time button sets is1stSelected, retitles the shared time popup and shows
 * it. Tapping a row in that popup parses the row index from its GameObject name, and
 * SelectEntryTime writes it into the slot the flag points at. InitScreen needs valid indices and
 * must run after Awake has built the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JSON;

public class GvgEntry : MonoBehaviour, UIReceiver
{
	public LWFParts		_entryParts;
	public LWFParts		_entryTimeParts;
	public GameObject	_entryTimeScroll;

	public int _selectIndex1st { get; private set; }
	public int _selectIndex2nd { get; private set; }

	/// <summary>
	/// 初期配置
	/// </summary>
	private GetText 				_textDict;
	private List<string>			_timeDataList = new List<string>();
	private JsonParse				scheduleData;

	/// <summary>
	/// 1stBT 選択中？
	/// </summary>
	private bool					is1stSelected;

	/// <summary>
	/// Returns the "no join" text for index 0 and the formatted entry and end time when the master
	/// contains the key index.ToString(). Any other index returns an empty string. The master and
	/// text dictionary are loaded again on every call.
	/// </summary>
	public static string createScheduleStr(int index)
	{
		JsonParse j_scheduleData = MasterData.GetAll("guildbattle.guildbattleschedule");	//DB:予選スケジュールマスタ
		GetText textDict 	= new GetText("ui_gvg");
		string format		= string.Empty;
		if (index == 0)
		{
			format 	= textDict["TEXT_NO_JOIN"].ToString();
		}
		else if (j_scheduleData.Contains(index.ToString()))
		{
			Hashtable ht		= new Hashtable(){{"entry", j_scheduleData[index.ToString()]["entry_time_str"].ToString()}, {"end", j_scheduleData[index.ToString()]["end_time_str"].ToString()}};
			format 				= textDict["TEXT_SCHEDULE_TIME"].Trans(ht);
		}

		return format;
	}

	private void Awake()
	{
		//LWFParts取得
		if ( _entryParts == null )
		{
			_entryParts = this.gameObject.GetComponent<LWFParts>();
		}

		_textDict		= new GetText("ui_gvg");
		scheduleData	= MasterData.GetAll("guildbattle.guildbattleschedule");

		// 予選参戦時間のデータ作成
		_timeDataList.Add( _textDict["TEXT_NO_JOIN"].ToString() );
		// The loop assumes keys 1..Count exist. For example, a Count of 3 gives a list of 4
		// entries, index 0 plus schedules 1 to 3. A missing key leaves an empty label at that
		// index.
		int len = scheduleData.Count;
		for( int i=1; i<=len; i++ )
		{
			_timeDataList.Add( createScheduleStr(i) );
		}
	}

	private void Start()
	{
		_entryParts.SetText("text_popUpTitle", 		_textDict["LABEL_GVG_ENTRY_TITLE"].ToString()); 	// ギルド戦【参戦予約】
		_entryParts.SetText("text_gvgEntryPopUpComment", _textDict["LABEL_GVG_ENTRY_COMMENT"].ToString());	// 2回勝つと決勝に進出し王者に挑戦

		// Each scroll row receives its label string, and rows without a GvgEntryTimeItem component
		// are skipped.
		ScrollParts.setScroll ( _entryTimeScroll, _timeDataList, new Action<string, UIParts>( (item, parts) => {
				GvgEntryTimeItem item_ = parts.GetComponent<GvgEntryTimeItem>();
				if (item_ == null) {return;}
				item_.SetItem(item);
			}
		));
	}

	public string Get1stBattleTime()
	{
		// Index straight into the label list, so the stored index must lie within 0..Count.
		return _timeDataList[ _selectIndex1st ];
	}

	public string Get2ndBattleTime()
	{
		return _timeDataList[ _selectIndex2nd ];
	}

	// 表示初期化処理
	public void InitScreen( int time1stIndex, int time2ndIndex )
	{
		// No range check here; an index past the list throws on the SetText lines below.
		_selectIndex1st = time1stIndex;			// 予選開始:インデックス
		_selectIndex2nd = time2ndIndex;			// 決勝開始:インデックス

		_entryParts.SetText("text_1ndBattleTimeList", _timeDataList[_selectIndex1st]);	// 予選開始:時間
		_entryParts.SetText("text_2ndBattleTimeList", _timeDataList[_selectIndex2nd]);	// 決勝開始:時間
	}

	/// <summary>
	/// 予選参戦時間のボタン押下
	/// </summary>
	/// <param name="ev"><see cref="UIEvent"/></param>
	private void e_timeSet_1stBT( UIEvent ev )
	{
		// Only a single tap or a long press goes on; any other event type is ignored.
		if ( !ev.singleTapEventp() && !ev.longPressEventp() ) { return ;}

		Singleton<LWFManager>.instance.SetPushedButton();

		// The flag must be set before InitEntryTimePopup, because the popup title reads it.
		// SelectEntryTime later uses it to pick the slot.
		is1stSelected = true;
		InitEntryTimePopup();
		PopupParts popupParts = Singleton<PopupManager>.instance.show( "popUpGvgEntryTime", null );
	}

	/// <summary>
	/// 決勝参戦時間のボタン押下
	/// </summary>
	/// <param name="ev"><see cref="UIEvent"/></param>
	private void e_timeSet_2ndBT( UIEvent ev )
	{
		if ( !ev.singleTapEventp() && !ev.longPressEventp() ) { return ;}

		Singleton<LWFManager>.instance.SetPushedButton();

		is1stSelected = false;
		InitEntryTimePopup();
		PopupParts popupParts = Singleton<PopupManager>.instance.show( "popUpGvgEntryTime", null );
	}

	// ポップアップの表示更新
	public void InitEntryTimePopup()
	{
		// The title shows 1 for the first battle and 2 for the second.
		int battleNum =   is1stSelected ? 1 : 2;
		this._entryTimeParts.SetText("text_manageTitle", _textDict["LABEL_GVG_ENTRY_TIME_TITLE"].Trans(new Hashtable(){{"time",battleNum.ToString()}}));
	}

	/// <summary>
	/// 参戦時間の選択
	/// </summary>
	/// <param name="index">選択した時間のインデックス</param>
	private void SelectEntryTime(int	index)
	{
		// Writes into whichever slot the last time button chose, refreshes that label, then closes
		// the popup.
		if (is1stSelected)
		{
			_selectIndex1st = index;
			_entryParts.SetText("text_1ndBattleTimeList", _timeDataList[_selectIndex1st]);
		}
		else
		{
			_selectIndex2nd = index;
			_entryParts.SetText("text_2ndBattleTimeList", _timeDataList[_selectIndex2nd]);
		}
		Singleton<PopupManager>.instance.hide("popUpGvgEntryTime");
	}

	/// <summary>
	/// 予選参戦時間リストのボタン押下
	/// </summary>
	/// <param name="ev"><see cref="UIEvent"/></param>
	private void e_entryTimeBT( UIEvent ev )
	{
		if ( !ev.singleTapEventp() && !ev.longPressEventp() ) { return ;}

		Singleton<LWFManager>.instance.SetPushedButton();

		if (ev.parts.gameObject.name.StartsWith("PopUpGvgEntryTimeList(Clone)") == true)
		{
			//ボタンが押されたアイテム

			//コモン共通の処理内で親の親が名前に明示的に付けられたルートUIParts(LWFParts)が紐付いているか(自身が名前空間的なルートか)を確認して、
			//無ければ更に親を検索に行くが、それが面倒くさいので、
			//アイテムのボタンイベントの場合、イベントデリゲート先で名前から直接アイテムやその中身を撮ってしまう。
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"PopUpGvgEntryTimeList\(Clone\).(?<idx>\w+)");
			System.Text.RegularExpressions.Match m = r.Match(ev.parts.gameObject.name);
			int idx = int.Parse(m.Groups["idx"].Value);

			SelectEntryTime(idx);
		}
	}

	/// <summary>
	/// UIReceiver members: reset does nothing and no delegate receiver object is returned.
	/// </summary>
	public void UIReceiverReset()
	{
		
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}

/*
 * Runs the album screen. It turns the archive response into ArchiveCardData records keyed by card
 * id, filters the whole card master by year, group, rarity, state and max rank into a sorted id
 * list, and binds that list to a paged AlbumScrollParts grid. startTo and backTo both go through
 * sceneInit and then ArchiveInit, and every filter change reruns SetBaseList followed by SetList.
 * Update polls the grid's page to refresh the counter and arrows. Filter indices persist in fields
 * across scene entries, while the filter label lists are built only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JSON;
using HTTP;


public class AlbumScene : SceneBase,UIReceiver {
	
	/// <summary>
	/// Record for one owned card: rank_info is sorted by ascending rank_id, and max_rank is the
	/// highest rank_id seen, or 0 if rank_list is empty.
	/// </summary>
	public class ArchiveCardData{
		public int id = 0;
		public int max_rank = 0;
		public List<RankInfoData> rank_info = new List<RankInfoData>();
		public bool is_level_max = false;
		public ArchiveCardData(JsonParse parse){
			
			foreach(JsonParse r in parse["rank_list"].ToArray()){
				// RankInfoData is a struct, so each entry is filled as a local value and copied
				// into the list; cardData points back to the owning record.
				RankInfoData data;
				data.cardData = this;
				data.rank_id = r["rank_id"].ToInt();
				data.lv      = r["lv"].ToInt();
				data.chr     = r["chr"].ToInt();
				data.inte     = r["int"].ToInt();
				data.vit     = r["vit"].ToInt();
				if(max_rank < data.rank_id) {
					max_rank = data.rank_id;
				}
				rank_info.Add(data);
			}
			id = parse["card_id"].ToInt();
			
			rank_info.Sort(
				delegate(RankInfoData data1, RankInfoData data2){
				                 // Subtraction comparer ordering ascending, so ranks 3, 1, 2
				                 // become 1, 2, 3.
				                 return data1.rank_id - data2.rank_id;
				                   }
			);
			
			
			
			is_level_max = parse["is_level_max"].ToBoolean();
		}
	}
	
	public struct RankInfoData{
		public ArchiveCardData cardData;
		public int rank_id;
		public int lv;
		public int vit;
		public int chr;
		public int inte;
	}
	
	/// <summary>
	/// Year_1 to Year_3 have values 1 to 3 and Teacher has 4; SetBaseList compares these with a
	/// card's element_id, and All (0) skips that filter.
	/// </summary>
	enum SortType_Year{All,Year_1,Year_2,Year_3,Teacher};
	SortType_Year m_SortYear;
	
	LWF.Movie		m_YearAll;
	LWF.Movie		m_Year1;
	LWF.Movie		m_Year2;
	LWF.Movie		m_Year3;
	LWF.Movie		m_YearTeacher;
	
	private int max_page;
	private int current_page;
	
	private AlbumScrollParts asp;
	private List<int> dispList = new List<int>();
	Dictionary<int, ArchiveCardData> archive_list = new Dictionary<int, ArchiveCardData>();
	
	GameObject group_dropdown;
	GameObject rarity_dropdown;
	GameObject etc_dropdown;
	GameObject rank_dropdown;
	
	List<string> group_filter_strings = null;
	List<string> rarity_filter_strings = null;
	List<string> etc_filter_strings = null;
	List<string> rank_filter_strings = null;
	
	int group_filter = 0;
	int rarity_filter = 0;
	int etc_filter = 0;
	int rank_filter =0;
	
	TextParts emptyMessage;
	GetText messageDict;
	GetText     _unitDict;
	
	/// <summary>
	/// Stores the year filter and rebuilds the list and scroll; for All and the three years it
	/// marks that button selected and enables the other three.
	/// </summary>
	void ChangeSortYearButton(SortType_Year sortType)
	{
		Logger.debug("change sort year");
		
		m_SortYear = sortType;
		
		//MCやボタンの取得
		m_YearAll		= MC("sortYearAllMC");
		m_Year1			= MC("sortYear1MC");
		m_Year2			= MC("sortYear2MC");
		m_Year3			= MC("sortYear3MC");
		
		switch (m_SortYear)
		{
		case SortType_Year.All:
			Logger.debug("============================= ALL");
			SetEnableButtonMC("sortYearAllMC", false, "selected");
			SetEnableButtonMC("sortYear1MC", true, 1);
			SetEnableButtonMC("sortYear2MC", true, 1);
			SetEnableButtonMC("sortYear3MC", true, 1);
			break;
		case SortType_Year.Year_1:
			Logger.debug("============================= 1");
			SetEnableButtonMC("sortYear1MC", false, "selected");
			SetEnableButtonMC("sortYearAllMC", true, 1);
			SetEnableButtonMC("sortYear2MC", true, 1);
			SetEnableButtonMC("sortYear3MC", true, 1);
			break;
		case SortType_Year.Year_2:
			Logger.debug("============================= 2");
			SetEnableButtonMC("sortYear2MC", false, "selected");
			SetEnableButtonMC("sortYearAllMC", true, 1);
			SetEnableButtonMC("sortYear1MC", true, 1);
			SetEnableButtonMC("sortYear3MC", true, 1);
			break;
		case SortType_Year.Year_3:
			Logger.debug("============================= 3");
			SetEnableButtonMC("sortYear3MC", false, "selected");
			SetEnableButtonMC("sortYearAllMC", true, 1);
			SetEnableButtonMC("sortYear1MC", true, 1);
			SetEnableButtonMC("sortYear2MC", true, 1);
			break;
		case SortType_Year.Teacher:
			Logger.debug("============================= Teacher");
			break;
		}
		
		SetBaseList();
		SetList();
	}
	
	void OnDisable (){
		if(is_enable_destroy){
			ScrollPartsChildClear();
		}
	}
	
	public override void Init(){
		dispList.Clear(); //初期化？
		
		emptyMessage   = GameObject.Find("album/EmptyText").GetComponent<TextParts>();
		
		messageDict = new GetText("messages");
		_unitDict = new GetText("label_unit");
		
		group_dropdown = GameObject.Find("GroupDrop");
		rarity_dropdown = GameObject.Find("RarityDrop");
		etc_dropdown = GameObject.Find("ETCDrop");
		rank_dropdown = GameObject.Find("RankDrop");
	}
	
	
	public static RequestMessage GetSendAPI(object[] args){
		RequestMessage request = RequestManager.API.get("/api/archive/list/");
		return request;
	}
	
	
	public override void startTo(object[] args){
		resetRecivers(gameObject);
		sceneInit();
	}
	
	
	public override void backTo(object[] args){
		resetRecivers(gameObject);
		sceneInit();
	}
	
	private void sceneInit(){
		
		Singleton<SceneManager>.instance.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		
		// Label lists are built once and kept, so the saved filter indices stay valid as indexes
		// on later entries.
		if(null == group_filter_strings){
			group_filter_strings = createFilterString("album_filter_group");
		}
		if(null == rarity_filter_strings){
			rarity_filter_strings = createFilterString("album_filter_rarity");
		}
		if(null == etc_filter_strings){
			etc_filter_strings = createFilterString("album_filter_etc");
		}
		if(null == rank_filter_strings){
			rank_filter_strings = createFilterString("album_filter_rank");
		}
		
		// Restores each filter's label and dropdown to the saved index; createDropDownParts hides
		// every dropdown until its sort button opens it.
		SetTextFit("text_sortSchool",group_filter_strings[group_filter]);
		SetTextFit("text_sortRarity",rarity_filter_strings[rarity_filter]);
		SetTextFit("text_sortState",etc_filter_strings[etc_filter]);
		SetTextFit("text_sortRank",rank_filter_strings[rank_filter]);
		createDropDownParts(group_dropdown, group_filter, group_filter_strings, SetGroupDropCallback);
		createDropDownParts(rarity_dropdown, rarity_filter, rarity_filter_strings, SetRarityDropCallback);
		createDropDownParts(etc_dropdown, etc_filter, etc_filter_strings, SetETCDropCallback);
		createDropDownParts(rank_dropdown, rank_filter, rank_filter_strings, SetRankDropCallback);
		
		
		// Drops the previous grid before ArchiveInit rebuilds it from sceneData.
		if( null != asp ){
			asp.ClearChildren();
			asp = null;
		}
		
		ArchiveInit(sceneData);
		
	}
	
	List<string> createFilterString(string list_name){
		
		// Reads keys LIST_NAME_0 up to LIST_NAME_(count - 1), so entries must be numbered from 0
		// without gaps; a 3-entry album_filter_rank reads ALBUM_FILTER_RANK_0 to
		// ALBUM_FILTER_RANK_2.
		JsonParse masterFilterData = MasterData.GetAll("ui."+list_name);
		List<string> filter_strings = new List<string>();
		
		for(int i=0; i<masterFilterData.Count; i++)
		{
			string filter_text = list_name.ToUpper() + "_" + i;
			filter_strings.Add(masterFilterData[filter_text].ToString());
		}
		
		return filter_strings;
	}
	
	/// <summary>
	/// Name-based variant that also returns the dropdown object, left hidden like the GameObject
	/// variant.
	/// </summary>
	GameObject createDropDownParts(string name, int selectedIndex, List<string> list, DropDownListParts.SetIndexCallback callback){
		
		DropDownListParts parts = DropDownListParts.SetList(name, list);
		parts.setSelectedIndex(selectedIndex);
		parts.setCallback(callback);
		
		GameObject go = parts.gameObject;
		go.SetActive(false);
		
		return go;
	}
	
	void createDropDownParts(GameObject go, int selectedIndex, List<string> list, DropDownListParts.SetIndexCallback callback){
		
		DropDownListParts parts = DropDownListParts.SetList(go, list);
		parts.setSelectedIndex(selectedIndex);
		parts.setCallback(callback);
		
		go.SetActive(false);
	}
	
	//毎フレームの更新処理
	void Update ()
	{
		// Polls every frame so pages turned by dragging or tweening are reflected; work happens
		// only when the page changes. The left arrow hides on page 1 and the right arrow on the
		// last page.
		if(null != asp){
			int page = asp.getCurrentPage();
			if(current_page != page){
				SetText("text_pageNumber",page + "/" + asp.page_max_count);
				
				current_page = page;
				if(current_page <= 1) {
					MC("arrowLContainer").SetVisible(false);
				}else{
					MC("arrowLContainer").SetVisible(true);
				}
				if(current_page >= asp.page_max_count) {
					MC("arrowRContainer").SetVisible(false);
				}else{
					MC("arrowRContainer").SetVisible(true);
				}
			}
		}
	}

    private void SetArchiveCardData(JsonParse data){
    	// Rebuilt from scratch on each load; Dictionary.Add throws if one card_id appears twice in
    	// the response.
    	archive_list.Clear();
        foreach (JsonParse list in data["archive_list"].ToArray()) {
	        archive_list.Add(list["card_id"].ToInt(),new ArchiveCardData(list));
        }
    }


	/// <summary>
	/// Walks every card in the card master and keeps ids that pass each active filter, then sorts
	/// them ascending; index 0 on any filter means no filtering.
	/// </summary>
	private void SetBaseList(){
		dispList.Clear();

		JsonParse json = MasterData.GetAll("card.card");

		foreach(KeyValuePair<string,JsonParse> pair in json.Items) {
			// Card master keys are card ids as strings; int.Parse throws on a non-numeric key.
			int id = int.Parse(pair.Key);
			MCharactor chara = MCharactor.Get(pair.Value["charactor_id"].ToInt());

			// 学年フィルタ
			if(m_SortYear != SortType_Year.All) {
				// Teacher is not excluded here, so it keeps only cards whose element_id is 4.
				if(pair.Value["element_id"].ToInt() != (int)m_SortYear)
					continue;
			}

			// 所属グループフィルタ
			if(group_filter != 0) {
				if(group_filter != chara.Data["group_id"].ToInt())
					continue;
			}

			// レアリティフィルタ
			if(rarity_filter != 0) {
				if(rarity_filter != pair.Value["rarity_id"].ToInt())
					continue;
			}

			// その他フィルタ
			if(etc_filter == 1) {
				if(!archive_list.ContainsKey(id))
					continue;
			}else if(etc_filter == 3) {
				if(!pair.Value["has_story"].ToBoolean())
					continue;
			}

			//最大ランクフィルタ
			if(rank_filter != 0){
				ArchiveCardData archive_data;
				if(archive_list.TryGetValue(id,out archive_data)){
					if(archive_data.max_rank != rank_filter)
					continue;
				}else{continue;}
			}
			dispList.Add(id);
		}
		
		dispList.Sort();
	}
	
	private void SetList(){
		// An empty result removes the grid and shows the no-data message in its place.
		if(dispList.Count <= 0){
			if( null != asp ){
				asp.ClearChildren();
				asp = null;
			}
			emptyMessage.gameObject.SetActive(true);
			emptyMessage.setColor(new Color(0f, 0f, 0f, 1f));
			emptyMessage.setTextAnchor(TextAnchor.MiddleCenter);
		    emptyMessage.setText(messageDict["message_no_data"].ToString(), 24, new Rect(-75, -115,680,430));
		}else{
			emptyMessage.gameObject.SetActive(false);
	
	        ScrollParts sp = ScrollParts.setScroll<int>("ScrollArea",dispList,
	        delegate (int item, UIParts parts){
				AlbumMainTopList _albumMainTop = parts.gameObject.GetComponent<AlbumMainTopList>();
	            if (_albumMainTop == null ){return;}
				
				ArchiveCardData data;
				if(archive_list.TryGetValue(item,out data)){
					_albumMainTop.setItem(data);
				}else{
		            _albumMainTop.setItem(null);
				}
				
				} );
					
			// Page state is set up only when the grid carries AlbumScrollParts; initDirection
			// resets it to page 1 before the counter is read.
			asp = sp.gameObject.GetComponent<AlbumScrollParts>();
			if(null != asp){
				asp.initDirection();
				
				int page = asp.getCurrentPage();
				SetText("text_pageNumber",page + "/" + asp.page_max_count);
				
				current_page = page;
				if(current_page <= 1) {
					MC("arrowLContainer").SetVisible(false);
				}else{
					MC("arrowLContainer").SetVisible(true);
				}
				if(current_page >= asp.page_max_count) {
					MC("arrowRContainer").SetVisible(false);
				}else{
					MC("arrowRContainer").SetVisible(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Order matters: archive_list must be filled before ChangeSortYearButton filters on it and
	/// builds asp, which the counter code below reads.
	/// </summary>
	public void ArchiveInit(JsonParse data) {
		
        SetArchiveCardData(data);

		ChangeSortYearButton(m_SortYear);
		if(null != asp){
			
			current_page = asp.getCurrentPage();

			SetText("text_pageNumber",current_page + "/" + asp.page_max_count);

			if(current_page <= 1) {
				MC("arrowLContainer").SetVisible(false);
			}else{
				MC("arrowLContainer").SetVisible(true);
			}
			if(current_page >= asp.page_max_count) {
				MC("arrowRContainer").SetVisible(false);
			}else{
				MC("arrowRContainer").SetVisible(true);
			}
		}

		// Both totals use the card master size as denominator, shown like "12/80" followed by the
		// unit label.
		int cardMaster = MasterData.GetAll("card.card").Count;
		//アルバムリスト取った人数と合計人数
		SetText("text_studentNumber", data["archive_count"].ToInt() + "/" + cardMaster + _unitDict["UNIT_HUMAN"].ToString());
		//アルバムリスト最大値まで行った人数と合計人数
		SetText("text_lvMaxNumber", data["lv_max_count"].ToInt() + "/" + cardMaster + _unitDict["UNIT_HUMAN"].ToString());
	}
	

	public void ArchiveErrorResponse(ResponseMessage response) {
	}
	
	/// <summary>
	/// Each dropdown callback ignores reselection of the current index; otherwise it stores the
	/// index, relabels the button and rebuilds the list.
	/// </summary>
	public void SetGroupDropCallback(int index, string text){
		if(group_filter != index){
			group_filter = index;
			SetTextFit("text_sortSchool",text);
			SetBaseList();
			SetList();
		}
	}
	public void SetRarityDropCallback(int index, string text){
		if(rarity_filter != index){
			rarity_filter = index;
			SetTextFit("text_sortRarity",text);
			SetBaseList();
			SetList();
		}
	}
	public void SetETCDropCallback(int index, string text){
		if(etc_filter != index){
			etc_filter = index;
			SetTextFit("text_sortState",text);
			SetBaseList();
			SetList();
		}
	}
	public void SetRankDropCallback(int index, string text){
		if(rank_filter != index){
			rank_filter = index;
			SetTextFit("text_sortRank",text);
			SetBaseList();
			SetList();
		}
	}
	public void UIReceiverReset(){
		
	}
	
	public GameObject getDelegateUIReceiver(){
		return null;
	}
	
	#region UIのタップを受けた時に呼ばれる
	public void e_sortYearAllBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		ChangeSortYearButton(SortType_Year.All);
	}
	
	public void e_sortYear1BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		ChangeSortYearButton(SortType_Year.Year_1);
	}
	
	public void e_sortYear2BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		ChangeSortYearButton(SortType_Year.Year_2);
	}
	
	public void e_sortYear3BT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		ChangeSortYearButton(SortType_Year.Year_3);
	}
	
	public void e_sortTeacherBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		ChangeSortYearButton(SortType_Year.Teacher);
	}
	
	/// <summary>
	/// moveLeft advances with scrollPage(currentPage + 1); the page check here stops the button at
	/// the last page.
	/// </summary>
	public void e_rightBT(UIEvent ev){
		Singleton<LWFManager>.instance.SetPushedButton();
		if(null != asp && asp.getCurrentPage() < asp.page_max_count){
			//ScrollPartsの移動
			asp.moveLeft();
		}
	}

	public void e_leftBT(UIEvent ev){
		Singleton<LWFManager>.instance.SetPushedButton();
		if(null != asp && asp.getCurrentPage() > 1){
			//ScrollPartsの移動
			asp.moveRight();
		}
	}

    public void e_sortPullSchoolBT(UIEvent ev) {
        // Only single taps and long presses open the dropdown; other event kinds on this button
        // are ignored.
        if (!ev.singleTapEventp() && !ev.longPressEventp()) {
            return;
        }

		Singleton<LWFManager>.instance.SetPushedButton();
        
        group_dropdown.SetActive(true);
    }
    
    public void e_sortRarityPullBT(UIEvent ev) {
        if (!ev.singleTapEventp() && !ev.longPressEventp()) {
            return;
        }

		Singleton<LWFManager>.instance.SetPushedButton();
        
        rarity_dropdown.SetActive(true);
    }

    public void e_sortStatePullBT(UIEvent ev) {
        if (!ev.singleTapEventp() && !ev.longPressEventp()) {
            return;
        }

		Singleton<LWFManager>.instance.SetPushedButton();

        etc_dropdown.SetActive(true);
    }

    public void e_sortRankPullBT(UIEvent ev) {
        if (!ev.singleTapEventp() && !ev.longPressEventp()) {
            return;
        }

		Singleton<LWFManager>.instance.SetPushedButton();

        rank_dropdown.SetActive(true);
    }

    public void e_albumListBT(UIEvent ev){
        if (!ev.singleTapEventp() && !ev.longPressEventp()) {
            return;
        }
		Singleton<LWFManager>.instance.SetPushedButton();

        // Opens the detail scene only for cells whose myData is set, passing it as the scene
        // argument.
        AlbumMainTopList _albumMainTop = ev.parts.GetComponent<AlbumMainTopList>();
        if(_albumMainTop != null && _albumMainTop.myData != null){
            Singleton<SceneManager>.instance.changeScene("album_detail", new object[]{ _albumMainTop.myData }, false, false, false);
        }
    }

    public void e_albumBounusBT(UIEvent ev) {
        if (!ev.singleTapEventp() && !ev.longPressEventp()) {
            return;
        }
		Singleton<LWFManager>.instance.SetPushedButton();

        Singleton<SceneManager>.instance.changeScene("album_bonus", null, false, false, false);
    }
	#endregion
}

/*
 * Builds the album bonus screen from the scene's server data: ArchiveBonusInit parses the growth
 * and acquisition bonus arrays into lists, SetList binds them to two scroll views, and SetTab
 * shows the growth tab. Switching tabs slides the lists down 600 units, and when that tween ends
 * tweenComplete swaps which list is active, updates the tab buttons and slides the lists back to
 * positions recorded once in Init. The level-up button posts the row's kind, type and available
 * level and remembers that row in activate_parts; the response handler shows a popup and refreshes
 * that row with the returned data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AlbumBonusScene : SceneBase , UIReceiver{
	/// <summary>
	/// These prefixes are joined with a bonus type to form title lookup keys; for growth type 3 the
	/// key becomes ALBUM_BONUS_GROWTH_3.
	/// </summary>
	public const string growth_title_key = "ALBUM_BONUS_GROWTH_";
	public const string acquisition_title_key = "ALBUM_BONUS_ACQUISITION_";
	/// <summary>
	/// These are the values of the kind field (the server's type_key), which
	/// ArchiveBonusActivateResponse uses to pick the master data table and the title dictionary.
	/// </summary>
	public const int KIND_GrowthBonus = 1;
	public const int KIND_AcquisitionBonus = 2;
	/// <summary>
	/// One bonus row as parsed by analysisResponse; kind, type and next_count come from the JSON
	/// keys type_key, type_id and next_value.
	/// </summary>
	public struct AlbumBonusData{
		public int kind;
		public int type;
		public int next_bonus_id;
		public int activate_bonus_id;
		public int activated_level;
		public int available_level; 
		public int cond_value;
		public int next_count;
	}
	
	private GameObject acquisition_list_object;
	private GameObject growth_list_object;

	private List<AlbumBonusData> acquisition_bonus_list = new List<AlbumBonusData>();
	private List<AlbumBonusData> growth_bonus_list = new List<AlbumBonusData>();

	/// <summary>
	/// Starting world positions of the list objects, keyed by instance ID; getPosition offsets from
	/// these, so registerPosition must have run for an object first.
	/// </summary>
	private Dictionary<int, Vector3> defaultPositions = new Dictionary<int, Vector3>();
	
	private enum TabType{
		GROWTH_TAB,
		ACQUISITION_TAB,
		TAB_MAX,
	}
	private TabType nowTab;
	private TabType nextTab;

	public override void Init(){
		base.Init();
		acquisition_list_object = GameObject.Find("AcquisitionBonus");
		growth_list_object = GameObject.Find("GrowthBonus");
		// TAB_MAX marks that no tab has been laid out yet, which makes the first SetTab skip the
		// slide-out.
		nowTab = TabType.TAB_MAX;
		
		// Only the first registration of an object is kept, so later Init calls do not replace the
		// default with whatever position the list has then.
		registerPosition(acquisition_list_object);
		registerPosition(growth_list_object);

		// The text dictionaries are static, so they are loaded once and shared by every instance
		// of the scene.
		if (textDict == null) {
			textDict = new GetText("ui_album");
		}
		if (growth_titleDict == null) {
			growth_titleDict = new GetText("album_bonus_growth_title");
		}
		if (acquisition_titleDict == null) {
			acquisition_titleDict = new GetText("album_bonus_acquisition_title");
		}
	}

	/// <summary>
	/// Builds the GET request for the bonus list; args are not used.
	/// </summary>
	public static HTTP.RequestMessage GetSendAPI (object[] args)
	{
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/archive/bonus/list/");
		return request;
	}

	public override void startTo(object[] args){
		resetRecivers(gameObject);
		sceneInit();
	}
	
	/// <summary>
	/// Returning rebuilds the lists from sceneData as on first entry; since nowTab is no longer
	/// TAB_MAX, SetList's SetTab(GROWTH_TAB) does nothing if growth is shown and slides over to it
	/// otherwise.
	/// </summary>
	public override void backTo(object[] args){
		resetRecivers(gameObject);
		sceneInit();
	}
	
	public void UIReceiverReset(){
		
	}
	
	public GameObject getDelegateUIReceiver(){
		return null;
	}
	
	private void sceneInit(){
		Singleton<SceneManager>.instance.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		ArchiveBonusInit(sceneData);
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(true);
	}

	public static GetText textDict;
	public static GetText growth_titleDict;
	public static GetText acquisition_titleDict;

	/// <summary>
	/// Binds each list to its scroll view; rows without an AlbumBonusList component are left
	/// unfilled.
	/// </summary>
	private  void SetList(){
		ScrollParts.setScroll(acquisition_list_object,acquisition_bonus_list,
		                      (AlbumBonusData item,UIParts parts)=>{
				AlbumBonusList albList = parts.gameObject.GetComponent<AlbumBonusList>();
				if(albList == null){
					return;
				}
				albList.setItem(item);
			}
		);

		ScrollParts.setScroll(growth_list_object,growth_bonus_list,
		                      (AlbumBonusData item,UIParts parts)=>{
				AlbumBonusList albList = parts.gameObject.GetComponent<AlbumBonusList>();
				if(albList == null){
					return;
				}
				albList.setItem(item);
			}
		);
		SetTab(TabType.GROWTH_TAB);
	}

	/// <summary>
	/// On the first call the tab is laid out at once through tweenComplete. A request for the
	/// current tab is ignored. Any other tab is stored and slideOut starts, and its completion
	/// callback then runs tweenComplete with the new nowTab.
	/// </summary>
	private void SetTab(TabType type){
		if(nowTab == TabType.TAB_MAX){
			nowTab = type;
			tweenComplete();
			return;
		}
		if(type == nowTab){
			return;
		}else{
			nowTab = type;
			slideOut();
		}
	}

	/// <summary>
	/// Used both for list entries and for the update_data of an activate response, so both share
	/// one field layout.
	/// </summary>
	private AlbumBonusData analysisResponse(JSON.JsonParse parse){
		AlbumBonusData addData = new AlbumBonusData();
		addData.kind = parse["type_key"].ToInt();
		addData.type = parse["type_id"].ToInt();
		addData.next_bonus_id = parse["next_bonus_id"].ToInt();
		addData.activate_bonus_id = parse["activate_bonus_id"].ToInt();
		addData.activated_level = parse["activated_level"].ToInt();
		addData.available_level = parse["available_level"].ToInt();
		addData.cond_value = parse["cond_value"].ToInt();
		addData.next_count = parse["next_value"].ToInt();
		return addData;
	}

	private void ArchiveBonusInit(JSON.JsonParse data){
		// Each list is cleared before parsing, so re-entering the scene does not duplicate rows.
		acquisition_bonus_list.Clear();
		foreach(JSON.JsonParse obj in data["acquisition_bonus_list"].ToArray()){
			acquisition_bonus_list.Add(analysisResponse(obj));
		}
		growth_bonus_list.Clear();
		foreach(JSON.JsonParse obj in data["growth_bonus_list"].ToArray()){
			growth_bonus_list.Add(analysisResponse(obj));
		}
		SetList();
	}
	/// <summary>
	/// This is the row whose level-up request was last sent; e_lvUpBT sets it and the response
	/// handler reads it, so a second tap before the response replaces it.
	/// </summary>
	AlbumBonusList activate_parts;

	private void ArchiveBonusActivateResponse(HTTP.ResponseMessage message){
		if(activate_parts != null){
			// before is the row's data prior to the update, so the popup can show its old level
			// next to after.activated_level.
			AlbumBonusData before = activate_parts.myData;
			AlbumBonusData after = analysisResponse(message.data["update_data"]);
			JSON.JsonParse data = null;
			string title = null;
			switch(before.kind){
			case KIND_GrowthBonus:
				// The effect text comes from the master entry for the newly active bonus id, while
				// the title uses the row's type.
				data = MasterData.Get("archive.growthbonus",after.activate_bonus_id);
				title = growth_titleDict[growth_title_key + before.type].ToString();
				break;
			case KIND_AcquisitionBonus:
				data = MasterData.Get("archive.acquisitionbonus",after.activate_bonus_id);
				title = acquisition_titleDict[acquisition_title_key + before.type].ToString();
				break;
			}
			GetText.Value popupMessage = textDict["BONUS_LEVELUP_TEXT"];
			string popupText = popupMessage.Trans(new Hashtable() {
				{"bonus_title",title},
				{"before_level",before.activated_level},
				{"after_level",after.activated_level},
				{"bonus_effect",data["effect_text"].ToString()}
			});
			Singleton<PopupManager>.instance.showPopup(popupText,Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK);
			activate_parts.setItem(after);
		}
	}
	
	private void ArchiveBonusErrorResponse(HTTP.ResponseMessage message){

	}
	
	public void e_growBounusBT(UIEvent ev){
		// Only single taps and long presses act; other event kinds return here.
		if(!ev.singleTapEventp() && !ev.longPressEventp()){
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		SetTab(TabType.GROWTH_TAB);
	}
	
	public void e_getBounusBT(UIEvent ev){
		if(!ev.singleTapEventp() && !ev.longPressEventp()){
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		SetTab(TabType.ACQUISITION_TAB);
	}

	public void e_lvUpBT(UIEvent ev){
		if(!ev.singleTapEventp() && !ev.longPressEventp()){
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();

		AlbumBonusList albList = ev.parts.GetComponent<AlbumBonusList>();
		// Rows with available_level 0 send nothing; otherwise available_level is sent as
		// activate_level.
		if(albList != null && albList.myData.available_level > 0){
			activate_parts = albList;
			HTTP.RequestMessage sendData = HTTP.RequestManager.API.post("/api/archive/bonus/activate/");
			sendData.SetData("type_key",albList.myData.kind);
			sendData.SetData("type_id",albList.myData.type);
			sendData.SetData("activate_level",albList.myData.available_level);
			sendData.Send(ArchiveBonusActivateResponse,ArchiveBonusErrorResponse);
		}
	}
	/// <summary>
	/// This runs as the slide-out completion callback, which iTween invokes by name, or directly on
	/// the first SetTab. The selected tab's button is disabled in its selected state and the other
	/// is enabled. Only the chosen list stays active before the lists slide in.
	/// </summary>
	private void tweenComplete(){
		switch(nowTab){
		case TabType.ACQUISITION_TAB:
			SetEnableButtonMC("tabGrowBounusBtnMC",true);
			SetEnableButtonMC("tabGetBounusBtnMC",false,"selected");
			acquisition_list_object.SetActive(true);
			growth_list_object.SetActive(false);
			break;
		case TabType.GROWTH_TAB:
		default:
			SetEnableButtonMC("tabGrowBounusBtnMC",false,"selected");
			SetEnableButtonMC("tabGetBounusBtnMC",true);
			acquisition_list_object.SetActive(false);
			growth_list_object.SetActive(true);
			break;
		}
		slideIn();
	}

	/// <summary>
	/// Stops any running tween and jumps an active object to pos; an inactive object keeps its
	/// position.
	/// </summary>
	private void transformTo(GameObject go, Vector3 pos){
		iTween.Stop(go);
		if(go.activeSelf){
			go.transform.position = pos;
		}
	}

	/// <summary>
	/// Tweens an active object to pos over 0.2 seconds; an inactive one is placed there at once
	/// when force is true. oncomplete names a method that runs on this scene's gameObject when the
	/// tween ends.
	/// </summary>
	private void moveTo(GameObject go, Vector3 pos, bool force = true,string oncomplete = null)
	{
		iTween.Stop(go);
		if (go.activeSelf) {
			if(oncomplete == null) {	
				iTween.MoveTo(go, iTween.Hash("x", pos.x, "y", pos.y, "z", pos.z, "time", 0.2f,"easetype",iTween.EaseType.easeOutQuad));
			}else{
				iTween.MoveTo(go, iTween.Hash("x", pos.x, "y", pos.y, "z", pos.z, "time", 0.2f,"easetype",iTween.EaseType.easeOutQuad,"oncomplete",oncomplete,"oncompletetarget",gameObject));
			}
		}else if (force) {
			go.transform.position = pos;
		}
	}
	/// <summary>
	/// An inactive list jumps to its target without starting a tween, so the completion callback
	/// comes only from an active list.
	/// </summary>
	private void slideOut(){
		moveTo(acquisition_list_object,getPosition(acquisition_list_object,0,-600),true,"tweenComplete");
		moveTo(growth_list_object,getPosition(growth_list_object,0,-600),true,"tweenComplete");
	}

	/// <summary>
	/// Each active list is first put 600 units below its default and then eased back up; for
	/// example, a default y of 100 starts at -500. The inactive list is placed straight at its
	/// default.
	/// </summary>
	private void slideIn(){
		transformTo(acquisition_list_object,getPosition(acquisition_list_object,0,-600));
		moveTo(acquisition_list_object,getPosition(acquisition_list_object,0,0));
		transformTo(growth_list_object,getPosition(growth_list_object,0,-600));
		moveTo(growth_list_object,getPosition(growth_list_object,0));
	}

	/// <summary>
	/// Offsets are added to the registered default, and the dictionary lookup throws for an
	/// unregistered object.
	/// </summary>
	private Vector3 getPosition(GameObject go, int offsetx = 0, int offsety=0){
		Vector3 result = defaultPositions[go.GetInstanceID ()];
		result.x+= offsetx;
		result.y+= offsety;
		return result;
	}

	private void registerPosition(GameObject go){
		if (!defaultPositions.ContainsKey (go.GetInstanceID ())) {
			defaultPositions [go.GetInstanceID ()] = go.transform.position;
		}
	}
	
	private void resetPosition(GameObject go){
		if (defaultPositions.ContainsKey (go.GetInstanceID ())) {
			go.transform.position = defaultPositions [go.GetInstanceID ()];
		}
	}
	
	private void stopITween(){
		iTween.Stop(acquisition_list_object);
		resetPosition(acquisition_list_object);
		iTween.Stop(growth_list_object);
		resetPosition(growth_list_object);
	}
}

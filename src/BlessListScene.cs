/*
 * Drives a scene that lists received greetings and walks the player through replying to one. Rows
 * come from sceneData["greet_list"] and are drawn by ScrollParts with one BlessListItem each. Row
 * buttons either open the sender's page or start a reply. A reply posts a greet request and then
 * chains three popups. m_comment and m_blessResult carry the draft text and the first response
 * between steps, while openedPopup holds whichever popup was most recently shown.
 */
using UnityEngine;
using HTTP;
using JSON;
using System.Linq;

public class BlessListScene : SceneBase, UIReceiver
{
	public FriendPopupGreet1 greet1Popup;
	public LWFParts lwfpopupGreet1;
	public FriendPopupGreet2 greet2Popup;
	public FriendPopupGreet3 greet3Popup;
	public ScrollParts scrollParts;

	public PopupParts popupPartsGreet1;
	public PopupParts popupPartsGreet2;
	public PopupParts popupPartsGreet3;

	private JsonParse m_blessResult;
	private PopupParts openedPopup;
	private string m_targetPlayerID=string.Empty;
	private string m_greetTargetPlayerId;
	private string m_comment=string.Empty;

	/// <summary>
	/// Only Init creates this. startTo reads it straight away, so Init must run before startTo.
	/// </summary>
	private GetText textDict;

	public void UIReceiverReset()
	{
	}
	
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
	
	public override void Init()
	{
		base.Init();
		
		if (textDict == null)
		{
			textDict = new GetText("ui_bless");
		}
	}

	/// <summary>
	/// Builds a GET for the first page of greetings: with offset "0" and limit "10" the path is
	/// "/api/greet/list/0/10/". The args are ignored, and the request is returned unsent.
	/// </summary>
	static public HTTP.RequestMessage GetSendAPI(params object[] args)
	{
		string offset = "0";
		string limit = "10";
		HTTP.RequestMessage request = HTTP.RequestManager.API.get("/api/greet/list/" + offset + "/" + limit + "/");
		return request;
	}
	
	public override void startTo(params object[] args)
	{
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		sceneManager.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();

		resetRecivers(gameObject);
		scrollParts.SetNoneDataText(textDict ["NO_DATA_MESSAGE"].ToString());
		setGreetingList();
	}
	
	public override void backTo(params object[] args)
	{
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		sceneManager.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();

		setGreetingList();
	}

	public void setGreetingList()
	{
		// Each greet_list entry becomes one scroll row. A row whose object has no BlessListItem is
		// skipped rather than filled.
		JsonParse[] items = sceneData ["greet_list"].ToArray();
		ScrollParts.setScroll<JsonParse>("ScrollArea", items, delegate (JsonParse other, UIParts parts) {
			var item = parts.gameObject.GetComponent<BlessListItem>();
			if(item == null){
				return ;
			}
			item.setScrollList(other);
		}
		);
	}


	/// <summary>
	/// Step two swaps the first popup for a confirmation popup showing the current draft. Its OK
	/// button sends the draft and its cancel button returns to step one.
	/// </summary>
	private void popupHandlerGreet1(string button_name, PopupParts popup)
	{
		Singleton<PopupManager>.instance.hide(openedPopup);
		openedPopup = Singleton<PopupManager>.instance.show(popupPartsGreet2, gameObject);
		openedPopup.setHandler("okBT", popupHandlerGreet2);
		openedPopup.setHandler("cancelBT", popupHandlerGreet2Cancel);
		greet2Popup.setItem(m_comment,1);
	}

	private void popupHandlerGreet2(string button_name, PopupParts popup)
	{

		Singleton<PopupManager>.instance.hide(openedPopup);
		// Posts to the same player whose id e_greetBT stored. The result popup is then built from
		// the server response.
		var path = "/api/greet/comment/" + m_greetTargetPlayerId;
		var request = HTTP.RequestManager.API.post (path);
		request.SetData ("comment", m_comment);
		request.Send ((responce) => {
			openedPopup = Singleton<PopupManager>.instance.show(popupPartsGreet3, gameObject);
			greet3Popup.setItem(responce.data,1);
		});
	}

	private void popupHandlerGreet2Cancel(string button_name, PopupParts popup)
	{
		Singleton<PopupManager>.instance.hide(openedPopup);
		// Rebuilds the first popup from the stored response and the edited draft, so text changes
		// survive going back.
		openedPopup = Singleton<PopupManager>.instance.show(popupPartsGreet1, gameObject);
		openedPopup.setHandler("okBT", popupHandlerGreet1);
		greet1Popup.setItem(m_blessResult, m_comment);

	}
	private void e_greetBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton ();
		var item = ev.parts.gameObject.GetComponent<BlessListItem>();
		// Stores the sender's id so the later comment post addresses the same player.
		m_greetTargetPlayerId = item.data["from_player_id"].ToString();
		var request = HTTP.RequestManager.API.post ("/api/greet/greet/"+ m_greetTargetPlayerId);

		request.Send ((responce) => {
			openedPopup = Singleton<PopupManager>.instance.show(popupPartsGreet1, gameObject);
			openedPopup.setHandler("okBT", popupHandlerGreet1);
			greet1Popup.setItem(responce.data);
			// The server's default comment seeds the draft. e_txtInputBT may later overwrite it.
			m_comment = responce.data["default_comment"].ToString();
			m_blessResult = responce.data;
		});
	}

	private void e_profileBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton (); 
		var item = ev.parts.gameObject.GetComponent<BlessListItem>();
		Singleton<SceneManager>.instance.changeScene("othersPage",  new object[]{ item.data["from_player_id"].ToString() });
	}

	private void e_cancelvBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetCanceledButton (); 
		Singleton<PopupManager>.instance.hide(openedPopup);
	}

	private void e_txtInputBT(UIEvent ev)
	{
		
		// Any event that is not a single tap or a long press is ignored, so only those open the
		// keyboard.
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton(); 
		Singleton<KeyboardManager>.instance.OpenKeyboard((mode, text) => {
			// Only a confirmed input updates both the visible text and the draft. Any other mode
			// leaves m_comment unchanged.
			if (mode == KeyboardManager.INPUT_OK)
			{
				lwfpopupGreet1.SetText("text_comment" , text);
				m_comment = text;
			}
		}, m_comment);



	}




}

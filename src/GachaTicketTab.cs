/*
 * Switches between a ticket gacha page and a mission gacha page with a slide. Pages drop 600 units
 * below their resting place, and the tween callback picks the target page. If the target list has
 * no rows, it shows a no-tickets caution page instead. All pages then slide back up. Resting
 * positions are captured in Awake, keyed by instance id, and every offset is measured from them.
 * setMissionTicketList fills the mission page and switches to it directly, without the slide.
 */
using System.Collections.Generic;

public class GachaTicketTab : UnityEngine.MonoBehaviour, UIReceiver {

	public TabParts tabParts = null;
	
	/// <summary>
	/// Page objects keyed by GameObject name. Names passed to ChangeTab and SetupScroll must be
	/// keys here.
	/// </summary>
	Dictionary< string , UnityEngine.GameObject > tabPages = null; // 全部のページオブジェクト

	/// <summary>
	/// Held between slideOut and the tween callback, which reads it once a slide ends.
	/// </summary>
	string nextTabName = null; // 次のページ名

	/// <summary>
	/// Resting position of each page by instance id. registerPosition stores only the first value
	/// it sees, so later calls never overwrite it.
	/// </summary>
	Dictionary< int , UnityEngine.Vector3 > defaultPositions = new Dictionary< int , UnityEngine.Vector3 >();

	// Use this for initialization
	void Awake () {
		// tabParts falls back to the component on this object when not set in the inspector;
		// the page lookup is built in either case.
		if ( tabParts == null ) {
			tabParts = gameObject.GetComponent< TabParts >();
		}
		tabPages = new Dictionary< string, UnityEngine.GameObject >();
		foreach ( UnityEngine.GameObject page in tabParts.pages ) {
			tabPages[page.name] = page;
		}

		// Nothing is registered yet, so resetPosition does nothing here and only the tween stop
		// takes effect. The positions recorded next are therefore the current ones.
		stopITween();

		foreach( UnityEngine.GameObject page in tabParts.pages ) {
			registerPosition( page );
		}
	}

	void ChangeTab(string name) {
		// ゆっくり消す
		nextTabName = name;
		
		slideOut();

	}
	
	public void setMissionTicketList( JSON.JsonParse possessionTicket ) {
		
		// Each key is a raid gashapon ticket id and each value its quantity.
		TicketData[] ticketAry =
			System.Array.ConvertAll(
                possessionTicket.Items,
				obj => new TicketData( (int)ENTITY_TYPE.ENTITY_TYPE_RAID_GASHAPON_TICKET, int.Parse(obj.Key), obj.Value.ToInt() ));
				
				
		// ソートして
		System.Array.Sort( ticketAry, ( x, y ) => 
			x.entity.pk - y.entity.pk );
		
		SetupScroll( "tabMissionGachaBtn", ticketAry );
	}

	void SetupScroll( string scrollName, TicketData[] ticketList ) 
	{
		// The tabPages lookup throws KeyNotFoundException for an unknown page name.
		ScrollParts.setScroll<TicketData>( tabPages[scrollName], ticketList, ( item, parts ) => {
			parts.gameObject.GetComponent<GachaListTicket>().setup( item );
		});
		
		tabParts.setTab( scrollName );
	}

	void e_tabTicketGachaBT(UIEvent e) {
		// Only single taps and long presses switch tabs; other events are ignored.
		if ( ! e.singleTapEventp() && !e.longPressEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		
		ChangeTab( "tabTicketGachaBtn" );
	}

	void e_tabMissionGachaBT(UIEvent e) {
		if ( ! e.singleTapEventp() && !e.longPressEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		
		ChangeTab( "tabMissionGachaBtn" );
	}
	
	#region UIReceiver

	public void UIReceiverReset(){
		// チケットガチャタブに移動しておく
		ChangeTab( "tabTicketGachaBtn" );
	}
	
	public UnityEngine.GameObject getDelegateUIReceiver() {
		return null;
	}
	
	#endregion

	private void tweenComplete() {
		// Runs once for each page whose slide-out finished, since every page's tween names this
		// callback. The target page, or a caution tab when it is empty, is shown and slid back in.
		if ( tabPages[nextTabName].GetComponent<VScrollParts>().children.Count > 0 ){
			tabParts.setTab( nextTabName );
			slideIn();
		} else {
			GetText text = new GetText( "ui_gacha" );
			tabParts.setTab( "LWFParts.gachaNoListCaution" );
			tabParts.getCurrentTab().GetComponent<LWFParts>().SetText( "text_noListCaution",  text[ "NOT_HAVE_TICKETS_TEXT" ].ToString( ) );
			slideIn();
		}	
	}
	
	#region 位置処理
	/// <summary>
	/// 指定して移動する
	/// </summary>
	private void transformTo( UnityEngine.GameObject go, UnityEngine.Vector3 pos ) {
		// 実行中のやらないようにする
		iTween.Stop( go );
		// Inactive pages are left where they are.
		if ( go.activeSelf ) {
			// 指定位置まで移動
			go.transform.position = pos;
		}
	}

	/// <summary>
	/// 指定して移動する
	/// </summary>
	private void moveTo( UnityEngine.GameObject go, UnityEngine.Vector3 pos, bool force=true, string oncomplete=null ) {

		// 実行中のやらないようにする
		iTween.Stop( go );

		// Only active pages tween, so only they run the oncomplete callback. An inactive page is
		// snapped into place when force is true and never calls back.
		if ( go.activeSelf ) {
			if ( oncomplete == null ) {
				iTween.MoveTo( go, iTween.Hash( 
					                                  "easetype", iTween.EaseType.easeOutQuad,
				                                      "x", pos.x,
				                                      "y", pos.y,
				                                      "z", pos.z,
				                                      "time", 0.2
				                ) );
			} else {
				// The callback is sent to this component's GameObject, where tweenComplete is
				// defined.
				iTween.MoveTo( go, iTween.Hash( 
					                                  "easetype", iTween.EaseType.easeOutQuad,
				                                      "x", pos.x,
				                                      "y", pos.y,
				                                      "z", pos.z,
				                                      "time", 0.2,
				                                      "oncomplete", oncomplete,
				                                      "oncompletetarget",	gameObject	)		    		);
			}
		} else if ( force ) {
			// 指定位置まで移動
			go.transform.position = pos;
		}
	}

	private void slideOut() {
		foreach( UnityEngine.GameObject go in tabParts.pages ) {
			// Each page takes a 0.2-second eased move to 600 below rest.
			moveTo( go, getPosition( go, 0, -600 ), true, "tweenComplete" );
		}
	}

	private void slideIn() {
		foreach( UnityEngine.GameObject go in tabParts.pages ) {
			// Snaps each page to the lowered spot first, so every page rises from the same place
			// even if its slide-out was cut short.
			transformTo( go, getPosition( go, 0, -600 ) );
			moveTo( go, getPosition( go ) );
		}
	}
	
	private UnityEngine.Vector3 getPosition( UnityEngine.GameObject go, int offsetx=0, int offsety=0 ) {
		// Example: a page resting at (0, 100, 0) with offsety -600 gives (0, -500, 0). An
		// unregistered page throws.
		UnityEngine.Vector3 retVal = defaultPositions[ go.GetInstanceID() ];
		retVal.x += offsetx;
		retVal.y += offsety;
		return retVal;
	}

	private void registerPosition( UnityEngine.GameObject go ) {
		if ( ! defaultPositions.ContainsKey( go.GetInstanceID() ) ) {
			defaultPositions[ go.GetInstanceID() ] = go.transform.position;
		}
	}

	private void resetPosition( UnityEngine.GameObject go ) {
		if ( defaultPositions.ContainsKey( go.GetInstanceID() ) ) {
			go.transform.position = defaultPositions[ go.GetInstanceID() ];			
		}
	}

	private void stopITween() {
		foreach( UnityEngine.GameObject go in tabParts.pages ) {
			iTween.Stop( go );
			resetPosition( go );
		}
	}
	#endregion
}

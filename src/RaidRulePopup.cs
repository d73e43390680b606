/*
 * Shows a list of rule texts one page at a time inside a popup, with left and right arrow events
 * stepping between pages. Awake caches the LWF parts and the scroll area, and RaidRulePopupInit
 * stores the texts and opens page 1. Every page change goes through SetPage, which redraws the
 * text, the page counter and the arrows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RaidRulePopup : MonoBehaviour , UIReceiver
{
	private List<string> m_RuleTexts;
	private int m_NowPage;
	private LWFParts lwfParts;
	private GameObject textScroll;

	void Awake() {
		lwfParts = gameObject.GetComponentInChildren<LWFParts>();
		
		// Looked up by full scene path rather than under this object, so the popup must sit at
		// that path when Awake runs.
		textScroll = GameObject.Find("raidTop/Popup.LWFParts.raidPopUpRule/TextScrollArea");
	}
	
	public void RaidRulePopupInit(List<string> rule_text){
		m_RuleTexts = rule_text;
		
		lwfParts.SetText("text_popUpTitle","rule title");
		
		SetPage(1);
	}
	
	/// <summary>
	/// Out-of-range pages are ignored, which is how the arrow events stop at either end. For
	/// example, with three texts, page 2 shows "2/3" and both arrows.
	/// </summary>
	private void SetPage(int page){
		if( page < 1 || page > m_RuleTexts.Count ) return;
		
		m_NowPage = page;
		
		List<string> list = new List<string>{ m_RuleTexts[m_NowPage-1] };
		
		ScrollParts.setScroll<string>( textScroll, list, delegate(string item, UIParts parts) {
			TextParts text_parts = parts as TextParts;
			if( text_parts == null ) return;
			
			text_parts.setColor(Color.black);
			text_parts.setTextAnchor(TextAnchor.UpperLeft);
			text_parts.setText(item, 28, new Rect(-415,0,830,0), -60);
		});
		
		lwfParts.SetText("text_pageNum",m_NowPage+"/"+m_RuleTexts.Count);
		if( m_NowPage == 1 ){
			lwfParts.lwfSearchMovieInstance("arrow_LBtnMC").SetVisible(false);
			lwfParts.lwfSearchMovieInstance("arrow_RBtnMC").SetVisible(true);
		}else if( m_NowPage == m_RuleTexts.Count ){
			lwfParts.lwfSearchMovieInstance("arrow_LBtnMC").SetVisible(true);
			lwfParts.lwfSearchMovieInstance("arrow_RBtnMC").SetVisible(false);
		}else{
			lwfParts.lwfSearchMovieInstance("arrow_LBtnMC").SetVisible(true);
			lwfParts.lwfSearchMovieInstance("arrow_RBtnMC").SetVisible(true);
		}
	}

	//----------------------------------------------
	// UIReceiver
	//----------------------------------------------
	public GameObject getDelegateUIReceiver() { return null; }
	
	public void UIReceiverReset() {
		
	}
	
	void e_arrow_RBT(UIEvent ev) {
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;
		
		SetPage(m_NowPage+1);
	}
	
	void e_arrow_LBT(UIEvent ev) {
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;
		
		SetPage(m_NowPage-1);
	}
}

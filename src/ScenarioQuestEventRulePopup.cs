/*
 * Shows a paged rule popup built on a fixed list of three images. setPage checks the index, then
 * sets the title, the page counters and the image for that page, and hides the arrow at either
 * end. The arrow handlers step current_page by one through setPage. Because setPage ignores
 * out-of-range pages, stepping past either end does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScenarioQuestEventRulePopup : MonoBehaviour ,UIReceiver{

	private const string ImageBasePath = "LWF/scenarioQuest/scenarioSelect/";
	public LWFParts lwfParts;

	private int current_page;
	private List<string> images = new List<string>(){"ruleImg1","ruleImg2","ruleImg3" };

	private int page_max_count{
		get { 
			if(images != null){ return images.Count; }
			return 0;
		}
	}
	
	public void setPage(int page){
		// An out-of-range page leaves current_page and the display unchanged.
		if(page >= 0 && page < page_max_count){
			current_page = page;
			GetText textDict = new GetText("ui_scenarioquest");
			lwfParts.SetText("text_popUpTitle", textDict["EVENT_RULE_TITLE"].ToString());
			lwfParts.SetText("text_pageNum", (page + 1) + "/" + page_max_count);
			lwfParts.SetTexture("0_ruleImg", ImageBasePath + images[page]);

			LWF.Movie left_arrow  = lwfParts.lwfSearchMovieInstance("arrow_LBtnMC");
			LWF.Movie right_arrow = lwfParts.lwfSearchMovieInstance("arrow_RBtnMC");

			if(page == 0){left_arrow.SetVisible(false);}else{left_arrow.SetVisible(true);}
			// The right arrow hides on the last page, for example page index 2 of 3 since 2+1 ==
			// 3.
			if(page + 1 == page_max_count){right_arrow.SetVisible(false);}else{right_arrow.SetVisible(true);}

			// With only one image the page text is blank. Otherwise it reads like "2/3".
			if(page_max_count == 1){
				lwfParts.SetText("text_page", string.Empty);
			}else{
				lwfParts.SetText("text_page", (page + 1) + "/" + page_max_count);
			}
		}
	}

	private void e_arrow_LBT(UIEvent ev){
		// Only single taps and long presses act, and any other event type is ignored.
		if( !ev.singleTapEventp() && !ev.longPressEventp() ){ return ;}
		Singleton<LWFManager>.instance.SetPushedButton();
		setPage(current_page - 1);
	}
	
	private void e_arrow_RBT(UIEvent ev){
		if( !ev.singleTapEventp() && !ev.longPressEventp() ){ return ;}
		Singleton<LWFManager>.instance.SetPushedButton();
		setPage(current_page + 1);
	}

	public GameObject getDelegateUIReceiver(){return null;}
	public void UIReceiverReset(){ }
}

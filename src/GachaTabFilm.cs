/*
 * Drives one gacha tab page. setData filters the active gashapon list into m_gachaList and sorts
 * it, and isEnable reports whether anything is left. The scene calls showInitialScreen when the
 * page opens and goPrev or goNext from the arrows; each redraws the arrows and guide dots, then
 * setup fills buttons, rarity counts, balance and banner for the current gacha and stores its id
 * and commodity list. The draw methods take a commodity from that list and doConfirm builds a
 * draw_gacha process that checks balance and card capacity, sets the confirm text and opens the
 * result scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaTabFilm : AbstractGachaTab {
	private const string ICON_FOLDER_PATH = "Images/Gashapon/icon/";
	
	/// <summary>
	/// Null until setData runs, so setData must come before isEnable, which reads Count.
	/// </summary>
	protected List<JSON.JsonParse> m_gachaList;
	/// <summary>
	/// Zero-based index into m_gachaList; setArrow hides the arrow at each end so paging stays in
	/// range.
	/// </summary>
	protected int m_currentIndex = 0;

	/// <summary>
	/// Both are written by setup and read by the draw methods and showDetailPopup.
	/// </summary>
	protected int m_gashapon_id;
	protected List<JSON.JsonParse> m_commodityList;

	public override bool isEnable() {
		return m_gachaList.Count > 0;
	}
	
	public override string getFrameName() {
		return "filmGacha";
	}
	
	public override void setData(JSON.JsonParse data) {
		m_gachaList = new List<JSON.JsonParse>();
        foreach (JSON.JsonParse gacha in data["active_gashapon_list"].ToList())
        {
			if(gacha["is_event"].ToBoolean()) {
	            continue;
            }

			// The flag becomes true when any commodity has is_limit false. Example: is_limit
			// values [true,false] keep the gacha; [true,true] or an empty list drop it.
			bool isLimit = false;
			foreach(JSON.JsonParse commodity in gacha["commodity_list"].ToList()) {
				isLimit = isLimit || !commodity["is_limit"].ToBoolean();
			}

			if(isLimit) {
				m_gachaList.Add(gacha);
			}
		}
		if(m_gachaList.Count == 0) {
			return;
		}

		// display_order comes from master data through GachaManager.GetGashapon; equal orders fall
		// back to id, giving a fixed order.
		m_gachaList.Sort(delegate(JSON.JsonParse x, JSON.JsonParse y) {
			int dox = GachaManager.GetGashapon(x["m_gashapon_id"].ToInt())["display_order"].ToInt();
			int doy = GachaManager.GetGashapon(y["m_gashapon_id"].ToInt())["display_order"].ToInt();
			int c = dox - doy;
			if(c == 0) {
				c = x["m_gashapon_id"].ToInt() - y["m_gashapon_id"].ToInt();
			}
			return c;
		});
	}
	
	/// <summary>
	/// Always starts at the first gacha and shows the detail and arrow objects.
	/// </summary>
	public override void showInitialScreen() {
		m_currentIndex = 0;
		
		detail.SetActive(true);
		arrow.SetActive(true);
		
		setArrow();
		setup();
	}
	public override void goPrev() {
		m_currentIndex--;

		setArrow();
		setup();
	}
	public override void goNext() {
		m_currentIndex++;

		setArrow();
		setup();
	}

	/// <summary>
	/// True when this draw reaches the daily limit or the total limit, so no further draw fits. A
	/// limit of 0 means that limit is not checked. Example: a limit of 3 with 2 draws done gives
	/// 3 &lt;= 3, which is true.
	/// </summary>
	private bool isCommodityLimit(JSON.JsonParse commodity) {
		bool isLimit = false;
		int limit = commodity["limit"].ToInt();
		int limitOfDay = commodity["limit_of_day"].ToInt();
		// チェックの順番はツールにあわしています
		if(limitOfDay > 0 && limitOfDay <= (commodity["execute_count_of_today"].ToInt() + 1)) {
			isLimit = true;
		}
		if(limit > 0 && limit <= (commodity["execute_count"].ToInt() + 1)) {
			isLimit = true;
		}
		return isLimit;
	}
	
	public override void drawGachaSingle() {
		// After setup's sort, index 0 is the commodity with the lowest display_order, the one on
		// the large or small1 button.
		JSON.JsonParse commodity = m_commodityList[0];

		// The retry button is offered only when this draw leaves room under every limit.
		this.doConfirm(commodity, isCommodityLimit(commodity) == false);
	}
	public override void drawGachaMulti() {
		// Index 1 exists only in the two-button layout, where small2 is shown.
		JSON.JsonParse commodity = m_commodityList[1];
		
		this.doConfirm(commodity, isCommodityLimit(commodity) == false);
	}
	/// <summary>
	/// Picks the commodity whose master count equals count, checking the first and then the second;
	/// if neither matches nothing happens. The retry button is never offered on this path.
	/// </summary>
	public override void drawGachaMulti(int count) {
		JSON.JsonParse commodity = null;
		
		int commodityCount = GachaManager.GetCommodity(m_commodityList[0]["commodity_id"].ToInt())["count"].ToInt();
		if(commodityCount == count) {
			commodity = m_commodityList[0];
		} else if(m_commodityList.Count > 1) {
			commodityCount = GachaManager.GetCommodity(m_commodityList[1]["commodity_id"].ToInt())["count"].ToInt();
			if(commodityCount == count) {
				commodity = m_commodityList[1];
			}
		}
		
		if(commodity != null) {
			this.doConfirm(commodity, false);
		}
	}

	public override void showDetailPopup() {
		// Uses the gashapon id that setup stored for the current gacha.
		Singleton<PopupManager>.instance.showNewsPopup(string.Format("/gashapon/detail/{0}/", m_gashapon_id), 2);
	}
	
	/// <summary>
	/// Example: 2 gachas at index 1 shows the left arrow, hides the right, uses frame guide2, puts
	/// guide2 on and guide1 at frame 1. The guide set is hidden when there is exactly one gacha.
	/// </summary>
	private void setArrow() {
        LWFParts LWF_arrow = arrow.GetComponent<LWFParts>();
        LWF_arrow.lwfSearchMovieInstance("arrow_LBtnMC2").SetVisible((m_currentIndex > 0));
		LWF_arrow.lwfSearchMovieInstance("arrow_RBtnMC2").SetVisible((m_currentIndex < m_gachaList.Count - 1));
		
		int guideCount = m_gachaList.Count;
		if(guideCount > 3) {
			guideCount = 3;
		}
		if(guideCount == 1) {
			LWF_arrow.lwfSearchMovieInstance("filmGachaGuideSetMC").SetVisible(false);
		} else {
			LWF_arrow.lwfSearchMovieInstance("filmGachaGuideSetMC").SetVisible(true);
			LWF_arrow.lwfSearchMovieInstance("filmGachaGuideSetMC").GotoAndStop("guide" + guideCount);
			// Runs the guide frame change at once, before the guide dots inside it are looked up.
			LWF_arrow.lwfObject.lwf.ForceExec();
			for(int i = 0; i < guideCount; i++) {
				int no = i + 1;
				if(m_currentIndex == i) {
					LWF_arrow.lwfSearchMovieInstance("filmGachaGuide" + no).GotoAndStop("on");
				} else {
					LWF_arrow.lwfSearchMovieInstance("filmGachaGuide" + no).GotoAndStop(1);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Count and icon types are read from the passed commodity; the frame gacha_N follows its
	/// count. An icon type of 0 or less hides that icon, and is_limit true puts the button on its
	/// deactivate frame.
	/// </summary>
	private void setGachaButton(JSON.JsonParse commodity, bool is_limit, LWFParts lwfParts, LWF.Movie buttonMC, string btnComment) {
		int count = commodity["count"].ToInt();

		lwfParts.SetText(buttonMC, "text_btnComment", btnComment);
		
		LWF.Movie countMC = buttonMC.SearchMovieInstance("gachaNumTxtMC", true);
		LWF.Movie leftIconMC = buttonMC.SearchMovieInstance("iconMC_left", true);
		LWF.Movie rightIconMC = buttonMC.SearchMovieInstance("iconMC_right", true);
		
		countMC.GotoAndStop("gacha_" + count);
		
		int leftIType = commodity["left_icon_type"].ToInt();
		int rightType = commodity["right_icon_type"].ToInt();
		
		if(leftIType > 0) {
			lwfParts.SetTexture("0_iconImg", ICON_FOLDER_PATH + leftIType, leftIconMC);
			leftIconMC.SetVisible(true);
		} else {
			leftIconMC.SetVisible(false);
		}
		
		if(rightType > 0) {
			lwfParts.SetTexture("0_iconImg", ICON_FOLDER_PATH + rightType, rightIconMC);
			rightIconMC.SetVisible(true);
		} else {
			rightIconMC.SetVisible(false);
		}
		
		if(is_limit == false) {
			buttonMC.GotoAndStop(1);
		} else {
			//GachaPointTab の brendButton内の状態を合わせる
			buttonMC.GotoAndStop("deactivate");
		}
	}
	
	private void setup() {
		JSON.JsonParse gacha = m_gachaList[m_currentIndex];

		m_gashapon_id = gacha["gashapon_id"].ToInt();
		m_commodityList = gacha["commodity_list"].ToList();
		
        LWFParts LWF_WinBase = window.GetComponent<LWFParts>();
		//UI_2btn_1btn
        LWF.Movie btnset = LWF_WinBase.lwfSearchMovieInstance("filmGachaBtnSetMC");
		// Two commodities are sorted by master display_order, then id, so index 0 fills small1 and
		// index 1 fills small2, matching drawGachaSingle and drawGachaMulti.
		int commodityCount = GachaManager.GetCommodity(m_commodityList[0]["commodity_id"].ToInt())["count"].ToInt();
		if(m_commodityList.Count == 1) {
			btnset.GotoAndStop("1btn");
		} else {
			btnset.GotoAndStop("2btn");

			m_commodityList.Sort(delegate(JSON.JsonParse x, JSON.JsonParse y) {
				int dox = GachaManager.GetCommodity(x["commodity_id"].ToInt())["display_order"].ToInt();
				int doy = GachaManager.GetCommodity(y["commodity_id"].ToInt())["display_order"].ToInt();
				int c = dox - doy;
				if(c == 0) {
					c = x["commodity_id"].ToInt() - y["commodity_id"].ToInt();
				}
				return c;
			});
		}
		
		// Applies the 1btn or 2btn frame before the button movies are looked up.
		LWF_WinBase.ForceExec();

		if(m_commodityList.Count > 1) {
			JSON.JsonParse commodity1 = GachaManager.GetCommodity(m_commodityList[0]["commodity_id"].ToInt());

			int count1 = commodity1["count"].ToInt();

			LWF.Movie gacha1BT = LWF_WinBase.lwfSearchMovieInstance("filmGacha_small1MC");
			// Count and icons come from the master record, while is_limit and consume come from
			// the gacha's own commodity entry.
			setGachaButton(
				commodity1,
				m_commodityList[0]["is_limit"].ToBoolean(),
				LWF_WinBase,
				gacha1BT,
				m_textDict["COIN_BUTTON_TEXT"].Trans(new Hashtable(){
					{"count", count1},
					{"consume", m_commodityList[0]["consume"].ToInt()},
				})
			);

			JSON.JsonParse commodity2 = GachaManager.GetCommodity(m_commodityList[1]["commodity_id"].ToInt());

			int count2 = commodity2["count"].ToInt();
			
			LWF.Movie gacha2BT = LWF_WinBase.lwfSearchMovieInstance("filmGacha_small2MC");
			setGachaButton(
				commodity2,
				m_commodityList[1]["is_limit"].ToBoolean(),
				LWF_WinBase,
				gacha2BT,
				m_textDict["COIN_BUTTON_TEXT"].Trans(new Hashtable(){
					{"count", count2},
					{"consume", m_commodityList[1]["consume"].ToInt()},
				})
			);
		} else {
			JSON.JsonParse commodity = GachaManager.GetCommodity(m_commodityList[0]["commodity_id"].ToInt());

			int count = commodity["count"].ToInt();
			
			// The large button is searched inside the button set rather than across the whole
			// window.
			LWF.Movie gachaBT = btnset.SearchMovieInstance("filmGacha_largeMC", true);
			setGachaButton(
				commodity,
				m_commodityList[0]["is_limit"].ToBoolean(),
				LWF_WinBase,
				gachaBT,
				m_textDict["COIN_BUTTON_TEXT_SINGLE"].Trans(new Hashtable(){
					{"consume", m_commodityList[0]["consume"].ToInt()},
				})
			);
		}

		JSON.JsonParse detail = gacha["probability_detail"];
		var rarityList = new List<int>();
		var rarityToCount = new Dictionary<int, int>();
		// Rarities at or below RARITY_HIGH_NOMAL are skipped, so their labels get empty text; when
		// a rarity appears twice, the later card_count wins.
		foreach(JSON.JsonParse card in detail) {
			int rarity = card["rarity"].ToInt();
			if(rarity <= CommonConst.RARITY_HIGH_NOMAL) {
				continue;
			}
			
			rarityList.Add(rarity);
			rarityToCount[rarity] = card["card_count"].ToInt();
		}
		int[] rarityListA = rarityList.ToArray();
		Array.Sort(rarityListA);
		
		Dictionary<int, string> RarityToName = new Dictionary<int, string>(){
			{CommonConst.RARITY_NOMAL, "N"},
			{CommonConst.RARITY_HIGH_NOMAL, "HN"},
			{CommonConst.RARITY_RARE, "R"},
			{CommonConst.RARITY_S_RARE, "SR"},
			{CommonConst.RARITY_U_RARE, "UR"},
			{CommonConst.RARITY_P_RARE, "PR"},
		};
		
		GetText.Value countText = m_textDict["RARITY_COUNT_TEXT"];
		// Every label is written, counts or empty, so no value from the previously shown gacha
		// remains.
		foreach(int rarity in RarityToName.Keys) {
			if(rarityToCount.ContainsKey(rarity) == true) {
				LWF_WinBase.SetText(
					"text_info_rank_" + RarityToName[rarity],
					countText.Trans(new Hashtable(){
						{"count", rarityToCount[rarity]},
					})
				);
			} else {
				LWF_WinBase.SetText("text_info_rank_" + RarityToName[rarity], string.Empty);
			}
		}
		LWF_WinBase.SetText("text_allStoneNum", GachaManager.User.Data["wallet"]["balance"].ToString());

		LWF_WinBase.SetTexture("0_usualBanner", "Images/Gashapon/" + m_gashapon_id.ToString());
		LWF_WinBase.ForceExec();
	}

	/// <summary>
	/// The validation handler stops the process by returning false. Example: balance 100 with
	/// consume 100 passes and shows after = 0; consume 101 opens the popup whose button goes to the
	/// shop scene.
	/// </summary>
	private void doConfirm(JSON.JsonParse commodity, bool disp_retry_btn) {
		var process = GachaManager.NewProcess("/api/gacha/draw_gacha");

		process.SetValidationHandler((proc) => {
			JSON.JsonParse p_commodity = commodity;
			int commodityId = p_commodity["commodity_id"].ToInt();
			int consume = p_commodity["consume"].ToInt();
			int balance = GachaManager.User.Data["wallet"]["balance"].ToInt();
			JSON.JsonParse commithority = GachaManager.GetCommodity(commodityId);
	
			if(consume > balance) {
				Singleton<PopupManager>.instance.showPopup(
					m_textDict["COIN_VALIDATION_FAILED"].ToString(),
					Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT,
					string.Empty,
					(string button_name, PopupParts popup) => {
						Singleton<PopupManager>.instance.hidePopup();
						Singleton<SceneManager>.instance.changeScene("shop", null, false);						
					}
				);
				return false;
			}

			// A full card box stops the draw with the full-card popup before any request data is
			// set.
			if(GachaManager.validateCapacity(1) == false) {
				Singleton<PopupManager>.instance.showFullCardPopup();
				return false;
			}
	
			proc.SetRequestData("commodity_id", commodityId);
			proc.SetRequestData("use_ticket", false);
	
			proc.SetConfirmText(new string[]{
				m_textDict["COIN_CONFRIM_MAINTEXT"].Trans(new Hashtable(){
					{"consume", consume},
					{"name", commithority["name"].ToString()},
				}),
				m_textDict["COIN_CONFRIM_SUBTEXT"].Trans(new Hashtable(){
					{"before", balance},
					{"after", balance - consume},
				}),
			});
	
			return true;
		});
		
		process.SetDispRetryBtn(disp_retry_btn);
		
		// The nested result.result value of the response is handed to the result scene.
		process.SetResponseHandler((proc, response) => {
			proc.GotoResultScene(response.data["result"]["result"]);
		});

		process.Start();
	}
}

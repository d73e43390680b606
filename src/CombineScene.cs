/*
 * Runs a card-combining screen with four tab pages: tokkun, kakusei, teacher and sell. Each page's
 * component implements ICombineTab, and this scene routes every button press to the active page.
 * loadPlayerCard fills two shared lists from the bulk response that GetSendAPI requests: owned
 * cards and buildup materials. Those lists, each card's isBaseCard and materialCardNo flags, and
 * the BuildupCalc singleton are the state that the tab, the selection overlays and auto-select all
 * read and change. When the tab executes a combine, it calls back into updateCardData, which
 * prunes consumed cards and materials and redraws. Tab changes slide widgets with iTween relative
 * to positions recorded in Init, so Init must run before startTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HTTP;

/// <summary>
/// Also acts as a UIReceiver, whose two members below do nothing. Button handlers are the e_*
/// methods, matched to UI parts by name.
/// </summary>
public class CombineScene : SceneBase, UIReceiver
{
	/// <summary>
	/// Card selection overlay for base and material picking; setActiveSelectNomal shows and hides
	/// it.
	/// </summary>
	public GameObject selectCard;
	/// <summary>
	/// Teacher-material selection overlay; setActiveSelectTeacher shows and hides it.
	/// </summary>
	public GameObject selectCardTeacher;
	public GameObject rightInfo;
	/// <summary>
	/// The eight sideMenu objects slide 200 units along x when pages slide out, and return to their
	/// recorded positions when pages slide in.
	/// </summary>
	public GameObject sideMenuTokkun;
	public GameObject sideMenuKakusei;
	public GameObject sideMenuTenkou;
	public GameObject sideMenuStudent;
	public GameObject sideMenuTeacher;
	public GameObject sideMenuTeach;
	public GameObject sideMenuReleaseNom;
	public GameObject sideMenuReleaseSell;
	/// <summary>
	/// Holds one tab movie per page, found by the page's name plus "MC". Its selected state marks
	/// the current tab.
	/// </summary>
	public LWFParts lwfTab;
	public LWFParts lwfRightInfo;
	public LWFParts lwfPopupCaution;
	public CombinePopupSelectBaseCard popupSelectBaseCard;
	public CombinePopupSelectTeacher popupSelectTeacher;
	
	/// <summary>
	/// Read for "money" during auto-select and for "max_card" in the card count label.
	/// </summary>
	private MUser User = MUser.Get();
	/// <summary>
	/// Only the most recent popup is tracked; each show overwrites it, and every OK or cancel
	/// handler hides this reference.
	/// </summary>
	private PopupParts openedPopup;
	/// <summary>
	/// Cleared by the tokkun and kakusei execute buttons. It is set again only by updateCardData or
	/// by cancelling the rare-card caution, which stops a double execute while a request is
	/// pending.
	/// </summary>
	private bool m_isEnableTouch = true;
	
	/// <summary>
	/// Page objects whose names must equal the TAB_* constants, since switchTab and the handlers
	/// compare item.name against them.
	/// </summary>
	public List<UnityEngine.GameObject> pages = new List<UnityEngine.GameObject>();
	private string defaultTab = TAB_TOKKUN;
	/// <summary>
	/// Null until the first switchTab. A null value makes switchTab take its instant, no-animation
	/// path.
	/// </summary>
	private UnityEngine.GameObject m_activeTab = null;
	
	/// <summary>
	/// Owned cards from the card list response. Rebuilt by updateCardData after every combine or
	/// sell.
	/// </summary>
	private List<CombineData> m_combineCardList = new List<CombineData>();
	/// <summary>
	/// Buildup materials with their quantities, kept sorted by sortMaterial.
	/// </summary>
	private List<CombineBuildupMaterialData> m_combineBuildupMaterialList = new List<CombineBuildupMaterialData>();
	
	/// <summary>
	/// These strings are the GameObject names of the pages in pages, not display text.
	/// </summary>
	private const string TAB_TOKKUN = "tabCombineBtn";
	private const string TAB_KAKUSEI = "tabKakuseiBtn";
	private const string TAB_TEACHER_TOKKUN = "tabTeacherBtn";
	private const string TAB_TENKOU = "tabSellBtn";
	
	// ベースカードが選択されたかどうか
	private bool m_isBaseSelected = false;
	// 素材セレクトメニューが表示されているかどうか
	private bool m_activeSelectCard = false;
	// 育成セレクトメニューが表示されているかどうか
	private bool m_activeSelectTeacher = false;
	// 初期選択のベースカード(すでにベースを選択しているとやらずに遷移した場合)
	private string m_defaultBaseCardID = string.Empty;
	/// <summary>
	/// The card object matching m_defaultBaseCardID in the current list. Each reset re-applies it
	/// as the base.
	/// </summary>
	private CombineData m_defaultBaseCard = null;
	
	/// <summary>
	/// When non-empty, index 0 is the tab name to open and index 1 is an MPlayerCard to preselect
	/// as base.
	/// </summary>
	private object[] m_args;
	/// <summary>
	/// Layout positions keyed by GameObject instance ID. Every slide target is an offset from
	/// these.
	/// </summary>
	private Dictionary<int, UnityEngine.Vector3> defaultPositions = new Dictionary<int, UnityEngine.Vector3>();
	
	private GetText _unitDict;
	
	public void UIReceiverReset() 
	{
		
	}
	
	public UnityEngine.GameObject getDelegateUIReceiver()
	{
		return null;
	}
	
	/// <summary>
	/// Records positions before anything moves. Calling it after a slide would record the offset
	/// position as the layout.
	/// </summary>
	public override void Init()
	{
		base.Init();
		this.returnButtonCallback = e_side_returnBT;
		
		// 現在の位置をすべて登録しておく
		foreach(UnityEngine.GameObject go in pages) {
			registerPosition(go);
		}
		registerPosition(rightInfo);
		registerPosition(sideMenuTokkun);
		registerPosition(sideMenuKakusei);
		registerPosition(sideMenuTenkou);
		registerPosition(sideMenuStudent);
		registerPosition(sideMenuTeacher);
		registerPosition(sideMenuTeach);
		registerPosition(sideMenuReleaseNom);
		registerPosition(sideMenuReleaseSell);
		
		_unitDict = new GetText("label_unit");
	}
	
	/// <summary>
	/// Order matters: loadPlayerCard reads results[0] as the card list and results[1] as the
	/// material list.
	/// </summary>
	public static HTTP.RequestMessage GetSendAPI(object[] args)
	{
		//ペイロードは固定なので事前に定義
		HTTP.BulkRequest bulk = HTTP.RequestManager.API.bulk();
		bulk.AddGet("/api/card/list");
		bulk.AddGet("/api/card/material_list");
		return bulk;
	}
	
	/// <summary>
	/// Runs on every entry. It hides both overlays, restores positions, puts the default tab up
	/// instantly and then loads cards. Because m_activeTab is nulled first, the switchTab below
	/// takes the instant path.
	/// </summary>
	public override void startTo(object[] args)
	{
		resetRecivers(gameObject); // activeになった時に自動で実行されないので、初期化を走らせる
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		sceneManager.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();
		
		setActiveSelectNomal(false);
		setActiveSelectTeacher(false);
		
		m_activeTab = null;
		m_isEnableTouch = true;
		
		// ベースカードの初期化
		m_defaultBaseCardID = string.Empty;
		m_defaultBaseCard = null;
		// A base card ID persisted by setSelectedBaseCardToTab on an earlier visit is offered
		// again.
		SerializableDictionary<string, string> d = GlobalObject.Config.userData;
		if (d.ContainsKey("combine_base_card"))
		{
			m_defaultBaseCardID = d["combine_base_card"];
		}
		
		// 入力パラメータが存在した場合
		m_args = args;
		// Arguments override the saved ID. A non-empty array must have at least two elements, with
		// an MPlayerCard at index 1.
		if (m_args != null && m_args.Length > 0)
		{
			MPlayerCard card = (MPlayerCard)m_args[1];
			m_defaultBaseCardID = card.Data["id"].ToString();
		}
		
		// Undo any slide offset left over from the previous visit, so the tweens start from the
		// layout.
		foreach (UnityEngine.GameObject go in pages)
		{
			resetPosition(go);
		}
		resetPosition(rightInfo);
		resetPosition(sideMenuTokkun);
		resetPosition(sideMenuKakusei);
		resetPosition(sideMenuTenkou);
		resetPosition(sideMenuStudent);
		resetPosition(sideMenuTeacher);
		resetPosition(sideMenuTeach);
		resetPosition(sideMenuReleaseNom);
		resetPosition(sideMenuReleaseSell);
		
		switchTab(this.defaultTab);
		loadPlayerCard();
	}
	
	/// <summary>
	/// Returning to this scene only restores the background; lists and selection are kept.
	/// </summary>
	public override void backTo(object[] args)
	{
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		sceneManager.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();
	}
	
	private void OnDisable()
	{
		if (is_enable_destroy) {
			this.stopITween();
		}
	}
	
	/// <summary>
	/// A long press shows the details of the tab's current base card. A normal press clears all
	/// selections and opens the overlay in base-choosing mode.
	/// </summary>
	private void e_baseCard_tokkunBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// 長押しはカード詳細
		if (ev.longPressEventp()) {
			ICombineTab tab = m_activeTab.GetComponent<MonoBehaviour>() as ICombineTab;
			CombineData data = tab.getBaseCard();
			Singleton<PopupManager>.instance.showPlayerCardPopup(data.PlayerCard);
		}
		else {
			// reset clears every base and material flag, then re-applies the remembered default
			// base card.
			reset();
			setActiveSelectNomal(true);
			CombineSelectCardNomal select = selectCard.GetComponent<CombineSelectCardNomal>();
			CombineSelectCardNomal.BOOT_MODE boot_mode = CombineSelectCardNomal.BOOT_MODE.MODE_TOKKUN;
			// Only the kakusei tab uses kakusei mode; every other tab opens the overlay in tokkun
			// mode.
			if (m_activeTab.name == TAB_KAKUSEI)
			{
				boot_mode = CombineSelectCardNomal.BOOT_MODE.MODE_KAKUSEI;
			}
			select.showSelectCardNomal(SELECT_CARD_MODE.MODE_BASE, m_combineCardList, boot_mode);
		}
	}
	
	/// <summary>
	/// Ignored until m_isBaseSelected is true. That flag is false with no base, and also when
	/// setSelectedBaseCardToTab refused the base.
	/// </summary>
	private void e_sozaiCard_tokkunBT(UIEvent ev)
	{
		//ベースカードを選択するまでは押せない
		if (!m_isBaseSelected) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// Tokkun and kakusei pick owned cards as materials. Any other tab opens the
		// teacher-material overlay instead.
		if (m_activeTab.name == TAB_TOKKUN || m_activeTab.name == TAB_KAKUSEI)
		{
			setActiveSelectNomal(true);
			
			CombineSelectCardNomal select = selectCard.GetComponent<CombineSelectCardNomal>();
			CombineSelectCardNomal.BOOT_MODE boot_mode = CombineSelectCardNomal.BOOT_MODE.MODE_TOKKUN;
			if (m_activeTab.name == TAB_TOKKUN)
			{
				boot_mode = CombineSelectCardNomal.BOOT_MODE.MODE_TOKKUN;
			}
			else if (m_activeTab.name == TAB_KAKUSEI)
			{
				boot_mode = CombineSelectCardNomal.BOOT_MODE.MODE_KAKUSEI;
			}
			select.showSelectCardNomal(SELECT_CARD_MODE.MODE_MATERIAL, m_combineCardList, boot_mode);
		}
		else
		{
			setActiveSelectTeacher(true);
			
			CombineTabTeacher tabTeacher = m_activeTab.GetComponent<CombineTabTeacher>();
			// Remembers the teacher tab's execute button state and disables the button.
			// e_side_returnBT restores it when the overlay is backed out of.
			isTabTeacherTokkunBtnEnabledTmp = tabTeacher.isTokkunBtnEnabled;
			tabTeacher.setTokkunBtnEnable(false);
			CombineSelectTeacher select = selectCardTeacher.GetComponent<CombineSelectTeacher>();
			CombineData data = tabTeacher.getBaseCard();
			select.showSelectBuildupMaterial(m_combineBuildupMaterialList, data);
		}
	}
	
	//特訓に含むレアカードのボタン動作
	private void e_checkBoxBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// Flips the include-rare option. The value survives tab switches and resets, and widens
		// the rarity cap in e_autoSelectBT.
		if (m_isRare)
		{
			m_isRare = false;
		}
		else
		{
			m_isRare = true;
		}
		
		ICombineTab tab = m_activeTab.GetComponent<MonoBehaviour>() as ICombineTab;
		tab.setCheckBoxMC(m_isRare);
	}
	
	// おまかせセレクト
	private void e_autoSelectBT(UIEvent ev)
	{
		// Works in three phases: filter candidate materials, order them and cap by money and
		// MAX_CARD, then rebuild the overlay's selection from the result.
		if (!m_isBaseSelected) { return; }
		GetText textDict = new GetText("ui_combine");
		Singleton<LWFManager>.instance.SetPushedButton();
		bool noneSelected = true;

		Singleton<LWFManager>.instance.SetPushedButton();
		
		// 素材リストの作成
		List<CombineData> workDatas = new List<CombineData>();
		// Rarity cap for candidates: the base card's rarity pk, clipped down to RARITY_HIGH_NOMAL
		// when it is higher.
		int fRarity = m_defaultBaseCard.PlayerCard.Card.Rarity.pk > CommonConst.RARITY_HIGH_NOMAL ? CommonConst.RARITY_HIGH_NOMAL : m_defaultBaseCard.PlayerCard.Card.Rarity.pk;
		// A base of normal rarity picks the CalcTokkunN scoring and keeps normal-rarity materials
		// eligible on the tokkun tab.
		bool bRn = m_defaultBaseCard.PlayerCard.Card.Rarity.pk == CommonConst.RARITY_NOMAL;
		// With include-rare on, the cap becomes 3 whatever the base rarity is.
		if (m_isRare)
		{
			fRarity = 3;
		}
		foreach (CombineData data in m_combineCardList)
		{
			// Reference comparison skips the base card object itself.
			if (data == m_defaultBaseCard)
			{
				continue;
			}

			// ロックされたカード
			if (data.PlayerCard.Data["is_locked"].ToBoolean())
			{
				continue;
			}
			
			
			// 経験値のあるカード
			if (data.PlayerCard.Data["experience"].ToInt() > 0 ||
			    data.PlayerCard.Data["rank_experience"].ToInt() > 0 ||
			    data.PlayerCard.Data["front_ability_experience"].ToInt() > 0 ||
			    data.PlayerCard.Data["back_ability_experience"].ToInt() > 0 ||
			    data.PlayerCard.Data["ability_experience"].ToInt() > 0 )
			{
				continue;
			}

			if (data.PlayerCard.Card.Rarity.pk > fRarity)
			{
				// レアリティに含まれないレアカード
				continue;
			}

			// Kakusei needs materials of the same chara as the base.
			if (m_activeTab.name == TAB_KAKUSEI && data.PlayerCard.CharaID != m_defaultBaseCard.PlayerCard.CharaID)
			{
				continue;
			}
			// On tokkun with a non-normal base, normal-rarity cards are dropped.
			if (m_activeTab.name == TAB_TOKKUN && !bRn && data.PlayerCard.Card.Rarity.pk == CommonConst.RARITY_NOMAL)
			{
				continue;
			}
			workDatas.Add(data);
		}
		
		// Nothing passed the filters: the popup shows and the existing selection is left as it
		// was.
		if (workDatas.Count == 0)
		{
			Singleton<PopupManager>.instance.showPopup(textDict["CAUTION_POPUP_NOSELECT"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, string.Empty, null, null);
			return;
		}
		
		List<CombineData> sortedDatas = new List<CombineData>();
		CombineSelectCardNomal.BOOT_MODE boot_mode = CombineSelectCardNomal.BOOT_MODE.MODE_TOKKUN;
		if (m_activeTab.name == TAB_TOKKUN)
		{
			// 前後スキルのレア度確認
			bool bF = m_defaultBaseCard.PlayerCard.Data["front_ability_level"].ToInt() > 0;
			int nF = m_defaultBaseCard.PlayerCard.Card.FrontSkill.ParamType;
			bool bB = m_defaultBaseCard.PlayerCard.Data["back_ability_level"].ToInt() > 0;
			int nB = m_defaultBaseCard.PlayerCard.Card.BackSkill.ParamType;
			int expF = m_defaultBaseCard.PlayerCard.Data["front_ability_experience"].ToInt();
			int expB = m_defaultBaseCard.PlayerCard.Data["back_ability_experience"].ToInt();

			// Chooses which skill side to favour. With both skills the side with less experience
			// wins, for example expF 30 and expB 50 gives 1 (front), and equal experience gives 0.
			// With only one skill that side is chosen; with neither, it stays 0.
			int sortType = 0; //ソートパターン 0:両方 1:前 2:後
			if (bF && bB)
			{
				//前後両方にスキルがある
				if (expF < expB)
				{
					sortType = 1;
				}
				else if (expF > expB)
				{
					sortType = 2;
				}
			}
			else if (bF)
			{
				//フロントアビリティだけ
				sortType = 1;
			}
			else if (bB)
			{
				//バックアビリティだけ
				sortType = 2;
			}

			//おまかせソート用データを生成してソート
			List<AutoSelectSortData> sortData = new List<AutoSelectSortData>();
			foreach (CombineData data in workDatas)
			{
				// AutoSelectSortData is a struct, so the Calc call must come before Add. The list
				// stores a copy.
				AutoSelectSortData s = new AutoSelectSortData(data);
				if(bRn)
				{
					s.CalcTokkunN(m_defaultBaseCard);
				}
				else
				{
					s.CalcTokkunHN(m_defaultBaseCard, sortType);
				}
				sortData.Add(s);
			}
			// Ascending order, so a lower priority is picked first. Priority is rarity times 100
			// minus small bonuses; those bonuses total at most 6, so rarity always dominates. For
			// example, 98 sorts before 200.
			sortData.Sort((AutoSelectSortData a, AutoSelectSortData b)=>
			              {
				return a._priority-b._priority;
			});

			//資金を超えない範囲で素材を選択する
			BuildupCalc.instance.Reset();
			foreach (AutoSelectSortData sd in sortData)
			{
				// 素材が育っていたらベースと消費資金を計算して資金に収まるか確認
				if(BuildupCalc.instance.Touch(sd._data.PlayerCard)
					&& BuildupCalc.instance.ConsumeMoney > User.Data["money"].ToInt())
				{
					//資金オーバー
					break;
				}

				//選択されていなければ追加
				sortedDatas.Add(sd._data);
				//素材は最大10枚まで
				if (sortedDatas.Count >= BuildupCalc.MAX_CARD)
				{
					break;
				}
			}
			boot_mode = CombineSelectCardNomal.BOOT_MODE.MODE_TOKKUN;
		}
		else if (m_activeTab.name == TAB_KAKUSEI)
		{
			// レアリティで昇順に取る
			workDatas.Sort((CombineData a, CombineData b) => { 
				return a.PlayerCard.Card.Rarity.pk-b.PlayerCard.Card.Rarity.pk; 
			});

			//資金を超えない範囲で素材を選択する
			BuildupCalc.instance.Reset();
			foreach (CombineData data in workDatas)
			{
				// 素材が育っていたらベースと消費資金を計算して資金に収まるか確認
				if(BuildupCalc.instance.Touch(data.PlayerCard)
					&& BuildupCalc.instance.ConsumeMoney > User.Data["money"].ToInt())
				{
					//資金オーバー
					break;
				}
				sortedDatas.Add(data);
				if (sortedDatas.Count >= BuildupCalc.MAX_CARD)
				{
					break;
				}
			}
			boot_mode = CombineSelectCardNomal.BOOT_MODE.MODE_KAKUSEI;
		}
		
		// フルでセレクトされなかったケース
		noneSelected = (sortedDatas.Count == 0);
		if (noneSelected)
		{
			//ここまでに選択されている部分を復元する
			BuildupCalc.instance.Reset();
			foreach (CombineData data in m_combineCardList)
			{
				if(0 < data.materialCardNo)
				{
					BuildupCalc.instance.Touch(data.PlayerCard);
				}
			}

			Singleton<PopupManager>.instance.showPopup(textDict["CAUTION_POPUP_NOSELECT"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, string.Empty, null, null);
			return;
		}
		
		CombineSelectCardNomal select = selectCard.GetComponent<CombineSelectCardNomal>();
		//強化Topまで戻って
		BuildupCalc.instance.Reset();
		foreach (CombineData data in m_combineCardList)
		{
			if(0 < data.materialCardNo)
			{
				BuildupCalc.instance.Touch(data.PlayerCard);
			}
		}
		setActiveSelectNomal(true);
		//あらためて素材選択中状態にする
		select.showSelectCardNomal(SELECT_CARD_MODE.MODE_MATERIAL, m_combineCardList, boot_mode);
		// Replaces the selection: every number is cleared, then the chosen cards are numbered 1,
		// 2, 3 and so on in sorted order. A card is numbered only when Touch accepts it on this
		// fresh pass.
		foreach (CombineData data in m_combineCardList)
		{
			data.materialCardNo = 0;
		}
		int idx = 1;
		BuildupCalc.instance.Reset();
		foreach (CombineData data in sortedDatas)
		{
			// 素材が育っていたらベースと消費資金を計算して資金に収まるか確認
			if(BuildupCalc.instance.Touch(data.PlayerCard))
			{
				data.materialCardNo = idx++;
			}
		}
		// Tells the overlay to show the new materialCardNo values.
		select.SetMaterialCardSelect();
	}
	
	
	//素材カードの長押し動作
	private void e_selectCardBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// 売却リストから選んだ場合
		if (ev.longPressEventp())
		{
			if (m_activeTab.name == TAB_TENKOU)
			{
				CombineSellListItem item = ev.parts.gameObject.GetComponent<CombineSellListItem>();
				Singleton<PopupManager>.instance.showPlayerCardPopup(item.combineData.PlayerCard);
			}
			else
			{
				CombineSelectCardItem item = ev.parts.gameObject.GetComponent<CombineSelectCardItem>();
				Singleton<PopupManager>.instance.showPlayerCardPopup(item.combineData.PlayerCard);
			}
			return;
		}
		else
		{
			if (m_activeTab.name == TAB_TENKOU)
			{
				CombineSellListItem item = ev.parts.gameObject.GetComponent<CombineSellListItem>();
				// Locked cards cannot be chosen; tapping one shows its details instead.
				if (!item.combineData.PlayerCard.Data["is_locked"].ToBoolean())
				{
					CombineTabSell tab = m_activeTab.GetComponent<MonoBehaviour>() as CombineTabSell;
					tab.selectMaterial(item);
				}
				else
				{
					Singleton<PopupManager>.instance.showPlayerCardPopup(item.combineData.PlayerCard);
				}
			}
			else
			{
				// 素材選び中
				CombineSelectCardItem item = ev.parts.gameObject.GetComponent<CombineSelectCardItem>();
				// In material mode a tap toggles the card through the overlay and returns. Only
				// base mode goes on to the popup.
				if (item.mode == SELECT_CARD_MODE.MODE_MATERIAL)
				{
					// 素材選びの時
					CombineSelectCardNomal tab = selectCard.GetComponent<CombineSelectCardNomal>();
					if (!item.combineData.PlayerCard.Data["is_locked"].ToBoolean())
					{
						tab.selectMaterial(item);
					}
					else
					{
						Singleton<PopupManager>.instance.showPlayerCardPopup(item.combineData.PlayerCard);
					}
					return;
				}
				
				// ベースを選び中
				this.openedPopup = Singleton<PopupManager>.instance.show("Popup.combinePopUpBaseAccept", this.gameObject);
				this.openedPopup.setHandler("okBT", popupHandlerSelectBaseCard);
				
				// The teacher tab shares the tokkun popup mode.
				if (m_activeTab.name == TAB_TOKKUN || m_activeTab.name == TAB_TEACHER_TOKKUN)
				{
					this.popupSelectBaseCard.setItem(item.combineData, CombinePopupSelectBaseCard.BOOT_MODE.MODE_TOKKUN);
				}
				else
				{
					this.popupSelectBaseCard.setItem(item.combineData, CombinePopupSelectBaseCard.BOOT_MODE.MODE_KAKUSEI);
				}
			}
		}
	}
	
	/// <summary>
	/// Passes every card with a material number to the tab. The order is the card list's order, not
	/// the number order. Then it closes the overlay.
	/// </summary>
	private void e_sideOkBT(UIEvent ev) // トップ画面に戻るための決定ボタン
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		List<object> materialCardList = new List<object>();
		foreach (CombineData combineData in m_combineCardList)
		{
			if (combineData.materialCardNo > 0)
			{
				materialCardList.Add(combineData);
			}
		}
		setSelectedMaterialCardToTab(materialCardList);
		
		setActiveSelectNomal(false);
	}
	
	/// <summary>
	/// The touch gate is cleared here, and stays cleared until updateCardData or the rare-card
	/// cancel sets it again.
	/// </summary>
	private void e_SideTokkunBT(UIEvent ev)
	{
		if (!m_isEnableTouch) { return; }
		m_isEnableTouch = false;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		executeUpdate();
	}
	
	private void e_SideKakuseiBT(UIEvent ev)
	{
		if (!m_isEnableTouch) { return; }
		m_isEnableTouch = false;
		
		Singleton<LWFManager>.instance.SetPushedButton();
		executeUpdate();
	}
	
	private void e_tabCombineBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		switchTab(TAB_TOKKUN);
	}
	
	private void e_tabKakuseiBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		switchTab(TAB_KAKUSEI);
	}
	
	private void e_tabTeacherBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		switchTab(TAB_TEACHER_TOKKUN);
	}
	
	private void e_tabSellBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		switchTab(TAB_TENKOU);
	}
	
	/// <summary>
	/// Opens a popup for choosing a count of one teacher material. item.m_isSell decides whether OK
	/// adds the material or executes at once.
	/// </summary>
	private void e_selectNumBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		
		CombineSelectTeacherItem item = ev.parts.gameObject.GetComponent<CombineSelectTeacherItem>();
		
		this.openedPopup = Singleton<PopupManager>.instance.show("Popup.combinePopUpSelectTeacherNum", this.gameObject);
		this.openedPopup.setHandler("okBT", popupHandlerSelectTeacher);
		
		popupSelectTeacher.setItem(item.combineBuildupMaterialData, item.m_isSell);
	}
	
	/// <summary>
	/// Checks the touch gate before executing.
	/// </summary>
	private void e_SideSellBT(UIEvent ev)
	{
		if (!m_isEnableTouch) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		executeUpdate();
	}
	
	/// <summary>
	/// The card overlay is checked first. Backing out of it drops the overlay's current picks. If
	/// neither overlay is open, only the cancel sound plays.
	/// </summary>
	private void e_side_returnBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetCanceledButton();
		
		if (m_activeSelectCard)
		{
			// 素材選択中
			CombineSelectCardNomal select = selectCard.GetComponent<CombineSelectCardNomal>();
			select.ResetMaterialCardSelect();
			setActiveSelectNomal(false);
		}
		else if (m_activeSelectTeacher)
		{
			// 強化素材選択中
			CombineTabTeacher tabTeacher = m_activeTab.GetComponent<CombineTabTeacher>();
			tabTeacher.setTokkunBtnEnable(isTabTeacherTokkunBtnEnabledTmp);
			setActiveSelectTeacher(false);
		}
	}
	
	/// <summary>
	/// The first call after startTo shows the page at once. Later calls to a different tab animate:
	/// pages slide out, then switchedTab swaps the visible page and slides everything back in.
	/// </summary>
	private void switchTab(string activeTab)
	{
		// 初期化
		if (this.m_activeTab == null) {
			foreach(UnityEngine.GameObject item in this.pages) {
				LWF.Movie movie = this.lwfTab.lwfSearchMovieInstance(item.name + "MC");
				if (item.name == activeTab) {
					this.lwfTab.setMovieSelected(movie, true, string.Empty);
					item.SetActive(true);
					this.m_activeTab = item;
				}
				else {
					this.lwfTab.setMovieSelected(movie, false, string.Empty);
					item.SetActive(false);
				}
			}
			reset();
			return;
		}
		
		// タブ確定しているか
		if (m_activeTab.name == activeTab) {
			return;
		}
		
		// スライドして隠す
		UnityEngine.Vector3 pos = defaultPositions[this.m_activeTab.GetInstanceID()];
		// m_activeTab moves to the new page at once, but the old page stays visible until
		// switchedTab runs.
		foreach (UnityEngine.GameObject item in this.pages) {
			pos = defaultPositions[item.GetInstanceID()];
			LWF.Movie movie = this.lwfTab.lwfSearchMovieInstance(item.name + "MC");
			if (item.name == activeTab) {
				this.lwfTab.setMovieSelected(movie, true, string.Empty);
				this.m_activeTab = item;
			}
			else {
				this.lwfTab.setMovieSelected(movie, false, string.Empty);
			}
		}
		// The callback name is a string that iTween invokes on this GameObject, so renaming
		// switchedTab breaks the switch. Inactive pages are snapped with no tween, so only the one
		// visible page triggers the callback.
		slideOutPages("switchedTab");
	}
	
	/// <summary>
	/// Runs when the slide-out tween ends. It shows the new page, snaps the visible side menus 200
	/// units right, reloads the tab and then slides everything back to the recorded positions.
	/// </summary>
	private void switchedTab()
	{
		foreach(UnityEngine.GameObject item in this.pages) {
			if (item != this.m_activeTab) {
				item.SetActive(false);
			}
		}
		this.m_activeTab.SetActive(true);
		
		// Halts any tween still running so the snaps below are not overwritten.
		stopITween();
		UnityEngine.Vector3 pos;
		
		pos = defaultPositions[this.sideMenuTokkun.GetInstanceID()];
		pos.x += 200;
		this.transformTo(sideMenuTokkun, pos);
		
		pos = defaultPositions[this.sideMenuKakusei.GetInstanceID()];
		pos.x += 200;
		transformTo(sideMenuKakusei, pos);
		
		pos = defaultPositions[this.sideMenuTenkou.GetInstanceID()];
		pos.x += 200;
		transformTo(sideMenuTenkou, pos);
		
		pos = defaultPositions[this.sideMenuStudent.GetInstanceID()];
		pos.x += 200;
		transformTo(sideMenuStudent, pos);
		
		pos = defaultPositions[this.sideMenuTeacher.GetInstanceID()];
		pos.x += 200;
		transformTo(sideMenuTeacher, pos);
		
		pos = defaultPositions[this.sideMenuTeach.GetInstanceID()];
		pos.x += 200;
		transformTo(sideMenuTeach, pos);
		
		pos = defaultPositions[this.sideMenuReleaseNom.GetInstanceID()];
		pos.x += 200;
		transformTo(sideMenuReleaseNom, pos);
		
		pos = defaultPositions[this.sideMenuReleaseSell.GetInstanceID()];
		pos.x += 200;
		transformTo(sideMenuReleaseSell, pos);
		
		// Resets with the new page as m_activeTab, which clears selections made on the old tab.
		reset();
		
		// 戻る
		slideInPages();
	}
	
	private void setScrollSelectItem(SELECT_CARD_MODE mode)
	{
		// Binds the card list to the scroll area by its name, giving each row its mode and card.
		// Rows without a CombineSelectCardItem are skipped.
		ScrollParts.setScroll("selectCardNomalScrollArea", m_combineCardList, (CombineData item, UIParts parts) =>
		                      {
			CombineSelectCardItem listItem = parts.gameObject.GetComponent<CombineSelectCardItem>();
			if (listItem == null) { return; }
			listItem.setItem(mode, item);
		});
	}
	
	/// <summary>
	/// Fills both lists from sceneData and finds the default base card, then shows the requested or
	/// default tab with that base.
	/// </summary>
	private void loadPlayerCard()
	{
		// カードリストのクリア
		m_combineCardList.Clear();
		m_combineBuildupMaterialList.Clear();
		
		foreach (JSON.JsonParse item in sceneData["results"][0]["card_list"].ToArray())
		{
			CombineData data = new CombineData(item);
			
			// 持ちカードリストに追加
			m_combineCardList.Add(data);
			
			// デフォで選ばれるベースカードを選別
			if (m_defaultBaseCardID != null && data.PlayerCard.Data["id"].ToString() == m_defaultBaseCardID)
			{
				this.m_defaultBaseCard = data;
			}
			
			// Refreshes the card count against max_card and seeds CombineUtil.money from the user
			// data. These lines run inside the loop, so with an empty card list both labels are
			// left as they were.
			lwfRightInfo.SetText("text_card", sceneData["results"][0]["card_list"].ToArray().Length + "/" + User.Data["max_card"].ToInt() + _unitDict["UNIT_HUMAN"].ToString());
			CombineUtil.money = User.Data["money"].ToInt();
			lwfRightInfo.SetTextFit("text_beforeYen", CombineUtil.money.ToString() + _unitDict["UNIT_YEN"].ToString());
		}
		
		foreach (JSON.JsonParse item in sceneData["results"][1]["material_list"].ToArray())
		{
			CombineBuildupMaterialData data = new CombineBuildupMaterialData(item);
			
			// 素材カードリストに追加
			m_combineBuildupMaterialList.Add(data);
		}
		// Keeps materials ordered by type, then rarity, then element.
		this.m_combineBuildupMaterialList.Sort(sortMaterial);
		
		// The requested tab goes through switchTab. A different tab from the one startTo showed
		// starts the animated switch.
		if (m_args != null && m_args.Length > 0)
		{
			string scene = m_args[0].ToString();
			switchTab(scene);
			m_isBaseSelected = setSelectedBaseCardToTab(m_defaultBaseCard);
		}
		else
		{
			// The default tab is already active from startTo, so this call returns at once.
			switchTab(this.defaultTab);
			
			if (m_defaultBaseCard == null)
			{
				m_isBaseSelected = false;
			}
			else
			{
				m_isBaseSelected = setSelectedBaseCardToTab(m_defaultBaseCard);
			}
		}
	}
	
	/// <summary>
	/// Hands the card to the tab as base, remembers it as the default and saves its ID to config
	/// for the next visit. Returns false, which blocks material picking, when rank_id is 5 on the
	/// kakusei tab.
	/// </summary>
	private bool setSelectedBaseCardToTab(CombineData data)
	{
		ICombineTab tab = m_activeTab.GetComponent<MonoBehaviour>() as ICombineTab;
		tab.setBaseCard(data);
		
		m_defaultBaseCardID = data.PlayerCard.Data["id"].ToString();
		m_defaultBaseCard = data;
		
		// 次回起動時に同じベースカードを初期値に
		SerializableDictionary<string, string> d = GlobalObject.Config.userData;
		d["combine_base_card"] = m_defaultBaseCardID;
		GlobalObject.Config.Save();
		
		if (data.PlayerCard.Data["rank_id"].ToInt() == 5 && this.m_activeTab.name == TAB_KAKUSEI)
		{
			return false;
		}
		
		return true;
	}
	
	private void setSelectedMaterialCardToTab(List<object> dataList)
	{
		ICombineTab tab = m_activeTab.GetComponent<MonoBehaviour>() as ICombineTab;
		tab.setMaterialCard(dataList);
	}
	
	/// <summary>
	/// Rare materials first need confirmation through the caution popup. Without them the tab
	/// executes directly and calls updateCardData when done.
	/// </summary>
	private void executeUpdate()
	{
		ICombineTab tab = m_activeTab.GetComponent<MonoBehaviour>() as ICombineTab;
		if (tab.isIncludeRare())
		{
			this.openedPopup = Singleton<PopupManager>.instance.show("Popup.combinePopUpCaution", this.gameObject);
			this.openedPopup.setHandler("okBT", popupHandlerRareCard);
			openedPopup.setHandler("cancelBT", popupHandlerRareCardCancel);
			this.lwfPopupCaution.SetText("text_popUpTitle", tab.getConfirmTitle());
			this.lwfPopupCaution.SetText("text_popUpComment", CombineUtil.TextDict["CAUTION_POPUP_TEXT"].ToString());
			
		}
		else
		{
			tab.executeUpdate(this.updateCardData);
		}
	}
	
	/// <summary>
	/// Cancelling the caution gives the touch gate back, so execute can be pressed again.
	/// </summary>
	private void popupHandlerRareCardCancel(string button_name, PopupParts popup) 
	{
		Singleton<PopupManager>.instance.hide(this.openedPopup);
		m_isEnableTouch = true;
	}
	
	/// <summary>
	/// Confirming executes. The touch gate stays closed until updateCardData runs.
	/// </summary>
	private void popupHandlerRareCard(string button_name, PopupParts popup) 
	{
		ICombineTab tab = m_activeTab.GetComponent<MonoBehaviour>() as ICombineTab;
		tab.executeUpdate(this.updateCardData);
		
		Singleton<PopupManager>.instance.hide(this.openedPopup);
	}
	
	private void popupHandlerSelectBaseCard(string button_name, PopupParts popup) 
	{
		// 選択したカードをベースカードに
		
		setActiveSelectNomal(false);
		m_isBaseSelected = setSelectedBaseCardToTab(this.popupSelectBaseCard.combineData);
		
		Singleton<PopupManager>.instance.hide(this.openedPopup);
		
	}
	
	/// <summary>
	/// Stores the chosen count on the material. A non-sell pick is passed to the tab as the sole
	/// material; a sell pick executes straight away.
	/// </summary>
	private void popupHandlerSelectTeacher(string button_name, PopupParts popup) 
	{
		
		setActiveSelectTeacher(false);
		int selectNum = popupSelectTeacher.selectedNumber;
		CombineBuildupMaterialData combieBuildupMaterialData = popupSelectTeacher.combineBuildupMaterialData;
		combieBuildupMaterialData.consumeNumber = selectNum;
		
		if (!popupSelectTeacher.isSell)
		{
			List<object> materials = new List<object>();
			materials.Add(combieBuildupMaterialData);
			
			setSelectedMaterialCardToTab(materials);
		}
		else
		{
			executeUpdate();
		}
		
		Singleton<PopupManager>.instance.hide(this.openedPopup);
		
	}
	
	/// <summary>
	/// Scoring record for auto-select on tokkun. It starts at rarity times 100, and a lower score
	/// is better.
	/// </summary>
	private struct AutoSelectSortData
	{
		public int _priority;
		public CombineData _data;
		public AutoSelectSortData(CombineData data)
		{
			_data = data;
			_priority = _data.PlayerCard.Card.Rarity.pk*100;
		}
		/// <summary>
		/// Subtracts 1 for the same card, 1 for the same chara, and for each favoured skill side 1
		/// for having that skill plus 1 more when its param type matches the base's. Example:
		/// rarity 2, same chara, side 1, front skill of matching type gives 200 - 1 - 1 - 1 = 197.
		/// </summary>
		public void CalcTokkunHN(CombineData base_data, int sort_type)
		{
			_priority = _data.PlayerCard.Card.Rarity.pk*100;
			if(_data.PlayerCard.Card.pk == base_data.PlayerCard.Card.pk)
			{
				_priority -= 1;
			}
			if(_data.PlayerCard.CharaID == base_data.PlayerCard.CharaID)
			{
				_priority -= 1;
			}
			int front_type = base_data.PlayerCard.Card.FrontSkill.ParamType;
			int back_type = base_data.PlayerCard.Card.BackSkill.ParamType;
			//前スキルだけ対象
			if(1 == sort_type)
			{
				if(_data.PlayerCard.Card.Data["fskill_id"].ToInt() > 0)
				{
					_priority -= 1;
					if(front_type > 0 && front_type == _data.PlayerCard.Card.FrontSkill.ParamType)
					{
						_priority -= 1;
					}
				}
			}
			//後スキルだけ対象
			else if(2 == sort_type)
			{
				if(_data.PlayerCard.Card.Data["bskill_id"].ToInt() > 0)
				{
					_priority -= 1;
					if(back_type > 0 && back_type == _data.PlayerCard.Card.BackSkill.ParamType)
					{
						_priority -= 1;
					}
				}
			}
			//両方
			else
			{
				if(_data.PlayerCard.Card.Data["fskill_id"].ToInt() > 0)
				{
					_priority -= 1;
					if(front_type > 0 && front_type == _data.PlayerCard.Card.FrontSkill.ParamType)
					{
						_priority -= 1;
					}
				}
				if(_data.PlayerCard.Card.Data["bskill_id"].ToInt() > 0)
				{
					_priority -= 1;
					if(back_type > 0 && back_type == _data.PlayerCard.Card.BackSkill.ParamType)
					{
						_priority -= 1;
					}
				}
			}
		}
		/// <summary>
		/// Used for a normal-rarity base: 1 off each for the same card, the same chara and the same
		/// element. A rarity 1 card matching all three scores 97.
		/// </summary>
		public void CalcTokkunN(CombineData base_data)
		{
			_priority = _data.PlayerCard.Card.Rarity.pk*100;
			if(_data.PlayerCard.Card.pk == base_data.PlayerCard.Card.pk)
			{
				_priority -= 1;
			}
			if(_data.PlayerCard.CharaID == base_data.PlayerCard.CharaID)
			{
				_priority -= 1;
			}
			if(_data.PlayerCard.Card.Data["element_id"].ToInt() == base_data.PlayerCard.Card.Data["element_id"].ToInt())
			{
				_priority -= 1;
			}
		}
	}
	/// <summary>
	/// Callback after the tab finishes executing. It swaps in the server's new base card, drops
	/// consumed cards, reduces material stocks, refreshes labels and the tab, then re-selects the
	/// base.
	/// </summary>
	private void updateCardData(CombineData basecard, IList<string> materialCardList, Dictionary<string, int> buildupMaterialDict, JSON.JsonParse resultJson)
	{
		BuildupCalc.instance.Reset();
		
		List<CombineData> dataList = new List<CombineData>();
		CombineData updateBaseCard = null;
		foreach (CombineData data in m_combineCardList)
		{
			// The base is replaced only when both basecard and resultJson are present. The new
			// CombineData is built from resultJson["basecard"].
			if (basecard != null &&
			    resultJson != null &&
			    data.PlayerCard.Data["id"].ToString() == basecard.PlayerCard.Data["id"].ToString()
			)
			{
				updateBaseCard = new CombineData(resultJson["basecard"]);
				updateBaseCard.isBaseCard = true;
				dataList.Add(updateBaseCard);
			}
			else if (materialCardList != null &&
			         materialCardList.Contains(data.PlayerCard.Data["id"].ToString())
			        )
			{
				//素材にした
				if(data.PlayerCard.Data["id"].ToString() == m_defaultBaseCardID)
				{
					//素材にしたのがデフォルトベースならデフォルト選出を解除
					m_defaultBaseCardID = null;
					m_defaultBaseCard = null;

					SerializableDictionary<string, string> d = GlobalObject.Config.userData;
					d["combine_base_card"] = m_defaultBaseCardID;
					GlobalObject.Config.Save();
				}
			}
			else
			{
				dataList.Add(data);
			}
		}
		
		m_combineCardList.Clear();
		m_combineCardList = new List<CombineData>(dataList);

		List<CombineBuildupMaterialData> combineBuildupMaterialList = new List<CombineBuildupMaterialData>();
		foreach (CombineBuildupMaterialData data in m_combineBuildupMaterialList)
		{
			// For each consumed material, the remainder is quantity minus the used count. For
			// example, 5 - 2 gives a fresh entry with quantity 3, while 2 - 2 removes the entry.
			if (buildupMaterialDict != null)
			{
				if (buildupMaterialDict.ContainsKey(data.BuildupMaterial.pk.ToString()))
				{
					int quantity = data.quantity;
					int consumeQuantity = buildupMaterialDict[data.BuildupMaterial.pk.ToString()];
					int remainingQuantity = quantity - consumeQuantity;
					if (!(remainingQuantity > 0))
					{
						continue;
					}
					Dictionary<string, object> dict = new Dictionary<string, object>();
					dict.Add("material_id", (long)data.BuildupMaterial.pk);
					dict.Add("quantity", (long)remainingQuantity);
					
					combineBuildupMaterialList.Add(new CombineBuildupMaterialData(new JSON.JsonParse(dict)));
					
					continue;
				}
			}
			combineBuildupMaterialList.Add(data);
		}
		
		m_combineBuildupMaterialList.Clear();
		m_combineBuildupMaterialList = new List<CombineBuildupMaterialData>(combineBuildupMaterialList);
		
		lwfRightInfo.SetText("text_card", m_combineCardList.Count() + "/" + User.Data["max_card"].ToInt() + _unitDict["UNIT_HUMAN"].ToString());
		
		
		// Money changes only when the response carries it; otherwise the previous value is shown
		// again.
		if (resultJson != null && resultJson.Contains("money"))
		{
			CombineUtil.money = resultJson["money"].ToInt();
		}
		lwfRightInfo.SetTextFit("text_beforeYen", CombineUtil.money.ToString() + _unitDict["UNIT_YEN"].ToString());
		
		// Both branches rebuild the tab from the new lists. With a base card, it is selected again
		// so that m_isBaseSelected reflects the updated card.
		if(basecard == null)
		{
			ICombineTab tab = m_activeTab.GetComponent<MonoBehaviour>() as ICombineTab;
			tab.setInitialScreen(m_combineCardList, m_combineBuildupMaterialList);
			tab.setCheckBoxMC(m_isRare);
		}
		else
		{
			ICombineTab tab = m_activeTab.GetComponent<MonoBehaviour>() as ICombineTab;
			tab.setInitialScreen(m_combineCardList, m_combineBuildupMaterialList);
			tab.setCheckBoxMC(m_isRare);
			m_isBaseSelected = setSelectedBaseCardToTab(updateBaseCard);
		}
		
		// Reopens the touch gate that the execute buttons closed.
		m_isEnableTouch = true;
	}
	
	
	/// <summary>
	/// Compares type, then rarity_id, then element_id, each ascending. Full ties return 0, and
	/// List.Sort does not keep their order.
	/// </summary>
	private int sortMaterial(CombineBuildupMaterialData x, CombineBuildupMaterialData y)
	{
		if (x.BuildupMaterial.Data["type"].ToInt() < y.BuildupMaterial.Data["type"].ToInt())
			return -1;
		if (x.BuildupMaterial.Data["type"].ToInt() > y.BuildupMaterial.Data["type"].ToInt())
			return 1;
		
		if (x.BuildupMaterial.Data["rarity_id"].ToInt() < y.BuildupMaterial.Data["rarity_id"].ToInt()) 
			return -1;
		if (x.BuildupMaterial.Data["rarity_id"].ToInt() > y.BuildupMaterial.Data["rarity_id"].ToInt()) 
			return 1;
		
		if (x.BuildupMaterial.Data["element_id"].ToInt() < y.BuildupMaterial.Data["element_id"].ToInt())
			return -1;
		if (x.BuildupMaterial.Data["element_id"].ToInt() > y.BuildupMaterial.Data["element_id"].ToInt())
			return 1;
		
		return 0;
	}
	
	
	// 初期化
	private void reset()
	{
		BuildupCalc.instance.Reset();
		
		foreach (CombineData data in m_combineCardList)
		{
			data.isBaseCard = false;
			data.materialCardNo = 0;
		}
		foreach (CombineBuildupMaterialData data in m_combineBuildupMaterialList)
		{
			data.consumeNumber = 0;
		}
		
		lwfRightInfo.SetText("text_card", m_combineCardList.Count + "/" + User.Data["max_card"].ToInt() + _unitDict["UNIT_HUMAN"].ToString());
		
		ICombineTab tab = m_activeTab.GetComponent<MonoBehaviour>() as ICombineTab;
		tab.setInitialScreen(m_combineCardList, m_combineBuildupMaterialList);
		tab.setCheckBoxMC(m_isRare);
		
		if (m_defaultBaseCard == null)
		{
			m_isBaseSelected = false;
		}
		else
		{
			m_isBaseSelected = setSelectedBaseCardToTab(m_defaultBaseCard);
		}
	}
	
	/// <summary>
	/// The global back button switches to "return" mode while the overlay is open, so
	/// returnButtonCallback reaches e_side_returnBT.
	/// </summary>
	private void setActiveSelectNomal(bool flag)
	{
		this.selectCard.SetActive(flag);
		m_activeSelectCard = flag;
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(flag, true);
	}
	
	private void setActiveSelectTeacher(bool flag)
	{
		this.selectCardTeacher.SetActive(flag);
		m_activeSelectTeacher = flag;
		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(flag, true);
	}
	
	
	
	/// <summary>
	/// Teacher tab execute button state saved by e_sozaiCard_tokkunBT and restored on return.
	/// </summary>
	private bool isTabTeacherTokkunBtnEnabledTmp = false;
	
	
	/// <summary>
	/// Include-rare option. It is not cleared by startTo, so it carries over between visits.
	/// </summary>
	private bool m_isRare = false;
	
	/// <summary>
	/// Instant move that leaves inactive objects untouched.
	/// </summary>
	private void transformTo(UnityEngine.GameObject target, UnityEngine.Vector3 pos)
	{
		if (target.activeSelf)
		{
			target.transform.position = pos;
		}
	}
	
	/// <summary>
	/// Uses force false, so an inactive object keeps whatever position it was last given.
	/// </summary>
	private void moveToDefaultPos(UnityEngine.GameObject target)
	{
		UnityEngine.Vector3 pos = defaultPositions[target.GetInstanceID()];
		moveTo(target, pos, false);
	}
	
	/// <summary>
	/// Tweens active objects over 0.15 seconds with easeOutQuad. Inactive objects are snapped when
	/// force is set. oncomplete names a method on this GameObject.
	/// </summary>
	private void moveTo(UnityEngine.GameObject target, UnityEngine.Vector3 pos, bool force = true, string oncomplete = null)
	{
		if (target.activeSelf)
		{
			if(oncomplete == null) {
				iTween.MoveTo 
					(target,iTween.Hash
					("easetype",iTween.EaseType.easeOutQuad, "x",pos.x, "y",pos.y, "z",pos.z, "time",0.15f
					));
			}else {
				iTween.MoveTo 
					(target,iTween.Hash
					 ("easetype",iTween.EaseType.easeOutQuad, "x",pos.x, "y",pos.y, "z",pos.z, "time",0.15f
					  , "oncomplete", oncomplete, "oncompletetarget", this.gameObject
					 ));
			}
		} 
		else if (force)
		{
			target.transform.position = pos;
		}
	}
	
	private void slideOut()
	{
		slideOutPages();
	}
	
	/// <summary>
	/// Pages and rightInfo drop 600 units, and side menus shift 200 units right. For example, a
	/// recorded y of 100 slides to -500.
	/// </summary>
	private void slideOutPages(string oncomplete = null)
	{
		UnityEngine.Vector3 pos = defaultPositions[this.m_activeTab.GetInstanceID()];
		if(oncomplete == null) {
			foreach (UnityEngine.GameObject item in pages) {
				pos = defaultPositions[item.GetInstanceID()];
				pos.y -= 600.0f;
				moveTo(item, pos);
			}
		}else {
			// Every page gets the callback, but only active ones are tweened, so the callback
			// fires once per visible page.
			foreach (UnityEngine.GameObject item in pages) {
				pos = defaultPositions[item.GetInstanceID()];
				pos.y -= 600.0f;
				moveTo(item, pos, true, oncomplete);
			}
		}
		
		pos = defaultPositions[this.rightInfo.GetInstanceID()];
		pos.y -= 600.0f;
		moveTo(rightInfo, pos);
		
		slideOutPageButtons();
	}
	
	private void slideOutPageButtons()
	{
		UnityEngine.Vector3 pos;
		
		pos = defaultPositions[this.sideMenuTokkun.GetInstanceID()];
		pos.x += 200;
		moveTo(sideMenuTokkun, pos);
		
		pos = defaultPositions[this.sideMenuKakusei.GetInstanceID()];
		pos.x += 200;
		moveTo(sideMenuKakusei, pos);
		
		pos = defaultPositions[this.sideMenuTenkou.GetInstanceID()];
		pos.x += 200;
		moveTo(sideMenuTenkou, pos);
		
		pos = defaultPositions[this.sideMenuStudent.GetInstanceID()];
		pos.x += 200;
		moveTo(sideMenuStudent, pos);
		
		pos = defaultPositions[this.sideMenuTeacher.GetInstanceID()];
		pos.x += 200;
		moveTo(sideMenuTeacher, pos);
		
		pos = defaultPositions[this.sideMenuTeach.GetInstanceID()];
		pos.x += 200;
		moveTo(sideMenuTeach, pos);
		
		pos = defaultPositions[this.sideMenuReleaseNom.GetInstanceID()];
		pos.x += 200;
		moveTo(sideMenuReleaseNom, pos);
		
		pos = defaultPositions[this.sideMenuReleaseSell.GetInstanceID()];
		pos.x += 200;
		moveTo(sideMenuReleaseSell, pos);
	}
	
	private void slideIn()
	{
		slideInPages();
	}
	
	/// <summary>
	/// Tweens visible pages, rightInfo and side menus back to their recorded positions.
	/// </summary>
	private void slideInPages()
	{
		UnityEngine.Vector3 pos = defaultPositions[this.m_activeTab.GetInstanceID()];
		foreach (UnityEngine.GameObject item in pages) {
			moveToDefaultPos(item);
		}
		
		pos = defaultPositions[this.rightInfo.GetInstanceID()];
		moveTo(rightInfo, pos);
		
		slideInPageButtons();
	}
	
	private void slideInPageButtons()
	{
		moveToDefaultPos(sideMenuTokkun);
		moveToDefaultPos(sideMenuKakusei);
		moveToDefaultPos(sideMenuTenkou);
		moveToDefaultPos(sideMenuStudent);
		moveToDefaultPos(sideMenuTeacher);
		moveToDefaultPos(sideMenuTeach);
		moveToDefaultPos(sideMenuReleaseNom);
		moveToDefaultPos(sideMenuReleaseSell);
	}
	
	private void registerPosition(UnityEngine.GameObject go)
	{
		// Records world position, and overwrites any earlier entry for the same object.
		this.defaultPositions[go.GetInstanceID()] = go.transform.position;
	}
	
	private void resetPosition(UnityEngine.GameObject go)
	{
		int key = go.GetInstanceID();
		// Objects that were never registered are left where they are.
		if (this.defaultPositions.ContainsKey(key)) {
			go.transform.position = this.defaultPositions[key];
		}
	}
	
	#region common
	/// <summary>
	/// Halts tweens on every object that the slide methods move.
	/// </summary>
	private void stopITween()
	{
		foreach (UnityEngine.GameObject item in this.pages) {
			iTween.Stop(item);
		}
		iTween.Stop(this.rightInfo);
		iTween.Stop(this.sideMenuTokkun);
		iTween.Stop(this.sideMenuKakusei);
		iTween.Stop(this.sideMenuTenkou);
		iTween.Stop(this.sideMenuStudent);
		iTween.Stop(this.sideMenuTeacher);
		iTween.Stop(this.sideMenuTeach);
		iTween.Stop(this.sideMenuReleaseNom);
		iTween.Stop(this.sideMenuReleaseSell);
	}
	#endregion
}

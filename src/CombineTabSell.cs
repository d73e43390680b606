/*
 * Drives a two-mode sell tab: student mode sells the player's cards and teacher mode sells buildup
 * materials. setInitialScreen loads both lists, applies the stored sort to the card list and
 * starts in student mode. Card taps go through selectMaterial, which asks the shared
 * BuildupCalc.instance to accept the card and then renumbers the visible cells. executeUpdate must
 * run before a sale, because it fills sellList, rewardMoney, selectCount and updateCallback and
 * then opens the confirm popup. The popup's OK handler posts the request for the current m_mode
 * and passes the response to the stored callback. setBaseLwfMode switches modes either at once or
 * through a chain of iTween animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JSON;

public class CombineTabSell : MonoBehaviour, UIReceiver, ICombineTab
{
	// 表示モード
	public const int MODE_STUDENT = 0; // 生徒
	public const int MODE_TEACHER = 1; // 先生

	// 先生ボタンとかのアニメの y 座標
	private const float BASEOUT_POS_Y = -850.0f;
	/// <summary>
	/// Base panel y positions: the panel slides from BASEIN (-130) to BASEOUT (-850) and back
	/// during an animated mode switch.
	/// </summary>
	private const float BASEIN_POS_Y = -130.0f;
	private const float RIGHTINFOOUT_POS_Y = -924.0f;
	/// <summary>
	/// The right info panel uses its own pair of y positions, each 74 below the base pair (-130 -
	/// 74 = -204), so the two panels move together.
	/// </summary>
	private const float RIGHTINFOIN_POS_Y = -204.0f;

	// サイドボタンのアニメの x 座標
	private const float SIDEOUT_POS_X = 660.0f;
	/// <summary>
	/// Only SIDEOUT is used as an animation target; side buttons return to the positions recorded
	/// in Awake.
	/// </summary>
	private const float SIDEIN_POS_X = 460.0f;

#region INSPECTOR
	// 右のグラフィック
	public GameObject rightInfo;
	// サイドメニュー解除ボタン
	public GameObject sideMenuRelease;
	public LWFParts lwfBase;		// ベース
	public LWFParts lwfTenkouBtn;		// テンコウボタン
	public LWFParts lwfSort;			// ソート
	public LWFParts lwfPopupCaution;
	public LWFParts lwfTeacherBtn;
	public LWFParts lwfStudentBtn;
	public ScrollParts_light scrollParts;
	// 先生モード時のリスト
	public GameObject sellTeacherScrollArea;
	public CombinePopupComfirmTenkou popupComfirmTenkou;
	public List<CombineBuildupMaterialData> m_materialList;
#endregion INSPECTOR

	private GetText textDict;
	private GetText _unitDict;												// 単位言語データ
	private PopupParts openedPopup;

	// カードリストと表示関連
	public List<CombineData> m_combineDataList = new List<CombineData>();
	/// <summary>
	/// The sorted and filtered subset of m_combineDataList that the scroll list shows. Selection,
	/// rarity checks and sale totals all read this list.
	/// </summary>
	public List<CombineData> m_displayCombineDataList = new List<CombineData>();
	/// <summary>
	/// Cells created by the most recent setCardList; clearing or renumbering a selection refreshes
	/// only these cells.
	/// </summary>
	private List<CombineSellListItem> selectCardItems = new List<CombineSellListItem>();
	/// <summary>
	/// Stays null until executeUpdate builds it; update reads it, so a sale cannot start before
	/// executeUpdate.
	/// </summary>
	private List<CombineData> sellList;
	private int rewardMoney;
	/// <summary>
	/// Number of cards, or total material units in teacher mode, that executeUpdate passes to the
	/// confirm popup.
	/// </summary>
	private int selectCount;

	private string _useYenText = string.Empty;		// あとnyen書かれているテキスト
	private string _useYenColor = "blue";
	/// <summary>
	/// The -1 matches neither mode, so popupHandlerComfirmTenkou does nothing before the first
	/// setBaseLwfMode call.
	/// </summary>
	private int m_mode = -1;	// 現在の表示モードの設定停止中は-1

	/// <summary>
	/// Set by executeUpdate and called from the sale responses with (base card, sold card ids,
	/// material counts, response data).
	/// </summary>
	System.Action<CombineData, IList<string>, Dictionary<string, int> , JsonParse> updateCallback;

	/// <summary>
	/// Each side button's starting world position, keyed by GameObject instance id; moveSideIn
	/// reads it to put a button back before sliding it in.
	/// </summary>
	private Dictionary<int, Vector3> sideMenuOriginalPos = new Dictionary<int, Vector3>();

	private PlayerCardFilterParameter _cardSortParam;

	public void UIReceiverReset() { }
	public GameObject getDelegateUIReceiver() { return null; }

	/// <summary>
	/// Builds the text dictionaries and the initial sort parameter. It also records the four side
	/// buttons' positions; only objects recorded here can be passed to moveSideIn without a
	/// missing-key exception.
	/// </summary>
	public void Awake()
	{
		textDict 	= new GetText("ui_combine");
		_unitDict 	= new GetText("label_unit");

//---------------自作カードソートプロファイル-----------------
		_cardSortParam	= SortFilterPopup.Instance().setBoostParameter(null);

		sideMenuOriginalPos.Add(lwfTenkouBtn.gameObject.GetInstanceID(), lwfTenkouBtn.gameObject.transform.position);
		sideMenuOriginalPos.Add(sideMenuRelease.gameObject.GetInstanceID(), sideMenuRelease.gameObject.transform.position);
		sideMenuOriginalPos.Add(lwfTeacherBtn.gameObject.GetInstanceID(), lwfTeacherBtn.gameObject.transform.position);
		sideMenuOriginalPos.Add(lwfStudentBtn.gameObject.GetInstanceID(), lwfStudentBtn.gameObject.transform.position);
	}

	/// <summary>
	/// Wraps text in a rich-text color tag and falls back to red for a null or empty color. For
	/// example, ("+500", "blue") gives "&lt;color=blue&gt;+500&lt;/color&gt;".
	/// </summary>
	public string colorTagString(string str, string colorStr = "red")
	{
		if (colorStr == null || colorStr.Length == 0) colorStr = "red";
		return "<color=" + colorStr + ">" + str + "</color>";
	}

	/// <summary>
	/// Enabled shows the sell button on frame 1; disabled stops it on its "deactivate" label.
	/// </summary>
	public void setTenkouBtnEnable(bool flag)
	{
		if (flag)
		{
			lwfTenkouBtn.SetEnableButtonMC("SideSellBtnMC", true, 1);
		}
		else
		{
			lwfTenkouBtn.SetEnableButtonMC("SideSellBtnMC", false, "deactivate");
		}
	}

	public void selectMaterial(CombineSellListItem item)
	{
		// Touch decides whether the card's selection changes; when it returns false, no label or
		// cell is updated.
		if (BuildupCalc.instance.Touch(item.combineData.PlayerCard))
		{
			// This local hides the selectCount field; it is the live count from BuildupCalc, not
			// the value used for the confirm popup.
			var selectCount = BuildupCalc.instance.PlayerCardList.Count;
			LWFParts lwfSide = sideMenuRelease.GetComponent<LWFParts>();
			LWFParts lwfInfo = rightInfo.GetComponent<LWFParts>();
			lwfInfo.SetText("text_choosing", selectCount + "/" + 10 + _unitDict["UNIT_HUMAN"].ToString());
			// The projected balance is the current money plus what the selected cards would earn.
			lwfInfo.SetTextFit("text_afterYen", (CombineUtil.money + BuildupCalc.instance.AcquireMoney).ToString() + _unitDict["UNIT_YEN"].ToString());
			_useYenText = "+" + BuildupCalc.instance.AcquireMoney.ToString();
			lwfInfo.SetTextFit("text_useYen", colorTagString(_useYenText, _useYenColor));
			// With nothing selected, the sell and release buttons are disabled and both money
			// labels are blanked.
			if (selectCount > 0)
			{
				lwfTenkouBtn.SetEnableButtonMC("SideSellBtnMC", true, 1);
				lwfSide.SetEnableButtonMC("SideReleaseBtnMC", true, 1);
			}
			else
			{
				lwfTenkouBtn.lwfSearchMovieInstance("SideSellBtnMC").GotoAndStop("deactivate");
				lwfSide.SetEnableButtonMC("SideReleaseBtnMC", false, "deactivate");
				lwfInfo.SetText("text_choosing", "0" + "/" + 10 + _unitDict["UNIT_HUMAN"].ToString());
				lwfInfo.SetTextFit("text_afterYen", string.Empty);
				_useYenText = string.Empty;
				lwfInfo.SetTextFit("text_useYen", colorTagString(_useYenText, _useYenColor));
			}
			foreach (var selecteCell in selectCardItems)
			{
				// A cell's number is its 1-based position in BuildupCalc's list, and 0 when the
				// card is absent (IndexOf gives -1). If A, B and C are selected and A is removed,
				// B becomes 1 and C becomes 2.
				var newMaterialCardNo = BuildupCalc.instance.PlayerCardList.IndexOf(selecteCell.combineData.PlayerCard) + 1;
				// Only cells whose number actually changed are redrawn.
				if (selecteCell.combineData.materialCardNo == newMaterialCardNo)
				{
					continue;
				}
				selecteCell.combineData.materialCardNo = newMaterialCardNo;
				selecteCell.updateMaterialState();
			}
		}
	}

	/// <summary>
	/// カード売却リスト
	/// </summary>
	void setCardList()
	{
		// Cleared first, because the scroll callback adds each cell again as it is filled.
		selectCardItems.Clear();
		this.scrollParts.SetNoneDataText(textDict["MESSAGE_ERROR_NO_DATA_SELL"].ToString());
		ScrollParts_light.setScroll(scrollParts.gameObject, m_displayCombineDataList.Count, (int index, UIParts parts) =>
		{
			var item = parts.gameObject.GetComponent<CombineSellListItem>();
			if (item == null) return;
			item.setItem(m_displayCombineDataList[index]);
			selectCardItems.Add(item);
		});
	}

	/// <summary>
	/// 先生売却リスト
	/// </summary>
	private void setTeacherList()
	{
		ScrollParts.setScroll<CombineBuildupMaterialData>(this.sellTeacherScrollArea, m_materialList, (item, parts) =>
		{
			// A list item without a CombineSelectTeacherItem is skipped.
			var cell = parts.gameObject.GetComponent<CombineSelectTeacherItem>();
			if (cell == null) return;
			// isPlus is true only for materials the player still holds (quantity above 0).
			var isPlus = false;
			if (item.quantity > 0)
				isPlus = true;
			cell.setItem(item, isPlus, true);
		});
	}

	/// <summary>
	/// ソートテキストの設定
	/// </summary>
	/// <param name="para"></param>
	private void setSortPara(PlayerCardFilterParameter para)
	{
		lwfBase.SetText("text_sortElement1", SortFilterPopup.Instance().GetSortText(para));
	}

	/// <summary>
	/// ソートしたデータをリストに格納 //isReset = カード選択をリセットするかどうか
	/// </summary>
	/// <param name="para"></param>
	private void updateData(ref PlayerCardFilterParameter para, Boolean isReset = false)
	{
		// Maps each card back to its CombineData, because the sorter works on MPlayerCard lists.
		// Two entries with the same PlayerCard would make Add throw.
		Dictionary<MPlayerCard, CombineData> PlayerCardDict = new Dictionary<MPlayerCard, CombineData>();
		m_displayCombineDataList.Clear();
		foreach (var data in m_combineDataList)
		{
			PlayerCardDict.Add(data.PlayerCard, data);
		}
		// para goes by ref, so the sorter can change the caller's parameter. Cards the filter
		// drops do not appear in the display list.
		List<MPlayerCard> mPlayerCardList = PlayerCardSort.filterAndSortCardList(ref para, new List<MPlayerCard>(PlayerCardDict.Keys));
		foreach (var sortedPlayerCard in mPlayerCardList)
		{
			m_displayCombineDataList.Add(PlayerCardDict[sortedPlayerCard]);
		}
		// The sort and order buttons pass true, so changing the order also clears the current
		// selection.
		if (isReset) releaseMaterial();
	}

	/// <summary>
	/// Clears every selection: it zeroes the numbers on displayed data, empties BuildupCalc,
	/// refreshes the built cells, disables both side buttons and resets the labels to 0/10.
	/// </summary>
	private void releaseMaterial()
	{
		LWFParts lwfSide = sideMenuRelease.GetComponent<LWFParts>();
		this.lwfTenkouBtn.SetEnableButtonMC("SideSellBtnMC", false, "deactivate");
		lwfSide.SetEnableButtonMC("SideReleaseBtnMC", false, "deactivate");
		foreach (var info in m_displayCombineDataList)
		{
			info.materialCardNo = 0;
		}
		BuildupCalc.instance.Reset();
		foreach (var selectCell in selectCardItems)
		{
			selectCell.updateMaterialState();
		}

		LWFParts lwfInfo = rightInfo.GetComponent<LWFParts>();
		lwfInfo.SetText("text_choosing", 0 + "/" + 10 + _unitDict["UNIT_HUMAN"].ToString());
		lwfInfo.SetTextFit("text_afterYen", string.Empty);
		_useYenText = string.Empty;
		lwfInfo.SetTextFit("text_useYen", colorTagString(_useYenText, _useYenColor));
	}

	/// <summary>
	/// 転校警告ポップアップのハンドラ
	/// </summary>
	/// <param name="button_name"></param>
	/// <param name="popup"></param>
	private void popupHandlerComfirmTenkou(string button_name, PopupParts popup)
	{
		// Hides the popup before sending the request, then picks the request by the current mode.
		// Any other mode value sends nothing.
		Singleton<PopupManager>.instance.hide(this.openedPopup);
		if (CombineTabSell.MODE_STUDENT == m_mode)
		{
			this.update();
		}
		else if (CombineTabSell.MODE_TEACHER == m_mode)
		{
			this.updateTeaher();
		}
	}

	// ===================================================//
	private void showConfirmPopup()
	{
		this.openedPopup = Singleton<PopupManager>.instance.show("Popup.combinePopUpTenkou", this.gameObject);
		this.openedPopup.setHandler("okBT", new PopupParts.PopupHandler(this.popupHandlerComfirmTenkou));
		// The popup shows the totals that executeUpdate has just calculated, alongside the
		// player's current money.
		popupComfirmTenkou.setItem(selectCount, MUser.Get().Data["money"].ToInt(), rewardMoney, m_mode);
	}


	/// <summary>
	/// カード売却
	/// </summary>
	private void update()
	{
		// Only the server ids of the cards collected in sellList are sent.
		var playerCardList = new List<string>();
		foreach (var comData in this.sellList)
		{
			playerCardList.Add(comData.PlayerCard.Data["id"].ToString());
		}

		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/card/sale");
		request.SetData("playercard_list", playerCardList);
		request.SetData("execute", true);
		// Everything after this waits for the response. The callback receives the sold ids, and
		// the selection state is cleared.
		request.Send((HTTP.ResponseMessage responce) =>
		{
			this.setTenkouBtnEnable(false);
			sellList.Clear();
			var lwfInfo = rightInfo.GetComponent<LWFParts>();
			lwfInfo.SetText("text_choosing", "0" + "/" + "10" + _unitDict["UNIT_HUMAN"].ToString());
			lwfInfo.SetText("text_afterYen", string.Empty);
			_useYenText = string.Empty;
			lwfInfo.SetTextFit("text_useYen", colorTagString(_useYenText, _useYenColor));
			this.updateCallback((CombineData)null, playerCardList, null, responce.data);

			// 初期化
			BuildupCalc.instance.Reset();
			// An immediate switch (isMove false) to student mode, which runs releaseMaterial again
			// and redraws the list area.
			setBaseLwfMode(MODE_STUDENT, false);

			//メダルゲット情報を作成
			var rareMedalInfo = CombineUtil.makeRareMedalResultText(responce.data["raremedal"]);
			// A popup appears only when the response yields non-empty rare-medal text.
			if (rareMedalInfo.Length > 0)
			{
				Singleton<PopupManager>.instance.showPopup(
					rareMedalInfo.ToString(),
					Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK,
					string.Empty,
					null,
					null
				);
			}
		}, null);
	}

	private void updateTeaher()
	{
		// Sends material pk to consumeNumber pairs, but only for materials with a positive count.
		Dictionary<string, int> materialDict = new Dictionary<string, int>();
		foreach (var materialInfo in m_materialList)
		{
			if (materialInfo.consumeNumber > 0)
			{
				materialDict.Add(materialInfo.BuildupMaterial.pk.ToString(), materialInfo.consumeNumber);
			}
		}
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/card/sale_buildupmaterial/");
		request.SetData("buildupmaterial_dict", materialDict);
		request.SetData("execute", true);
		request.Send((HTTP.ResponseMessage responce) =>
		{
			// Teacher sales send a material dictionary in place of a card id list; the response
			// then resets the tab in teacher mode.
			this.updateCallback((CombineData)null, null, materialDict, responce.data);
			this.setBaseLwfMode(MODE_TEACHER, false);
		}, null);
	}

	/// <summary>
	/// 初期表示
	/// </summary>
	/// <param name="dataList"></param>
	public void setInitialScreen(List<CombineData> dataList = null, List<CombineBuildupMaterialData> material = null)
	{
		LWFParts lwfInfo = rightInfo.GetComponent<LWFParts>();
		lwfInfo.SetText("text_cautionTxt", textDict["TENKOU_CAUTION_TXT"].ToString ());
		lwfInfo.SetText("text_choosing", "0" + "/" + "10" + _unitDict["UNIT_HUMAN"].ToString());
		lwfInfo.SetText("text_afterYen", string.Empty);
		lwfInfo.lwfSearchMovieInstance("rightInfoMC").GotoAndStop("tenkou");
		this._useYenText = string.Empty;
		lwfInfo.SetTextFit("text_useYen", colorTagString(_useYenText, _useYenColor));
		setTenkouBtnEnable(false);

		this.scrollParts.gameObject.SetActive(true);
		this.sellTeacherScrollArea.SetActive(true);

		m_combineDataList.Clear();
		foreach (var data in dataList)
		{
			m_combineDataList.Add(data);
		}
		m_materialList = material;

		m_displayCombineDataList = new List<CombineData>(m_combineDataList);

		var sortForm = SortFilterPopup.Instance();
		// Passes the stored parameter back in so SortFilterPopup can return an updated copy; the
		// result is kept for later sort and order presses.
		_cardSortParam = sortForm.setBoostParameter(_cardSortParam);

		updateData(ref _cardSortParam);
		setCardList();
		setSortPara(_cardSortParam);

		// 先生側のリスト設定
		setTeacherList();
		LWFParts lwfSide = sideMenuRelease.GetComponent<LWFParts>();
		lwfSide.SetEnableButtonMC("SideReleaseBtnMC", false, "deactivate");
		this.lwfTenkouBtn.SetEnableButtonMC("SideSellBtnMC", false, "deactivate");
		setBaseLwfMode(MODE_STUDENT, false);
		var orderBtnMC2 = lwfBase.lwfSearchMovieInstance("orderBtnMC2");
		// The order button frame follows the loaded sort direction: "up" for ascending, "down"
		// otherwise.
		if (_cardSortParam.sortOrderType == PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP)
		{
			orderBtnMC2.GotoAndStop("up");
		}
		else
		{
			orderBtnMC2.GotoAndStop("down");
		}
	}

	/// <summary>
	/// 生徒・先生モードに設定したり
	/// </summary>
	/// <param name="mode"></param>
	private void setBaseLwfMode(int mode, bool isMove)
	{
		// A repeat animated switch to the mode already shown is ignored. A non-animated call
		// always runs, which lets setInitialScreen and the sale responses force a redraw.
		if (m_mode == mode && isMove == true) return;
		var lwfHeader = lwfBase.lwfSearchMovieInstance("middleHeaderMC");
		// Without the header clip the method returns early, so the selection, the visibility and
		// m_mode all stay unchanged.
		if (lwfHeader == null)
			return;

		// mode変更時には先生切り替え、生徒切り替え以外のモードは解除する
		releaseMaterial();

		// The immediate path sets the header, the right panel and every button and list visibility
		// for the target mode.
		if (isMove == false)
		{
			if (lwfHeader != null)
			{
				string header = "student";
				bool isActiveRight = true;
				if (mode == MODE_TEACHER)
				{
					isActiveRight = false;
					header = "teacher";
				}
				rightInfo.SetActive(isActiveRight);

				lwfHeader.GotoAndStop(header);
				lwfBase.ForceExec();
			}

			lwfTeacherBtn.gameObject.SetActive(!(mode == MODE_TEACHER));
			sideMenuRelease.SetActive(!(mode == MODE_TEACHER));
			lwfTenkouBtn.gameObject.SetActive(!(mode == MODE_TEACHER));
			lwfStudentBtn.gameObject.SetActive(!(mode == MODE_STUDENT));

			sellTeacherScrollArea.SetActive((mode == MODE_TEACHER));
			this.scrollParts.gameObject.SetActive((mode == MODE_STUDENT));
		}
		else
		{
			// The animated path reads the old m_mode to pick which side buttons to slide out. They
			// are activated first in case they were hidden.
			if (m_mode == MODE_STUDENT)
			{
				lwfTeacherBtn.gameObject.SetActive(true);
				sideMenuRelease.SetActive(true);
				lwfTenkouBtn.gameObject.SetActive(true);
				moveSideOut(lwfTeacherBtn.gameObject);
				moveSideOut(sideMenuRelease);
				moveSideOut(lwfTenkouBtn.gameObject);
			}
			else
			{
				lwfStudentBtn.gameObject.SetActive(true);
				moveSideOut(lwfStudentBtn.gameObject);
			}
			moveBaseOut();
		}
		// Set before the animation finishes, so moveBaseIn, which runs when the base slide ends,
		// lays out the new mode.
		m_mode = mode;
	}

	/// <summary>
	/// Slides the base and the right panel off screen in 0.15 s. Only the base tween names
	/// moveBaseIn as its oncomplete, so the return trip starts from that tween.
	/// </summary>
	private void moveBaseOut()
	{
		// ベース上方へ
		iTween.MoveTo(lwfBase.gameObject, iTween.Hash(
			"y", BASEOUT_POS_Y,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "moveBaseIn",
			"oncompletetarget", this.gameObject));

		// 右側の画面へ
		iTween.MoveTo(rightInfo, iTween.Hash(
			"y", RIGHTINFOOUT_POS_Y,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutQuad));
	}

	/// <summary>
	/// Called by name through iTween's oncomplete. It sets visibility from the new m_mode, slides
	/// the side buttons in and moves both panels back up.
	/// </summary>
	private void moveBaseIn()
	{
		if (m_mode == MODE_STUDENT)
		{
			lwfTeacherBtn.gameObject.SetActive(true);
			sideMenuRelease.SetActive(true);
			lwfTenkouBtn.gameObject.SetActive(true);
			lwfStudentBtn.gameObject.SetActive(false);
			moveSideIn(lwfTeacherBtn.gameObject);
			moveSideIn(sideMenuRelease);
			moveSideIn(lwfTenkouBtn.gameObject);
		}
		else
		{
			lwfTeacherBtn.gameObject.SetActive(false);
			sideMenuRelease.SetActive(false);
			lwfTenkouBtn.gameObject.SetActive(false);
			lwfStudentBtn.gameObject.SetActive(true);
			moveSideIn(lwfStudentBtn.gameObject);
		}

		var lwfHeader = lwfBase.lwfSearchMovieInstance("middleHeaderMC");
		if (lwfHeader != null)
		{
			string header = "student";
			bool isActiveRight = true;
			if (m_mode == MODE_TEACHER)
			{
				header = "teacher";
				isActiveRight = false;
			}
			rightInfo.SetActive(isActiveRight);

			lwfHeader.GotoAndStop(header);
			lwfBase.ForceExec();
		}
		sellTeacherScrollArea.SetActive((m_mode == MODE_TEACHER));
		this.scrollParts.gameObject.SetActive((m_mode == MODE_STUDENT));

		// ベースの位置
		Vector3 pos = lwfBase.gameObject.transform.position;
		// Snaps to the resting y, then MoveFrom animates from -850 to -130, so the panel always
		// lands at the same spot.
		pos.y = BASEIN_POS_Y;
		lwfBase.gameObject.transform.position = pos;
		iTween.MoveFrom(lwfBase.gameObject, iTween.Hash(
			"y", BASEOUT_POS_Y,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutQuad));

		// 右側の画面位置
		pos = rightInfo.transform.position;
		pos.y = RIGHTINFOIN_POS_Y;
		rightInfo.transform.position = pos;
		iTween.MoveFrom(rightInfo, iTween.Hash(
			"y", RIGHTINFOOUT_POS_Y,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutQuad));
	}

	/// <summary>
	/// Moves the button to x = 660 in 0.15 s and leaves it there until moveSideIn restores it.
	/// </summary>
	private void moveSideOut(GameObject obj)
	{
		iTween.MoveTo(obj, iTween.Hash(
		"easetype", iTween.EaseType.easeOutQuad,
		"x", SIDEOUT_POS_X,
		"time", 0.15f));
	}

	private void moveSideIn(GameObject obj)
	{
		// Restores the position saved in Awake, then slides in from x = 660. The object must be
		// one of the four registered in Awake.
		obj.transform.position = sideMenuOriginalPos[obj.GetInstanceID()];
		iTween.MoveFrom(obj, iTween.Hash(
		"easetype", iTween.EaseType.easeOutQuad,
		"x", SIDEOUT_POS_X,
		"time", 0.15f));
	}

	// ICombineTabの実装
	public void setBaseCard(CombineData data) { }

	public CombineData getBaseCard() { return null; }

	public void setMaterialCard(List<System.Object> dataList) { }

	/// <summary>
	/// Title text for the confirm dialog.
	/// </summary>
	public string getConfirmTitle()
	{
		return textDict["CAUTION_POPUP_TITLE_SELL"].ToString();
	}

	/// <summary>
	/// True when at least one selected displayed card has rarity_id of 3 or more. Teacher mode
	/// always returns false.
	/// </summary>
	public bool isIncludeRare()
	{
		if (m_mode == MODE_TEACHER)
			return false;
		var ret = false;
		foreach (var data in m_displayCombineDataList)
		{
			if (data.materialCardNo > 0 && data.PlayerCard.Card.Data["rarity_id"].ToInt() >= 3)
			{
				ret = true;
			}
		}
		return ret;
	}

	/// <summary>
	/// Gathers the sale from the current mode and stores the callback. It then opens the confirm
	/// popup, whose OK handler sends the request.
	/// </summary>
	public void executeUpdate(System.Action<CombineData, IList<string>, Dictionary<string, int>, JsonParse> callback)
	{
		this.sellList = new List<CombineData>();
		this.rewardMoney = 0;
		this.selectCount = 0;
		this.updateCallback = callback;
		if (m_mode == MODE_STUDENT)
		{
			foreach (var m_card in m_displayCombineDataList)
			{
				if (m_card.materialCardNo > 0)
				{
					this.sellList.Add(m_card);
					// Student mode adds the sale_price of each card whose number is above 0, one
					// card at a time.
					this.rewardMoney += m_card.PlayerCard.Card.Data["sale_price"].ToInt();
					this.selectCount++;
				}
			}
		}
		else if (m_mode == MODE_TEACHER)
		{
			foreach (var info in m_materialList)
			{
				if (info.consumeNumber > 0)
				{
					// Teacher mode multiplies the price by the count, and selectCount adds units.
					// For example, 3 units at 100 give rewardMoney 300 and selectCount 3.
					this.rewardMoney += info.BuildupMaterial.Data["sale_price"].ToInt() * info.consumeNumber;
					this.selectCount += info.consumeNumber;
				}
			}
		}

		showConfirmPopup();
	}

	private void e_sortBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
//-------------カードソートプロジェクト（ポップアップ）-----------------
		var sortForm										= SortFilterPopup.Instance();
		// The parameter is refreshed before Show so the popup opens with the current settings.
		_cardSortParam										= SortFilterPopup.Instance().setBoostParameter(_cardSortParam);
		sortForm.Show(SortFilterPopup.SORT_KIND.SORT_KIND_ALL);

		// コールバック
		sortForm.okCallback									= (PlayerCardFilterParameter retrun_para) =>
		{
			var para										= retrun_para;
			var orderBtnMC2									= lwfBase.lwfSearchMovieInstance("orderBtnMC2");

			if(para.sortOrderType == PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP)
			{
				orderBtnMC2.GotoAndStop("up");
			}
			else
			{
				orderBtnMC2.GotoAndStop("down");
			}

			updateData(ref para, true);
			setCardList();
			setSortPara(para);
			_cardSortParam									= para;
		};

	}




	private void e_order_upBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
//-------------------自作ソート-----------------
		_cardSortParam.sortOrderType						= PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN;
		updateData(ref _cardSortParam, true);
		setSortPara(_cardSortParam);
		setCardList();
		var orderBtnMC2 = lwfBase.lwfSearchMovieInstance("orderBtnMC2");
		orderBtnMC2.GotoAndStop("down");
	}


	private void e_order_downBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
//------------------自作ソート--------------------
		_cardSortParam.sortOrderType						= PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP;
		updateData(ref _cardSortParam, true);
		setSortPara(_cardSortParam);
		setCardList();
		var orderBtnMC2										= lwfBase.lwfSearchMovieInstance("orderBtnMC2");
		orderBtnMC2.GotoAndStop("up");
	}


	private void e_SideReleaseBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		this.releaseMaterial();
	}

	private void e_noSkillCardSellBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// 一旦今選択しているカードを解除する
		var select = 0;
		BuildupCalc.instance.Reset();
		foreach (var info in m_displayCombineDataList)
		{
			if (select < 11 && info.PlayerCard.Data["ability_level"].ToInt() == 0 && !info.PlayerCard.Data["is_locked"].ToBoolean())
			{
				// A card Touch rejects keeps number 0; each accepted card gets the next number,
				// starting at 1.
				info.materialCardNo = 0;
				if (BuildupCalc.instance.Touch(info.PlayerCard))
				{
					select++;
					info.materialCardNo = select;
				}
			}
			else
			{
				// Cards that fail the check are cleared, so any earlier selection cannot remain.
				info.materialCardNo = 0;
			}
		}

		// Only the cells currently built are redrawn.
		foreach (var selectCell in selectCardItems)
		{
			selectCell.updateMaterialState();
		}

		LWFParts lwfInfo = rightInfo.GetComponent<LWFParts>();
		lwfInfo.SetText("text_choosing", select + "/" + 10 + _unitDict["UNIT_HUMAN"].ToString());
		lwfInfo.SetTextFit("text_afterYen", (CombineUtil.money + BuildupCalc.instance.AcquireMoney).ToString() + _unitDict["UNIT_YEN"].ToString());
		_useYenText = "+" + BuildupCalc.instance.AcquireMoney.ToString();
		lwfInfo.SetTextFit("text_useYen", colorTagString(_useYenText, _useYenColor));
		LWFParts lwfSide = sideMenuRelease.GetComponent<LWFParts>();
		// The buttons and labels follow the same rule as selectMaterial: both side buttons are
		// enabled only when something was selected.
		if (select > 0)
		{
			lwfTenkouBtn.SetEnableButtonMC("SideSellBtnMC", true, 1);
			lwfSide.SetEnableButtonMC("SideReleaseBtnMC", true, 1);
		}
		else
		{
			lwfTenkouBtn.SetEnableButtonMC("SideSellBtnMC", false, "deactivate");
			lwfSide.SetEnableButtonMC("SideReleaseBtnMC", false, "deactivate");
			lwfInfo.SetText("text_choosing", "0" + "/" + 10 + _unitDict["UNIT_HUMAN"].ToString());
			lwfInfo.SetTextFit("text_afterYen", string.Empty);
			this._useYenText = string.Empty;
			lwfInfo.SetTextFit("text_useYen", colorTagString(_useYenText, _useYenColor));
		}
	}

	private void e_SideStudentBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// The animated switch; tapping the mode already shown does nothing.
		this.setBaseLwfMode(MODE_STUDENT, true);
	}

	private void e_SideTeacherBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		this.setBaseLwfMode(MODE_TEACHER, true);
	}

	public void setCheckBoxMC(bool is_enable)
	{
	}


}

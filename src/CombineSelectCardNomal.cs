/*
 * Runs the card selection screen for base or material choice under MODE_TOKKUN or MODE_KAKUSEI.
 * showSelectCardNomal filters the given CombineData list into m_filterDataList. updateData then
 * sorts and filters that through PlayerCardSort into m_displayDataList, and setCardList binds that
 * list to a ScrollParts_light of CombineSelectCardItem cells. Selection is held both in each
 * CombineData's materialCardNo and in BuildupCalc.instance.PlayerCardList; selectMaterial toggles
 * through BuildupCalc.Touch and renumbers from that list. showSelectCardNomal must run before the
 * sort, order, touch and release handlers, because they use the scrollParts and lists it fills.
 */
using UnityEngine;
using System.Collections.Generic;

// 素材選択画面の通常カード用
public class CombineSelectCardNomal : MonoBehaviour,UIReceiver {
	/// <summary> ブートモード、素材タグむき </summary>
    public enum BOOT_MODE {
        MODE_TOKKUN, //   特訓
        MODE_KAKUSEI  //   覚醒
    }
    // サイドメニュー専用LWFオブジェクト
    public LWFParts sideMenuOK;
    public GameObject sideMenuRelease;
    // サイドメニュー以外のLWFオブジェクト
    public LWFParts lwfBase;
    public LWFParts lwfSort;

    public GameObject selectCardNomalScrollArea;

    /// <summary>
    /// Cards that passed the mode filters in showSelectCardNomal; every re-sort starts again from
    /// this list.
    /// </summary>
    private List<CombineData> m_filterDataList = new List<CombineData>();
    /// <summary>
    /// The sorted and filtered view; its indexes are the scroll cell indexes handed to setItem.
    /// </summary>
    private List<CombineData> m_displayDataList = new List<CombineData>();
    private GetText textDict;
    /// <summary>
    /// Cards counted as selected on this screen. setCardList rebuilds it from materialCardNo, and
    /// selectMaterial adds or removes the touched card.
    /// </summary>
    private List<CombineData> selectCardItems = new List<CombineData>();
    /// <summary>
    /// Snapshot of materialCardNo per player card id string, taken when the list is shown, so
    /// ResetMaterialCardSelect can put the numbers back.
    /// </summary>
    private Dictionary<string,int> pre_selectCardItems_No = new Dictionary<string, int>();
    private SELECT_CARD_MODE m_mode = SELECT_CARD_MODE.MODE_BASE;
	/// <summary>
	/// The entry flagged isBaseCard. The MODE_KAKUSEI material filter compares character pk against
	/// it, so it must have been set by this or an earlier call before that filter runs.
	/// </summary>
	private CombineData baseCard;
    private ScrollParts_light scrollParts;

	//ユーザー情報
	private MUser User = new MUser();
    private GetText _unitDict;
    // ソートフィルター用パラメータ
    private BOOT_MODE _bootMode;
    /// <summary>
    /// Base and material lists keep their own sort parameters, so switching modes restores each
    /// list's last sort.
    /// </summary>
    private PlayerCardFilterParameter _baseCardSortParam;
    private PlayerCardFilterParameter _materialCardSortParam;

    public void UIReceiverReset() { // UIReceiverインターフェイスの強制実装
    }
	public GameObject getDelegateUIReceiver() {
        return null;
    }

	/// <summary>
	/// Both sort parameters are seeded from the popup with a null argument; from here on each one
	/// is stored separately.
	/// </summary>
	public void Awake() {
        textDict = new GetText("ui_combine");
        _unitDict = new GetText("label_unit");
        _baseCardSortParam = SortFilterPopup.Instance().setBoostParameter(null);
        _materialCardSortParam = SortFilterPopup.Instance().setBoostParameter(null);
    }

	/// <summary>
    /// カードリスト表示
    /// </summary>
    /// <param name="mode"> 通常カードのモード：素材モード、ベースモード</param>
    /// <param name="dataList"> カードリスト</param>
    /// <param name="boot_mode"> 特訓、覚醒</param>
    public void showSelectCardNomal(SELECT_CARD_MODE mode, List<CombineData> dataList, BOOT_MODE boot_mode = BOOT_MODE.MODE_TOKKUN) {
        // Dropped here and recreated by setCardList at the end of this method.
        scrollParts = null;

		// フィルタ用素材カードリスト
		m_filterDataList.Clear();

        // Header counters: selected count out of BuildupCalc.MAX_CARD, money to be spent, and the
        // user's current money.
        lwfBase.SetText("text_choosing2", BuildupCalc.instance.PlayerCardList.Count.ToString() + "/" + BuildupCalc.MAX_CARD + _unitDict["UNIT_HUMAN"].ToString());
        lwfBase.SetText("text_payment", BuildupCalc.instance.ConsumeMoney.ToString() + _unitDict["UNIT_YEN"].ToString());
		lwfBase.SetText ("text_nowYen",User.Data ["money"].ToString() + _unitDict ["UNIT_YEN"].ToString ());

        // The order button frame follows the sort parameter stored for the mode being shown.
        PlayerCardSort.SORT_ORDER_TYPE orderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN;
        if (mode == SELECT_CARD_MODE.MODE_BASE) {
            orderType = _baseCardSortParam.sortOrderType;
        } else {
            orderType = _materialCardSortParam.sortOrderType; 
        }

        // 降順、昇順ボタンの状態
        LWF.Movie orderBtnMC = lwfBase.lwfSearchMovieInstance("orderBtnMC");
        if (orderType == PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN) {
            orderBtnMC.GotoAndStop("down");
        } else {
            orderBtnMC.GotoAndStop("up");
        }

		// ブートモードを保存しておく
		_bootMode = boot_mode;

        // Only MODE_KAKUSEI fills these lists. tempList is sorted by character pk so that cards
        // sharing a character sit next to each other for getDuplicationPlayerIdList.
        List<CombineData> tempList = new List<CombineData>();
        List<CombineData> tempPlayerIdList = new List<CombineData>();
        List<string> DuplicationPlayerIdList = new List<string>();
        // 覚醒用プレイヤーカードリストで使用
        if (boot_mode == BOOT_MODE.MODE_KAKUSEI) {
            foreach (CombineData kakuseiCardItem in dataList) {
                tempList.Add(kakuseiCardItem);
                tempPlayerIdList.Add(kakuseiCardItem);
                if (kakuseiCardItem.isBaseCard) {
                    baseCard = kakuseiCardItem;
                }
            }
            // The comparator returns the difference of the two pks, giving ascending order.
            tempList.Sort( (CombineData a, CombineData b) => {
                return (a.PlayerCard.Card.Charactor.pk - b.PlayerCard.Card.Charactor.pk);
            });
            tempPlayerIdList.Sort( (CombineData a, CombineData b) => {
                return (a.PlayerCard.Card.pk - b.PlayerCard.Card.pk);
            });
            // Returns the ids of cards whose character appears at least twice. For example,
            // character pks [3,3,7] give the ids of the two cards with character 3.
            DuplicationPlayerIdList = getDuplicationPlayerIdList(mode, tempList,true);
        } else {
            foreach (CombineData item in dataList) {
                if (item.isBaseCard) {
                    baseCard = item;
                }
            }
        }

		// 覚醒表示でベースカードじゃないキャラかつ最大ランクのカードは覚醒素材としてリロールが必要なので
		// 非表示にする。
		bool isKakuseiList = false;
        // The filter keeps a card unless a rule drops it. Material mode drops the base card.
        // MODE_KAKUSEI base mode drops rank_id 5 cards and cards whose character appears only
        // once. MODE_KAKUSEI material mode keeps only duplicated cards with the base card's
        // character.
        foreach(CombineData item in dataList) {
			if (mode == SELECT_CARD_MODE.MODE_MATERIAL && item.isBaseCard) {
				continue;
			} else if (boot_mode == BOOT_MODE.MODE_KAKUSEI && mode == SELECT_CARD_MODE.MODE_BASE && item.PlayerCard.Data["rank_id"].ToInt() == 5) {
                continue;
			} else if (boot_mode == BOOT_MODE.MODE_KAKUSEI && mode == SELECT_CARD_MODE.MODE_BASE && !DuplicationPlayerIdList.Contains(item.PlayerCard.Data["id"].ToString())) {
                continue;
			} else if (boot_mode == BOOT_MODE.MODE_KAKUSEI && mode == SELECT_CARD_MODE.MODE_MATERIAL) {
                if (baseCard.PlayerCard.Card.Charactor.pk != item.PlayerCard.Card.Charactor.pk) {
                    continue;
                }
                if (!DuplicationPlayerIdList.Contains(item.PlayerCard.Data["id"].ToString())) {
                    continue;
                }
            }
            // Despite its name, this flag is set in any mode when a kept card already has a
            // selection number, and it decides whether the release button starts enabled.
            if (item.materialCardNo > 0) {
				isKakuseiList = true;
            }
            m_filterDataList.Add(item);
        }
        
        
        // Material mode shows the side menus and the "full" info frame, while base mode hides the
        // side menus and shows "sortOnly".
        if (mode == SELECT_CARD_MODE.MODE_MATERIAL) {
            // サイドメニュー「素材を選ぶ」ボタン・素材選択解除ボタンの表示
            sideMenuOK.gameObject.SetActive(true);
          　　
            // 「素材を選ぶ」ボタンのアクティブ
            sideMenuOK.lwfSearchMovieInstance("sideOkBtnMC").GotoAndStop(1);

			// 素材選択解除ボタンの表示
            sideMenuRelease.SetActive(true);
			// 素材選択解除ボタンのアクティブ管理
			LWFParts releaseSideMenu = sideMenuRelease.GetComponent<LWFParts>();
			if(isKakuseiList == true) {
				releaseSideMenu.SetEnableButtonMC("SideReleaseBtnMC", true, 1);
			} else {
				releaseSideMenu.SetEnableButtonMC("SideReleaseBtnMC", false, "deactivate");
			}

            lwfBase.lwfSearchMovieInstance("selectInfoMC").SetVisible(true);
            lwfBase.lwfSearchMovieInstance("selectInfoMC").GotoAndStop("full");

            if (boot_mode == BOOT_MODE.MODE_KAKUSEI) {
                lwfBase.lwfSearchMovieInstance("commentMC").GotoAndStop("kakuseiSozai");
            } else {
                lwfBase.lwfSearchMovieInstance("commentMC").GotoAndStop("tokkunSozai");
            }
        } else {
            sideMenuOK.gameObject.SetActive(false);
            sideMenuRelease.SetActive(false);

            lwfBase.lwfSearchMovieInstance("selectInfoMC").SetVisible(true);
            lwfBase.lwfSearchMovieInstance("selectInfoMC").GotoAndStop("sortOnly");

            if (boot_mode == BOOT_MODE.MODE_KAKUSEI) {
                lwfBase.lwfSearchMovieInstance("commentMC").GotoAndStop("kakusei");
            } else {
                lwfBase.lwfSearchMovieInstance("commentMC").GotoAndStop("tokkun");
            }
        }
        m_mode = mode;

        // A plain copy here; updateData below clears and refills it in sorted order.
        m_displayDataList = new List<CombineData>(m_filterDataList);

		// 復元用にソートフィルターリストに表示されているカードの　id と materialCardNo を記録しておく
        pre_selectCardItems_No.Clear();
        // Dictionary.Add throws on a repeated key, so every card in the filtered list must have a
        // distinct id.
        foreach(CombineData item in m_filterDataList) {
            pre_selectCardItems_No.Add(item.PlayerCard.Data["id"].ToString(), item.materialCardNo);
        }

        SortFilterPopup sortFilterInstance = SortFilterPopup.Instance();
        PlayerCardFilterParameter updatePara = null;
        // The popup receives the stored parameter for the current mode, and its return value
        // replaces the stored one.
        if (m_mode == SELECT_CARD_MODE.MODE_BASE) {
            updatePara = sortFilterInstance.setBoostParameter(_baseCardSortParam);
            _baseCardSortParam = updatePara;
        } else if (m_mode == SELECT_CARD_MODE.MODE_MATERIAL) {
            updatePara = sortFilterInstance.setBoostParameter(_materialCardSortParam);
            _materialCardSortParam = updatePara;
        }

        // Without isReset, existing selection numbers and BuildupCalc state are kept.
        updateData(ref updatePara);

        // スクロール領域にオブジェクトをセットする
        setCardList();

        setSortPara(updatePara);
    }

	/// <summary>
	/// Opens the sort and filter popup for the current mode. When the user confirms, the callback
	/// re-filters with isReset true. That reset clears every materialCardNo in the filtered list
	/// and the BuildupCalc selection, which is why the release button is disabled at the end.
	/// </summary>
	private void e_sortBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        SortFilterPopup sortFliter = SortFilterPopup.Instance();

        if (m_mode == SELECT_CARD_MODE.MODE_BASE) {
            _baseCardSortParam = SortFilterPopup.Instance().setBoostParameter(_baseCardSortParam);
        } else if (m_mode == SELECT_CARD_MODE.MODE_MATERIAL) {
            _materialCardSortParam = SortFilterPopup.Instance().setBoostParameter(_materialCardSortParam);
        }
        
        sortFliter.Show(SortFilterPopup.SORT_KIND.SORT_KIND_ALL);
        // Assigned after Show; it runs only when the popup confirms.
        sortFliter.okCallback = delegate(PlayerCardFilterParameter retrun_para) {
            PlayerCardFilterParameter updatePara = retrun_para;
            updateData(ref updatePara, true);
            // 降順、昇順ボタンの状態
            LWF.Movie orderBtnMC = lwfBase.lwfSearchMovieInstance("orderBtnMC");
            if (updatePara.sortOrderType == PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN) {
                orderBtnMC.GotoAndStop("down");
            } else {
                orderBtnMC.GotoAndStop("up");
            }
        
            // スクロール領域にオブジェクトをセットする
            setCardList();
            setSortPara(updatePara);
            
            // The confirmed parameter is stored for whichever mode is current, so the next sort in
            // that mode starts from it.
            if (m_mode == SELECT_CARD_MODE.MODE_BASE) {
                _baseCardSortParam = updatePara;
            } else if (m_mode == SELECT_CARD_MODE.MODE_MATERIAL) {
                _materialCardSortParam = updatePara;
            }
			// 絞込み条件が変わったので表示中の選択状態を解除/キャンセルする
			LWFParts releaseSideMenu = sideMenuRelease.GetComponent<LWFParts>();
			releaseSideMenu.SetEnableButtonMC("SideReleaseBtnMC", false, "deactivate");
        };
    }
    
    /// <summary>
    /// This handler sets SORT_ORDER_TYPE_DOWN and shows the "down" frame, and e_order_downBT does
    /// the reverse. Selection numbers are kept because updateData is called without isReset.
    /// </summary>
    private void e_order_upBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if (m_mode == SELECT_CARD_MODE.MODE_BASE) {
            _baseCardSortParam.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN;
            // Passed by ref, so any change filterAndSortCardList makes to the parameter is written
            // into the stored field.
            updateData(ref _baseCardSortParam);
            setSortPara(_baseCardSortParam);
        } else if (m_mode == SELECT_CARD_MODE.MODE_MATERIAL) {
            _materialCardSortParam.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN;
            updateData(ref _materialCardSortParam);
            setSortPara(_materialCardSortParam);
        }

        setCardList();
        // 降順、昇順ボタンの状態
        LWF.Movie orderBtnMC = lwfBase.lwfSearchMovieInstance("orderBtnMC");
        orderBtnMC.GotoAndStop("down");
    }

    private void e_order_downBT(UIEvent ev) {
        Singleton<LWFManager>.instance.SetPushedButton();
        if (m_mode == SELECT_CARD_MODE.MODE_BASE) {
            _baseCardSortParam.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP;
            updateData(ref _baseCardSortParam);
            setSortPara(_baseCardSortParam);
        } else if (m_mode == SELECT_CARD_MODE.MODE_MATERIAL) {
            _materialCardSortParam.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP;
            updateData(ref _materialCardSortParam);
            setSortPara(_materialCardSortParam);
        }
        
        setCardList();
        // 降順、昇順ボタンの状態
        LWF.Movie orderBtnMC = lwfBase.lwfSearchMovieInstance("orderBtnMC");
        orderBtnMC.GotoAndStop("up");
        
    }

    /// <summary>
    /// カード表示リスト オブジェクトのタッチ入力
    /// </summary>
    public void selectMaterial(CombineSelectCardItem item) {
        // Nothing changes unless BuildupCalc.Touch returns true.
        bool is_select = false;
        if (BuildupCalc.instance.Touch(item.combineData.PlayerCard)) {
            int count = BuildupCalc.instance.PlayerCardList.Count;
            
            // 素材選択解除ボタンのアクティブ管理
            LWFParts releaseSideMenu = sideMenuRelease.GetComponent<LWFParts>();
            // The release button is enabled while BuildupCalc holds at least one card.
            if(count > 0) {
                releaseSideMenu.SetEnableButtonMC("SideReleaseBtnMC", true, 1);
            } else {
                releaseSideMenu.SetEnableButtonMC("SideReleaseBtnMC", false, "deactivate");
            }
            
            lwfBase.SetText("text_choosing2", count + "/" + BuildupCalc.MAX_CARD + _unitDict["UNIT_HUMAN"].ToString());
            lwfBase.SetText("text_payment", BuildupCalc.instance.ConsumeMoney + _unitDict["UNIT_YEN"].ToString());
			
			// 選択カードを保存しておく配列を用意しておく、
			is_select = !selectCardItems.Contains(item.combineData);
            if (is_select) {
                selectCardItems.Add(item.combineData);
            }
			// 選択カードの素材番号をセットする
            foreach(CombineData selItem in selectCardItems) {
                int temp = BuildupCalc.instance.PlayerCardList.IndexOf(selItem.PlayerCard) + 1;
                Debug.Log(temp);
                if(temp > 0) {
                    selItem.materialCardNo = temp;
                } else {
                    selItem.materialCardNo = 0;
                }
            }

            // A card that was already listed is removed only after it has been renumbered, so its
            // number is written before it leaves the list.
            if (!is_select) {
                selectCardItems.Remove(item.combineData);
            }

			// Redraws the visible cells so their highlights follow the new numbers.
			scrollParts.UpdatePartsInfo();
        }
    }

	/// <summary>
    /// スクロール領域にオブジェクトをセットする(表示中のカードリストの情報更新する)
    /// </summary>
    private void setCardList() {
        // Rebuilds the selected set from the numbers currently on the displayed cards, then
        // creates a new scroll with one cell per displayed card.
        selectCardItems.Clear();
        foreach (CombineData selectCardItem in m_displayDataList) {
            if (selectCardItem.materialCardNo > 0) {
                selectCardItems.Add(selectCardItem);
            }
        }

        scrollParts = ScrollParts_light.setScroll(selectCardNomalScrollArea, m_displayDataList.Count,
            delegate (int index, UIParts parts) {
                CombineSelectCardItem selectCardItem = (parts as Component).gameObject.GetComponent<CombineSelectCardItem>();
                
                // スクロールパーツにボタンが登録されていない場合はメッセージ表示だけなのでここで処理を抜ける
                if (selectCardItem == null) {
                    return;
                }
                selectCardItem.setItem(m_mode, m_displayDataList[index]);
            });

        // Tests the filtered list, not the displayed one, so the empty message appears only when
        // the mode filters left no cards at all.
        if (m_filterDataList.Count < 1) {
            string message = string.Empty;
            if (_bootMode == BOOT_MODE.MODE_TOKKUN) {
                message = textDict["MESSAGE_ERROR_NO_DATA"].ToString();
            } 
            else {
                // Only MODE_KAKUSEI base selection uses its own empty message; every other case
                // uses MESSAGE_ERROR_NO_DATA.
                if (m_mode == SELECT_CARD_MODE.MODE_BASE) {// 覚醒用ベースカードを選択
                    message = textDict["MESSAGE_ERROR_NO_DATA_KAKUSEI"].ToString();
                } else { // 素材カード選択
                    message = textDict["MESSAGE_ERROR_NO_DATA"].ToString();
                }
            }
            scrollParts.SetNoneDataText(message);
            scrollParts.ShowNoneDataText(true);
        }
    }

    /// <summary>
    /// ソートの説明文をセットする
    /// </summary>
    private void setSortPara(PlayerCardFilterParameter para) {
        // Shows the popup's description of the given sort parameter.
        lwfBase.SetText("text_sortElement1", SortFilterPopup.Instance().GetSortText(para));
    }
    
    private void updateData(ref PlayerCardFilterParameter para, bool isReset = false) {
        // PlayerCardSort works on MPlayerCard, so this map turns its result back into CombineData.
        // Dictionary.Add throws if two entries share a PlayerCard.
        Dictionary <MPlayerCard, CombineData> keysDic = new Dictionary<MPlayerCard, CombineData>();

        m_displayDataList.Clear();
        foreach (CombineData item in m_filterDataList) {
            // With isReset, every filtered card's number is cleared and BuildupCalc is reset
            // inside the loop.
            if (isReset) {
                item.materialCardNo = 0;
                BuildupCalc.instance.Reset();
            }
            if (item.isBaseCard) {
                baseCard = item;
            }
            keysDic.Add(item.PlayerCard, item);
        }
        List <MPlayerCard> keys = new List<MPlayerCard>(keysDic.Keys);
        List <MPlayerCard> tempCards = new List<MPlayerCard>();
        // The sorted, filtered cards come back in display order and are mapped back through
        // keysDic into m_displayDataList.
        tempCards = PlayerCardSort.filterAndSortCardList(ref para, keys);
        
        foreach(MPlayerCard key in tempCards) {
            m_displayDataList.Add(keysDic[key]);
        }

        // After a reset the header counters are redrawn from the cleared BuildupCalc.
        if (isReset) {
            lwfBase.SetText("text_choosing2", BuildupCalc.instance.PlayerCardList.Count.ToString() + "/" + BuildupCalc.MAX_CARD + _unitDict["UNIT_HUMAN"].ToString());
            lwfBase.SetText("text_payment", BuildupCalc.instance.ConsumeMoney.ToString() + _unitDict["UNIT_YEN"].ToString());
            lwfBase.SetText ("text_nowYen", User.Data ["money"].ToString() + _unitDict ["UNIT_YEN"].ToString ());
        }
    }

    /// <summary>
    /// Clears numbers only on the displayed cards, resets BuildupCalc, and writes fixed zero header
    /// texts instead of reading BuildupCalc.
    /// </summary>
    private void releaseMaterial() {
        LWFParts releaseSideMenu = sideMenuRelease.GetComponent<LWFParts>();
        releaseSideMenu.SetEnableButtonMC("SideReleaseBtnMC", false, "deactivate");

        foreach (CombineData item in m_displayDataList) {
            item.materialCardNo = 0;
        }
        BuildupCalc.instance.Reset();
        scrollParts.UpdatePartsInfo();
        lwfBase.SetText("text_payment", "0" + _unitDict["UNIT_YEN"].ToString());
        lwfBase.SetText("text_choosing2", "0/" + 10 + _unitDict["UNIT_HUMAN"].ToString());
    }

    /// <summary>
    /// Compares each item with the one before it, so the list must already be sorted by the
    /// compared key (character pk when isCharactor is set, otherwise card pk). An id is added each
    /// time its card matches a neighbour, so [x, x, x] with ids a, b, c yields a, b, b, c.
    /// </summary>
    private List<string> getDuplicationPlayerIdList(SELECT_CARD_MODE mode, List<CombineData> list, bool isCharactor = false) {
        List<string> DuplicationPlayerIdList = new List<string>();
        CombineData lastItem = null;
        //列挙処理　
        foreach (CombineData item in list) {
            ulong beforeType = 0;
            ulong currentType = 0;
            if (isCharactor) {
                if (lastItem != null) {
                    beforeType = (ulong)lastItem.PlayerCard.Card.Charactor.pk;
                }
                currentType = (ulong)item.PlayerCard.Card.Charactor.pk;
            } else {
                if (lastItem != null) {
                    beforeType = (ulong)lastItem.PlayerCard.Card.pk;
                }
                currentType = (ulong)item.PlayerCard.Card.pk;
            }
            if ((lastItem != null && beforeType == currentType)) {
                DuplicationPlayerIdList.Add(lastItem.PlayerCard.Data["id"].ToString());
                DuplicationPlayerIdList.Add(item.PlayerCard.Data["id"].ToString());
            }
            lastItem = item;
        }
        return DuplicationPlayerIdList;
    }

    /// <summary>
    /// 素材カードのキャンセル(戻る)
    /// </summary>
    public void ResetMaterialCardSelect() {
        //materialCardNoをpre_selectCardItems_Noからセットする
        Debug.Log(string.Empty);
        // The indexer throws if an id is missing from the snapshot, and the snapshot is cleared
        // right after. This means showSelectCardNomal must have taken a fresh snapshot before each
        // call.
        foreach(CombineData item in m_filterDataList) {
            int no = pre_selectCardItems_No[item.PlayerCard.Data["id"].ToString()];
            if (item.materialCardNo != no) {
                item.materialCardNo = no;
            }
        }
        pre_selectCardItems_No.Clear();
        BuildupCalc.instance.Reset();
        // BuildupCalc is rebuilt by touching each numbered card in m_filterDataList order.
        foreach(CombineData item in m_filterDataList) {
            if (item.materialCardNo > 0) {
                BuildupCalc.instance.Touch(item.PlayerCard);                    
            } 
        }
        // Redraws the cells so they match the restored numbers.
        scrollParts.UpdatePartsInfo();
    }
    
    /// <summary>
    /// 素材カードの確定(決定)
    /// </summary>
    public void SetMaterialCardSelect() {
        // Keeps the current selection and redraws the header counters and list.
        lwfBase.SetText("text_choosing2", BuildupCalc.instance.PlayerCardList.Count.ToString() + "/" + BuildupCalc.MAX_CARD + _unitDict["UNIT_HUMAN"].ToString());
        lwfBase.SetText("text_payment", BuildupCalc.instance.ConsumeMoney.ToString() + _unitDict["UNIT_YEN"].ToString());
        lwfBase.SetText ("text_nowYen",User.Data ["money"].ToString() + _unitDict ["UNIT_YEN"].ToString ());

        // スクロールリストを更新
        setCardList();
    }

    /// <summary>
    /// Side release button handler; clears all material selections.
    /// </summary>
    private void e_SideReleaseBT(UIEvent ev){
        Singleton<LWFManager>.instance.SetPushedButton();
        releaseMaterial();
    }
}

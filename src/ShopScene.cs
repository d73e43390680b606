/*
 * Drives the shop screen. startTo fills the paid stone packs from PaymentProductManager, and fills
 * the rare medal exchange list and the purchase history from the bulk response built by
 * GetSendAPI. Update refreshes the status bar whenever the user model reports a change. Tapping a
 * pack stores it in m_product, then either buys it at once or first shows an agreement popup whose
 * accept handler buys that same m_product. Exchanging runs through ShowExchangePopup, the count
 * buttons, ShowPopupExchageConfirm and exchange, which all share exchangeSelectedData,
 * exchangeCount, exchangeMax and popupParts, so a row must be selected before any of them run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopScene : SceneBase, UIReceiver
{
    // ショップ購入履歴のデータ構造
    public class PurchaceHistoryData
    {
        /// <summary>
        /// Null when no loaded store product has this entry's product id; filled in
        /// InitPurchaceHistoryList.
        /// </summary>
        public string title;
		public string productId;
        /// <summary>
        /// Date from formatTo followed by hour, minute and second joined with colons.
        /// </summary>
        public string puchaceDate;
    }

    /// <summary>
    /// Update polls this instance's IsModified flag to redraw the status texts and gauges.
    /// </summary>
    private MUser User = new MUser();

    /// <summary>
    /// Used by exexutePayment to clear the title of the shared agreement popup.
    /// </summary>
    public LWFParts popupAgreeLwf;

    private GetText m_uitext = null;
    private GetText _unitDict = null;

    private GameObject exchangeScrollObject = null;
    private GameObject historyScrollObject = null;

    private GameObject recoveryAPObject = null;

    private LWFParts baseLWF = null;

    public JSON.JsonParse rareMedalList;
    public JSON.JsonParse rareMedalHistory;

    /// <summary>
    /// Store products in display order; index 0 backs charge1MC and e_charge1BT. Stays null until
    /// PaymentProductManager has supplied them.
    /// </summary>
    private List<PaymentProduct> products = null;

    // 交換商品のキャッシュデータ
    private JSON.JsonParse exchangeSelectedData = null;

    // 交換商品の現在の個数
    private int exchangeCount = 1;

    // 交換商品で交換できる最大個数
    private int exchangeMax = 0;

    // 一時使用するポップアップのインスタンス記録
    private PopupParts popupParts = null;

    // ユーザーが課金をできるかどうか
    public bool isCanMakePayments = true;

    /// <summary>
    /// Product picked by the last charge tap; e_agreementBT buys this same product after the user
    /// agrees, so chargeSet must set it first.
    /// </summary>
    private PaymentProduct m_product = null;

    // !! Update関連 ======================================================
    void Update()
    {
        // Polled every frame, so the status labels follow any change to the user model without an
        // explicit refresh call.
        if (User.IsModified())
        {
            SetUsetStatus();
        }
    }
    // !! Update関連 ======================================================

    public override void Init()
    {
        base.Init();

        // Objects are found by name, so they must exist when Init runs; GameObject.Find returns
        // null for a missing name and the SetNoneDataText call below depends on historyScroll.
        this.exchangeScrollObject = GameObject.Find("exchangeScroll");
        this.historyScrollObject = GameObject.Find("historyScroll");
        // Keeps a baseLWF that is already set and only looks it up when it is null.
        this.baseLWF = this.baseLWF ??
            UnityEngine.GameObject.Find("LWFParts.shopShopMainBuy").GetComponent<LWFParts> ();
        this.recoveryAPObject = GameObject.Find("Popup.ShopPopUp_recoveryAP");

        // Text dictionaries are created once and reused across Init calls.
        if(m_uitext==null){
            m_uitext = new GetText("ui_shop");
        }

		if(_unitDict == null){
			_unitDict = new GetText ("label_unit");
		}

        // Message shown in the history scroll when the purchase log is empty.
        this.historyScrollObject.GetComponent<ScrollParts>().SetNoneDataText(m_uitext["MESSAGE_NONE_PURCHASE_HISTORY"].ToString());
    }

    /// <summary>
    /// Builds the bulk request whose results startTo reads through sceneData: rare_medal_list and
    /// rare_medal_historys come from results[0] and topup_log from results[1], so the order of
    /// these AddGet calls must stay in step with those indexes.
    /// </summary>
    public static HTTP.RequestMessage GetSendAPI(object[] args)
    {
        HTTP.BulkRequest request = HTTP.RequestManager.API.bulk();
        request.AddGet("/api/shop/list/");
        request.AddGet("/api/wallet/topup_log");
        request.AddGet("/api/wallet/query/");

        return request;
    }

    public override void startTo(object[] args)
    {
        resetRecivers(gameObject);

        // 背景
        SceneManager scene_manager = Singleton<SceneManager>.instance;
        scene_manager.setBackground(@"Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
        scene_manager.enableBackground();

        // Covers charge0MC through charge6MC, seven clips, and gives each one the same stone
        // image.
        for (int i = 0; i <= 6; i++)
        {
            this.SetTexture("stoneImg", @"Images/Item/Large/3", "ShopMainBuy", MC("charge" + i.ToString() + "MC"));
            this.baseLWF.SetTexture("stoneImg", @"Images/Item/Large/3");
        }

        // When payments are unavailable, only an error popup is shown and the pack labels are not
        // filled; the exchange list and the history are still built below.
        if (this.isCanMakePayments)
        {
            PaymentProductManager.CreateProductData();

            // While the product manager is still loading, a loading overlay is shown and the
            // coroutine fills the labels later; otherwise the labels are filled here.
            if (PaymentProductManager.is_wait)
            {
                Singleton<LoadingManager>.instance.StartLoading(LOADING_TYPE.LOADING, null);
                this.StartCoroutine("WaitPaymentProductManagerInit");
            }
            else
            {
                // Labels start at charge1MC, so products[0] fills charge1MC and products[1] fills
                // charge2MC, matching chargeSet's zero-based productNo.
                int index = 1;
                this.products = PaymentProductManager.products;
                if (products != null)
                {
                    foreach (PaymentProduct prod in products)
                    {
                        this.SetText(MC("charge" + index.ToString() + "MC"), "text_chargeNum", prod.Title);
                        this.SetText(MC("charge" + index.ToString() + "MC"), "text_price", prod.Price);
                        index++;
                    }
                }
            }
        }
        else
        {
            Singleton<PopupManager>.instance.showErrorPopup(this.m_uitext["MESSAGE_CANNOT_APPPAYMENT"].ToString());
        }

        // rareMedalHistory is looked up by exchange item id, using the id as a string.
        this.rareMedalList = sceneData["results"][0]["rare_medal_list"];
        this.rareMedalHistory = sceneData["results"][0]["rare_medal_historys"];

        // Each exchange row gets its item and that item's history entry; parts without a
        // ShopExchangeItem component are skipped.
        ScrollParts.setScroll<JSON.JsonParse>(exchangeScrollObject, rareMedalList.ToList(),
            (JSON.JsonParse item, UIParts parts) => {
                ShopExchangeItem lwfparts = parts.gameObject.GetComponent<ShopExchangeItem>();
                if (lwfparts == null) return;

                lwfparts.setItem(item, rareMedalHistory[item["id"].ToString()]);
            });

        InitPurchaceHistoryList(sceneData["results"][1]);
    }

    /// <summary>
    /// Started by name from startTo. It yields one frame at a time until the product manager stops
    /// waiting, then fills the pack labels the same way startTo does and removes the loading
    /// overlay that startTo showed.
    /// </summary>
    IEnumerator WaitPaymentProductManagerInit()
    {

        while (PaymentProductManager.is_wait)
        {
            yield return null;
        }

        int index = 1;
        this.products = PaymentProductManager.products;
        if (products != null)
        {
            foreach (PaymentProduct prod in products)
            {
                this.SetText(MC("charge" + index.ToString() + "MC"), "text_chargeNum", prod.Title);
                this.SetText(MC("charge" + index.ToString() + "MC"), "text_price", prod.Price);
                index++;
            }
        }

        Singleton<LoadingManager>.instance.RemoveLoading(null);
    }

    // 購入履歴の初期化
    public void InitPurchaceHistoryList(JSON.JsonParse data)
    {
		// One row per top-up log entry, in the order the log lists them.
		List<PurchaceHistoryData> topups = new List<PurchaceHistoryData> ();
        foreach (JSON.JsonParse log in data["topup_log"].ToArray())
        {
			PurchaceHistoryData phd = new PurchaceHistoryData ();

			phd.productId = log ["product_id"].ToString ();

			// Linear search for the display title; with no products loaded, the empty fallback
			// list leaves title null.
			foreach (PaymentProduct product in PaymentProductManager.products ?? new List<PaymentProduct> ()) {
				if (product.ProductId == log ["product_id"].ToString ()) {
					phd.title = product.Title;
					break;
				}
			}

			Utils.DateTime dt = log["created_at"].ToDateTime();
			phd.puchaceDate = dt.formatTo() + " " + dt.Hour + ":" + dt.Minute + ":" + dt.Second;

			topups.Add (phd);
        }

        ScrollParts.setScroll<PurchaceHistoryData>(historyScrollObject, topups,
                (PurchaceHistoryData item, UIParts parts) => {
                    ShopHistoryItem lwfparts = parts.gameObject.GetComponent<ShopHistoryItem>();
                    if (lwfparts == null) return;

                    lwfparts.setItem(item);
                });
    }

    // ステータスの更新
    public void SetUsetStatus()
    {
		// Each count is shown with its unit suffix from label_unit, for example the wallet balance
		// followed by UNIT_ITEM.
		this.SetTextFit ("text_currencyNum", User.Data ["wallet"] ["balance"].ToInt () + _unitDict["UNIT_ITEM"].ToString());
		SetTextFit ("text_rareSealNum", User.Data ["rare_medal"].ToInt () + _unitDict["UNIT_SEAL"].ToString());

        // 体力ステータスの更新
        SetBar("tairyokuGauge", User.Data["activity_point"].ToLong(), User.Data["max_activity_point"].ToLong(), null);

        // Gauges take long values, while the texts show int values as current/max, e.g. 35/50.
        SetText("text_tairyoku", User.Data["activity_point"].ToInt() + "/" + User.Data["max_activity_point"].ToInt());

        // 熱血力ステータスの更新
        SetBar("nekketsuryokuGauge", User.Data["battle_point"].ToLong(), User.Data["max_battle_point"].ToLong(), null);

        SetText("text_nekketsuryoku", User.Data["battle_point"].ToInt() + "/" + User.Data["max_battle_point"].ToInt());
    }

    /// <summary>
    /// Returning to this scene only restores the background; lists and labels keep what startTo
    /// built.
    /// </summary>
    public override void backTo(object[] args)
    {
        // 背景
        SceneManager scene_manager = Singleton<SceneManager>.instance;
        scene_manager.setBackground(@"Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
        scene_manager.enableBackground();
    }

    // !! ポップアップ系 ============================================
    #region 体力回復ポップアップ
    // 体力回復ポップアップ(メンタルヒール)を開く
    private void e_recoveryTairyokuBT(UIEvent ev)
    {
        // Single taps and long presses both open the popup; other event kinds are ignored.
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
			Singleton<LWFManager>.instance.SetPushedButton ();
            Singleton<PopupManager>.instance.showRecoveryApPopup();
        }
    }
    #endregion

    #region 熱血力回復ポップアップ
    // 熱血力回復ポップアップを開く
    private void e_recoveryNekketsuryokuBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
			Singleton<LWFManager>.instance.SetPushedButton ();
            Singleton<PopupManager>.instance.showRecoveryBpPopup();
        }
    }
    #endregion

    #region 上限解放ポップアップ
    // 上限解放ポップアップ
    void e_upCapacityBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
			Singleton<LWFManager>.instance.SetPushedButton ();
            Singleton<PopupManager>.instance.showUpCapacityPopup();
        }
    }
    #endregion

    #region キャンセル"BT"系

    // キャンセルボタン(一般)
    void e_cancelBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
			Singleton<LWFManager>.instance.SetCanceledButton ();
            // Hides whichever popup contains the tapped part, found by walking up to its root
            // PopupParts.
            PopupParts popup = ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
            Singleton<PopupManager>.instance.hide(popup);
        }
    }
    #endregion

    #region 石の豆知識

    // 石の内訳ポップアップを開く
    public void e_aboutStoneBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ())
        {
			Singleton<LWFManager>.instance.SetPushedButton ();
            // Shows the paid, free and total stone counts from the wallet, each followed by the
            // item unit.
            PopupParts popup = Singleton<PopupManager>.instance.show("Popup.ShopPopUp_aboutStone", this.gameObject);

            popup.SetText("text_uchiwake", m_uitext["LABEL_STONE_UTIWAKE"].ToString());
            popup.SetText("text_boughtStone", m_uitext["LABEL_ABOUT_STONE_BUY"].ToString ());
			popup.SetText("text_boughtStoneNum", User.Data["wallet"]["pouch"]["paid"].ToString() + _unitDict["UNIT_ITEM"].ToString());
            popup.SetText("text_freeStone", m_uitext["LABEL_ABOUT_STONE_FREE"].ToString ());
			popup.SetText("text_freeStoneNum", User.Data["wallet"]["pouch"]["free"].ToString() + _unitDict["UNIT_ITEM"].ToString());
            popup.SetText("text_stoneSum", User.Data["wallet"]["balance"].ToString() + _unitDict["UNIT_ITEM"].ToString());
            popup.SetText("text_caution", m_uitext["LABEL_ABOUT_STONE"].ToString ());
        }
    }

    // チャージボタンを押す
    private void e_charge1BT(UIEvent ev)
    {
        // Charge buttons 1 to 6 map to zero-based product indexes 0 to 5.
        this.chargeSet(ev, 0);
    }
    private void e_charge2BT(UIEvent ev)
    {
        this.chargeSet(ev, 1);
    }
    private void e_charge3BT(UIEvent ev)
    {
        this.chargeSet(ev, 2);
    }
    private void e_charge4BT(UIEvent ev)
    {
        this.chargeSet(ev, 3);
    }
    private void e_charge5BT(UIEvent ev)
    {
        this.chargeSet(ev, 4);
    }
    private void e_charge6BT(UIEvent ev)
    {
        this.chargeSet(ev, 5);
    }
    private void chargeSet(UIEvent ev, int productNo)
    {
        if (ev.singleTapEventp() || ev.longPressEventp())
        {
            Singleton<LWFManager>.instance.SetPushedButton();
            // A tap on a pack with no loaded product, e.g. button 6 when only four products exist,
            // plays the button sound and does nothing else.
            if (this.products == null || productNo >= this.products.Count) { return; }
            // Kept for e_agreementBT, which buys this product if the agreement popup is shown.
            m_product = this.products[productNo];
            this.exexutePayment();
        }
    }

    // 戻るボタンを押す(購入系)
    void e_returnConfirmBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
			Singleton<LWFManager>.instance.SetPushedButton ();
			PopupParts popup = ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
			Singleton<PopupManager>.instance.hide (popup);
		}
	}
    #endregion

    #region 交換系
    // 交換商品を押す
    void e_exchangeListBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
			Singleton<LWFManager>.instance.SetPushedButton ();
			// Keeps the tapped row's exchange data for every later exchange step, so the row must
			// carry a ShopExchangeItem.
			ShopExchangeItem lwfparts = ev.parts.gameObject.GetComponent<ShopExchangeItem>();
			this.exchangeSelectedData = lwfparts.exchange;

			this.ShowExchangePopup();
		}
	}

    // 交換ボタンを押す
    void e_exchangeBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
			Singleton<LWFManager>.instance.SetPushedButton ();
			// Hides the confirm popup first, so both the error path and the request start with it
			// closed.
			PopupParts popup = ev.parts.getRootUIParts (typeof(PopupParts)) as PopupParts;
			Singleton<PopupManager>.instance.hide (popup);

			// Checks the count against current medals before sending. A count of 0, or 3 items at
			// 4 medals each with only 10 medals, shows the error instead.
			if(this.exchangeCount <= 0 || User.Data["rare_medal"].ToInt() < exchangeSelectedData["consume"].ToInt() * exchangeCount){
				Singleton<PopupManager>.instance.showErrorPopup(m_uitext["MESSAGE_NOT_EXCHANGE_SEAL"].ToString());
				return;
			}

			this.exchange();
		}
	}
    #endregion

    #region アプリ内課金

    // アプリ内課金について同意しない
    void e_notAgreementBT(UIEvent ev)
    {
        // Declining only closes the popup; nothing is saved, so the next purchase at or above the
        // price threshold asks again.
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<PopupManager>.instance.hide("Popup.StartStartPopUp_LFirst_shop");
 
    }

    // アプリ内課金について同意する
    void e_agreementBT(UIEvent ev)
    {
        if (!ev.singleTapEventp() && !ev.longPressEventp())
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();
        Singleton<PopupManager>.instance.hide("Popup.StartStartPopUp_LFirst_shop");

        // アプリ内課金について同意する設定を保存
        SerializableDictionary<string, string> userData = GlobalObject.Config.userData;
        // exexutePayment only checks that this key exists, so any stored value counts as
        // agreement.
        userData["shop_agree"] = "true";
        GlobalObject.Config.Save();

        // Buys the product that chargeSet stored.
        Singleton<PaymentManager>.instance.purchaseProduct(this.m_product.ProductId);
    }

    #endregion

    // 交換ポップアップの表示
    public void ShowExchangePopup()
    {
		// The entity is resolved from entity_type and entity_id so healing items can be checked
		// and the thumbnail can be found.
		IEntityModel entity = MEntity.Get(this.exchangeSelectedData ["entity_type"].ToInt (), this.exchangeSelectedData ["entity_id"].ToInt ());
		//回復ならば回復状態チェックを行う
		if (entity is MHealing && !((MHealing)entity).isExchange()) {
			string message = null;
			if( entity.EntityId == 1 ){
				message = "MESSAGE_AP_FAIL_RESULT";
			}else{
				message = "MESSAGE_BP_FAIL_RESULT";
			}
			Singleton<PopupManager>.instance.showErrorPopup( this.m_uitext[message].ToString() );
			return;
		}


        // Stored so that SetPopupExchangeButton and the okBT handler act on this popup.
        this.popupParts = Singleton<PopupManager>.instance.show("Popup.ShopPopUp_exchange", this.gameObject);
        // The count starts at 0, so okMC starts disabled until plus or all is pressed.
        this.exchangeCount = 0;
        // Integer division gives how many items the current medals afford, e.g. 25 medals at 4
        // each gives 6.
        this.exchangeMax = User.Data["rare_medal"].ToInt() / this.exchangeSelectedData["consume"].ToInt();

        int cmax = exchangeMax;
        JSON.JsonParse history = rareMedalHistory[this.exchangeSelectedData["id"].ToString()];
        // Example with history: limit_of_day 3 and count_of_day 1 lower cmax from 6 to 2. A month
        // limit of 0 is skipped. limit 10 with count 9 then lowers cmax to 1. A used-up limit
        // makes cmax 0 or less.
        if (history != null)
        {
            // The checks run day, month, total in order and each keeps the smaller of cmax and
            // its remaining allowance, so the smallest positive limit wins.
            if (this.exchangeSelectedData["limit_of_day"].ToInt() > 0)
            {
                cmax = Math.Min(cmax, this.exchangeSelectedData["limit_of_day"].ToInt() - history ["count_of_day"].ToInt ());
            }
            if (this.exchangeSelectedData["limit_of_month"].ToInt() > 0)
            {
                cmax = Math.Min(cmax, this.exchangeSelectedData["limit_of_month"].ToInt() - history ["count_of_month"].ToInt ());
            }
            if (this.exchangeSelectedData["limit"].ToInt() > 0)
            {
                cmax = Math.Min(cmax, this.exchangeSelectedData["limit"].ToInt() - history ["count"].ToInt ());
            }
        }
        else
        {
            if (this.exchangeSelectedData["limit_of_day"].ToInt() > 0)
            {
                cmax = this.exchangeSelectedData["limit_of_day"].ToInt();
            }
            if (this.exchangeSelectedData["limit_of_month"].ToInt() > 0)
            {
                cmax = this.exchangeSelectedData["limit_of_month"].ToInt();
            }
            if (this.exchangeSelectedData["limit"].ToInt() > 0)
            {
                cmax = this.exchangeSelectedData["limit"].ToInt();
            }
        }
        // exchangeMax becomes the smaller of the affordable count and cmax; a value of 0 or less
        // disables every count button and ok in SetPopupExchangeButton.
        this.exchangeMax = this.exchangeMax > cmax ? cmax : exchangeMax;

        // The medal text fills the LABEL_RARE_SEAL template with the current medal count as its
        // value parameter.
        popupParts.SetTextFit("text_rareSealNum", m_uitext["LABEL_RARE_SEAL"].Trans(new Hashtable(){{"value",User.Data["rare_medal"].ToString()}}));
        this.popupParts.SetTextFit("text_exchangeItem", exchangeSelectedData["name"].ToString());
        this.popupParts.SetTextFit("text_exchangeNum", this.exchangeCount);

		this.popupParts.SetTexture("currencyImg", entity.GetThumbnailPath (ImageSize.Small));
        this.SetPopupExchangeButton();

        // 承諾するボタンにハンドラを設定
        popupParts.setHandler("okBT", (string name, PopupParts popup) =>
        {
            // OK rechecks the medals for the chosen count, then opens the confirm popup; the
            // request itself is sent from e_exchangeBT.
            Singleton<PopupManager>.instance.hide(popup);
			if(User.Data["rare_medal"].ToInt() <= 0 || User.Data["rare_medal"].ToInt() < exchangeSelectedData["consume"].ToInt() * exchangeCount){
				Singleton<PopupManager>.instance.showErrorPopup(m_uitext["MESSAGE_NOT_EXCHANGE_SEAL"].ToString());
				return;
			}

			this.ShowPopupExchageConfirm();
		});
    }

    // 交換確認ポップアップの表示
    public void ShowPopupExchageConfirm()
    {
        // ポップアップを開く
		popupParts = Singleton<PopupManager>.instance.show("Popup.ShopPopUp_exchangeConfirm", this.gameObject);

		// popupParts now refers to the confirm popup. The result shows the medals left after the
		// exchange, e.g. 25 minus 2 times 4 gives 17.
		this.popupParts.SetTextFit("text_exchangeNum", this.exchangeCount);
		this.popupParts.SetTextFit("text_rareSealResultNum", User.Data["rare_medal"].ToInt() - exchangeCount * exchangeSelectedData["consume"].ToInt());
        this.popupParts.SetText("text_confirmItem_need", exchangeSelectedData["name"].ToString());

		IEntityModel entity = MEntity.Get (this.exchangeSelectedData ["entity_type"].ToInt (), this.exchangeSelectedData ["entity_id"].ToInt ());
		this.popupParts.SetTexture("currencyImg", entity.GetThumbnailPath (ImageSize.Small));
	}

    // アイテムを交換する
    public void exchange()
    {
        // Sends the chosen item id and count; on success ExchangeResponse rebuilds the rows from
        // the returned history.
        HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/shop/use_raremedal/");
        request.SetData("item_id", this.exchangeSelectedData["id"].ToInt());
        request.SetData("quantity", this.exchangeCount);
        request.Send((HTTP.ResponseMessage response) => {
            this.ExchangeResponse(response);
        }, (HTTP.ResponseMessage res) => {
            this.ExchangeErrorResponse(res);
        });
    }

    public void ExchangeResponse(HTTP.ResponseMessage response)
    {
        // Replaces the history with the response's copy so each row's counts reflect the exchange;
        // rareMedalList is reused as startTo loaded it.
        rareMedalHistory = response.data["rare_medal_historys"];

        ScrollParts.setScroll<JSON.JsonParse>(exchangeScrollObject, rareMedalList.ToList(),
            (JSON.JsonParse item, UIParts parts) => {
                ShopExchangeItem lwfparts = parts.gameObject.GetComponent<ShopExchangeItem>();
                if (lwfparts == null) return;

                lwfparts.setItem(item, rareMedalHistory[item["id"].ToString()]);
            });
    }
    public void ExchangeErrorResponse(HTTP.ResponseMessage response)
    {

    }
    // 交換個数増加ボタン
    void e_plusBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
            // Stops at exchangeMax; with a max of 1, the count can only go from 0 to 1.
            if (this.exchangeCount + 1 > this.exchangeMax) { return; }
            Singleton<LWFManager>.instance.SetPushedButton();
            this.SetText("text_exchangeNum", (++this.exchangeCount).ToString());
			this.SetPopupExchangeButton();
		}
	}

    // 交換の個数減少ボタン
    void e_minusBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
            // Keeps the count from going below 0.
            if (this.exchangeCount <= 0) { return; }
            Singleton<LWFManager>.instance.SetPushedButton();
            this.SetText("text_exchangeNum", (--this.exchangeCount).ToString());
			this.SetPopupExchangeButton();
		}
	}

    // 交換の個数最大
    void e_allBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
			Singleton<LWFManager>.instance.SetPushedButton ();
			// Jumps straight to the exchangeMax computed when the popup opened.
			this.exchangeCount = this.exchangeMax;
			this.SetText ("text_exchangeNum", this.exchangeCount.ToString ());
			this.SetPopupExchangeButton ();
		}
	}

    // 商取法開く
    void e_businessTradeBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
			Singleton<LWFManager>.instance.SetPushedButton ();
            // Opens the commercial transactions page in the external browser.
            Application.OpenURL("http://shop.example/app/sp/law/");
		}
	}

    // 決済手段の外部ブラウザ開く
    void e_kessaiBT(UIEvent ev)
    {
        if (ev.singleTapEventp () || ev.longPressEventp ()) {
			Singleton<LWFManager>.instance.SetPushedButton ();
            // Opens the payment methods page in the external browser.
            Application.OpenURL("http://shop.example/app/sp/settlement/");
		}
	}

	// 交換のボタンの無効化、活性化
	private void SetPopupExchangeButton()
	{
		IEntityModel entity = MEntity.Get (this.exchangeSelectedData ["entity_type"].ToInt (), this.exchangeSelectedData ["entity_id"].ToInt ());

		// Branches run from most to least restrictive. No exchangeable count disables everything;
		// at the max, plus and all are disabled; at 0, minus and ok are disabled; otherwise all
		// four are enabled.
		if( this.exchangeMax <= 0 ) {
			this.popupParts.lwfParts.SetEnableButtonMC("minusMC", false);
			this.popupParts.lwfParts.SetEnableButtonMC("plusMC", false);
			this.popupParts.lwfParts.SetEnableButtonMC("allMC", false);
			this.popupParts.lwfParts.SetEnableButtonMC("okMC", false);

        }
        else if (this.exchangeCount >= this.exchangeMax)
        {
            this.popupParts.lwfParts.SetEnableButtonMC("plusMC", false);
            this.popupParts.lwfParts.SetEnableButtonMC("allMC", false);
			this.popupParts.lwfParts.SetEnableButtonMC("minusMC", true, 1);
			this.popupParts.lwfParts.SetEnableButtonMC("okMC", true, 1);
		}
        else if (this.exchangeCount <= 0)
        {
            this.popupParts.lwfParts.SetEnableButtonMC("minusMC", false);
			this.popupParts.lwfParts.SetEnableButtonMC("plusMC", true, 1);
			this.popupParts.lwfParts.SetEnableButtonMC("allMC", true, 1);
			this.popupParts.lwfParts.SetEnableButtonMC("okMC", false);
		}
        else
        {
			this.popupParts.lwfParts.SetEnableButtonMC("minusMC", true, 1);
			this.popupParts.lwfParts.SetEnableButtonMC("plusMC", true, 1);
			this.popupParts.lwfParts.SetEnableButtonMC("allMC", true, 1);
			this.popupParts.lwfParts.SetEnableButtonMC("okMC", true, 1);
		}

		//回復状態チェック
		if (entity is MHealing && !((MHealing)entity).isExchange()) {
			// Runs after the count branches, so a healing item that cannot be exchanged overrides
			// them; minus keeps whatever state the branches gave it.
			this.popupParts.lwfParts.SetEnableButtonMC ("plusMC", false);
			this.popupParts.lwfParts.SetEnableButtonMC ("allMC", false);
			this.popupParts.lwfParts.SetEnableButtonMC ("okMC", false);
		}
	}

    // アプリ内課金を実行する
	private void exexutePayment()
    {
		// アプリ内課金に同意済みか
		SerializableDictionary<string, string> userData = GlobalObject.Config.userData;
		// Agreement counts as given once the shop_agree key exists, whatever its value.
		bool isAgreement = false;
		if (userData.ContainsKey ("shop_agree")) {
			isAgreement = true;
		}

		// アプリ内課金の同意確認へ　２回目以降は行わない
		if (!isAgreement && this.m_product.PriceInt >= 3000) {
			// Only products priced at 3000 or more ask for agreement first. A 2400 product is
			// bought at once, while a 3000 product with no saved agreement shows the popup and
			// waits for e_agreementBT.
			List<string> productsCategory = new List<string> ();

			JSON.JsonParse json_ministry = MasterData.GetAll("shop.agreement_message");
			// The scroll holds a single entry: the agreement text from master data.
			productsCategory.Add (json_ministry["MESSAGE"]["text"].ToString());

			// チュートリアルでのポップアップ表示と同一のポップアップを用いる
			Singleton<PopupManager>.instance.show("Popup.StartStartPopUp_LFirst_shop");

			this.popupAgreeLwf.SetText ("text_popUpTitle", String.Empty);

			ScrollParts cb = ScrollParts.setScroll<string>(
				"ScrollAreaFirst_shop",
				productsCategory,
				(string item, UIParts uiParts) => {
					TextParts tp = uiParts as TextParts;
					tp.setText(item, 24, new Rect(-435, 0, 865, 0));
				});
			// Resizes the scroll to fit the text just added.
			cb.resetScrollSize ();
		} else {
			// Purchases immediately when agreement is saved or the price is under the threshold.
			Singleton<PaymentManager>.instance.purchaseProduct(this.m_product.ProductId);
		}
    }

    // !! UIReceiver系 ============================================
    // リセット
    public void UIReceiverReset()
    {
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }
}

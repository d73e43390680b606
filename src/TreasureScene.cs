/*
 * Runs a screen where the player spends battle points to exchange for treasures, which are grouped
 * into series, and claims rewards when a series is complete. Init finds the list scroll area, the
 * points header and the detail panel, and records where each one starts; startTo and backTo then
 * fill the list by turning each series in the server data into a TreasureSeries joined with master
 * data. Tapping a list entry slides the list and header away, then fills the detail panel for that
 * series and slides it in; the return button runs the reverse. Exchanging goes from a confirmation
 * popup to a quantity picker, whose count is shared by the plus, minus, all and keyboard handlers,
 * then posts the exchange and reloads the list. Every slide offset is measured from the recorded
 * starting positions.
 */
using UnityEngine;
using System.Collections.Generic;
using JSON;
using HTTP;

public class TreasureScene : SceneBase,UIReceiver
{

	private GameObject detailObject;
	private GameObject scrollObject;
	private GameObject headerObject;
	/// <summary>
	/// Latest list response. Its battle_point feeds the popups and the exchange limit, so it must
	/// be replaced whenever the list is fetched again.
	/// </summary>
	private JsonParse treasureList;
	/// <summary>
	/// Response of the most recent exchange post; the result popup's OK callback reads reward_count
	/// from it.
	/// </summary>
	private JsonParse treasureExchange;
	/// <summary>
	/// Written only in checkComplete, from the exchange response.
	/// </summary>
	public int pt;
	/// <summary>
	/// Rebuilt from scratch by SetTreasureData. Its order is the order the scroll list is built in,
	/// so a scroll item's index selects its series.
	/// </summary>
	public List<TreasureSeries> series;
	/// <summary>
	/// Index into series chosen by e_itemBT; the detail panel, popups and requests all read the
	/// series at this index.
	/// </summary>
	private int selectedSeriesPosition;
	/// <summary>
	/// Treasure slot from 0 to 5, set by the six item handlers before an exchange popup opens.
	/// </summary>
	private int selectedTreasurePosition;
	/// <summary>
	/// Starts as a no-op, so e_okBT does nothing before an exchange; showPopupExchange3 replaces
	/// it.
	/// </summary>
	System.Action okCallback = () => {};
	/// <summary>
	/// The exchange popup currently shown; hide calls and button-state updates act on it.
	/// </summary>
	private PopupParts popupParts;
	/// <summary>
	/// Number of exchanges the current battle points can pay for, e.g. 250 points at 100 per
	/// exchange gives 2.
	/// </summary>
	private int exchangeLimit;
	/// <summary>
	/// Quantity chosen in the picker; the handlers keep it between 0 and exchangeLimit.
	/// </summary>
	int exchangeCount = 1;
	/// <summary>
	/// Lets the return button act only while the detail panel is shown.
	/// </summary>
	private bool isDetailActive = false;
	GetText textDict;
	GetText _unitDict;
	public GameObject goGuildBT;

	/// <summary>
	/// Empty; nothing is reset for this receiver.
	/// </summary>
	public void UIReceiverReset()
	{}

	public GameObject getDelegateUIReceiver()
	{
		// No delegate receiver is provided.
		return null;
	}

	public override void Init ()
	{

		base.Init();

		// The panels are found by name, and each must be passed to registerPosition before
		// getPosition is used on it, because getPosition reads the dictionary directly and throws
		// for an unknown object.
		detailObject = GameObject.Find("detail");
		scrollObject = GameObject.Find("ScrollArea");
		headerObject = GameObject.Find("LWFParts.treasuretournamentPt");
		textDict = new GetText("ui_treasure");
		// Sends the side return button to e_side_returnBT instead of leaving the scene at once.
		returnButtonCallback = e_side_returnBT;
		
		registerPosition( detailObject );
		registerPosition( scrollObject );
		registerPosition( headerObject );
		_unitDict = new GetText("label_unit");
	}

	public override void startTo (object[] args)
	{
		// Set up in this order, stopITween runs last, so any slide left over from an earlier visit
		// is cancelled and each panel snaps back to its recorded position.
		resetRecivers(gameObject);
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		
		//背景セット
		sceneManager.setBackground("Images/Background/back_campus",SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();

		// The scene data serves as the first list response, so no request is sent on entry;
		// GetSendAPI names the same list endpoint.
		treasureList = sceneData;
		treasureListDownload();
		
		stopITween();
	}

	public static RequestMessage GetSendAPI(object[] args)
	{
		// Builds the same list request that LoadTreasureList sends.
		return RequestManager.API.get("/api/treasure/list/");
	}

	public void treasureListDownload()
	{
		// No network call here: this rebuilds the list from the stored treasureList and returns
		// the panels to list view.
		MUser user = new MUser();
		// The guild button shows only when the user's is_guild_join flag is true.
		goGuildBT.SetActive(user.Data["is_guild_join"].ToBoolean());
		detailObject.SetActive(false);
		scrollObject.SetActive(true);
		headerObject.SetActive(true);

		//おたからデータをセットする
		SetTreasureData(treasureList["series_list"]);
		
		SetText("text_tournamentPt",treasureList["battle_point"].ToInt());
		
		// Each scroll entry receives its TreasureSeries; an entry without a TreasureList component
		// is left unfilled.
		ScrollParts.setScroll<TreasureSeries>("ScrollArea", series, (param, parts) =>
		{

			TreasureList targetScript = parts.gameObject.GetComponent<TreasureList>();
			if( targetScript == null )
			{
				return;
			}

			targetScript.setItem(param);

		});
	}


	public override void backTo (object[] args)
	{
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		
		//背景セット
		sceneManager.setBackground("Images/Background/back_campus",SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();

		// Draws from the stored treasureList, which LoadTreasureList may have made newer than the
		// scene data.
		treasureListDownload();
	}

	void OnDisable()
	{
		// Tweens are stopped and positions reset only when the base flag is_enable_destroy is set.
		if( is_enable_destroy )
		{
			stopITween();
		}
	}
			
	public void SetTreasureData( JsonParse treasure )
	{
		// For each server series, joins server counts with the master name and cost, fills the
		// treasure slots, gathers that series' completion rewards from the master table, sorts
		// them and numbers the looping ones.
		JsonParse[] list = treasure.ToArray();

		this.series = new List<TreasureSeries>();

		foreach( JsonParse item in list )
		{
			JsonParse treasureseries = MasterData.Get("treasure.treasureseries", item["series_id"].ToInt());
			// Argument order: series id, master name, master consume_point, then the server's
			// exchange_point, complete_count, lost_to_time and completed_count.
			TreasureSeries series = new TreasureSeries( item["series_id"].ToInt(), treasureseries["name"].ToString(), treasureseries["consume_point"].ToInt(), item["exchange_point"].ToInt(), item["complete_count"].ToInt(), item["lost_to_time"].ToInt(), item["completed_count"].ToInt() );

			// Six fixed slots, matching the six item buttons and the six-step loop in setDetail;
			// they are filled in the server's order.
			TreasureData[] treasurs = new TreasureData[6];
			JsonParse[] treasur_list = item["treasure_list"].ToArray();
			for(int i=0; i<treasur_list.Length; i++)
			{
				JsonParse item2 = treasur_list[i];
				JsonParse treasur = MasterData.Get("treasure.treasure", item2["treasure_id"].ToInt());
				treasurs[i] = new TreasureData( item2["treasure_id"].ToInt(), treasur["name"].ToString(), item2["quantity"].ToInt() );
			}
			series.items = treasurs;

			List<TreasureCompleateReward> rewards = new List<TreasureCompleateReward>();
			// The whole completereward master table is scanned for every series, keeping only rows
			// whose series_id matches.
			List<KeyValuePair<string, JsonParse>> d = new List<KeyValuePair<string, JsonParse>>(MasterData.GetAll("treasure.completereward").Items);

			foreach( KeyValuePair<string, JsonParse> item3 in d )
			{
				if( item3.Value["series_id"].ToInt() == item["series_id"].ToInt() )
				{
					IEntityModel entity_model = MEntity.Get(item3.Value["entity_type"].ToInt(),item3.Value["entity_id"].ToInt());
					TreasureCompleateReward rewardsReturn = new TreasureCompleateReward(item3.Value["series_id"].ToInt(), entity_model.GetNameWithQuantityInnerText(item3.Value["quantity"].ToInt()), item3.Value["complete_count"].ToInt(), item3.Value["quantity"].ToInt(), entity_model.GetThumbnailPath(ImageSize.Small), item3.Value["loop_flag"].ToBoolean());
					rewards.Add( rewardsReturn );
				}
			}

			rewards.Sort(
				(TreasureCompleateReward a, TreasureCompleateReward b) => {
					// Ascending by complete count: counts 5, 1, 3 become 1, 3, 5.
					return a.completeCount - b.completeCount;
				}
			);

			// Loop
			int loop_count = 0;
			int loop_complete_count_start = 0;

			foreach( TreasureCompleateReward reward in rewards )
			{
				if( reward.loopFlag )
				{
					if( loop_count == 0 )
					{
						loop_complete_count_start = reward.completeCount;
					}
					loop_count++;
					reward.loopCompleteCount = loop_count;
					reward.loopCompleteCountStart = loop_complete_count_start;
				}
			}

			series.compleateReward = rewards;

			List<TreasureReward> rewards1 = new List<TreasureReward>();
			// The upcoming completion reward list; setDetail shows its first entry.
			JsonParse[] reward_list = item["next_complete_reward"]["reward_list"].ToArray();
			foreach( JsonParse item3 in reward_list )
			{
				IEntityModel entity_model = MEntity.Get(item3["entity_type"].ToInt(), item3["entity_id"].ToInt());
				rewards1.Add(new TreasureReward(entity_model.GetThumbnailPath(ImageSize.Small), item3["quantity"].ToInt(), entity_model.GetNameWithQuantityInnerText(item3["quantity"].ToInt()), item3["description"].ToString(), item3["id"].ToInt()));
			}
			series.reward = rewards1;

			this.series.Add(series);
		}
	}

	public void e_itemBT(UIEvent ev)
	{
		// The button sound plays before the tap check, so any event on the item plays it.
		Singleton<LWFManager>.instance.SetPushedButton();
		string name = ev.parts.gameObject.name;
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}

		// Treasure ScrollArea のIndex 切り出し
		string[] splitStr = ev.parts.name.Split( new char[]{'.'} );
		int index = int.Parse(splitStr[splitStr.Length -1]);

		selectedSeriesPosition = index;

		SceneManager manager = Singleton<SceneManager>.instance;
		// Set true while the detail panel is open and set back to false in
		// e_side_returnTweenComplete.
		manager.getGlobalMenuParts().SetSceneBackReturn(true);

		// The list slides 900 left and the header 150 up. Only the list's slide names a completion
		// method, so the detail panel is built after that slide ends.
		moveTo( scrollObject, getPosition( scrollObject, -900, 0 ), true, "e_itemTweenComplete" );
		moveTo( headerObject, getPosition( headerObject, 0, 150 ), true );
	}

	void e_itemTweenComplete()
	{
		// Hides the list and header, fills the detail, then puts the detail panel 900 to the left
		// and slides it to its recorded position.
		scrollObject.SetActive( false );
		headerObject.SetActive( false );
		isDetailActive = true;

		setDetail();

		detailObject.SetActive(true);
		transformTo( detailObject, getPosition( detailObject, -900, 0 ) );
		moveTo( detailObject, getPosition( detailObject, 0, 0 ), true);
	}

	private void setDetail()
	{
		TreasureSeries series = this.series[selectedSeriesPosition];

		int num = 0;
		// Counts slots with a positive quantity. Holding 4 kinds leaves 6 - 4 = 2 shown as
		// remaining and the exchange button deactivated; holding all 6 leaves 0 and puts the
		// button on frame 1.
		for( int i=0; i<6; i++ )
		{
			MTreasure treasure = new MTreasure(series.items[i].id);
			SetTexture("0_detail_itemImg_"+(i+1),treasure.GetThumbnailPath(ImageSize.Small));
			SetTextFit("text_item2_"+(i+1)+"Num",series.items[i].num + _unitDict["UNIT_ITEM"].ToString());
			if( series.items[i].num > 0 )
			{
				num ++;
			}
		}
		num = 6 - num;
		if( num < 0 )
			num = 0;

		SetText("text_nokori", textDict["LABEL_UNTIL_COMPLETE"].Trans(new System.Collections.Hashtable(){{"value",num}}));
		SetText ("text_itemName2", series.name);
		SetText ("text_compNum", series.completeCount);
		SetText ("text_exchangePt", series.pt);

		// The next reward is drawn only when the list has one; if it is empty, the previous image
		// and name stay.
		if( series.reward.Count > 0 )
		{
			SetTexture("0_nextRewardImg",series.reward[0].image_path);
			SetText ("text_nextRewardName", series.reward[0].name);
		}

		LWF.Movie exchangeMC = MC("exchangeBtnMc");
		if( num == 0 )
		{
			exchangeMC.GotoAndStop( 1 );
		}
		else
		{
			exchangeMC.GotoAndStop("deactivate");
		}
	}

	private void e_side_returnBT( UIEvent ev )
	{
		Singleton<LWFManager>.instance.SetCanceledButton();
		// The slide back runs only while the detail is shown, and its end calls
		// e_side_returnTweenComplete.
		if( isDetailActive == true )
		{
			moveTo( detailObject, getPosition( detailObject, -900, 0 ), true, "e_side_returnTweenComplete" );
		}
	}

	void e_side_returnTweenComplete()
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		// This must come first, because it reactivates the list and header, and transformTo moves
		// only active objects; after that they are snapped to their offsets and slid home.
		treasureListDownload();
		isDetailActive = false;
		SceneManager manager = Singleton<SceneManager>.instance;
		manager.getGlobalMenuParts().SetSceneBackReturn(false);
		transformTo( scrollObject, getPosition( scrollObject, -900, 0 ) );
		transformTo( headerObject, getPosition( headerObject, 0, 150 ) );

		moveTo( scrollObject, getPosition( scrollObject, 0, 0 ) );
		moveTo( headerObject, getPosition( headerObject, 0, 0 ) );

	}

	public void e_rewardListBT( UIEvent ev )
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<PopupManager>.instance.show("Popup.rewardListPopup",gameObject);

		// The rows show the sorted completion rewards. compCount is captured so each row can
		// compare itself against the series' current completion count.
		List<TreasureCompleateReward> rewards = series[selectedSeriesPosition].compleateReward;

		int compCount = series[selectedSeriesPosition].completeCount;

		ScrollParts.setScroll<TreasureCompleateReward>("PopupScrollArea", rewards , (reward, parts) =>
		                                               {
			
			TreasureRewardList targetScript = parts.gameObject.GetComponent<TreasureRewardList>();
			if( targetScript == null )
			{
				return;
			}
			
			targetScript.setItem(reward, compCount);
			
		});
	}

	private void e_completeBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		// A select-style confirmation. Confirming hides it, posts the completion for the selected
		// series id, shows the rewards from the response, and calls LoadTreasureList once that
		// reward popup is closed.
		Singleton<PopupManager>.instance.showPopup(textDict["MESSAGE_COMOLETE"].ToString(),Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT,string.Empty,
				
				//.infoを出したときのコールバック
				(name,popup) =>
				{
					//ポップアップを隠す
					popup.hide();

					HTTP.RequestMessage mes = RequestManager.API.post("/api/treasure/complete/");
					mes.SetData("series_id", series[selectedSeriesPosition].id);
					mes.Send
					(
						(response) =>
						{
							Singleton<PopupManager>.instance.showGetRewardPopup(response.data["reward_list"]
						                                                        , textDict["MESSAGE_COMOLETE_REWARD_TITLE"].ToString(),
							//閉じたときのコールバック
							(reward_popup_name,reward_popup)=>
							{
								//ポップアップを隠す
								reward_popup.hide();
								LoadTreasureList();
							});
						}
					);

				}
			,null);
	}

	//詳細（アイテムボタン) タップ
	public void e_otoshimono1BT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		// The six slot handlers differ only in the slot index from 0 to 5 that they store before
		// opening the confirmation popup.
		selectedTreasurePosition = 0;
		showExchangePopup2();
	}

	public void e_otoshimono2BT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		selectedTreasurePosition = 1;
		showExchangePopup2();
	}
	public void e_otoshimono3BT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		selectedTreasurePosition = 2;
		showExchangePopup2();
	}
	public void e_otoshimono4BT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		selectedTreasurePosition = 3;
		showExchangePopup2();
	}
	public void e_otoshimono5BT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		selectedTreasurePosition = 4;
		showExchangePopup2();
	}
	public void e_otoshimono6BT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		selectedTreasurePosition = 5;
		showExchangePopup2();
	}

	public void showExchangePopup2()
	{
		// First exchange step: shows the treasure thumbnail, the point cost per exchange and the
		// player's points from treasureList, through the scene's own SetText rather than the
		// popup's parts.
		popupParts = Singleton<PopupManager>.instance.show("Popup.exchangePopup2",gameObject);
		MTreasure treasure = new MTreasure(series[selectedSeriesPosition].items[selectedTreasurePosition].id);
		SetTexture("0_itemImg",treasure.GetThumbnailPath(ImageSize.Small));

		SetText("text_nowBtNum", textDict["LABEL_EXCHANGE_NEED_BP"].Trans(new System.Collections.Hashtable(){{"value",series[selectedSeriesPosition].pt.ToString()}}));
		SetText("text_costBtNum2", textDict["LABEL_EXCHANGE_HAVING_BP"].Trans(new System.Collections.Hashtable(){{"value",treasureList["battle_point"].ToString()}}));
	}

	public void e_exchangeBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		// Closes the confirmation and opens the quantity picker.
		Singleton<PopupManager>.instance.hide(popupParts);
		showExchangePopup1();
	}

	public void e_returnConfirmBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		// Closes the confirmation without exchanging.
		Singleton<PopupManager>.instance.hide(popupParts);
	}


	public void showExchangePopup1()
	{
		popupParts = Singleton<PopupManager>.instance.show("Popup.exchangePopup1",gameObject);

		exchangeCount = 1;
		// Integer division: 350 points at 100 each gives a limit of 3. With 50 points the limit is
		// 0, the count is lowered to 0, and SetPopupStructureButton then deactivates every button.
		exchangeLimit = treasureList["battle_point"].ToInt() / series[selectedSeriesPosition].pt;

		if( exchangeCount > exchangeLimit )
		{
			exchangeCount = exchangeLimit;
		}

		MTreasure treasure = new MTreasure(series[selectedSeriesPosition].items[selectedTreasurePosition].id);
		popupParts.lwfParts.SetTexture("0_itemImg",treasure.GetThumbnailPath(ImageSize.Small));
		popupParts.lwfParts.SetText("text_itemNum", textDict["LABEL_EXCHANGE_HAVING_TREASURE"].Trans(new System.Collections.Hashtable(){{"value",series[selectedSeriesPosition].items[selectedTreasurePosition].num.ToString()}}));
		popupParts.lwfParts.SetText("text_costBtNum1", textDict["LABEL_NEED_EXCHANGE_BP"].Trans(new System.Collections.Hashtable(){{"value",series[selectedSeriesPosition].pt.ToString()}}));
		popupParts.lwfParts.SetText("text_point", exchangeCount);

		SetPopupStructureButton();

		popupParts.setHandler("okBT",
							(name, popup) =>
							{
								Singleton<PopupManager>.instance.hide(popup);
								
								// Checked again at OK time against treasureList's points: 3
								// exchanges at 100 against 250 points shows the error popup and
								// sends nothing.
								if( exchangeCount <= 0 || treasureList["battle_point"].ToInt() < series[selectedSeriesPosition].pt * exchangeCount )
								{
									Singleton<PopupManager>.instance.showErrorPopup(textDict["MESSAGE_NOT_EXCHANGE_TREASURE"].ToString());
									return;
								}
								
								//サーバに交換リクエスト送信する
								HTTP.RequestMessage mes = RequestManager.API.post("/api/treasure/exchange/");
								mes.SetData("treasure_id",series[selectedSeriesPosition].items[selectedTreasurePosition].id);
								mes.SetData("quantity", exchangeCount);
								mes.Send((response) =>
									{
										// The response is stored before the result popup opens,
										// because that popup's callback reads it.
										treasureExchange = response.data;
										showPopupExchange3();
									});
							});
	}
	
	public void e_minusBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		// Stops at 0; the count is lowered before it is shown.
		if( exchangeCount <= 0)
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		SetText("text_point",(--exchangeCount).ToString());
		
		SetPopupStructureButton();
	
	}

	public void e_plusBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		// Refuses any step above exchangeLimit.
		if( exchangeCount + 1 > exchangeLimit)
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		SetText("text_point",(++exchangeCount).ToString());

		SetPopupStructureButton();
	}

	public void e_allBT(UIEvent ev)
	{
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();

		// Jumps straight to the highest affordable count.
		exchangeCount = exchangeLimit;
		SetText("text_point",exchangeCount.ToString());

		SetPopupStructureButton();
	}

	private void e_editTextBT( UIEvent ev )
	{
		// Does nothing when no exchange is affordable.
		if( exchangeLimit==0 )
		{
			return;
		}
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();

		Singleton<KeyboardManager>.instance.OpenKeyboard( (type, text) => {
			if( type == KeyboardManager.INPUT_OK )
			{
				int n = 0;
				try
				{
					// On OK, text that fails to parse keeps the old count, and parsed values are
					// held between 0 and the limit: "9999" with a limit of 3 gives 3, and "-2"
					// gives 0.
					n = int.Parse(text);
				}
				catch( System.Exception )
				{
					n = exchangeCount;
				}
				if( n > exchangeLimit )
				{
					n = exchangeLimit;
				}
				else if( n < 0 )
				{
					n = 0;
				}
				this.exchangeCount = n;
				SetText("text_point",exchangeCount.ToString());

				SetPopupStructureButton();
			}
			else if( type == KeyboardManager.INPUT_CANCEL )
			{
				// Cancel shows the stored count again; any other event type shows the raw text as
				// it is typed.
				SetText("text_point",exchangeCount.ToString());
			}
			else
			{
				SetText("text_point",text);
			}
		}, exchangeCount.ToString(), TouchScreenKeyboardType.NumberPad);
		// Input is capped at 4 characters.
		Singleton<KeyboardManager>.instance.SetLimit(4);
	}
			
	private void SetPopupStructureButton()
	{
		// The checks run in order. A limit of 0 turns everything off; a count at the limit turns
		// off plus and all; a count of 0 turns off minus and OK. With a limit of 3, a count of 3
		// leaves minus and OK on, and a count of 0 leaves plus and all on.
		if( exchangeLimit <= 0 )
		{
			popupParts.lwfParts.SetEnableButtonMC("minusBtnMc",false,"deactivate");
			popupParts.lwfParts.SetEnableButtonMC("plusBtnMc",false,"deactivate");
			popupParts.lwfParts.SetEnableButtonMC("allBtnMc",false,"deactivate");
			popupParts.lwfParts.SetEnableButtonMC("okMC",false,"deactivate");
		}
		else if( exchangeCount >= exchangeLimit )
		{
			popupParts.lwfParts.SetEnableButtonMC("plusBtnMc",false,"deactivate");
			popupParts.lwfParts.SetEnableButtonMC("allBtnMc",false,"deactivate");
			popupParts.lwfParts.SetEnableButtonMC("minusBtnMc",true,1);
			popupParts.lwfParts.SetEnableButtonMC("okMC",true,1);
		}
		else if( exchangeCount <= 0 )
		{
			popupParts.lwfParts.SetEnableButtonMC("minusBtnMc",false,"deactivate");
			popupParts.lwfParts.SetEnableButtonMC("plusBtnMc",true,1);
			popupParts.lwfParts.SetEnableButtonMC("allBtnMc",true,1);
			popupParts.lwfParts.SetEnableButtonMC("okMC",false,"deactivate");
		}
		else
		{
			popupParts.lwfParts.SetEnableButtonMC("minusBtnMc",true,1);
			popupParts.lwfParts.SetEnableButtonMC("plusBtnMc",true,1);
			popupParts.lwfParts.SetEnableButtonMC("allBtnMc",true,1);
			popupParts.lwfParts.SetEnableButtonMC("okMC",true,1);
		}
	}

	private void e_okBT(UIEvent ev)
	{
		if( ev.singleTapEventp() || ev.longPressEventp() )
		{
			// Runs whatever okCallback currently holds.
			if( okCallback != null )
			{
				okCallback();
			}
		}
	}

	private void showPopupExchange3()
	{
		PopupParts popup = Singleton<PopupManager>.instance.show("Popup.exchangePopup3",gameObject);
		// Cost is count times the per-exchange points, so 2 × 100 gives 200, and the item text
		// reads "name × 2".
		string message = textDict["MESSAGE_EXCHANGE"].Trans(new System.Collections.Hashtable(){{"point",exchangeCount * series[selectedSeriesPosition].pt},{"value",series[selectedSeriesPosition].items[selectedTreasurePosition].name + " × " + exchangeCount}});
		SetText("text_exchangeMessage",message);
		// The result popup's OK button runs this, through e_okBT. It closes the popup, stores the
		// reward count and then reloads the list and detail.
		okCallback = () => {
			Singleton<PopupManager>.instance.hide(popup);
			rewardCount = treasureExchange["reward_count"].ToInt();
			LoadTreasureList();
		};
	}

	public void LoadTreasureList()
	{
		// treasureList is replaced before the series are rebuilt, so later limits use the new
		// points; the detail is then redrawn for the same selectedSeriesPosition.
		HTTP.RequestMessage mes = RequestManager.API.get("/api/treasure/list/");
		mes.Send
		(
			(response) =>
			{
				treasureList = response.data;
				SetTreasureData(response.data["series_list"]);
				SetText("text_tournamentPt",response.data["battle_point"].ToInt());
				setDetail();
			}
		);
	}


	/// <summary>
	/// Set from the exchange response's reward_count and counted down by checkComplete.
	/// </summary>
	int rewardCount;
	private bool checkComplete()
	{
		// Post-decrement: a starting value of 2 returns true, true, then false. The false call
		// copies the exchange response's time, points, quantities and complete count into the
		// selected series.
		if( (rewardCount--) <= 0 )
		{//全部終わったよ
			series[selectedSeriesPosition].time = treasureExchange["time_to_lost"].ToInt();
			pt = treasureExchange["battle_point"].ToInt();
			for( int i=0; i<series[selectedSeriesPosition].items.Length; i++ )
			{
				JsonParse[] tr = treasureExchange["treasure_list"].ToArray();
				series[selectedSeriesPosition].items[i].num = tr[i]["quantity"].ToInt();
			}

			series[selectedSeriesPosition].status = treasureExchange["complete_count"].ToInt();

			return false;
		}

		int rewardIndex = -1;
		// Moves status up to the first reward number above it; if there is none, falls back to a
		// reward numbered 0, then draws that reward.
		for( int i=0; i<series[selectedSeriesPosition].reward.Count; i++ )
		{
			if( series[selectedSeriesPosition].status < series[selectedSeriesPosition].reward[i].number )
			{
				series[selectedSeriesPosition].status = series[selectedSeriesPosition].reward[i].number;
				rewardIndex = i;
				break;
			}
		}
		if( rewardIndex == -1 )
		{
			for( int i=0; i<series[selectedSeriesPosition].reward.Count; i++ )
			{
				if( series[selectedSeriesPosition].reward[i].number == 0 )
				{
					rewardIndex = i;
					break;
				}
			}
		}
		
		SetTexture("itemImg2",series[selectedSeriesPosition].reward[rewardIndex].image_path);
		SetText("text_nextRewardName",series[selectedSeriesPosition].reward[rewardIndex].name + " × " + series[selectedSeriesPosition].reward[rewardIndex].count);
		SetText ("text_nextRewardName", series[selectedSeriesPosition].reward[rewardIndex].text);


		return true;
	}

	// iTweenStop target position
	void transformTo( GameObject go, Vector3 pos )
	{
		// The tween is stopped either way, but only an active object is moved.
		iTween.Stop(go);
		if( go.activeSelf )
		{
			go.transform.position = pos;
		}
	}

	// iTween move target position
	void moveTo( GameObject go, Vector3 pos, bool force = true, string oncomplete = null )
	{
		// A 0.2-second easeOutQuad move. The completion method is named by a string and called on
		// this scene's GameObject. An inactive object jumps straight there when force is set, and
		// no completion method runs.
		if( go.activeSelf )
		{
			if( oncomplete == null )
			{
				iTween.MoveTo( go, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "x", pos.x, "y", pos.y, "z", pos.z, "time", 0.2) );
			}
			else
			{
				iTween.MoveTo( go, iTween.Hash("easetype", iTween.EaseType.easeOutQuad, "x", pos.x, "y", pos.y, "z", pos.z, "time", 0.2, "oncomplete", oncomplete, "oncompletetarget", this.gameObject) );
			}
		}
		else if( force )
		{
			go.transform.position = pos;
		}
	}

	// Get DefaultPosition of target gameObject plus offset value
	Vector3 getPosition( GameObject go, int offsetx = 0, int offsety = 0 )
	{
		// Offsets are measured from the recorded start, so repeated calls do not add up: a start x
		// of 100 with -900 always gives -800.
		Vector3 pos = defaultPositions[ go.GetInstanceID() ];
		pos.x += offsetx;
		pos.y += offsety;
		return pos;
	}

	// Regist DefaultPosition of target gameObject
	void registerPosition( GameObject go )
	{
		// The first recorded position is kept; later calls never overwrite it.
		if( !defaultPositions.ContainsKey( go.GetInstanceID() ) )
		{
			defaultPositions[ go.GetInstanceID() ] = go.transform.position;
		}
	}

	// Reset transform of target gameObject
	void resetPosition( GameObject go )
	{
		// Objects that were never registered are left where they are.
		if( defaultPositions.ContainsKey( go.GetInstanceID() ) )
		{
			go.transform.position = defaultPositions[ go.GetInstanceID() ];
		}
	}

	void stopITween()
	{
		// Stops and resets each of the three panels.
		iTween.Stop(detailObject);
		resetPosition( detailObject );
		iTween.Stop(scrollObject);
		resetPosition( scrollObject );
		iTween.Stop(headerObject);
		resetPosition( headerObject );
	}

	/// <summary>
	/// Keyed by instance id and created by the field initializer, so it exists before Init
	/// registers anything.
	/// </summary>
	private Dictionary<int, Vector3> defaultPositions = new Dictionary<int, Vector3>();



	#region ボタンイベント

	// PvPトップ画面へ
	private void e_goPvpBT( UIEvent ev )
	{
		// Either tap kind switches to the "pvpTop" scene.
		if( ev.singleTapEventp() || ev.longPressEventp() )
		{
			// SE再生
			Singleton<LWFManager>.instance.SetPushedButton();

			// PvPトップ画面に遷移
			SceneManager manager = Singleton<SceneManager>.instance;
			manager.changeScene( "pvpTop" );
		}
	}

	#endregion

	#region ギルドボタンイベント

	// ギルドトップへ
	private void e_goGuildBT( UIEvent ev )
	{
		// Switches to "guildStructure"; the button is shown only when the user's is_guild_join
		// flag is true.
		if( ev.singleTapEventp() || ev.longPressEventp() )
		{
			// SE再生
			Singleton<LWFManager>.instance.SetPushedButton();
			
			// ギルド画面に遷移
			SceneManager manager = Singleton<SceneManager>.instance;
			manager.changeScene( "guildStructure" );
		}
	}

	#endregion


}

/*
 * Shows one guild structure and the treasures that can be delivered to it, then runs a
 * pick-quantity and confirm popup flow to deliver them. SetStructureInfo loads the artifact and
 * treasure lists, fills the panel for the matching artifact, and shows either the filtered
 * treasure scroll or the empty panel. A row's send button sets the quantity and the stock limit
 * and opens the quantity popup. The plus, minus, all and keyboard handlers change the quantity
 * there, and SetPopupStructureButton re-enables buttons to match. okCallback and returnCallback
 * are reassigned by each popup, so the OK and return buttons always run whatever the last popup
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HTTP;
using JSON;
using UnityEngine;

public class GuildStructureInfo : MonoBehaviour, UIReceiver
{       
	public JsonParse structure;       

	private LWFParts lwfParts;

	private GameObject nothingTreasureObject;

	private GameObject structurePossesList;

	private GameObject popup;

	/// <summary>
	/// Starts as a no-op. showPopupStructure and showPopupStructureConfirm replace it, and e_okBT
	/// runs the most recent value.
	/// </summary>
	private System.Action okCallback = () => {};

	private System.Action returnCallback = () => {};

	private GetText textDict;

	public List<JsonParse> treasureList;

	/// <summary>
	/// Replaced with an empty dictionary on every SetStructureInfo response.
	/// </summary>
	public Dictionary<int, JsonParse> checkedList;

	/// <summary>
	/// Set from the matching artifact in SetStructureInfo and sent with the deliver request, so a
	/// structure must have loaded before a delivery is confirmed.
	/// </summary>
	private int artifact_id;

	/// <summary>
	/// The handlers keep this between 0 and treasureMaxQuantity.
	/// </summary>
	private int treasureSendQuantity;

	private int treasureMaxQuantity;

	/// <summary>
	/// The open quantity popup. The plus, minus, all and keyboard handlers and
	/// SetPopupStructureButton write into it, so showPopupStructure must have run first.
	/// </summary>
	private PopupParts parts;

	private GetText _unitDict;

	/// <summary>
	/// Maps artifact_id to the frame label used by structureIconMC; ids outside 1 to 6 have no
	/// entry, and the Dictionary indexer then throws KeyNotFoundException.
	/// </summary>
	public Dictionary<int, string> STRUCTURE_DICT = new Dictionary<int, string>()
	{
		{1, "schoolRoom1"},
		{2, "schoolRoom2"},
		{3, "schoolRoom3"},
		{4, "gymnasium"},
		{5, "artRoom"},
		{6, "scienceRoom"}
	};

	public void Awake()
	{
		// The scene-wide lookups by object name happen only while lwfParts is unset, but _unitDict
		// is rebuilt on every Awake.
		if (lwfParts == null)
		{
			lwfParts = GameObject.Find("LWFParts.guildStructureInfo").GetComponent<LWFParts>();
			nothingTreasureObject = GameObject.Find("LWFParts.guildStructureNothing");
			structurePossesList = GameObject.Find("structurePossesList");
			popup = GameObject.Find("Popup.PopUpGuildStructure");
			textDict = new GetText("ui_guild");
		}

		this._unitDict = new GetText("label_unit");
	}

	/// <summary>
	/// structureType is compared with each artifact_id and also with the end of each treasure_id.
	/// Both panels stay hidden until the response arrives.
	/// </summary>
	public void SetStructureInfo(int structureType, System.Action callback = null)
	{
		this.structurePossesList.SetActive(false);
		this.nothingTreasureObject.SetActive(false);

		var req = RequestManager.API.get("/api/guild/artifact/list");
		req.Send((ResponseMessage response) => {
			var data = response.data;
			var name = string.Empty;
			// The callback runs before any panel is filled.
			if (callback != null)
			{
				callback();
			}

			//施設 配列
			foreach (JsonParse item in data["artifact_list"].ToList())
			{
				
				//施設情報
				if (structureType == item["artifact_id"].ToInt())
				{	

					//施設部分
					artifact_id = item["artifact_id"].ToInt();
					lwfParts.SetText("text_structureName", item["name"].ToString());
					// Kept for the empty-panel message. If no artifact matches, it stays empty.
					name = item["name"].ToString();
					lwfParts.SetText("text_structureEffect", item["description"].ToString());
					lwfParts.SetText("text_level", "Lv:" + item["level"].ToString());
					lwfParts.SetText("text_structurePointLabel", this.textDict["LABEL_CURRENT_STRUCTURE_POINT"].ToString());
					lwfParts.SetText("text_levelRemainderLabel", this.textDict["LABEL_NEXT_LEVEL_STRUCTURE_POINT"].ToString());
					lwfParts.SetText("text_structurePoint", item["experience"].ToString());
					lwfParts.SetText("text_levelRemainder", item["next_experience"].ToString());
					lwfParts.lwfSearchMovieInstance("structureIconMC").GotoAndStop(STRUCTURE_DICT[artifact_id]);
					lwfParts.lwfObject.lwf.ForceExec();
				}
			}

			List<JsonParse> treasureList = data["treasure_list"].ToList();
                     
			checkedList = new Dictionary<int, JsonParse>();
			// Walks backwards so removing an entry does not shift the ones still to be checked.
			// Only treasures whose treasure_id text ends with the type digits stay. For example,
			// with type 3, an id of 103 stays and 104 is removed.
			for (int i = treasureList.Count - 1; i >= 0; i--)
			{
				JsonParse treasure = treasureList[i];
				if (!treasure["treasure_id"].ToString().EndsWith(structureType.ToString()))
				{
					treasureList.Remove(treasure);
				}
			}

			// Exactly one of the two panels ends up active.
			if (treasureList.Count > 0)
			{
				this.structurePossesList.SetActive(true);
				this.nothingTreasureObject.SetActive(false);
				ScrollParts.setScroll<JsonParse>("structurePossesScroll", treasureList, (JsonParse item, UIParts parts) => {
					GuildStructurePossesList guildStructurePossesList = parts.gameObject.GetComponent<GuildStructurePossesList>();
					if (guildStructurePossesList == null)
					{
						return;
					}
					guildStructurePossesList.setItem(item);
				});
			}
			else
			{
				this.structurePossesList.SetActive(false);
				this.nothingTreasureObject.SetActive(true);
				LWFParts nothingObjectLwf = this.nothingTreasureObject.GetComponent<LWFParts>();
				Hashtable data1 = new Hashtable();
				data1.Add("value", name);
				// The color key is built from the type, for example
				// LABEL_STRUCTURE_NON_TREASURE_COLOR_2 for type 2.
				data1.Add("color", this.textDict["LABEL_STRUCTURE_NON_TREASURE_COLOR_" + structureType].ToString());
				nothingObjectLwf.SetText("text_structureInfo", this.textDict["LABEL_STRUCTURE_NON_TREASURE"].Trans(data1));
				nothingObjectLwf.SetText("text_pvpPoint", response.data["battle_point"].ToInt());
			}
		});
	}

	/// <summary>
	/// Hides the popup before running okCallback, so the callback can open the next popup.
	/// </summary>
	private void e_okBT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
			PopupParts parts1 = ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
			PopupManager.instance.hide(parts1);
			if (this.okCallback != null)
			{
				this.okCallback();
			}
		}
	}

	/// <summary>
	/// Same order as e_okBT, but it runs returnCallback.
	/// </summary>
	private void e_returnConfirmBT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
			LWFManager.instance.SetPushedButton();
			PopupParts parts1 = ev.parts.getRootUIParts(typeof(PopupParts)) as PopupParts;
			PopupManager.instance.hide(parts1);
			if (this.returnCallback != null)
			{
				this.returnCallback();
			}
		}
	}

	private void e_exchangeBT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
			LWFManager.instance.SetPushedButton();
			SceneManager.instance.changeScene("treasure", null);
		}
	}

	private void e_sendBT(UIEvent ev)
	{
		if (ev.touchEventp())
		{
			LWFManager.instance.SetPushedButton();
			GuildStructurePossesList possesList = ev.parts.gameObject.GetComponent<GuildStructurePossesList>();
			// Starts at 1, clamped to the stock. With a quantity of 0 it becomes 0, and
			// SetPopupStructureButton then disables every button.
			this.treasureSendQuantity = 1;
			this.treasureMaxQuantity = possesList.treasureData["quantity"].ToInt();
			if (treasureSendQuantity > treasureMaxQuantity)
			{
				treasureSendQuantity = treasureMaxQuantity;
			}
			this.showPopupStructure(
				possesList.treasureData["treasure_id"].ToInt()
			);
		}
	}

	/// <summary>
	/// Opens the quantity popup and stores it in parts. Its OK opens the confirm popup unless the
	/// quantity is 0. When reopened from the confirm popup's return button, it shows the current
	/// quantity and does not reset it.
	/// </summary>
	private void showPopupStructure(int treasure_id)
	{
		this.parts = PopupManager.instance.show("Popup.PopUpGuildStructureSend", this.gameObject);
		MTreasure treasure = new MTreasure(treasure_id);
		this.parts.lwfParts.SetTexture(
			"0_treasureImg",
			treasure.GetImagePath(ImageSize.Small));
		this.parts.lwfParts.SetText("text_itemNum", this.textDict["LABEL_HAVING_NUMBER"].ToString()+ ":" + this.treasureMaxQuantity + this._unitDict["UNIT_ITEM"].ToString());
		this.parts.lwfParts.SetText("text_point", this.treasureSendQuantity);
		this.parts.lwfParts.SetText("text_popUpTitle", this.textDict["LABEL_SEND_STRUCTURE_TITLE"].ToString());
                 
		this.SetPopupStructureButton();
		this.okCallback = () => {
			if (this.treasureSendQuantity == 0)
			{
				return;
			}
			this.showPopupStructureConfirm(treasure);
		};
	}

	private void showPopupStructureConfirm(MTreasure treasure)
	{
		// The OK guard in showPopupStructure already stops 0, so this error popup covers direct
		// calls.
		if (this.treasureSendQuantity == 0)
		{
			PopupManager.instance.showErrorPopup(this.textDict["MESSAGE_STRUCTURE_NOT_NUMBER"].ToString());
			return;
		}
		PopupParts parts = PopupManager.instance.show("Popup.PopUpGuildStructureSendConfirm", this.gameObject);
		parts.lwfParts.SetTexture(
			"0_treasureImg",
			treasure.GetImagePath(ImageSize.Small));
		Hashtable data1 = new Hashtable();
		data1.Add("value", treasure.Name);
		parts.lwfParts.SetText("text_nowBtNum", this.textDict["LABEL_STRUCTURE_CONFIRM"].Trans(data1));
		parts.lwfParts.SetText("text_structurePoint", this.textDict["LABEL_SEND_QUANTITY"].ToString() + ":" + this.treasureSendQuantity + this._unitDict["UNIT_ITEM"].ToString());
		parts.lwfParts.SetText("text_treasureAlert", this.textDict["LABEL_SEND_ALERT"].ToString());

		// OK posts artifact_id, the treasure's pk and the quantity, then reloads the structure
		// using the artifact_id the server returns.
		this.okCallback = () => {
			var req = RequestManager.API.post("/api/guild/artifact/deliver/");
			req.SetData("artifact_id", this.artifact_id);
			req.SetData("treasure_id", treasure.pk);
			req.SetData("quantity", this.treasureSendQuantity);
			req.Send((ResponseMessage response) => {
				this.SetStructureInfo(response.data["guild_artifact"]["artifact_id"].ToInt());
			});
		};
		// Return reopens the quantity popup for the same treasure and keeps the chosen quantity.
		this.returnCallback = () => {
			this.showPopupStructure(
				treasure.pk
			);
		};
	}

	private void e_allBT(UIEvent ev)
	{
		if (ev.touchEventp())
		{
			LWFManager.instance.SetPushedButton();
			// Jumps straight to the stock.
			this.treasureSendQuantity = this.treasureMaxQuantity;
			this.parts.lwfParts.SetText("text_point", this.treasureSendQuantity);
			this.SetPopupStructureButton();
		}
	}

	private void e_plusBT(UIEvent ev)
	{
		if (ev.touchEventp())
		{
			LWFManager.instance.SetPushedButton();
			 
			// At the limit the press is ignored. For example, with a stock of 5 and 5 chosen, the
			// quantity stays 5.
			if (this.treasureSendQuantity + 1 > this.treasureMaxQuantity)
			{
				return;
			}
			this.parts.lwfParts.SetText("text_point", (++this.treasureSendQuantity).ToString());
			this.SetPopupStructureButton();
		}
	}

	private void e_minusBT(UIEvent ev)
	{
		if (ev.touchEventp())
		{
			LWFManager.instance.SetPushedButton();
			
			// Never goes below 0.
			if (this.treasureSendQuantity <= 0)
			{
				return;
			}
			this.parts.lwfParts.SetText("text_point", (--this.treasureSendQuantity).ToString());
			this.SetPopupStructureButton();
		}
	}

	private void e_editTextBT(UIEvent ev)
	{
		if (ev.touchEventp())
		{
			LWFManager.instance.SetPushedButton();

			// On INPUT_OK, text that fails int.Parse keeps the previous quantity, and the result
			// is clamped. With a stock of 12, "40" gives 12 and "-3" gives 0. INPUT_CANCEL redraws
			// the kept quantity. Any other type only echoes the raw text and leaves the quantity
			// unchanged.
			KeyboardManager.instance.OpenKeyboard((int type, string text) => {
				if (type == KeyboardManager.INPUT_OK)
				{
					int value = 0;
					try
					{
						value = int.Parse(text);
					}
					catch (Exception)
					{
						value = this.treasureSendQuantity;
					}
					if (value > this.treasureMaxQuantity)
					{
						value = this.treasureMaxQuantity;
					}
					else if (value < 0)
					{
						value = 0;
					}
					this.treasureSendQuantity = value;
					this.parts.lwfParts.SetText(
						"text_point",
						this.treasureSendQuantity.ToString());
					this.SetPopupStructureButton();
				}
				else if (type == KeyboardManager.INPUT_CANCEL)
				{
					this.parts.lwfParts.SetText(
						"text_point",
						this.treasureSendQuantity.ToString());
				}
				else
				{
					this.parts.lwfParts.SetText("text_point", text);
				}
			}, this.treasureSendQuantity.ToString(), TouchScreenKeyboardType.NumberPad, false);
			KeyboardManager.instance.SetLimit(4);
		}
	}

	/// <summary>
	/// The stock check comes first. With a stock of 3: a quantity of 3 disables plus and all; 0
	/// disables minus and OK; 1 enables all four. A stock of 0 disables all four whatever the
	/// quantity.
	/// </summary>
	private void SetPopupStructureButton()
	{
		if (this.treasureMaxQuantity <= 0)
		{
			this.parts.lwfParts.SetEnableButtonMC("minusBtnMc", false, "deactivate");
			this.parts.lwfParts.SetEnableButtonMC("plusBtnMc", false, "deactivate");
			this.parts.lwfParts.SetEnableButtonMC("allBtnMc", false, "deactivate");
			this.parts.lwfParts.SetEnableButtonMC("okMC", false, "deactivate");
		}
		else if (this.treasureSendQuantity >= this.treasureMaxQuantity)
		{
			this.parts.lwfParts.SetEnableButtonMC("plusBtnMc", false, "deactivate");
			this.parts.lwfParts.SetEnableButtonMC("allBtnMc", false, "deactivate");
			this.parts.lwfParts.SetEnableButtonMC("minusBtnMc", true, 1);
			this.parts.lwfParts.SetEnableButtonMC("okMC", true, 1);
		}
		else if (this.treasureSendQuantity <= 0)
		{
			this.parts.lwfParts.SetEnableButtonMC("minusBtnMc", false, "deactivate");
			this.parts.lwfParts.SetEnableButtonMC("plusBtnMc", true, 1);
			this.parts.lwfParts.SetEnableButtonMC("allBtnMc", true, 1);
			this.parts.lwfParts.SetEnableButtonMC("okMC", false, "deactivate");
		}
		else
		{
			this.parts.lwfParts.SetEnableButtonMC("minusBtnMc", true, 1);
			this.parts.lwfParts.SetEnableButtonMC("plusBtnMc", true, 1);
			this.parts.lwfParts.SetEnableButtonMC("allBtnMc", true, 1);
			this.parts.lwfParts.SetEnableButtonMC("okMC", true, 1);
		}
	}

	public void UIReceiverReset()
	{
	}
        
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}

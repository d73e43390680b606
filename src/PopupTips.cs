/*
 * Shows help tips in a popup and moves that popup in front of or behind the loading screen.
 * SetItem filters the help.tips master data by a bit mask for the mode and cycles through the
 * matches from a random start. SetLoadingDisp changes the popup's depth and refreshes its
 * rendering, or leaves the refresh for OnEnable while the object is inactive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
	
//ヘルプ画面
public class PopupTips : MonoBehaviour, UIReceiver {
	public    LWFParts     		lwfParts;

	PopupParts popup;
	JSON.JsonParse tipsData;
	int now_index;
	System.Action ok_callback;
	bool is_loadingdisp;
	bool m_isChange;
	


	//--------------------------------
	// Dictionary.
	//今回はtypeにintで指定
	private Dictionary<string, int> disp_bit = new Dictionary<string, int>(){
		{"quest", 1},
		{"pvp", 2},
		{"raid", 4},
		{"all", 7},
	};


	void Awake()
	{
		// The PopupParts is taken from the parent object.
		if(popup == null) {
			popup = gameObject.transform.parent.gameObject.GetComponent<PopupParts>();
		}
	}

	public bool SetItem(string mode, System.Action callback)
	{
		if(!disp_bit.ContainsKey(mode)) { return false; }

		// The data and a random start index from 0 to 2999 are loaded on the first call only.
		if(tipsData == null) {
			tipsData = MasterData.GetAll("help.tips");
			now_index = UnityEngine.Random.Range(0, 3000);
		}

		var info_list = new List<JSON.JsonParse>();
		foreach(var pair in tipsData.Items) {
			// A tip matches when any bit is shared; for example, tips_type 3 matches both quest
			// and pvp.
			if((pair.Value["tips_type"].ToInt() & disp_bit[mode]) != 0) {
				info_list.Add(pair.Value);
			}
		}

		// Returns false for an unknown mode or when no tip matches, leaving the texts unchanged.
		if(info_list.Count <= 0) { return false; }

		// Example: now_index 1234 with 5 matches shows the match at index 4. Incrementing
		// afterwards makes the next call show the following match.
		var target_index = now_index % info_list.Count;
		lwfParts.SetTextFit("text_title", info_list[target_index]["title"].ToString());
		lwfParts.SetText("text_main", info_list[target_index]["content"].ToString());

		now_index++;
		ok_callback = callback;

		return true;
	}

	#region base
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	public void UIReceiverReset(){
	}
	#endregion


	/// <summary>
	/// ローディング画面表示中設定.
	/// </summary>
	/// <param name="is_loading_disp">If set to <c>true</c> is on.</param>
	public void SetLoadingDisp(bool is_loading_disp)
	{
		var gameObject = popup.getTranslateObject();
		var defPosition = popup.getDefaultPosition ();

		// m_isChange is true only when the state flips. While this object is inactive it stays
		// true, so OnEnable applies the render refresh later.
		m_isChange = is_loadingdisp != is_loading_disp;
		if ( m_isChange )
		{
			if (is_loading_disp)
			{
				// The loading state uses z -4950 and the normal state z -4000, each followed by
				// its own render initialisation.
				defPosition.z = -4950f;
				popup.setDefaultPosition( defPosition );

				if ( this.gameObject.activeInHierarchy )
				{
					popup.initTopRender();
					m_isChange = false;
				}
			}
			else
			{
				defPosition.z = -4000f;
				popup.setDefaultPosition( defPosition );

				if ( this.gameObject.activeInHierarchy )
				{
					popup.initRender();
					m_isChange = false;
				}
			}
		}

		is_loadingdisp = is_loading_disp;
	}


	/// <summary>
	/// 有効になったとき.
	/// </summary>
	void OnEnable () {
		// Applies a render refresh held back by SetLoadingDisp while this object was inactive.
		if (m_isChange) {
			if (is_loadingdisp)
			{
				popup.initTopRender();
				m_isChange = false;
			}
			else{
				popup.initRender();
				m_isChange = false;
			}
		}
	}
}

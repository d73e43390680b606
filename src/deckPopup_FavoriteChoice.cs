/*
 * Lists the player's characters in a vertical scroll and narrows the list with eight filter
 * buttons keyed by group id. SetData stores the list and builds the scroll, and each filter
 * handler passes its key to ButtonBase, which rebuilds the scroll through SetScroll. The filter
 * handlers depend on SetData having stored the list first.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckPopup_FavoriteChoice : MonoBehaviour, UIReceiver {
	public LWFParts m_BlackBackParts;

	public LWFParts m_FilterBtnParts;

	public GameObject m_favoriteScrollObject;

	/// <summary>
	/// A key of 0 means no filter. Keys 1 to 7 are compared with each character's group_id.
	/// </summary>
	private int m_FilterKey;

	private List<PlayerCharactor> m_CharaList;

	public void Awake() {
		m_FilterKey = 0;
	}

	public void SetData(List<PlayerCharactor> list) {
		LWF.Movie baseMovie = m_BlackBackParts.lwfSearchMovieInstance("baseMC");
		if (baseMovie != null) {
			// The black back's baseMC is moved to frame 2 when that instance exists.
			baseMovie.GotoAndStop(2);
		}
		m_BlackBackParts.ForceExec();
		m_CharaList = list;
		SetScroll();
	}

	private void SetScroll() {
		string[] buttonNames = new string[8]
		{
			"allFilterBtnMC",
			"tubakiFilterBtnMC",
			"yuriFilterBtnMC",
			"sakuraFilterBtnMC",
			"kotyoranFilterBtnMC",
			"rozarioFilterBtnMC",
			"kikyouFilterBtnMC",
			"himawariFilterBtnMC"
		};
		// These keys line up by index with buttonNames, so the button at index i selects key i.
		int[] filterKeys = new int[8]
		{
			0,
			1,
			2,
			3,
			4,
			5,
			6,
			7
		};
		for (int i = 0; i < buttonNames.Length; i++) {
			LWF.Movie buttonMovie = m_FilterBtnParts.lwfSearchMovieInstance(buttonNames[i]);
			if (buttonMovie != null) {
				// The button for the active key is shown at frame 1 and every other button at
				// frame 2.
				if (m_FilterKey == filterKeys[i]) {
					buttonMovie.GotoAndStop(1);
				} else {
					buttonMovie.GotoAndStop(2);
				}
			}
		}
		m_FilterBtnParts.ForceExec();
		List<PlayerCharactor> filteredList = null;
		// Key 0 reuses the stored list itself. Any other key builds a new list, so a key of 3
		// keeps only characters whose group_id is 3, and a key that no one matches gives an empty
		// list.
		if (m_FilterKey == 0) {
			filteredList = m_CharaList;
		} else {
			filteredList = new List<PlayerCharactor>();
			foreach (PlayerCharactor mChara in m_CharaList) {
				int groupId = mChara.Charactor.Data["group_id"].ToInt();
				if (groupId == m_FilterKey) {
					filteredList.Add(mChara);
				}
			}
		}
		ScrollParts.setScroll(m_favoriteScrollObject, filteredList, delegate(PlayerCharactor item, UIParts parts) {
			FavoriteScrollItem scrollItem = parts.gameObject.GetComponent<FavoriteScrollItem>();
			if (scrollItem != null) {
				scrollItem.setItem(item);
			}
		});
		VScrollParts scrollParts = m_favoriteScrollObject.GetComponent<VScrollParts>();
		// After each rebuild, the scroll selects its first child.
		scrollParts.selectChild(0);
	}

	private void ButtonBase(UIEvent ev, int filterKey) {
		// Tapping the filter that is already active is ignored, which avoids rebuilding the
		// scroll.
		if (m_FilterKey != filterKey && (ev.singleTapEventp() || ev.longPressEventp())) {
			Singleton<LWFManager>.instance.SetPushedButton();
			m_FilterKey = filterKey;
			SetScroll();
		}
	}

	public void e_allFilterBT(UIEvent ev) {
		ButtonBase(ev, 0);
	}

	public void e_tubakFilterBT(UIEvent ev) {
		ButtonBase(ev, 1);
	}

	public void e_yuriFilterBT(UIEvent ev) {
		ButtonBase(ev, 2);
	}

	public void e_sakuraFilterBT(UIEvent ev) {
		ButtonBase(ev, 3);
	}

	public void e_kotyoranFilterBT(UIEvent ev) {
		ButtonBase(ev, 4);
	}

	public void e_rozarioFilterBT(UIEvent ev) {
		ButtonBase(ev, 5);
	}

	public void e_kikyouFilterBT(UIEvent ev) {
		ButtonBase(ev, 6);
	}

	public void e_himawariFilterBT(UIEvent ev) {
		ButtonBase(ev, 7);
	}

	public void UIReceiverReset() {
	}

	public GameObject getDelegateUIReceiver() {
		return null;
	}
}

/*
 * Shows one event's ranking tab. Init fills in the tabulation dates and builds the sort dropdown
 * from the ui_ranking texts whose keys start with DROP_RANKING. It also shows the player's score,
 * fills the scroll list and places the side page arrows. Paging buttons and dropdown changes call
 * ResetRanking, which fetches a 20-row page and the listed players' status, then refreshes the
 * view through the same SetScroll and SetSide that Init uses. offset_now and offsetNext_now carry
 * the current page bounds between these calls, and defaultPositions holds the arrows' resting
 * spots. Init must run first, because the handlers rely on those fields and on uiTexts.
 */
using UnityEngine;
using System;
using System.Collections;
using HTTP;
using JSON;
using System.Collections.Generic;

public class ScenarioQuestEventTabRanking : MonoBehaviour, UIReceiver, ISQEventTabBase {
	public LWFParts timeDataParts;
	public LWFParts sortParts;
	public LWFParts myRankParts;
	public LWFParts sideNextParts;
	public LWFParts sidePrevParts;
	public GameObject selectRankingDropdown;
    private int m_selectRankingIndex;
    private List<string> m_selectRankingList;
	public GameObject scrollArea;

	/// <summary>
	/// Resting world position of each side arrow, keyed by instance ID; a hidden arrow sits 200
	/// units to the right of its entry.
	/// </summary>
	private Dictionary<int, Vector3> defaultPositions;
	/// <summary>
	/// Start of the next page as sent by the server; -1 means there is none, which hides the next
	/// arrow and makes e_next20BT do nothing.
	/// </summary>
	private int offsetNext_now = -1;
	/// <summary>
	/// Start of the page on screen; 0 hides the previous arrow and makes e_prev20BT do nothing.
	/// </summary>
	private int offset_now = 0;

	private JsonParse uiTexts;

	public void Init(ref JsonParse rankingData, ref JsonParse playerList, ScenarioQuestEventScene.ARG_KIND kind)
	{
		// Positions are captured only on the first Init, so later calls keep the original spots
		// even if an arrow is currently moved off-screen.
		if (defaultPositions == null)
		{
			defaultPositions = new Dictionary<int, Vector3>();
			registerPosition(sideNextParts.gameObject);
			registerPosition(sidePrevParts.gameObject);
		}
		if( uiTexts == null )
		{
			uiTexts = MasterData.GetAll("ui.ui_ranking");
		}

		JsonParse eventData = rankingData["event_episode"];

		timeDataParts.SetTextFit(
				"text_dateStartTabulation",
				RankingUtil.formatDateTime(eventData["begin_at"].ToDateTime())
				);
		timeDataParts.SetTextFit(
				"text_dateFinishTabulation",
				RankingUtil.formatDateTime(eventData["end_at"].ToDateTime())
				);
		timeDataParts.SetTextFit(
				"text_dateResultTabulation",
				RankingUtil.formatDateTime(eventData["result_at"].ToDateTime())
				);
		timeDataParts.ForceExec();

		// Built once. Sorting by key gives the entries a fixed order whatever order Items returns,
		// and the indexes used below refer to that order.
		if ( m_selectRankingList == null )
		{
			m_selectRankingList = new List<string>();
			KeyValuePair<string, JsonParse>[] items = uiTexts.Items;
			List<KeyValuePair<string, JsonParse>> list = new List<KeyValuePair<string, JsonParse>>(items);
			list.Sort(delegate(KeyValuePair<string, JsonParse> kvs1, KeyValuePair<string, JsonParse> kvs2)
			{
				return string.Compare(kvs1.Key, kvs2.Key);
			});
			foreach( KeyValuePair<string, JsonParse> tmp in list )
			{
				if ( tmp.Key.StartsWith("DROP_RANKING") )
				{
					m_selectRankingList.Add(tmp.Value.ToString());
				}
			}
		}
		// ARG_KIND_MYRANK preselects index 1 and any other kind index 0, so that kind needs at
		// least two DROP_RANKING entries.
		m_selectRankingIndex = ((kind == ScenarioQuestEventScene.ARG_KIND.ARG_KIND_MYRANK) ? 1 : 0);
		sortParts.SetTextFit(
			"text_sort",
			m_selectRankingList[m_selectRankingIndex].ToString()
		);
		this.createDropDownParts(this.selectRankingDropdown, m_selectRankingIndex, m_selectRankingList, new DropDownListParts.SetIndexCallback(this.setRankingDropCallback));

		// A score of 1500 is shown as "1500pt".
		myRankParts.SetTextFit("text_kaiketsuPt", rankingData["my_rank"]["score"].ToInt() + "pt");

		SetScroll(rankingData["ranking_list"], playerList);
		SetSide(rankingData["offset"].ToInt(), rankingData["next_offset"].ToInt(), true);
	}

	/// <summary>
	/// With force the position is set at once. Otherwise an inactive target stays where it is, and
	/// an active one eases there over 0.3 s, calling oncomplete on this object at the end if one is
	/// given.
	/// </summary>
	private void moveTo(GameObject target, Vector3 pos, bool force = true, string oncomplete = null)
	{
		if (force)
		{
			target.transform.position = pos;
		}
		else if (target.activeSelf)
		{
			if (oncomplete == null)
			{
				iTween.MoveTo(target,
						iTween.Hash(
							"easetype", iTween.EaseType.easeOutQuad,
							"x", pos.x,
							"y", pos.y,
							"z", pos.z,
							"time", 0.3));
			}
			else
			{
				iTween.MoveTo(target,
						iTween.Hash(
							"easetype", iTween.EaseType.easeOutQuad,
							"x", pos.x,
							"y", pos.y,
							"z", pos.z,
							"time", 0.3,
							"oncomplete", oncomplete,
							"oncompletetarget", this.gameObject));
			}
		}
	}

	private void registerPosition(GameObject go)
	{
		defaultPositions[go.GetInstanceID()] = go.transform.position;
	}

	private void ShowSide(GameObject target, bool fouce)
	{
		moveTo(target, defaultPositions[target.GetInstanceID()], fouce, "AnimEndCB");
	}

	private void HideSide(GameObject target, bool fouce)
	{
		Vector3 pos = defaultPositions[target.GetInstanceID()];
		pos.x += 200;
		moveTo(target, pos, fouce, "AnimEndCB");
	}

	/// <summary>
	/// Each arrow is shown or hidden on its own; the values are stored for the paging buttons and
	/// the public ShowSide.
	/// </summary>
	private void SetSide(int offset, int offsetNext, bool fouce)
	{
		if (offsetNext == -1)
			HideSide(sideNextParts.gameObject, fouce);
		else
			ShowSide(sideNextParts.gameObject, fouce);
		if (offset == 0)
			HideSide(sidePrevParts.gameObject, fouce);
		else
			ShowSide(sidePrevParts.gameObject, fouce);

		offset_now = offset;
		offsetNext_now = offsetNext;
	}

	private void SetScroll(JsonParse rankingListJson, JsonParse playerListJson)
	{
		// Each row's "value" is the key into the player list. The matching player object is
		// written into the row's own dictionary under "player", so the parsed ranking data is
		// changed in place and each item receives its player data.
		JsonParse[] list = rankingListJson.ToArray();
		foreach (JsonParse tmp in list)
		{
			((Dictionary<string, object>)tmp.value)["player"] = playerListJson[tmp["value"].ToString()].value;
		}
		// Views without a RankingPlayerRankingItem are left unfilled.
		ScrollParts.setScroll<JsonParse>(
			scrollArea,
			list,
			(item, parts) => 
			{
				var t = parts.gameObject.GetComponent<RankingPlayerRankingItem>();
				if (t == null)
				{
					return;
				}
				t.setItem(item);
			});
	}

	private void ResetRanking(string offset)
	{
		BulkRequest br = RequestManager.API.bulk();
		// The page size of 20 is fixed in the path. The status call's player_list is a path
		// expression that points at the value of every row in the result named "ranking".
		br.AddGet("/api/scenarioquest/event_ranking_ranking_only/" + offset + "/" + "20", null, "ranking");
		br.AddPost("/api/player/status", new Hashtable()
			{
				{"player_list", "$.ranking.ranking_list[*].value"},
			}, null, null);
		br.Send((response) =>
		{
			// イベント終了している時
			if (response.data["results"][0]["is_timeout"].ToBoolean() == true)
			{
				Singleton<PopupManager>.instance.showPopup(
					uiTexts["EVENT_TIME_OUT_RANKING"].ToString(),
					Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK,
					null,
					delegate(string name, PopupParts popup)
					{
						popup.hide();
						Singleton<SceneManager>.instance.changeScene("userHome", null, true, false, false);
					},
					null);
				return;
			}
			// Results come back in the order the requests were added: ranking first, player status
			// second.
			JsonParse rankingData = response.data["results"][0];
			JsonParse playerList = response.data["results"][1]["player_list"];

			SetScroll(rankingData["ranking_list"], playerList);
			// Not forced, so the arrows animate to their new state.
			SetSide(rankingData["offset"].ToInt(), rankingData["next_offset"].ToInt(), false);
		},
		null);
	}

	public void ShowSide()
	{
		// Redraws the arrows from the stored page state with animation.
		SetSide(offset_now, offsetNext_now, false);
	}

	public void HideSide()
	{
		HideSide(sideNextParts.gameObject, false);
		HideSide(sidePrevParts.gameObject, false);
	}

    private void createDropDownParts(GameObject go, int selectedIndex, List<string> list, DropDownListParts.SetIndexCallback callback)
    {
		DropDownListParts dd = DropDownListParts.SetList(go, list);
		dd.setSelectedIndex(selectedIndex);
		dd.setCallback(callback);
		// Kept hidden until e_sortBT activates it.
		go.SetActive(false);
    }

	public void setRankingDropCallback(int index, string text)
	{
        // Picking the entry already selected sends no request.
        if (m_selectRankingIndex != index)
        {
	        m_selectRankingIndex = index;
			sortParts.SetTextFit(
				"text_sort",
				text
			);
            var param = "0";
            // Index 0 reloads from offset "0", and every other index sends "-" in place of a
            // number.
            if (m_selectRankingIndex != 0)
            {
                param = "-";
            }
            ResetRanking(param);
        }
	}

	public void e_playerRewardDetailBT(UIEvent ev)
	{
	}

	public void e_sortBT(UIEvent ev)
	{
		// Only single taps and long presses act; other events are ignored.
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		this.selectRankingDropdown.SetActive(true);
	}

	public void e_next20BT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		if (offsetNext_now != -1)
		{
			ResetRanking(offsetNext_now.ToString());
		}
	}

	public void e_prev20BT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		if (offset_now != 0)
		{
			// Steps back one page, clamped at 0: offset 30 gives 10, and offset 15 gives -5, which
			// becomes 0.
			int offset_new = offset_now - 20;
			if (offset_new < 0) offset_new = 0;
			ResetRanking(offset_new.ToString());
		}
	}

	public void e_playerDetailBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		// The "player" field read here is the one SetScroll attached to the row.
		RankingPlayerRankingItem item = ev.parts.gameObject.GetComponent<RankingPlayerRankingItem>();
		Singleton<SceneManager>.instance.changeScene(
				"othersPage",
				new object[]
				{
					item.data["player"]["player_id"].ToString(),
					ScenarioQuestEventScene.ARG_KIND.ARG_KIND_KEEP
				},
				false,
				false,
				false
				);
	}

	public void UIReceiverReset()
	{
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}

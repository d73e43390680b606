/*
 * Shows an event's reward tab. Init fills in the tabulation dates, sets the middle menu buttons'
 * movie to frame 2, and shows the pickup card's image and name. It then fills the scroll list from
 * reward_list. Tapping a row opens popupReward with that row's own reward list. The side, sort,
 * paging and player-detail handlers do nothing here.
 */
using UnityEngine;
using HTTP;
using JSON;

public class ScenarioQuestEventTabReward : MonoBehaviour, UIReceiver, ISQEventTabBase {
	public LWFParts timeDataParts;
	public LWFParts changeBtnParts;
	public LWFParts pickupCardParts;
	public GameObject scrollArea;
	public RankingPopupRankingReward popupReward;

	public void Init(ref JsonParse rankingData, ref JsonParse playerList, ScenarioQuestEventScene.ARG_KIND kind)
	{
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

		// The movie is looked up by name; if it is not found the frame change is skipped, but
		// ForceExec still runs.
		LWF.Movie middleMenuBtns = changeBtnParts.lwfSearchMovieInstance("middleMenuBtns");
		if (middleMenuBtns != null)
		{
			middleMenuBtns.GotoAndStop(2);
		}
		changeBtnParts.ForceExec();

		// The card comes from MCard by pickup_card_id, and its image uses the Short size with 1 as
		// the second argument.
		MCard card = MCard.Get(rankingData["pickup_card_id"].ToInt());
		pickupCardParts.SetTexture("0_cardImg",
		card.GetImagePath(ImageSize.Short, 1));
		pickupCardParts.SetTextFit("text_cardName", card.Name);
		pickupCardParts.ForceExec();

		// Views without a RankingPlayerRewardItem are left unfilled.
		ScrollParts.setScroll<JsonParse>(
			scrollArea,
			rankingData["reward_list"].ToList(),
			(item, parts) => 
			{
				var t = parts.gameObject.GetComponent<RankingPlayerRewardItem>();
				if (t == null)
				{
					return;
				}
				t.setItem(item);
			});
	}

	public void ShowSide()
	{
	}

	public void HideSide()
	{
	}

	public void e_playerRewardDetailBT(UIEvent ev)
	{
		// Only single taps and long presses open the popup.
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<PopupManager>.instance.show("popup", this.gameObject);
		RankingPlayerRewardItem item = ev.parts.gameObject.GetComponent<RankingPlayerRewardItem>();
		// The popup shows the nested reward_list of the tapped row, not the tab's full list.
		popupReward.setItem(item.data["reward_list"].ToArray());
	}

	public void e_sortBT(UIEvent ev)
	{
	}

	public void e_next20BT(UIEvent ev)
	{
	}

	public void e_prev20BT(UIEvent ev)
	{
	}

	public void e_playerDetailBT(UIEvent ev)
	{
	}

	public void UIReceiverReset()
	{
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}

/*
 * Shows the tutorial's gacha results on top of the shared result scene, then moves on to the quest
 * lesson. startTo hides the back button, arms a full-screen touch area, places the chibi character
 * at double scale, and fills either a scrolling list or a single detail view from the reward JSON
 * passed as the first argument. The startAnime coroutine then reveals the speech balloon and, on
 * the first touch, slides the footer away. The next button reloads the card list and deck in one
 * bulk request before changing scene, while the detail and return buttons toggle the back button
 * around the base handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGachaResultScene : GachaResultScene
{
	[SerializeField]
	public TutorialBalloonScript fukidasi;

	[SerializeField]
	public LWFParts chibi_rinko;

	[SerializeField]
	public TouchArea touchArea;

	[SerializeField]
	public GameObject backBtn;

	[SerializeField]
	public new GameObject footer;

	public override void startTo(object[] args)
	{
		backBtn.SetActive(false);
		((Component)touchArea).gameObject.SetActive(true);
		touchArea.setListener();
		chibi_rinko.SetTexture("chibi_base_tex", "LWF/chibiChara/tex/chibi_rinko_tex", null);
		LWF.Movie movie = chibi_rinko.lwfSearchMovieInstance("chibiMarkMC");
		if (movie != null)
		{
			movie.SetVisible(false);
		}
		chibi_rinko.lwfObject.ScaleTo(2f, 2f);
		// Offsets are minus the movie's width and minus its height plus 50; for a 200 by 300 movie
		// the character is placed at (-200, -350).
		chibi_rinko.lwfObject.MoveTo((0f - chibi_rinko.lwfObject.lwf.width), (0f - chibi_rinko.lwfObject.lwf.height) - 50f);
		((Component)fukidasi).gameObject.SetActive(false);
		base.resetRecivers(((Component)this).gameObject);
		SceneManager instance = Singleton<SceneManager>.instance;
		instance.setBackground("Images/Background/back_campus", backgroundType);
		instance.enableBackground();
		instance.getGlobalMenuParts().SetSceneBackReturn(true, true);
		resultData = (JSON.JsonParse)args[0];
		// Counts of 0 or 1 take the single-detail branch, which reads element 0.
		if (resultData["reward_list"].Count > 1)
		{
			activeList();
			m_rewardList = resultData["reward_list"].ToList().ConvertAll<ICardModel>((JSON.JsonParse data) => 
			{
				return (ICardModel)MEntity.Get(data["entity_type"].ToInt(), data["entity_id"].ToInt());
			});
			// Sorts by descending rarity key: b minus a is positive when b ranks higher, so a pk
			// of 5 comes before 3.
			m_rewardList.Sort((ICardModel a, ICardModel b) => 
			{
				return b.Rarity.pk - a.Rarity.pk;
			});
			// Cleared so NEW flags from an earlier call do not carry over; ids are entity ids, so
			// every copy of an entity shows NEW if any copy is new.
			m_newIdList.Clear();
			JSON.JsonParse[] rewards = resultData["reward_list"].ToArray();
			foreach (JSON.JsonParse reward in rewards)
			{
				if (reward["is_new_card"].ToBoolean())
				{
					m_newIdList.Add(reward["entity_id"].ToInt());
				}
			}
			// Runs per row with its model; cards take the grade frame from their character's
			// element_id, other rewards from their own data.
			ScrollParts.setScroll("resultScroll", m_rewardList, delegate(ICardModel rewardEntity, UIParts parts)
			{
				LWFParts component = ((Component)parts).gameObject.GetComponent<LWFParts>();
				LWF.Movie gradeMovie = component.lwfSearchMovieInstance("gakunenMC");
				if (rewardEntity.IsCard)
				{
					MCard card = (MCard)rewardEntity;
					gradeMovie.GotoFrame(card.Charactor.Data["element_id"].ToInt());
				}
				else
				{
					gradeMovie.GotoFrame(rewardEntity.Data["element_id"].ToInt());
				}
				component.SetTexture("0_cardListImg", rewardEntity.GetThumbnailPath(ImageSize.Small), null);
				component.SetTextFit("text_multiName", rewardEntity.Name);
				if (rewardEntity is MCard)
				{
					// Card rows stop the list movie on frame 1 with stats, level fixed at 1; other
					// rewards use the "teacher" label and show a description instead.
					component.lwfSearchMovieInstance("resultListMC").GotoAndStop(1);
					component.SetText("text_lv", "1");
					component.SetText("text_multiCost", rewardEntity.Data["cost"].ToString());
					component.SetText("text_multiSports", rewardEntity.Data["p_vit"].ToString());
					component.SetText("text_multiKnowledge", rewardEntity.Data["p_int"].ToString());
					component.SetText("text_multiSense", rewardEntity.Data["p_chr"].ToString());
				}
				else
				{
					component.lwfSearchMovieInstance("resultListMC").GotoAndStop("teacher");
					component.SetText("text_teacher", rewardEntity.Data["description"].ToString());
				}
				if (m_newIdList.Contains(rewardEntity.EntityId))
				{
					component.lwfSearchMovieInstance("noticeNewMC").SetVisible(true);
				}
				else
				{
					component.lwfSearchMovieInstance("noticeNewMC").SetVisible(false);
				}
				component.lwfSearchMovieInstance("multiDetailBtnMC").SetVisible(false);
			});
		}
		else
		{
			JSON.JsonParse reward = resultData["reward_list"][0];
			activeDetail((ICardModel)MEntity.Get(reward["entity_type"].ToInt(), reward["entity_id"].ToInt()), reward["is_new_card"].ToBoolean());
		}
		StartCoroutine("startAnime");
	}

	/// <summary>
	/// is_enable_destroy comes from the base scene; when set, disabling the scene also destroys its
	/// object.
	/// </summary>
	private void OnDisable()
	{
		if (is_enable_destroy)
		{
			Object.Destroy(((Component)this).gameObject);
		}
	}

	private IEnumerator startAnime()
	{
		yield return new WaitForSeconds(0.5f);
		chibi_rinko.lwfSearchMovieInstance("chibiMC").GotoAndPlay("idling");
		((Component)fukidasi).gameObject.SetActive(true);
		fukidasi.SetBalloonText(11);
		GameObject f_to = TweenAnimationDetector.getTweenAnimationDetector(((Component)fukidasi).gameObject).getTranslateObject();
		// Grows the balloon from half its scale to its current scale over 0.5 s with a bounce.
		iTween.ScaleFrom(f_to, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBounce));
		yield return new WaitForSeconds(0.5f);
		// The touch handler is attached only after a second 0.5 s wait, and it removes its
		// listener and hides the area so it runs once.
		touchArea.setEvent(delegate
		{
			touchArea.removeListener();
			((Component)touchArea).gameObject.SetActive(false);
			GameObject target = TweenAnimationDetector.getTweenAnimationDetector(footer).getTranslateObject();
			iTween.MoveTo(target, iTween.Hash("y", -720f, "time", 0.5f, "EaseType", iTween.EaseType.linear));
		});
	}

	private void e_nextBT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
			Singleton<LWFManager>.instance.SetPushedButton();
			HTTP.BulkRequest bulkRequest = HTTP.RequestManager.API.bulk();
			bulkRequest.AddGet("/api/card/list/", null, null);
			bulkRequest.AddGet("/api/carddeck/detail/", null, null);
			// Results come back in the order the requests were added: index 0 is the card list,
			// index 1 the deck detail.
			bulkRequest.Send(delegate(HTTP.ResponseMessage response)
			{
				Dictionary<string, MPlayerCard> dictionary = new Dictionary<string, MPlayerCard>();
				JSON.JsonParse cardListResult = response.data["results"][0];
				dictionary.Clear();
				for (int i = 0; i < cardListResult["card_list"].Count; i++)
				{
					MPlayerCard mPlayerCard = new MPlayerCard(cardListResult["card_list"][i]);
					// Cards are keyed by their id as a string; a repeated id would make Add throw.
					dictionary.Add(mPlayerCard.Data["id"].ToString(), mPlayerCard);
				}
				JSON.JsonParse data = response.data["results"][1];
				// The deck is refreshed before QuestManager.SetDecks so the quest decks are built
				// from the new data.
				Singleton<MUserCore>.instance.CardDeck.SetData(data, dictionary);
				Singleton<Quest.QuestManager>.instance.SetDecks();
				Singleton<SceneManager>.instance.changeScene("tutorialQuestLesson", null, true, true, false);
			}, null);
		}
	}

	private void e_detailBT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
			Singleton<LWFManager>.instance.SetCanceledButton();
			// The back button is shown while the detail view is open and hidden again on return.
			backBtn.SetActive(true);
			base.e_detailBT(ev);
		}
	}

	private void e_side_returnBT(UIEvent ev)
	{
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
			Singleton<LWFManager>.instance.SetPushedButton();
			backBtn.SetActive(false);
			base.e_side_returnBT(ev);
		}
	}
}

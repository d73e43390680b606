/*
 * Shows one deck card in a popup with three panels (status, profile and serif) and switches
 * between them with tab buttons. setItem looks up the three panel objects once, fills every panel
 * from the card and its character, then calls setTab to open the Status panel. setTab is the one
 * place that changes which panel is active and which tab button shows as selected. The tabtype
 * field records the current tab so that repeated taps on the same tab do nothing. The e_ handlers
 * route tab taps and long presses into setTab.
 */
using UnityEngine;

public class DeckPopup_DeckBase : MonoBehaviour, UIReceiver
{
	/// <summary>
	/// Max is not a real tab. It marks that no tab has been chosen yet, and because setTab's
	/// default case shares the Profile branch, passing Max would show the Profile panel.
	/// </summary>
	private enum TabType
	{
		Profile,
		Status,
		Serif,
		Max
	}

	private LWFParts lwfParts;

	private GameObject profile;

	private LWFParts profileParts;

	private GameObject serif;

	private LWFParts serifParts;

	private GameObject status;

	private LWFParts statusParts;

	/// <summary>
	/// Starting at Max means the first setTab call always differs from the stored value and runs
	/// its switch.
	/// </summary>
	private TabType tabtype = TabType.Max;

	public void setItem(MPlayerCard data, bool leader)
	{
		// The panel lookups run only on the first setItem call and are cached in the fields.
		// GameObject.Find locates active objects only, so the three named panels must be active in
		// the scene at that point.
		if (lwfParts == null)
		{
			lwfParts = base.gameObject.GetComponent<LWFParts>();
			profile = GameObject.Find("deckPopUpDeckProfile");
			serif = GameObject.Find("deckPopUpDeckSerif");
			status = GameObject.Find("deckPopUpDeckStatus");
			profileParts = profile.GetComponent<LWFParts>();
			serifParts = serif.GetComponent<LWFParts>();
			statusParts = status.GetComponent<LWFParts>();
		}
		// Resetting to Max forces the setTab(Status) call at the end to run in full. Without this
		// reset, a popup already on Status would skip the panel and button update for the new
		// card.
		tabtype = TabType.Max;
		profile.SetActive(value: true);
		status.SetActive(value: true);
		serif.SetActive(value: true);
		MCard card = data.Card;
		MCharactor charactor = data.Charactor;
		lwfParts.lwfSearchMovieInstance("popUpLeaderMarkMC").SetVisible(leader);
		lwfParts.SetText("text_popUpTitle", data.Card.Name);
		lwfParts.SetTexture("0_cardImg", data.Card.GetImagePath(ImageSize.Medium));
		lwfParts.SetText("text_tokkou", string.Empty);
		statusParts.SetText("text_level_popUp", data.Data["level"].ToString());
		statusParts.SetText("text_cost_popUp", data.Data["cost"].ToString());
		statusParts.SetText("text_exp_popUp", data.Data["level"].ToString());
		statusParts.SetText("text_sports", data.Data["p_vit"].ToString());
		statusParts.SetText("text_knowledge", data.Data["p_int"].ToString());
		statusParts.SetText("text_sense", data.Data["p_chr"].ToString());
		statusParts.SetText("text_baseRank_popUp", data.Data["rank_id"].ToString());
		// The icon frame number comes from the character's subject id, while the label on the next
		// line comes from the card's own data.
		statusParts.lwfSearchMovieInstance("criticalSubjectIconMC").GotoAndStop(data.Charactor.Data["good_subject_id"].ToInt());
		statusParts.SetText("text_criticalSubject", data.Data["good_subject_id"].ToString());
		statusParts.lwfSearchMovieInstance("weakSubjectIconMC").GotoAndStop(data.Charactor.Data["bad_subject_id"].ToInt());
		statusParts.SetText("text_weakSubject", data.Data["bad_subject_id"].ToString());
		statusParts.SetText("text_skillName", "ゴリラポーズ★");
		statusParts.SetText("text_skillLv", data.Data["level"].ToString());
		statusParts.SetText("text_skillExplanationA", "味方の知識ガッツリアップ");
		statusParts.SetText("text_turn", data.Data["level"].ToString());
		statusParts.SetText("text_leaderSkillName", "うさきポーズ★");
		statusParts.SetText("text_skillExplanationB", "味方の全ステータスガッツリアップ！！");
		string visual1 = charactor.Text["VISUAL_CATEGORY_1"];
		string visual2 = charactor.Text["VISUAL_CATEGORY_2"];
		string visual3 = charactor.Text["VISUAL_CATEGORY_3"];
		string personality1 = charactor.Text["PERSONALITY_CATEGORY_1"];
		string personality2 = charactor.Text["PERSONALITY_CATEGORY_2"];
		string personality3 = charactor.Text["PERSONALITY_CATEGORY_3"];
		profileParts.SetText("text_schoolName", charactor.Text["GROUP_NAME"]);
		profileParts.SetText("text_class", charactor.Text["CLASS_NAME"]);
		profileParts.SetText("text_studentNumber", charactor.Data["student_number"].ToString());
		profileParts.SetText("text_birthday", charactor.Text["BIRTHDAY"]);
		profileParts.SetText("text_constellation", charactor.Text["CONSTELLATION"]);
		profileParts.SetText("text_blood", charactor.Text["BLOOD_TYPE"]);
		profileParts.SetText("text_comeFrom", charactor.Text["BIRTHPLACE_DETAIL"]);
		profileParts.SetText("text_height", charactor.Data["height"].ToString() + "cm");
		profileParts.SetText("text_weight", charactor.Data["weight"].ToString() + "kg");
		profileParts.SetText("text_size", charactor.Text["THREE_SIZE"]);
		profileParts.SetText("text_attribute", visual1 + " " + visual2 + " " + visual3 + "\n" + personality1 + " " + personality2 + " " + personality3);
		// The rank id is divided as an int before FloorToInt, so the result is rank_id / 2 rounded
		// down, plus 1. For example, rank_id 0 gives flavor_r1, 3 gives flavor_r2 and 4 gives
		// flavor_r3.
		int rankIndex = Mathf.FloorToInt(data.Data["rank_id"].ToInt() / 2) + 1;
		string key = "flavor_r" + rankIndex.ToString();
		serifParts.SetText("text_serif", card.Data[key].ToString());
		serifParts.SetText("text_serifPage", string.Empty);
		serifParts.lwfSearchMovieInstance("serifPrevBtnMC").SetVisible(visible: false);
		serifParts.lwfSearchMovieInstance("serifNextBtnMC").SetVisible(visible: false);
		serifParts.lwfSearchMovieInstance("soundPlayBtnMC").SetVisible(visible: false);
		// All three panels were switched on above. This call then hides the two that are not
		// Status.
		setTab(TabType.Status);
	}

	private void setTab(TabType type)
	{
		// Choosing the tab that is already shown does nothing.
		if (type != tabtype)
		{
			switch (type)
			{
			case TabType.Profile:
			default:
				// In each branch, the chosen tab's button is disabled with its "selected" state
				// and the other two are re-enabled. Only the matching panel is left active.
				lwfParts.SetEnableButtonMC("tabStatusBtnMC");
				lwfParts.SetEnableButtonMC("tabProfileBtnMC", enable: false, "selected");
				lwfParts.SetEnableButtonMC("tabSerifBtnMC");
				profile.SetActive(value: true);
				serif.SetActive(value: false);
				status.SetActive(value: false);
				break;
			case TabType.Status:
				lwfParts.SetEnableButtonMC("tabStatusBtnMC", enable: false, "selected");
				lwfParts.SetEnableButtonMC("tabProfileBtnMC");
				lwfParts.SetEnableButtonMC("tabSerifBtnMC");
				profile.SetActive(value: false);
				serif.SetActive(value: false);
				status.SetActive(value: true);
				break;
			case TabType.Serif:
				lwfParts.SetEnableButtonMC("tabStatusBtnMC");
				lwfParts.SetEnableButtonMC("tabProfileBtnMC");
				lwfParts.SetEnableButtonMC("tabSerifBtnMC", enable: false, "selected");
				profile.SetActive(value: false);
				serif.SetActive(value: true);
				status.SetActive(value: false);
				break;
			}
			tabtype = type;
		}
	}

	public void UIReceiverReset()
	{
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	/// <summary>
	/// The tab changes only on a single tap or a long press. Other event kinds stop after the first
	/// SetPushedButton call.
	/// </summary>
	private void e_tabStatusBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
			Singleton<LWFManager>.instance.SetPushedButton();
			setTab(TabType.Status);
		}
	}

	private void e_tabProfileBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
			Singleton<LWFManager>.instance.SetPushedButton();
			setTab(TabType.Profile);
		}
	}

	private void e_tabSerifBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		if (ev.singleTapEventp() || ev.longPressEventp())
		{
			Singleton<LWFManager>.instance.SetPushedButton();
			setTab(TabType.Serif);
		}
	}
}

/*
 * Shows a paged detail view. Page 0 is an overview with title and description text, and each later
 * page shows one card from the optional list. m_pageCount is one plus the number of cards, and the
 * arrow handlers move m_pageIndex and switch between the overview and card layouts.
 */
using System.Collections.Generic;
using LWF;

public class GachaDetailTab : UnityEngine.MonoBehaviour, UIReceiver
{
	public UnityEngine.GameObject detailLwf_1;

	public UnityEngine.GameObject detailLwf_2;

	public UnityEngine.GameObject TextScrollArea;

	private int m_pageCount;

	private int m_pageIndex;

	private List<ICardModel> m_cardList;

	public void UIReceiverReset()
	{
	}

	public UnityEngine.GameObject getDelegateUIReceiver()
	{
		return null;
	}

	public void Awake()
	{
	}

	public void Setup(string title, string description, List<ICardModel> cardList = null)
	{
		m_pageIndex = 0;
		m_pageCount = 0;
		detailLwf_1.SetActive(true);
		TextScrollArea.SetActive(true);

		this.SetOverview();

		LWFParts component = detailLwf_1.GetComponent<LWFParts>();
		component.SetText("text_title", title);
		component.SetText("text_comment", string.Empty);

		ScrollParts.setScroll("ScrollArea", new string[]
		{
			description
		},
		delegate(string item, UIParts parts)
		{
			TextParts textParts = (parts as TextParts);
			if (textParts == null)
			{
				return;
			}
			textParts.setColor(UnityEngine.Color.white);
			textParts.setText(item, 28, new UnityEngine.Rect(-435f, 0f, 870f, 465f), 1f);
		});

		// The overview counts as one page; for example, three cards give four pages, indices 0 to
		// 3.
		m_pageCount++;

		m_cardList = cardList;
		if (cardList != null)
		{
			m_pageCount += cardList.Count;
		}

		setArrow();
	}

	private void SetOverview()
	{
		LWFParts component = detailLwf_1.GetComponent<LWFParts>();
		component.lwfSearchMovieInstance("ticketDetailMC").GotoAndStop(1);
		detailLwf_2.SetActive(false);
		TextScrollArea.SetActive(true);
	}

	private void SetPickupCard()
	{
		LWFParts component = detailLwf_1.GetComponent<LWFParts>();
		component.lwfSearchMovieInstance("ticketDetailMC").GotoAndStop("hide");
		detailLwf_2.SetActive(true);
		TextScrollArea.SetActive(false);
	}

	private void setCard()
	{
		CardDetail component = detailLwf_2.GetComponent<CardDetail>();

		// Page 1 shows the first card, so the list index is one less than the page index. Models
		// other than MCard and MBuildupMaterial leave the view unchanged.
		ICardModel model = m_cardList[m_pageIndex - 1]; 

		if (model is MCard)
		{
			component.setItem((MCard)m_cardList[m_pageIndex - 1], false);
		}
		else if (model is MBuildupMaterial)
		{
			component.setItem((MBuildupMaterial)m_cardList[m_pageIndex - 1], false);
		}
	}

	private void setArrow()
	{
		LWFParts component = detailLwf_1.GetComponent<LWFParts>();
		LWF.Movie movie = component.lwfSearchMovieInstance("arrow_RBtnMC");
		LWF.Movie movie2 = component.lwfSearchMovieInstance("arrow_LBtnMC");
		// The right arrow hides on the last page and the left arrow on page 0; with no cards, both
		// are hidden from the start.
		movie.SetVisible(m_pageIndex != m_pageCount - 1);
		movie2.SetVisible(m_pageIndex > 0);
	}

	private void e_arrow_RBT(UIEvent e)
	{
		// Only single taps and long presses turn the page.
		if (!e.singleTapEventp() && !e.longPressEventp())
		{
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		m_pageIndex++;
		setArrow();
		SetPickupCard();
		setCard();
	}

	private void e_arrow_LBT(UIEvent e)
	{
		if (!e.singleTapEventp() && !e.longPressEventp())
		{
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		m_pageIndex--;
		setArrow();
		// Going back to page 0 restores the overview; other pages are already in the card layout,
		// so only the card is refilled.
		if (m_pageIndex == 0)
		{
			this.SetOverview();
		}
		else
		{
			setCard();
		}
	}
}

/*
 * Drives the card list screen's base LWF. It hands the selected card to CardDetail and sets the
 * card count, the sort text, the order button and the left and right arrows. Each setter ends with
 * ForceExec on the LWF.
 */
using System.Linq.Expressions;
using UnityEngine;
using LWF;
using JSON;

public class CardListBase : MonoBehaviour {
	
	public CardDetail cardDetail;
	public LWFParts lwfParts;
	
	private PlayerCardFilterParameter m_param = null;

	#region メソッド
	public void setItem(bool isLeader, MPlayerCard playerCard) {
		JsonParse dataPlayerCard = playerCard.Data;
		MCard card = playerCard.Card;
		
		// The sort text is written here only while setFilterStatus has not yet stored a parameter,
		// so GetSortText receives null on this path.
		if (m_param == null) {
			lwfParts.SetText("text_sortElement1", SortFilterPopup.Instance().GetSortText(m_param));
			lwfParts.ForceExec();
		}

		cardDetail.setItem(playerCard);
	}

    public void clearScreen()
	{
		// Returns early while the LWF is not loaded, leaving CardDetail untouched.
		if (lwfParts.lwfObject.lwf == null){
			return;
		}

		cardDetail.clearScreen();
	}

	public void setCount(string count) {
		this.lwfParts.SetText("text_cardNum", count);
		
		this.lwfParts.ForceExec();
	}

	/// <summary>
	/// フィルター項目の更新
	/// </summary>
	/// <param name="param">フィルター情報.</param>
	public void setFilterStatus(PlayerCardFilterParameter param) {

		m_param = param;
		this.lwfParts.SetText("text_sortElement1", SortFilterPopup.Instance().GetSortText(m_param));

		this.lwfParts.ForceExec();
	}

	public void setVisibleArrowRMC(bool flag) {
		this.lwfParts.lwfSearchMovieInstance("arrowRMC").SetVisible(flag);
		this.lwfParts.ForceExec();
	}
	
	public void setVisibleArrowLMC(bool flag) {
		this.lwfParts.lwfSearchMovieInstance("arrowLMC").SetVisible(flag);
		this.lwfParts.ForceExec();
	}

	public void SetSortBtn(PlayerCardSort.SORT_ORDER_TYPE type)
	{
		LWF.Movie obj = lwfParts.lwfSearchMovieInstance("orderBtnMC");
		if (obj != null){
			// Any order type other than up shows the down frame.
			if(type == PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_UP){
				obj.GotoAndStop("up");
			}else{
				obj.GotoAndStop("down");
			}
		}
		
		this.lwfParts.ForceExec();
	}
	#endregion

	private void Awake()
	{}
}

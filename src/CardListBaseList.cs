/*
 * Holds one thumbnail cell of the horizontal card scroll. setItem shows the card's small thumbnail
 * and stores the cell's list index, which getIndex returns.
 */
using System.Linq.Expressions;
using UnityEngine;
using LWF;
using JSON;

public class CardListBaseList : MonoBehaviour, UIReceiver {

	private LWFParts lwfParts;
	private LWFObject lwfObject;
	private int _index = 0;

	private void Awake()
	{
		// References already set before Awake are kept; otherwise they are taken from this
		// GameObject.
		this.lwfParts = this.lwfParts ?? this.gameObject.GetComponent<LWFParts>();
		this.lwfObject = this.lwfObject ?? this.gameObject.GetComponent<LWFObject>();
		this._index = 0;
	}

	public void setItem(MPlayerCard item, int index = 0) {
		//ボタンのイメージ画像
		lwfParts.SetTexture("0_cardimageSmall", item.GetThumbnailPath(ImageSize.Small));
		lwfParts.ForceExec();
		
		this._index = index;
	}
	
	
	public int getIndex(){  
		return _index;
        }	
	#region UIReceiver

	public void UIReceiverReset()
	{
	}
	
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	#endregion
}

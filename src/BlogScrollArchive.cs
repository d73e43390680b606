/*
 * Fills one archive row of a blog scroll list with a medium card image, chosen by an index passed
 * in an argument array.
 */
using System;
using UnityEngine;
using JSON;

public class BlogScrollArchive : MonoBehaviour {
	
	public LWFParts lwfParts;
	
	public JsonParse data;
	
	public MCard card;

#region Unity callback

	void Awake(){
		// LWFParts参照取得
		if (this.lwfParts == null) {
			this.lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}
#endregion

#region 公開関数
	/// <summary>
	/// アーカイブアイテムの作成
	/// </summary>
	public void setItemBlogArchive(System.Object[] args) {
		// The argument array must hold a JsonParse, an MCard and an int in that order, because
		// each element is cast directly to its type.
		data = (JsonParse)args[0];
		MCard card = (MCard)args[1];
		var index = (int)args[2];
		this.lwfParts.SetTexture("0_cardImg", card.GetImagePath(ImageSize.Medium, index));
	}
#endregion

}

/*
 * Shows one character tag in a blog list with its medium thumbnail and name, and keeps the
 * PlayerCharactor it was given in a public field.
 */
using System;
using UnityEngine;
using JSON;

public class BlogScrollTag : MonoBehaviour {
	
	public LWFParts lwfParts;

	public Action<PlayerCharactor> OnSingleTapCallback;

	public PlayerCharactor playerCharactor;

#region Unity callback
	void Awake()
	{
		// LWFParts参照取得
		if (this.lwfParts == null) {
			this.lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}
#endregion

#region 公開メソッド
	/// <summary>
	/// タグアイテムの作成
	/// </summary>
	public void setItemBlogTag(PlayerCharactor item) {
		playerCharactor = item;

		MCharactor charactor = playerCharactor.Charactor;

		this.lwfParts.SetTexture("0_studentImg", charactor.GetThumbnailPath(ImageSize.Medium));
		this.lwfParts.SetText("text_studentName", charactor.Data["name"].ToString());
	}
	
#endregion
}

/*
 * Fills a card detail popup and manages its textures. setItem blanks the popup title, hides the
 * leader mark movie and passes the card and leader flag to the card parts; enabling reloads the
 * textures of every LWFParts below this object, including inactive ones, and disabling unloads
 * them and clears the texture cache.
 */
using UnityEngine;

public class PopupPlayerCardDetail : MonoBehaviour {
	public	LWFParts			lwfBase;
	public	CardDetail			cardParts;	// カードパーツ

	public PopupPlayerCardDetail()
	{
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
	}

	/// <summary>
	/// アイテムを設定する.
	/// </summary>
	public void setItem(MPlayerCard card, bool isLeader)
	{
		lwfBase.SetText("text_popUpTitle", string.Empty);

		var popUp = lwfBase.lwfSearchMovieInstance("leaderMarkMC");
		if(popUp != null)
		{
			// The leader mark movie is hidden whatever isLeader is; the flag is used only by the
			// card parts.
			popUp.SetVisible(false);
		}
		cardParts.setItem(card, isLeader);
	}


	
	private bool isLeader(MPlayerCard card)
	{
		var leaderId = MUser.Get().Data["leadercard"]["id"].ToString();
		return card.Data["id"].ToString() == leaderId;
	}


	/// <summary>
	/// 有効にする.
	/// </summary>
	void OnEnable()
	{
		var lwfPartsArray = gameObject.GetComponentsInChildren<LWFParts>(true);
		foreach(var part in lwfPartsArray)
		{
			part.ReloadTexture ();
		}
	}

	/// <summary>
	/// 無効にする.
	/// </summary>
	void OnDisable()
	{
		var lwfPartsArray = gameObject.GetComponentsInChildren<LWFParts>(true);
		foreach(var part in lwfPartsArray)
		{
			part.UnloadTexture ();
		}
		GlobalObject.Disk.TextureCacheClear ();
		Resources.UnloadUnusedAssets ();
	}
}

/*
 * Shows one referral success row. Awake caches the LWFParts component, and setItem relies on that
 * cache. setItem then picks the comment frame by type, fills in thumbnail, level and nickname, and
 * keeps the item in data.
 */
using UnityEngine;

public class ReferralSuccessList : MonoBehaviour {
	public ReferralListData data;

	private LWFParts lwfParts;

	public void Awake(){
		if(lwfParts == null){
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	//set
	public void setItem(ReferralListData item){
		LWF.Movie movie = lwfParts.lwfSearchMovieInstance("success_itemCommentMC");
		// A type of 0 shows frame 1 of the comment movie, and any other type shows frame 2.
		if(item.type == 0){
			movie.GotoAndStop(1);
		}else{
			movie.GotoAndStop(2);
		}
		lwfParts.SetTexture("0_success_itemImg", item.leadercard.GetThumbnailPath(ImageSize.Small,item.Data["leadercard"]["rank_id"].ToInt()));
		lwfParts.SetText("text_Lv", "Lv." + item.Data["level"].ToString());
		lwfParts.SetText("text_name", item.Data["nickname"].ToString());
		data = item;
	}
}

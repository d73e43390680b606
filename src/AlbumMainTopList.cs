/*
 * Shows one album card entry: setItem stores the data, picks the max or notMax frame of the list
 * clip and loads the card's medium thumbnail, or a placeholder icon when the data is null.
 */
using UnityEngine;

public class AlbumMainTopList : MonoBehaviour {
	public LWFParts lwfParts;

	public AlbumScene.ArchiveCardData myData;
	/// <summary>
	/// Falls back to the LWFParts on the same object when none was assigned.
	/// </summary>
	void Awake(){
		if(lwfParts == null){
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}
	public void setItem(AlbumScene.ArchiveCardData item){
		myData = item;
		if(myData == null){
			string imageURL = "Images/CardIcon/Medium/none";
			lwfParts.SetTexture("0_cardThumbImg",imageURL);
		}else{
			if(myData.is_level_max){
               
				lwfParts.MC("albumListMC").GotoAndStop("max");
                lwfParts.lwfObject.lwf.ForceExec(null, null);
                Debug.Log(lwfParts.MC("albumListMC"));
			}else{
				lwfParts.MC("albumListMC").GotoAndStop("notMax");
			}
		
			MCard cw = MCard.Get(myData.id);
			lwfParts.SetTexture("0_cardThumbImg",cw.GetThumbnailPath(ImageSize.Medium, myData.max_rank));
		   
		}
	}
}

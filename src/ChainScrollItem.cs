/*
 * Fills one row of a chain-skill list. It looks up the chain skill's master row by id and fills
 * the name, condition and effect texts, with the row's skill_name and in_count put into each
 * template through Trans. It then shows a card thumbnail in each of up to nine face slots.
 * LWFParts is fetched from the same GameObject on the first call and reused after that.
 */
using LWF;
using System.Collections;
using UnityEngine;
using System.Linq;
using HTTP;
using JSON;


/// <summary>
/// ChainListの個々の表示内容を決める部分
/// </summary>
public class ChainScrollItem: MonoBehaviour {
	
	LWFParts lwfParts;

	public void setItem(DeckPopup_ChainList.ChainSkillDispData data) {

		if (this.lwfParts == null) this.lwfParts = this.gameObject.GetComponent<LWFParts>();

		JsonParse chainSkillInfo = MasterData.Get("cardskill.chainskill", data.chainskill_id);

		this.lwfParts.SetText("text_chainName", 
          chainSkillInfo["name"].Trans(new Hashtable(){
            {"skill_name", data.key_name}, 
            {"in_count", data.in_count}}));

      this.lwfParts.SetText("text_chainRequirements", 
          chainSkillInfo["condition"].Trans(new Hashtable(){
            {"skill_name", data.key_name}, 
            {"in_count", data.in_count}}));

      this.lwfParts.SetText("text_chainEffect", 
          chainSkillInfo["description"].Trans(new Hashtable(){
            {"skill_name", data.key_name}, 
            {"in_count", data.in_count}}));
      // Slots are named faceImgSetMC1 to faceImgSetMC9. For 4 cards, slots 1–4 get thumbnails and
      // 5–9 are hidden, so a reused row never keeps old images. Cards past the ninth are not
      // shown.
      for(int index = 0; index < 9; index++){
        LWF.Movie thumbnailMovie = this.lwfParts.lwfObject.lwf.SearchMovieInstance("faceImgSetMC" + (index + 1));
        if(index < data.cardList.Count){
          thumbnailMovie.SetVisible(true);
          this.lwfParts.SetTexture("0_itemImg", data.cardList[index].GetThumbnailPath(ImageSize.Small), thumbnailMovie);
        }else{
          thumbnailMovie.SetVisible(false);
        }
      }
	}
}

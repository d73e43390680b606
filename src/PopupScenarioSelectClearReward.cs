/*
 * Fills a clear-reward popup. The area_clear flag picks the title and how each row's caption is
 * built. ScrollParts.setScroll then runs the callback once per reward entry to draw the entity
 * thumbnail, its name with quantity, and a caption. Area captions use the area and floor from the
 * area master table. Other rewards show a subdue count, or a final-reward text.
 */
using UnityEngine;
using System.Collections;

public class PopupScenarioSelectClearReward : MonoBehaviour {
	public GameObject clearRewardScrollArea;
	public LWFParts baseLWF;

	public void setItem(JSON.JsonParse reward_list, bool area_clear){
		GetText textDict = new GetText("ui_scenarioquest");
		if(area_clear){ baseLWF.SetText("text_popUpTitle", textDict["AREA_ARRIVALE_REWARD_TITLE"].ToString()); }
		else{ baseLWF.SetText("text_popUpTitle", textDict["RAID_BOSS_SUBDUE_COUNT_CLEAR_REWARD_TITLE"].ToString()); }

		// The whole area table is loaded once, outside the row callback, and each row indexes it
		// by its area_id.
		var area_master_data = MasterData.GetAll("scenarioquest.area");

		ScrollParts.setScroll(clearRewardScrollArea, reward_list.ToList (),
		(JSON.JsonParse obj, UIParts parts) => {
			var itemParts = parts as LWFParts;
			// Rows whose parts are not LWFParts are left untouched.
			if(itemParts == null){ return; }
				var entity = MEntity.Get(obj["entity_type"].ToInt(), obj["entity_id"].ToInt());
				itemParts.SetTexture("0_itemImg", entity.GetThumbnailPath(ImageSize.Medium));
				itemParts.SetTextFit("text_rewardName", entity.GetNameWithQuantity(obj["quantity"].ToInt()));

				if(area_clear){
					var area_id = obj["area_id"].ToInt();
					var floor_count = obj["floor_count"].ToInt();
					var area_master = area_master_data[area_id];
					var area_name_with_floor = area_master["name_with_floor"].Trans(new Hashtable() {{"count", floor_count}});
					itemParts.SetTextFit("text_rewardInfo", textDict.Trans("AREA_ARRIVALE", new Hashtable() {{"area", area_name_with_floor}}));

				}else{
					// A step of 0 shows the required subdue count. Any other step shows a fixed
					// final-reward text with no count.
					if(obj["step"].ToInt() == 0){
						itemParts.SetTextFit("text_rewardInfo", textDict.Trans("RAID_BOSS_SUBDUE_COUNT_CLEAR", new Hashtable() {{"count", obj["count"].ToInt()}}));
					}else{
						itemParts.SetTextFit("text_rewardInfo", textDict["RAID_BOSS_SUBDUE_COUNT_CLEAR_LAST"].ToString());
					}
				}
		});
	}
}

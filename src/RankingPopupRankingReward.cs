/*
 * Shows up to five rewards in the player ranking popup, each with a thumbnail, name and quantity
 * text taken from an entity looked up by type and id. The passed array is kept in rewardLst.
 */
using UnityEngine;
using JSON;
using LWF;

/// <summary>
/// プレイヤーランキングポップアップの報酬一覧
/// </summary>
public class RankingPopupRankingReward : MonoBehaviour {
	public JsonParse[] rewardLst;

	/// <summary>
	/// 単位の文言辞書
	/// </summary>
	private GetText _unitDict;

	private LWFParts lwfParts;

	private void Awake() {
		if (lwfParts == null) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}

		_unitDict = new GetText("label_unit");
	}

	/// <summary>
	/// 設定処理
	/// </summary>
	/// <param name="jsonList"></param>
	public void setItem(JsonParse[] jsonList) {
		
		// Every slot, playerRewardImg1 to 5, is rewritten on each call, and empty or unknown slots
		// get their name and quantity cleared, so no text from an earlier call is left behind.
		// Entries past the fifth are not shown.
		for (int i = 0; i < 5; ++i) {
			string index = (i + 1).ToString();

			Movie movieClip = lwfParts.lwfSearchMovieInstance("playerRewardImg" + index);

			if (i < jsonList.Length) {				
				IEntityModel entity = MEntity.Get(
				                                  jsonList[i]["entity_type"].ToInt()
				                                  ,jsonList[i]["entity_id"].ToInt()
				                                  );
				
				if (entity != null) {
					movieClip.SetVisible(true);
					lwfParts.SetTexture("0_itemImg100", entity.GetThumbnailPath(ImageSize.Small) , movieClip);

					lwfParts.SetTextFit("text_playerRewardName" + index, entity.Name);
					// Quantity formatting is left to the entity.
					lwfParts.SetText("text_playerRewardNum" + index, entity.GetQuantityText(jsonList[i]["quantity"].ToInt()));
				} else {
					movieClip.SetVisible(false);

					lwfParts.SetText("text_playerRewardName" + index, string.Empty);
					lwfParts.SetText("text_playerRewardNum" + index, string.Empty);
				}
			} else {
				movieClip.SetVisible(false);

				lwfParts.SetText("text_playerRewardName" + index, string.Empty);
				lwfParts.SetText("text_playerRewardNum" + index, string.Empty);
			}
		}

		rewardLst = jsonList;
	}
}

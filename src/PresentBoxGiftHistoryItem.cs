/*
 * Fills one gift history row in an LWF movie: pick date, thumbnail, name with quantity, and a
 * truncated message. Awake caches the LWFParts component, so setItem needs Awake to have run
 * first.
 */
using UnityEngine;
using JSON;

public class PresentBoxGiftHistoryItem : MonoBehaviour {
	public JsonParse data;

	private LWFParts lwfParts;
	private GetText textDict;

	void Awake () {
		lwfParts = lwfParts ?? gameObject.GetComponent<LWFParts>();
		textDict = textDict ?? new GetText("ui_presentBox");
	}

	public void setItem (JsonParse item) {
		var entity = (IGiftEntityModel)MEntity.Get(item["entity_type"].ToInt(), item["entity_value"].ToInt());

		lwfParts.SetText("text_date", PresentBoxUtil.formatDateTime(item["pick_at"].ToDateTime()));
		lwfParts.SetTexture("itemImg", entity.GetThumbnailPath(ImageSize.Small));

		var itemNameMC = lwfParts.lwfSearchMovieInstance("itemNameMC");
		var nameStr = entity.GetNameWithQuantity(item["quantity"].ToInt());
		// Cards use frame 1 with the year clip set from element_id; other items use frame 2.
		if (entity.IsCard) {
			itemNameMC.GotoAndStop(1);
			lwfParts.SetTextFit("text_cardName", nameStr);

			var yearMC = itemNameMC.SearchMovieInstance("yearMC");
			yearMC.GotoAndStop(entity.Data["element_id"].ToInt());
		} else {
			lwfParts.SetText("text_itemName", nameStr);
			itemNameMC.GotoAndStop(2);
		}
		var comment = Utils.StringUtils.Truncation (item["message"].ToString(), 25, 2);
		lwfParts.SetText("text_comment", comment);

		// data is assigned last, so if a step above throws, data still holds the previous item.
		data = item;
	}
}

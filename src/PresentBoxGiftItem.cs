/*
 * Fills one unclaimed gift row in an LWF movie, much like the history row but dated by created_at.
 * For cards it adds the gift quantity to the user's card_count and compares the total with
 * max_card. That check sets canPick and the receive button frame. The movie is then forced to run
 * once so the changes show at once.
 */
using UnityEngine;
using JSON;

public class PresentBoxGiftItem : MonoBehaviour {
	public JsonParse data;
	public IGiftEntityModel entity;
	private LWFParts lwfParts;

	private GetText textDict;

	public bool canPick = true;

	void Awake () {
		lwfParts = lwfParts ?? gameObject.GetComponent<LWFParts>();
		textDict = textDict ?? new GetText("ui_presentBox");
	}

	public void setItem (JsonParse j) {
		entity = (IGiftEntityModel)MEntity.Get(j["entity_type"].ToInt(), j["entity_value"].ToInt());
		lwfParts.SetTexture("itemImg", entity.GetThumbnailPath(ImageSize.Small));

		var itemNameMC = lwfParts.lwfSearchMovieInstance("itemNameMC");
		var itemPart = entity.GetQuantityText(j["quantity"].ToInt());
		lwfParts.SetText("text_date", PresentBoxUtil.formatDateTime(j["created_at"].ToDateTime()));

		var comment = Utils.StringUtils.Truncation(j["message"].ToString(), 21, 2);
		lwfParts.SetText("text_comment", comment);

		var nameStr = entity.GetNameWithQuantity(j["quantity"].ToInt());

		var receiveMC = lwfParts.lwfSearchMovieInstance("receiveMC");
		if (entity.IsCard) {
			itemNameMC.GotoAndStop(1);

			var card = (MCard)entity;
			lwfParts.SetTextFit("text_cardName", nameStr);
			var yearMC = itemNameMC.SearchMovieInstance("yearMC");
			yearMC.GotoAndStop(entity.Data["element_id"].ToInt());

			var user = MUser.Get();
			// With card_count 98, quantity 3 and max_card 100, the total is 101, which exceeds the
			// limit, so the button is deactivated; a total of exactly 100 still allows picking.
			var card_count = user.Data["card_count"].ToInt() + j["quantity"].ToInt();
			if (user.Data["max_card"].ToInt() < card_count) {
				receiveMC.GotoAndStop("deactivate");
				canPick = false;
			} else {
				receiveMC.GotoAndStop(1);
				canPick = true;
			}

		} else {
			lwfParts.SetText("text_itemName", nameStr);
			itemNameMC.GotoAndStop(2);
			receiveMC.GotoAndStop(1);
			canPick = true;
		}
		data = j;
		// Runs the LWF movie once so the frame and text changes made above are applied
		// immediately.
		lwfParts.lwfObject.lwf.ForceExec(null, null);
	}

}

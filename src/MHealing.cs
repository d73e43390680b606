/*
 * Describes a healing item that restores activity or battle points, with quantity texts built from
 * the entity_unit fixture. The three quantity text methods share the private QuantityText helper,
 * which swaps the special quantity 999 for a localized all-healing phrase before the template is
 * filled.
 */
using System.Collections;
using Utils;
using JSON;

public class MHealing : MAEntityModel<MHealing>
{
	public MHealing (int pk) : base(pk, "point.healing")
	{
		quantityTextLabel = "Healing";
	}

	/// <summary>
	/// Reads user state through the MUserCore singleton, so every MHealing sees the same current
	/// points.
	/// </summary>
	MUser User = new MUser();

	public override int EntityType {
		get {
			return 1101;
		}
	}

	// 値段のBOXでマイナスしちゃいけないのでその対応
	public bool isExchange(){
		long ap = User.Data["activity_point"].ToLong();
		long bp = User.Data["battle_point"].ToLong();

		// EntityId 1 checks activity points and 2 checks battle points, and any other id returns
		// false. Example: activity_point 10 with max_activity_point 10 returns false, while 9
		// returns true.
		if (EntityId == 1)  {
			if (ap < User.Data["max_activity_point"].ToInt()) {
				return true;
			}
		} else if (EntityId == 2) {
			if (bp < User.Data["max_battle_point"].ToInt()) {
				return true;
			}
		}
		return false;
	}


	const int ALL_HEARING_VALUE = 999;
	static GetText entityText;
	private string QuantityText(int quantity) {
		if (quantity == ALL_HEARING_VALUE) {
			// The GetText table is created on first use and kept in a static field for all
			// instances.
			if (entityText == null) {
				entityText = new GetText ("entity_healing");
			}
			return entityText ["ALL_HEALING"].ToString();
		}
		return quantity.ToString ();
	}

	public override string GetQuantityText(int quantity) {
		JSON.JsonParse QuantityText = MasterData.Get("fixture.entity_unit", quantityTextLabel) ["quantity"];
		return QuantityText.Trans(new Hashtable (){ { "count" , this.QuantityText(quantity) } });
	}

	public override string GetNameWithQuantity(int quantity) {
		JSON.JsonParse QuantityText = MasterData.Get("fixture.entity_unit", quantityTextLabel) ["quantity_with_name"];
		return QuantityText.Trans(new Hashtable () { { "count", this.QuantityText (quantity) }, { "name", Name } });
	}

	public override string GetNameWithQuantityInnerText(int quantity) {
		JSON.JsonParse QuantityText = MasterData.Get("fixture.entity_unit", quantityTextLabel) ["quantity_with_name_inner_text"];
		return QuantityText.Trans(new Hashtable () { { "count", this.QuantityText(quantity) }, { "name", this.Name } });
	}

	public override string GetImagePath(ImageSize size)
	{
		return string.Format("Images/Common/{0}/{1}", sizeStringList[(int)size], "healing" + pk);
	}
}

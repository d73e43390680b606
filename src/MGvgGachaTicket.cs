/*
 * Describes a GVG gacha ticket whose name and description come from one row of the gvggashapon
 * master table, keyed by this ticket's pk as a string. The whole table is fetched once into a
 * static field shared by all instances, then indexed on every access.
 */
using Utils;
using JSON;
using UnityEngine;

public class MGvgGachaTicket : MAEntityModel<MGvgGachaTicket>
{
	public MGvgGachaTicket (int pk) : base(pk, "charactor.charactor")
	{
		quantityTextLabel = "GachaTicket";
	}

	static JSON.JsonParse StaticGvgGachaData = null;
	public JSON.JsonParse GvgGachaData {
		get {
			if (StaticGvgGachaData == null) {
				StaticGvgGachaData = MasterData.GetAll("fgacha.gvggashapon");
			}
			return StaticGvgGachaData[pk.ToString()];
		}
	}

	public override int EntityType {
		get {
			return 33;
		}
	}

	public override string Name {
		get {
			return GvgGachaData["ticket_name"].ToString();
		}
	}

	public override string Description {
		get {
			return GvgGachaData["ticket_description"].ToString();
		}
	}


	public override string GetImagePath(ImageSize size)
	{
	 return string.Format("Images/GashaponTicketGvg/{0}/{1}", sizeStringList[(int)size], pk);
	}

}

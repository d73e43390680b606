/*
 * Describes a raid gacha ticket whose texts come from the raidgashapon master table, cached once
 * in a static field shared by all instances. pk 0 selects row "1" and any other pk selects row
 * "2", and the image number follows the same split.
 */
using System.Collections;
using Utils;
using JSON;
using UnityEngine;

public class MRaidGachaTicket : MAEntityModel<MRaidGachaTicket>
{
	public MRaidGachaTicket (int pk) : base(pk, "charactor.charactor")
	{
		quantityTextLabel = "GachaTicket";
	}

	static JSON.JsonParse StaticRaidGachaData = null;
	public JSON.JsonParse RaidGachaData {
		get {
			if (StaticRaidGachaData == null) {
				StaticRaidGachaData = MasterData.GetAll("fgacha.raidgashapon");
			}
			if (pk==0){
				return StaticRaidGachaData["1"];
			} else {
				return StaticRaidGachaData["2"];
			}
			
		}
	}

	public override int EntityType {
		get {
			return 32;
		}
	}

	public override string Name {
		get {
			if (pk == 0) {
				return RaidGachaData ["ticket_name"].ToString ();
			} else {
				// For non-zero pk the template is filled with boss_name taken from this entity's
				// own name in Data, so each boss gets its own ticket text; Description does the
				// same.
				return RaidGachaData ["ticket_name"].Trans (new Hashtable (){ 
					{ "boss_name", Data["name"].ToString() },
				});
			}
		}
	}

	public override string Description {
		get {
            if (pk == 0)
            {
                return RaidGachaData ["ticket_description"].ToString ();
			} else {
				return RaidGachaData ["ticket_description"].Trans (new Hashtable (){ 
					{ "boss_name", Data["name"].ToString() },
				});
			}
		}
	}

	public override string GetImagePath(ImageSize size) {
		int num = 0;
		if (pk == 0) {
			num = 1;
		} else { 
			num = 2;
		}
		return string.Format ("Images/RaidGashaponTicket/{0}/{1}", sizeStringList [(int)size], num);
	}
}

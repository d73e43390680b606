/*
 * Describes a treasure entity from the treasure master table, with series data looked up in the
 * treasureseries table by series_id. CreateText gathers these into a keyed text dictionary, and
 * seriesName and acquirePoint repeat the series lookup on every access.
 */
using System.Collections.Generic;
using JSON;
using Utils;

public class MTreasure : MAEntityModel<MTreasure>
{
	public MTreasure (int treasure_id) : base(treasure_id, "treasure.treasure")
	{
		quantityTextLabel = "Treasure";
	}

	public override string Name
	{
		get {
			return Data["name"].ToString();
		}
	}

	public override int EntityType {
		get {
			return 3;
		}
	}
	#region implemented abstract members of MEntity

	protected override Dictionary<string, string> CreateText ()
	{
		var rtn = new Dictionary<string, string>();
		rtn.Add("NAME", this.Data["name"].ToString());
		rtn.Add("SERIES_ID", this.Data["series_id"].ToString());
		// Each of these three lines fetches the same series row again; all keys are distinct, so
		// Add cannot throw on a duplicate.
		rtn.Add("SERIES_NAME", MasterData.Get("treasure.treasureseries", this.Data["series_id"].ToInt())["name"].ToString());
		rtn.Add("ACQUIRE_POINT", MasterData.Get("treasure.treasureseries", this.Data["series_id"].ToInt())["acquire_point"].ToString());
		rtn.Add("CONSUME_POINT", MasterData.Get("treasure.treasureseries", this.Data["series_id"].ToInt())["consume_point"].ToString());
		rtn.Add("DESCRIPTION", this.Data["description"].ToString());
		return rtn;
	}

	#endregion


	public override string GetImagePath(ImageSize size)
	{
		return string.Format("Images/Treasure/{0}/{1}",  sizeStringList[(int)size], pk);
	}

	public string seriesName {
		get {
			return MasterData.Get ("treasure.treasureseries", this.Data ["series_id"].ToInt()) ["name"].ToString ();
		}
	}

	public int acquirePoint {
		get {
			// Returns the value as int, unlike the string stored under ACQUIRE_POINT.
			return MasterData.Get ("treasure.treasureseries", this.Data ["series_id"].ToInt()) ["acquire_point"].ToInt();
		}
	}
}

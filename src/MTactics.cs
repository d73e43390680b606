/*
 * Describes a tactics entity from the tactics master table; its full image and its icon come from
 * separate folders, both named by pk.
 */
using Utils;
using JSON;
using UnityEngine;

public class MTactics : MAEntityModel<MTactics>
{
	public MTactics (int pk) : base(pk, "tactics.tactics")
	{
		quantityTextLabel = "Tactics";
	}

	public override int EntityType {
		get {
			return 4;
		}
	}

	public override string GetImagePath(ImageSize size)
	{
		return string.Format("Images/Tactics/{0}/{1}", sizeStringList[(int)size], pk);
	}

	public override string GetThumbnailPath(ImageSize size)
	{
		return string.Format("Images/TacticsIcon/{0}/{1}", sizeStringList[(int)size], pk);
	}
}

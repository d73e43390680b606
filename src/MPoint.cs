/*
 * Describes a point currency whose unit label is chosen by pk: 1, 2 and 3 map to fixed labels, and
 * any other pk keeps an empty label. Images are named by the row's image_name.
 */
using JSON;
using Utils;

public class MPoint : MAEntityModel<MPoint>
{
	public MPoint (int pk) : base(pk, "point.point")
	{
		quantityTextLabel = string.Empty;
		switch (pk)
		{
		case 1:
			quantityTextLabel = "Money";
			break;
		case 2:
			quantityTextLabel = "GachaPoint";
			break;
		case 3:
			quantityTextLabel = "RareMedal";
			break;
		}
	}

	public override int EntityType {
		get {
			return 2;
		}
	}

	public override string GetImagePath(ImageSize size)
	{
		return string.Format("Images/Common/{0}/{1}", sizeStringList[(int)size], Data["image_name"].ToString());
	}
}

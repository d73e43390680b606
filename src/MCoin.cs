/// <summary>
/// Hard-currency entity read from the point.point row keyed by the HC entity type value. Its image
/// is named by that row's image_name.
/// </summary>
public class MCoin : MAEntityModel<MCoin>
{
    public MCoin(int pk) : base((int)ENTITY_TYPE.ENTITY_TYPE_HC, "point.point")
    {
        this.quantityTextLabel = "Coin";
    }

    public override int EntityType
    {
        get { return (int)ENTITY_TYPE.ENTITY_TYPE_HC;}
    }

    public override string GetImagePath(ImageSize size)
    {
        return string.Format("Images/Common/{0}/{1}", sizeStringList [(int)size], Data["image_name"].ToString());
    }
}

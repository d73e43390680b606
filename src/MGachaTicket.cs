/// <summary>
/// Gacha ticket entity from fgacha.gashaponcommodity. Its Name and Description come from
/// ticket_name and ticket_description instead of the base name fields, and its image path is keyed
/// by primary key.
/// </summary>
public class MGachaTicket : MAEntityModel<MGachaTicket>
{
    public MGachaTicket(int pk) : base(pk, "fgacha.gashaponcommodity")
    {
        this.quantityTextLabel = "GachaTicket";
    }

    public override int EntityType
    {
        get{ return (int)ENTITY_TYPE.ENTITY_TYPE_GASHAPON_TICKET;}
    }

    public override string Name
    {
        get
        {
            return Data["ticket_name"].ToString();
        }
    }

    public override string Description
    {
        get
        {
            return Data["ticket_description"].ToString();
        }
    }

    public override string GetImagePath(ImageSize size)
    {
        return string.Format("Images/GashaponTicket/{0}/{1}", sizeStringList [(int)size], pk);
    }
}

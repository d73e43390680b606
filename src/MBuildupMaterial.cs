/// <summary>
/// Buildup material entity read from card.buildupmaterial by primary key. The constructor also
/// loads its rarity from rarity_id and sets the quantity label. Image, NF image and icon paths
/// share one pattern of folder, size folder from sizeStringList, then pk.
/// </summary>
public class MBuildupMaterial : MAEntityModel<MBuildupMaterial>, ICardModel
{
	public MBuildupMaterial (int pk) : base (pk, "card.buildupmaterial")
	{
        this.Rarity = new MCardRarity(this.Data["rarity_id"].ToInt());
        this.quantityTextLabel = "BuildupMaterial";    
    }

    public MCardRarity Rarity { get; private set; }

    public override int EntityType
    {
        get{ return (int)ENTITY_TYPE.ENTITY_TYPE_BUILDUPMATERIAL;}
    }

    public override string GetImagePath(ImageSize size)
    {
        return string.Format("Images/BuildupMaterial/{0}/{1}", sizeStringList [(int)size], pk);
    }

    public string GetImagePathNF (ImageSize size)
    {
        return string.Format("Images/BuildupMaterialNF/{0}/{1}", sizeStringList [(int)size], pk);
    }

    public override string GetThumbnailPath (ImageSize size)
    {
        return string.Format ("Images/BuildupMaterialIcon/{0}/{1}", sizeStringList [(int)size], pk);
    }
}

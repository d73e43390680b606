/*
 * Shared base for master-data models that can be granted as entities. Subclasses fix EntityType,
 * supply an image path and set quantityTextLabel, which selects the fixture.entity_unit row used
 * to format quantity strings. The Is* flags compare EntityType with ENTITY_TYPE members, and
 * EntityId defaults to the primary key.
 */
using System.Collections;

public abstract class MAEntityModel<T> : MADataModel<T>, IEntityModel, IGiftEntityModel
{
    public MAEntityModel (int pk, string dataName) : base (pk, dataName)
	{
	}

    public abstract int EntityType{get;}

    public virtual int EntityId { get { return pk; } }

    /// <summary>
    /// Key into fixture.entity_unit. Each subclass shown sets it in its constructor, and every
    /// quantity method reads it on each call.
    /// </summary>
    protected string quantityTextLabel { get; set; }

    /// <summary>
    /// Reads the quantity template from the entity_unit row for quantityTextLabel and fills its
    /// count placeholder through Trans. For example, label Card with quantity 3 fills count with 3.
    /// </summary>
    public virtual string GetQuantityText(int quantity)
    {
        JSON.JsonParse param = MasterData.Get("fixture.entity_unit", quantityTextLabel) ["quantity"];
        return param.Trans (new Hashtable () {
            { "count", quantity }
        });
    }

    /// <summary>
    /// Uses the same lookup as GetQuantityText but with the quantity_with_name template, which also
    /// receives Name. An overridden Name, such as a card's rarity suffix, therefore appears in the
    /// result.
    /// </summary>
    public virtual string GetNameWithQuantity(int quantity)
    {
        JSON.JsonParse param = MasterData.Get("fixture.entity_unit", quantityTextLabel) ["quantity_with_name"];
        return param.Trans(new Hashtable () {
            { "count", quantity },
            { "name", Name }
        });
    }

    public virtual string GetNameWithQuantityInnerText(int quantity)
    {
        JSON.JsonParse param = MasterData.Get ("fixture.entity_unit", quantityTextLabel) ["quantity_with_name_inner_text"];
        return param.Trans(new Hashtable () {
            { "count", quantity },
            { "name", Name }
        });
    }

    public abstract string GetImagePath(ImageSize size);

    public virtual string GetThumbnailPath(ImageSize size) { return GetImagePath (size); }

    public bool IsPoint { get { return EntityType == (int)ENTITY_TYPE.ENTITY_TYPE_POINT; } }
    public bool IsCard { get { return EntityType == (int)ENTITY_TYPE.ENTITY_TYPE_CARD; } }
    public bool IsBuildupMaterial { get { return EntityType == (int)ENTITY_TYPE.ENTITY_TYPE_BUILDUPMATERIAL; } }
    public bool IsGachaTicket { get { return EntityType == (int)ENTITY_TYPE.ENTITY_TYPE_GASHAPON_TICKET; } }
    public bool IsRaidGachaTicket { get { return EntityType == (int)ENTITY_TYPE.ENTITY_TYPE_RAID_GASHAPON_TICKET; } }
    public bool IsGvgGachaTicket { get { return EntityType == (int)ENTITY_TYPE.ENTITY_TYPE_GVG_GASHAPON_TICKET; } }
    public bool IsTreasure { get { return EntityType == (int)ENTITY_TYPE.ENTITY_TYPE_TREASURE; } }
    public bool IsTactics { get { return EntityType == (int)ENTITY_TYPE.ENTITY_TYPE_TACTICS; } }
    public bool IsCoin { get { return EntityType == (int)ENTITY_TYPE.ENTITY_TYPE_HC; } }

    /// <summary>
    /// Points are told apart by primary key: pk 1 counts as money, 2 as gacha points and 3 as rare
    /// medals. Each check holds only when EntityType is the point type.
    /// </summary>
    public bool IsMoney { get { return IsPoint && pk == 1; } }
    public bool IsGachaPoint { get { return IsPoint && pk == 2; } }
    public bool IsRareMedal { get { return IsPoint && pk == 3; } }
}

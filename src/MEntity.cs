/// <summary>
/// Factory that maps an entity type number to its master model. Cards come from MCard's cache, and
/// seven other types are built fresh through MADataModel&lt;T&gt;.Get with the entity id. The coin
/// type passes 0 instead of entityId, and an unrecognized type returns null.
/// </summary>
public class MEntity
{
    public static IEntityModel Get(int entityType, int entityId)
    {
        switch ((ENTITY_TYPE)entityType) {
        case ENTITY_TYPE.ENTITY_TYPE_POINT:
            return MADataModel<MPoint>.Get(entityId);
        case ENTITY_TYPE.ENTITY_TYPE_CARD:
            return MCard.Get(entityId);
        case ENTITY_TYPE.ENTITY_TYPE_BUILDUPMATERIAL:
            return MADataModel<MBuildupMaterial>.Get(entityId);
        case ENTITY_TYPE.ENTITY_TYPE_GASHAPON_TICKET:
            return MADataModel<MGachaTicket>.Get(entityId);
        case ENTITY_TYPE.ENTITY_TYPE_RAID_GASHAPON_TICKET:
            return MADataModel<MRaidGachaTicket>.Get(entityId);
        case ENTITY_TYPE.ENTITY_TYPE_GVG_GASHAPON_TICKET:
            return MADataModel<MGvgGachaTicket>.Get(entityId);
        case ENTITY_TYPE.ENTITY_TYPE_TREASURE:
            return MADataModel<MTreasure>.Get(entityId);
        case ENTITY_TYPE.ENTITY_TYPE_TACTICS:
            return MADataModel<MTactics>.Get(entityId);
        case ENTITY_TYPE.ENTITY_TYPE_HC:
            return MADataModel<MCoin>.Get(0);
        case ENTITY_TYPE.ENTITY_TYPE_HEALING:
            return MADataModel<MHealing>.Get(entityId);
        default:
            return null;
        }
    }
}

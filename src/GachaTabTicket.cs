/*
 * Builds the ticket gacha tab's list of owned tickets. setData turns three JSON maps of ticket id
 * to quantity into TicketData entries and sorts each group. It joins them as ordinary tickets,
 * then raid tickets, then guild-battle tickets. showInitialScreen hands that array to the scroll
 * list, where each row sets itself up from its entry. The draw and paging methods do nothing here.
 */
using System;
using System.Linq;

public class TicketData {
    public int EntityType { get; private set; }
    public int TicketId { get; private set; }
    public int quantity { get; private set; }
    public IDataModel entity { get; private set; }

    /// <summary>
    /// Resolves the entity model at construction, so the sort comparers can read its pk and data.
    /// </summary>
    public TicketData(int entityType, int entityId, int quantity ) {
        TicketId = entityId;
        this.quantity = quantity;
        this.entity = MEntity.Get( entityType, entityId );
        EntityType = entityType;
    }
}

public class GachaTabTicket : AbstractGachaTab {
    private TicketData[] m_ticketAry;
    public ScrollParts scroll;
    // --------------------------------------------------------- //
    override public bool isEnable() {
        return true;
    }

    override public string getFrameName() {
        return "ticketGacha";
    }

    override public void setData( JSON.JsonParse data ) {
        TicketData[] ticketAry =
            Array.ConvertAll(
                data["possession_ticket"].Items,
                obj => new TicketData( (int)ENTITY_TYPE.ENTITY_TYPE_GASHAPON_TICKET, int.Parse(obj.Key), obj.Value.ToInt() ));

        // Sorts by the display_order of the ticket's gashapon. Ties fall to the display_order
        // looked up with the ticket's own pk, then to pk ascending. Each comparison fetches
        // gashapon data for both sides.
        Array.Sort( ticketAry, ( x, y ) => {
            int num1 = GachaManager.GetGashapon( x.entity.Data[ "gashapon_id" ].ToInt())["display_order"].ToInt();
            int num2 = GachaManager.GetGashapon( y.entity.Data[ "gashapon_id" ].ToInt())["display_order"].ToInt();
            int num3 = num1 - num2;
            if ( num3 == 0 )
            {
                num1 = GachaManager.GetGashapon( x.entity.pk )["display_order"].ToInt();
                num2 = GachaManager.GetGashapon( y.entity.pk )["display_order"].ToInt();
                num3 = num1 - num2;
            }
            if ( num3 == 0 )
            {
                num3 = x.entity.pk - y.entity.pk;
            }
            return num3;
        });


        TicketData[] raidTicketAry =
            Array.ConvertAll(
                data[ "possession_raidgacha_ticket" ].Items,
                obj => new TicketData( (int)ENTITY_TYPE.ENTITY_TYPE_RAID_GASHAPON_TICKET, int.Parse( obj.Key ), obj.Value.ToInt() ) );

        Array.Sort( raidTicketAry, ( x, y ) => {
                return x.entity.pk - y.entity.pk;
        });

        ticketAry = ticketAry.Concat( raidTicketAry ).ToArray();


        TicketData[] guildTicketAry =
            Array.ConvertAll(
                data[ "possession_gvggacha_ticket" ].Items,
                obj => new TicketData( (int)ENTITY_TYPE.ENTITY_TYPE_GVG_GASHAPON_TICKET, int.Parse( obj.Key ), obj.Value.ToInt() ) );

        Array.Sort( guildTicketAry, ( x, y ) => {
                return x.entity.pk - y.entity.pk;
        });


        // Raid tickets were appended before this, so the final order is ordinary, raid,
        // guild-battle, with each group sorted on its own.
        m_ticketAry = ticketAry.Concat( guildTicketAry ).ToArray();

    }		

    override public void showInitialScreen() {
        arrow.SetActive( false );
        detail.SetActive( false );

        scroll.SetNoneDataText( m_textDict[ "NOT_HAVE_TICKETS_TEXT" ].ToString() );

        ScrollParts.setScroll<TicketData>( "TicketGachaScrollArea", m_ticketAry, ( item, parts )
            => {
                parts.gameObject.GetComponent<GachaListTicket>().setup( item as TicketData );
        });
        
    }

    override public void goPrev() {
    }

    override public void goNext() {
    }

    override public void drawGachaSingle() {
    }

    override public void drawGachaMulti() {
    }

    override public void drawGachaMulti( int count ) {
    }

    override public void showDetailPopup() {
    }
}

/*
 * Shows one owned gacha ticket row and turns its button taps into draw requests. Awake caches the
 * row's LWF parts, the ui_gacha text table and the raid and GVG gacha master tables. setup must
 * run after Awake; it fills the name, count, button captions, button states and icon from a
 * TicketData. The single and multi buttons both go through doConfirm, which picks an API path and
 * id field by ticket type, builds the ticket's display name, and hands a GachaProcess a validation
 * handler and a response handler. Both handlers close over this component, so they read and write
 * the owned count kept here.
 */
using System.Collections;
using UnityEngine;


public class GachaListTicket : MonoBehaviour, UIReceiver
{
    LWFParts lwfParts;

    /// <summary>
    /// Ticket kind and id from setup; they select the API path, the request field name, the name
    /// lookup and the detail page path in every later switch.
    /// </summary>
    private ENTITY_TYPE ticketType;
    private int ticket_id;
    // 所持数
    private int ticketCount;

    private GetText textDict;
    private JSON.JsonParse raidMaster;
    private JSON.JsonParse gvgMaster;


    public void UIReceiverReset()
    {
    }
    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    /// <summary>
    /// Each cache is filled only while still null, so repeated Awake calls keep the first
    /// instances.
    /// </summary>
    public void Awake()
    {
        if (lwfParts == null)
        {
            lwfParts = gameObject.GetComponent<LWFParts>();
        }

        if (textDict == null)
        {
            textDict = new GetText("ui_gacha");
        }

        if (raidMaster == null)
        {
            raidMaster = MasterData.GetAll("fgacha.raidgashapon");
        }

        if (gvgMaster == null)
        {
            gvgMaster = MasterData.GetAll("fgacha.gvggashapon");
        }

    }


    /// <summary>
    /// Caps a draw at ten tickets: 15 gives 10 and 7 gives 7, while zero or negative counts come
    /// back unchanged.
    /// </summary>
    private int calcConsumeTicket(int ticketCount)
    {
        if (ticketCount > 10)
        {
            return 10;
        }

        return ticketCount;
    }


    public void setup(TicketData ticket)
    {


        this.ticketType = (ENTITY_TYPE)ticket.EntityType;
        this.ticket_id = ticket.TicketId;
        this.ticketCount = ticket.quantity;

        // consumeTicket is what the multi button would spend; with 15 owned it is 10, with 1 owned
        // it is 1.
        int consumeTicket = this.calcConsumeTicket(ticketCount);
        GetText.Value btnMessage = textDict["TICKET_BUTTON_TEXT"];

        //　ここからdb情報
        this.lwfParts.SetTextFit("text_ticketName", ticket.entity.Name);
        this.lwfParts.SetTextFit("text_ticketInfo", ticket.entity.Description);

        this.lwfParts.SetText("text_ticketNum", ticketCount.ToString());
        // The single caption always reads one draw for one ticket, and it is cleared when nothing
        // is owned.
        if (ticketCount > 0)
        {
            this.lwfParts.SetText(
                "text_gachaSingleBtnComment",
                btnMessage.Trans(new Hashtable { { "count", 1 }, { "consume", 1 } })
            );
        }
        else
        {
            this.lwfParts.SetText("text_gachaSingleBtnComment", string.Empty);
        }

        // The multi caption appears only when more than one ticket would be spent, so owning
        // exactly one leaves it blank.
        if (consumeTicket > 1)
        {
            this.lwfParts.SetText(
                "text_gachaMultiBtnComment",
                btnMessage.Trans(new Hashtable { { "count", consumeTicket }, { "consume", consumeTicket } })
            );
        }
        else
        {
            this.lwfParts.SetText("text_gachaMultiBtnComment", string.Empty);
        }

        // ボタンの有効化/無効かは最後に設定なので変更するならここ
        var gachaSingleBtnMC = this.lwfParts.lwfSearchMovieInstance("ticketGachaSingleBtnMC");
        var gachaMultiBtnMC = this.lwfParts.lwfSearchMovieInstance("ticketGachaMultiBtnMC");

        if (gachaSingleBtnMC != null)
        {
            // Owning any ticket stops the single button on frame 1, otherwise on its deactivate
            // frame; the multi button below needs at least two owned, so owning 1 gives one active
            // and one deactivated button.
            if (consumeTicket > 0)
            {
                gachaSingleBtnMC.GotoAndStop(1);
            }
            else
            {
                gachaSingleBtnMC.GotoAndStop("deactivate");
            }
        }

        if (gachaMultiBtnMC != null)
        {
            if (ticketCount > 1)
            {
                gachaMultiBtnMC.GotoAndStop(1);
            }
            else
            {
                gachaMultiBtnMC.GotoAndStop("deactivate");
            }
        }

        string imageUri = string.Empty;
        // Each ticket type keeps its image path on a different entity class, so ticket.entity is
        // cast by type; any other type leaves imageUri empty when it reaches SetTexture.
        switch (this.ticketType)
        {
            case ENTITY_TYPE.ENTITY_TYPE_GASHAPON_TICKET:
                imageUri = ((MGachaTicket)ticket.entity).GetImagePath(ImageSize.Small);
                break;
            case ENTITY_TYPE.ENTITY_TYPE_RAID_GASHAPON_TICKET:
                imageUri = ((MRaidGachaTicket)ticket.entity).GetImagePath(ImageSize.Small);
                break;
            case ENTITY_TYPE.ENTITY_TYPE_GVG_GASHAPON_TICKET:
                imageUri = ((MGvgGachaTicket)ticket.entity).GetImagePath(ImageSize.Small);
                break;
        }

        this.lwfParts.SetTexture("0_ticketGachaIcon", imageUri);
    }


    // リクエスト開始
    private void doConfirm(bool is_bulk)
    {
        // Each ticket type posts to its own draw endpoint and sends ticket_id under a different
        // field name; use_ticket is added after the switch.
        GachaProcess gp = null;
        switch (this.ticketType)
        {
            case ENTITY_TYPE.ENTITY_TYPE_GASHAPON_TICKET:
                gp = GachaManager.NewProcess("/api/gacha/draw_gacha");
                gp.SetRequestData("commodity_id", ticket_id);
                break;
            case ENTITY_TYPE.ENTITY_TYPE_RAID_GASHAPON_TICKET:
                gp = GachaManager.NewProcess("/api/gacha/draw_raidgacha");
                gp.SetRequestData("charactor_id", ticket_id);
                break;
            case ENTITY_TYPE.ENTITY_TYPE_GVG_GASHAPON_TICKET:
                gp = GachaManager.NewProcess("/api/gacha/draw_gvggacha");
                gp.SetRequestData("ticket_id", ticket_id);
                break;
        }
        gp.SetRequestData("use_ticket", true);

        var ticket_name = System.String.Empty;
        // Display name for the confirm text: normal tickets take the commodity name from
        // GachaManager's master data, and GVG tickets take the gvg master row keyed by the id as a
        // string.
        switch (this.ticketType)
        {
            case ENTITY_TYPE.ENTITY_TYPE_GASHAPON_TICKET:
                ticket_name = GachaManager.GetCommodity(ticket_id)["name"].ToString();
                break;
            case ENTITY_TYPE.ENTITY_TYPE_RAID_GASHAPON_TICKET:
                // A positive raid id is looked up in the charactor master, and that name fills
                // boss_name in row "2" of the raid master; an id of zero or less uses row "1" as
                // it is.
                if (ticket_id > 0)
                {
                    var charactor = MasterData.Get("charactor.charactor", ticket_id);
                    var charactor_name = charactor["name"].ToString();
                    ticket_name = raidMaster["2"]["name"].Trans(new Hashtable
                    {
                        { "boss_name", charactor_name }
                    });

                }
                else
                {
                    ticket_name = raidMaster["1"]["name"].ToString();
                }

                break;
            case ENTITY_TYPE.ENTITY_TYPE_GVG_GASHAPON_TICKET:
                ticket_name = gvgMaster[ticket_id.ToString()]["name"].ToString();
                break;
        }

        // Runs inside GachaProcess.Start before any popup, so it must set the quantity and both
        // confirm lines; returning false stops the draw. Because it reads ticketCount at call
        // time, a retry from the result scene checks the count that the last response stored.
        gp.SetValidationHandler(new GachaProcess.ValidationDelegate((process) =>
        {
            if (ticketCount <= 0)
            {
                Singleton<PopupManager>.instance.showErrorPopup(
                    textDict["TICKET_VALIDATION_FAILED"].ToString()
                );
                return false;
            }

            // A single draw spends one ticket and a bulk draw spends up to ten; for example, 15
            // owned gives quantity 10 and a confirm subtext of 15 before and 5 after.
            var consumeTicket = 1;
            if (is_bulk)
            {
                consumeTicket = this.calcConsumeTicket(ticketCount);
            }

            // GVG draws skip the card capacity check; other types need a free card slot for every
            // ticket spent, or the full-card popup shows instead.
            if (this.ticketType != ENTITY_TYPE.ENTITY_TYPE_GVG_GASHAPON_TICKET && !GachaManager.validateCapacity(consumeTicket))
            {
                Singleton<PopupManager>.instance.showFullCardPopup();
                return false;
            }

            process.SetRequestData("quantity", consumeTicket);

            process.SetConfirmText(
                textDict["TICKET_CONFRIM_MAINTEXT"].Trans(new Hashtable
                {
                    { "consume", consumeTicket },
                    { "count", consumeTicket },
                    { "name", ticket_name }
                }),
                textDict["TICKET_CONFRIM_SUBTEXT"].Trans(new Hashtable
                {
                    { "before", ticketCount },
                    { "after", (ticketCount - consumeTicket) }
                })
            );

            return true;
        }));

        // The server's remaining ticket_quantity replaces the local count before control moves to
        // the result movie and scene.
        gp.SetResponseHandler((process, response) =>
        {
            this.ticketCount = response.data["ticket_quantity"].ToInt();
            process.GotoResultScene(response.data);
        });

        gp.Start();
    }

    // 確認

    private void e_detailBT(UIEvent e)
    {
        // Only touch events open the detail page; the page path depends on the ticket type and
        // ends with the ticket id.
        if (!e.touchEventp())
        {
            return;
        }


        switch (this.ticketType)
        {
            case ENTITY_TYPE.ENTITY_TYPE_GASHAPON_TICKET:
                Singleton<PopupManager>.instance.showNewsPopup(string.Format("/gashapon/detail/{0}/", ticket_id), 2);
                break;
            case ENTITY_TYPE.ENTITY_TYPE_RAID_GASHAPON_TICKET:
                Singleton<PopupManager>.instance.showNewsPopup(string.Format("/gashapon/raid/detail/{0}/", ticket_id), 2);
                break;
            case ENTITY_TYPE.ENTITY_TYPE_GVG_GASHAPON_TICKET:
                Singleton<PopupManager>.instance.showNewsPopup(string.Format("/gashapon/gvg/detail/{0}/", ticket_id), 2);
                break;
        }
    }

    // 1枚消費
    private void e_gachaSingleBT(UIEvent e)
    {
        // Both draw buttons accept a single tap or a long press and differ only in the bulk flag
        // they pass to doConfirm.
        if ((!e.singleTapEventp()) && (!e.longPressEventp()))
        {
            return;
        }

        this.doConfirm(false);
    }

    // 消費可能な分だけ消費する
    private void e_gachaMultiBT(UIEvent e)
    {
        if ((!e.singleTapEventp()) && (!e.longPressEventp()))
        {
            return;
        }

        this.doConfirm(true);
    }
}

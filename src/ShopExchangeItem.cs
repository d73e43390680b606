/*
 * Fills one shop exchange row from an exchange record and its optional purchase history. The row
 * shows the name, description, seal cost and entity thumbnail. It switches to its "deactivate"
 * frame when any positive limit has been reached, then keeps the record in exchange.
 */
using LWF;
using UnityEngine;
using Utils;
using HTTP;
using JSON;

public class ShopExchangeItem : MonoBehaviour
{
    public LWFParts lwfParts;

    /// <summary>
    /// Holds the record passed to the most recent setItem call; it is set last, after the row is
    /// drawn.
    /// </summary>
    public JsonParse exchange;

    private void Awake()
    {
        // Falls back to the LWFParts on the same object when none was assigned.
        if (lwfParts == null)
        {
            lwfParts = gameObject.GetComponent<LWFParts>();
        }
    }

    public void setItem(JsonParse exchangeItem, JsonParse history)
    {
        GetText textLocalize1 = new GetText("label_unit");
        var isLimit = false;

        // Without history the row is never limited. Each limit counts only when it is above zero,
        // so 0 means unlimited. For example, limit_of_day 3 with count_of_day 3 limits the row,
        // while a count of 2 does not.
        if(history != null)
        {
            // 日ごとの回数制限
            if( exchangeItem["limit_of_day"].ToInt() > 0
                && history["count_of_day"].ToInt() >= exchangeItem["limit_of_day"].ToInt() )
                isLimit = true;

            // 月ごとの回数制限
            if( exchangeItem["limit_of_month"].ToInt() > 0
                && history["count_of_month"].ToInt() >= exchangeItem["limit_of_month"].ToInt() )
                isLimit = true;

            // 回数制限
            if( exchangeItem["limit"].ToInt() > 0
                && history["count"].ToInt() >= exchangeItem["limit"].ToInt() )
                isLimit = true;
        }

        IEntityModel entity = MEntity.Get(exchangeItem["entity_type"].ToInt(), exchangeItem["entity_id"].ToInt());

        lwfParts.SetTextFit("text_exchange", exchangeItem["name"].ToString());
        lwfParts.SetText("text_exchangeExplanation", exchangeItem["description"].ToString());
        // For example, a consume of 50 shows "50" followed by the localized UNIT_SEAL text.
        lwfParts.SetTextFit("text_exchangeRate",  exchangeItem["consume"].ToInt() + textLocalize1["UNIT_SEAL"].ToString());

        lwfParts.SetTexture("itemImg",entity.GetThumbnailPath(ImageSize.Small));

        LWF.Movie exchangeListMC = lwfParts.lwfSearchMovieInstance("exchangeListMC");
        // Limited rows stop on the "deactivate" frame; all others show frame 1.
        if( isLimit ) {
            exchangeListMC.GotoAndStop("deactivate");
        } else {
            exchangeListMC.GotoAndStop(1);
        }

        exchange = exchangeItem;
    }
}

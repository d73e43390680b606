/*
 * Fills one reward row from a JSON reward: setItem parses it into GvgRewardData, whose type picks
 * a label and a frame of the rewardObiMC clip, and whose entity supplies the name with quantity,
 * detail text and small thumbnail, all through lwfParts set up in Awake.
 */
using UnityEngine;
public class GvgRewardItem : MonoBehaviour
{
    public LWFParts lwfParts;
    private GetText textDict;

    // constructors ---------------------

    public GvgRewardItem()
    {}


    // Unity standard function ---------------------

    void Awake()
    {
        // Falls back to a LWFParts on the same GameObject when none was assigned, since setItem
        // uses lwfParts without a null check.
        if (lwfParts == null) {
            lwfParts = gameObject.GetComponent<LWFParts>();
        }
        textDict = new GetText("ui_gvg");
    }

    // Public functions ------------------------------------

    public void setItem(JSON.JsonParse reward)
    {
        // Parse JSON
        GvgRewardData rewardData = new GvgRewardData(reward);

        // Set reward message
        string messageLabel = string.Empty;
        LWF.Movie mc = lwfParts.MC("rewardObiMC");

        // Any other type leaves the label empty and the clip on whatever frame it already showed.
        switch (rewardData.type)
        {
            case GvgRewardData.GvgRewardType.GVG_REWARD_WIN:
                messageLabel = textDict["LABEL_REWARD_WIN"].ToString();
                mc.GotoAndStop("winReward");
                break;
            case GvgRewardData.GvgRewardType.GVG_REWARD_ENTRY:
                messageLabel = textDict["LABEL_REWARD_ENTRY"].ToString();
                mc.GotoAndStop("entryReward");
                break;
            default:
                break;
        }
        lwfParts.SetText("text_rewardType", messageLabel);


        // Set reward name with quantity
        string rewardName = rewardData.entity.GetNameWithQuantity(rewardData.quantity);
        lwfParts.SetText("text_rewardName", rewardName);


        // Set reward detail
        if (rewardData.hasMessage)
        {
            // A message carried by the reward takes precedence over the entity's own description.
            lwfParts.SetText("text_rewardDetail", rewardData.message);
        }
        else
        {
            lwfParts.SetText("text_rewardDetail", rewardData.entity.Description);
        }


        // Set reward image
        lwfParts.SetTexture("0_itemImg", rewardData.entity.GetThumbnailPath(ImageSize.Small));
    }
}

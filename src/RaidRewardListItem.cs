/*
 * Draws one reward row for RaidRewardListScene. is_countreward picks the movie frame. The
 * clear-count frame also shows the required clear count and a clear mark driven by isClear, while
 * the plain clear frame always hides the mark. Both frames show the thumbnail and the name with
 * quantity, looked up by entity type and id.
 */
using UnityEngine;
using JSON;

public class RaidRewardListItem : MonoBehaviour
{
    LWFParts lwfParts;

    private void Awake()
    {
        if (lwfParts == null)
        {
            lwfParts = gameObject.GetComponent<LWFParts>();
        }
    }

    /// <summary>
    /// アイテムのデータをセットする
    /// </summary>
    public void SetItem(RaidRewardListScene.RaidRewardItem item, bool is_countreward)
    {
        // Entity type and id select the model that supplies both the thumbnail and the name.
        IEntityModel entityModel = MEntity.Get(item.entityType, item.entityID);

        lwfParts.SetTexture("0_itemImg", entityModel.GetThumbnailPath(ImageSize.Medium), null);

        if (is_countreward)
        {
            lwfParts.lwfSearchMovieInstance("rewardItemListMC").GotoAndStop("clearNumReward");
            lwfParts.SetText("text_name", entityModel.GetNameWithQuantity(item.count));
            lwfParts.SetText("text_num", item.clearCount.ToString());

            if (item.isClear)
            {
                lwfParts.lwfSearchMovieInstance("clearMarkMC").GotoAndStop("show");
            }
            else
            {
                lwfParts.lwfSearchMovieInstance("clearMarkMC").GotoAndStop("hide");
            }
        }
        else
        {
            lwfParts.lwfSearchMovieInstance("rewardItemListMC").GotoAndStop("clearReward");
            lwfParts.SetText("text_name", entityModel.GetNameWithQuantity(item.count));
            // Hidden so plain clear rewards never show a clear mark.
            lwfParts.lwfSearchMovieInstance("clearMarkMC").GotoAndStop("hide");
        }
    }
}

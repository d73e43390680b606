/*
 * Fills one cell of the sell list from a CombineData with a gray-out, thumbnail, name, rank,
 * level, price and gauges. It stores the data and always ends with updateMaterialState. A caller
 * can call that method again after changing materialCardNo to redraw only the highlight.
 */
using UnityEngine;

// カード表示リストのアイテム
public class CombineSellListItem : MonoBehaviour {
    public CombineData combineData;
    private LWFParts lwfParts;
    private GetText textDict;
    private GetText _unitDict;

	private void Awake() {
        if (lwfParts == null) {
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
        textDict = new GetText("ui_combine");
        _unitDict = new GetText("label_unit");
    }

    public void setItem(CombineData data) {

        // 陳列補助画像
        LWF.Movie grayOutMC = lwfParts.lwfSearchMovieInstance("grayOutMC2");
        if (grayOutMC != null) {
            // Every locked card is grayed out, with no mode condition.
            if (data.PlayerCard.Data["is_locked"].ToBoolean()) {
                grayOutMC.SetVisible(true);
            } else {
                grayOutMC.SetVisible(false);
            }
        }
        // カード画像
        lwfParts.SetTexture("0_cardImg_small", data.PlayerCard.GetThumbnailPath(ImageSize.Small), null);
		
		// テキスト
		lwfParts.SetTextFit("text_name", data.PlayerCard.Card.Name);
		lwfParts.SetText("text_rank", data.PlayerCard.Data["rank_id"].ToString());
		lwfParts.SetText("text_lv_sell", data.PlayerCard.Data["level"].ToString());

		// The price comes from the card master's sale_price, not from the player card data.
		lwfParts.SetText("text_price", data.PlayerCard.Card.Data["sale_price"].ToString()  + _unitDict["UNIT_YEN"].ToString());
        lwfParts.SetText("text_priceName", textDict["REWARD_MONEY_ITEM_LABEL"].ToString());
		
		// The two gauges use different scales: exp_progress is read against 100 and rank_progress
		// against 1000.
		lwfParts.SetBar("expGaugeMC", data.PlayerCard.Data["exp_progress"].ToInt(), 100);
		lwfParts.SetBar("nextStoryGaugeMC", data.PlayerCard.Data["rank_progress"].ToInt(), 1000);
		
        combineData = data;
        
        updateMaterialState();
    }

    public void updateMaterialState() {
        // Any number above 0 shows the highlight with that number, with no upper limit; 0 or less
        // hides it.
        if (combineData.materialCardNo > 0) {
            lwfParts.lwfSearchMovieInstance("highLightMC").SetVisible(true);
            lwfParts.SetText("text_selectNum_sell", combineData.materialCardNo.ToString());
        } else {
            lwfParts.lwfSearchMovieInstance("highLightMC").SetVisible(false);
        }
    }
}

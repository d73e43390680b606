/*
 * Fills one row of the post-game favorite player list from a PlayerCharactor: title, name,
 * popularity, skill name with level, and a medium thumbnail. It hides the voice button, calls
 * ForceExec after all changes, and keeps the data in myData.
 */
using UnityEngine;
using LWF;

/// <summary>
/// ゲーム終了後の選手お気に入り設定スクロール用アイテム
/// </summary>
public class FavoriteScrollItem : MonoBehaviour
{
    private LWFParts lwfParts;
    public PlayerCharactor myData;

    // <param name="data">データ内容</param>
    public void setItem(PlayerCharactor data)
    {
        // Looked up on first use, since this class has no Awake.
        if (lwfParts == null)
        {
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }

        lwfParts.SetText("text_choiceTitle", data.Text["TITLE_NAME"]);
        lwfParts.SetText("text_choiceName", data.Charactor.Name);
        lwfParts.SetText("text_choicePopularity", data.Data["popularity"].ToString());
        // Skill name and rank level are joined, e.g. "Name Lv.3".
        lwfParts.SetText("text_specialSkillName", data.Charactor.SpecialtySkill.Name + " Lv." + data.Data["rank_level"].ToInt());
        lwfParts.SetTexture("0_itemImg", data.Charactor.GetThumbnailPath(ImageSize.Medium, 1), null);

        //ボイス再生使用不可
        lwfParts.lwfSearchMovieInstance("voicePlayBtnMC").SetVisible(false);

        lwfParts.ForceExec();

        //データセット
        myData = data;
    }
}

/*
 * Lists buildup materials in a scroll area and decides, per material type, whether each item's
 * select button is active. The decision compares the item against the base card's rarity, level,
 * rank and ability levels, which are read once before the list is built.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombineSelectTeacher : MonoBehaviour {
    /// <summary>
    /// Ability levels cap at 20 and rank at 5; a stat at its cap turns the matching material off.
    /// </summary>
    private const int ABILITY_LEVEL_MAX = 20;
    private const int RANK_MAX = 5;
    public ScrollParts scrollParts;
    private GetText textDict;
	public void Awake() {
        textDict =  new GetText("ui_combine");
	}
    public void showSelectBuildupMaterial(List<CombineBuildupMaterialData> dataList, CombineData basecard) {
        // Set before the scroll is built, for use when dataList has no items.
        scrollParts.SetNoneDataText(textDict["MESSAGE_ERROR_NO_TEACHER"].ToString());
        
        int baseRarity = basecard.PlayerCard.Card.Data["rarity_id"].ToInt();
        int baseLevel = basecard.PlayerCard.Data["level"].ToInt();
        int baseLevelMax = basecard.PlayerCard.Data["max_level"].ToInt();
        int baseRank = basecard.PlayerCard.Data["rank_id"].ToInt();
        int baseAbilityLevel = basecard.PlayerCard.Data["ability_level"].ToInt();
        int baseAbilityLevelFront = basecard.PlayerCard.Data["front_ability_level"].ToInt();
        int baseAbilityLevelBack = basecard.PlayerCard.Data["back_ability_level"].ToInt();
        
        ScrollParts.setScroll<CombineBuildupMaterialData>("selectTeacherScrollArea", dataList,
            delegate (CombineBuildupMaterialData item, UIParts parts) {
                CombineSelectTeacherItem selectTeacherPlayerCard = (parts as Component).gameObject.GetComponent<CombineSelectTeacherItem>();
                // A cell without CombineSelectTeacherItem is skipped.
                if (selectTeacherPlayerCard == null) {
                    return;
                }

                // ボタンのアクティブかどうかを設定
                int materialType = item.BuildupMaterial.Data["type"].ToInt();
                bool btnActive = true;
                // Type 1 needs level below max_level. Type 2 needs rank below 5 and matching
                // rarity. Types 3 to 5 need the matching ability level between 1 and 19; for
                // example, 0 or 20 turns the button off and 7 leaves it on. Type 6 is always off,
                // and any other type stays active.
                switch(materialType)  {
                case 1: //経験値
                    btnActive = baseLevel < baseLevelMax;
                    break;
                case 2: //ランク
                    btnActive = (
                        baseRank < RANK_MAX && baseRarity == item.BuildupMaterial.Data["rarity_id"].ToInt());
                    break;
                case 3: //コンボ
                    btnActive = baseAbilityLevel < ABILITY_LEVEL_MAX && baseAbilityLevel != 0;
                    break;
                case 4: //フロント
                    btnActive = baseAbilityLevelFront < ABILITY_LEVEL_MAX && baseAbilityLevelFront != 0;
                    break;
                case 5: //バック
                    btnActive = baseAbilityLevelBack < ABILITY_LEVEL_MAX && baseAbilityLevelBack != 0;
                    break;
                case 6: //ランク2
                    btnActive = false;
                    break;
                }
                selectTeacherPlayerCard.setItem(item, btnActive);
            });
    }
}

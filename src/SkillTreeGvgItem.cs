/*
 * Fills one skill-tree list row for a GVG skill, taking the level cap from the last special-skill
 * entry. It writes the name fitted to its field and a padded level label, or "MAX" once the cap is
 * reached. It then sets the lock icon and row frame from isOpen, hides the lock icon on open rows
 * at the cap, and stores the item in data.
 */
using UnityEngine;

/// <summary>
/// スキルツリーGVGアイテム
/// </summary>
public class SkillTreeGvgItem : AbstractSkillListItem {
	/// <summary>
	/// アイテムセット
	/// </summary>
	/// <param name="item">アイテム</param>
	public override void setItem(SkillTreeData item)
	{
		// The last entry's level is taken as the cap; an empty list gives index -1 and fails.
		JSON.JsonParse specialSkill = item.specialSkillList[item.specialSkillList.Count - 1];
		int maxLevel = specialSkill["level"].ToInt();
		int nowLevel = item.level;
		// PadLeft(2) right-aligns one-digit values: level 3 of 10 gives "Lv. 3 / 10".
		string lvStr = "Lv." + nowLevel.ToString().PadLeft(2) + " / " + maxLevel.ToString().PadLeft(2);
		string nameStr = item.Data["name"].ToString();
		lwfParts.SetTextFit("text_skillName",nameStr);
		if (nowLevel < maxLevel) {
			lwfParts.SetText("text_skillLv",lvStr);
		} else {
			lwfParts.SetText("text_skillLv","MAX");
		}

		// アイコン
		lwfParts.lwfSearchMovieInstance("iconSkillMC").GotoAndStop("up");
		// ロック状態
		isLocked = !item.isOpen;
		if (isLocked) {
			lwfParts.lwfSearchMovieInstance("iconLockMC").GotoAndStop("locked");
			lwfParts.lwfSearchMovieInstance("skillTreeListMC").GotoAndStop("lock");
		} else {
			lwfParts.lwfSearchMovieInstance("iconLockMC").GotoAndStop("unlocked");
			lwfParts.lwfSearchMovieInstance("skillTreeListMC").GotoAndStop(1);
			if (nowLevel < maxLevel) {
				lwfParts.lwfSearchMovieInstance("iconLockMC").SetVisible(true);
			} else {
				lwfParts.lwfSearchMovieInstance("iconLockMC").SetVisible(false);
			}
		}
		data = item;
	}
}

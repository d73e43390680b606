/*
 * Fills a lesson skill-tree row the same way as the other list items, but the level cap comes from
 * the skill's own max_level field, and the name is set with plain SetText rather than the fitting
 * call. Lock frames and the hiding of the lock icon at the cap follow isOpen and the level
 * comparison.
 */
using UnityEngine;

/// <summary>
/// スキルツリー特訓アイテム
/// </summary>
public class SkillTreeLessonItem : AbstractSkillListItem {
	/// <summary>
	/// アイテムセット
	/// </summary>
	/// <param name="item">アイテム</param>
	public override void setItem(SkillTreeData item)
	{
		int maxLevel = item.Data["max_level"].ToInt();
		int nowLevel = item.level;
		string lvStr = "Lv." + nowLevel.ToString().PadLeft(2) + " / " + maxLevel.ToString().PadLeft(2);
		string nameStr = item.Data["name"].ToString();
		lwfParts.SetText("text_skillName",nameStr);
		// A level equal to or above max_level shows "MAX" instead of the padded fraction.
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

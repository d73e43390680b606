/// <summary>
/// Text helpers shared by the skill tree scene and its popups.
/// </summary>
public static class SkillTreeUtil
{
	private static GetText _skillTreeTextDict = null;

	/// <summary>
	/// The "ui_skillTree" texts, read from master data on first use and then shared.
	/// </summary>
	public static GetText skillTreeTextDict
	{
		get
		{
			if (_skillTreeTextDict == null)
			{
				_skillTreeTextDict = new GetText("ui_skillTree");
			}
			return _skillTreeTextDict;
		}
	}

	/// <summary>
	/// A level with the "Lv." prefix that SkillTreeData puts on skill names, e.g. 3 gives "Lv.3".
	/// </summary>
	public static string formatPrefixLevel(int level)
	{
		return "Lv." + level.ToString();
	}
}

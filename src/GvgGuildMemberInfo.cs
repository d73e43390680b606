/// <summary>
/// A guild member in the guild battle.
/// </summary>
public class GvgGuildMemberInfo
{
	/// <summary>
	/// Skill attribute_type values: 1 int (brain), 2 vit (sports), 3 chr (sense), as the command
	/// list and the attribute icons number them.
	/// </summary>
	public enum AttributeType
	{
		Int = 1,
		Vit = 2,
		Chr = 3,
	}
}

/// <summary>
/// Kinds of the drop rewards that GvgQuestScene animates.
/// </summary>
public class MBindItem
{
	/// <summary>
	/// entity_type of a reward: items are the healing entities (id 1 activity point, 3 guild battle
	/// point), player info the player's points.
	/// </summary>
	public enum EntityType
	{
		ITEM = (int)ENTITY_TYPE.ENTITY_TYPE_HEALING,
		PLAYER_INFO = (int)ENTITY_TYPE.ENTITY_TYPE_POINT,
	}

	/// <summary>
	/// entity_id of a player info reward: the pk of the point, as MPoint labels it.
	/// </summary>
	public enum EntityPlayerType
	{
		GA_CHA_POINT = 2,
	}
}

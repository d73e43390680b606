/// <summary>
/// Quest difficulties as the quest data and QuestManager.GetQuestConsume number them: 1 morning,
/// 2 noon, 3 evening.
/// </summary>
public enum STAGE_DIFFICULTY
{
	MORNING = 1,
	NOON = 2,
	EVENING = 3,
}

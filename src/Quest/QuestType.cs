/*
 * Quest kinds numbered from one, so zero matches no named kind.
 */
namespace Quest
{
	public enum QuestType
	{
		NormalQuest = 1,
		DailyQuest  = 2,
		TimeQuest   = 3,
		EventQuest  = 4,
	};
}

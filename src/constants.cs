/// <summary>
/// Holds shared constants: tab and button names as strings, skill tree group ids, and small enums
/// for screen modes, phases and states.
/// </summary>
public static class CombineMode {
	public const string TAB_TOKKUN        = "tabCombineBtn";
	public const string TAB_KAKUSEI       = "tabKakuseiBtn";
	public const string TAB_TEACHER_TOKKUN= "tabTeacherBtn";
	public const string TAB_TENKOU        = "tabSellBtn";
}

/// <summary>
/// Five phases with explicit values zero to four, in declaration order.
/// </summary>
internal enum EYE_STATE {
	STATE_FIRST    = 0,
	STATE_INTERVAL = 1,
	STATE_CLOSING  = 2,
	STATE_CLOSED   = 3,
	STATE_OPENING  = 4,
}

public static class FriendMode {
	public const string TAB_HIMETOMO	= "himetomoBtn";
	public const string TAB_APPLY 		= "applyingBtn";
	public const string TAB_NO_ACCEPT	= "noAcceptBtn";
	public const string TAB_SEARCH    	= "searchBtn";
}

public static class GachaTicketMode {
	public const string TAB_TICKET				= "tabTicketGachaBtn";
	public const string TAB_MISSION				= "tabMissionGachaBtn";
	/// <summary>
	/// Unlike the other tab names here, this value is a dotted path, not a plain button name.
	/// </summary>
	public const string TAB_NO_ACCEPT			= "LWFParts.gachaNoListCaution";
}

public enum GashaponTicketType {
	NormalTicket = 0,
	MissionTicket= 1
}

/// <summary>
/// Implicit values run from 0 for Small to 4 for Huge. The image and thumbnail path getters of
/// IEntityModel and ICardModel take this size.
/// </summary>
public enum ImageSize {
	Small,
	Short,
    Medium,
    Large,
    Huge,
}

public enum LOADING_TYPE
{
	LOADING,
	LOADING_LARGE,
	DOWNLOADING,
	LOADING_FOURPANEL,
	/// <summary>
	/// Set to -1 so that it stays outside the 0 to 3 range of the implicit members above.
	/// </summary>
	NONE = -1,
};

/// <summary>
/// The only member, zero, is also the default value of this enum.
/// </summary>
public enum MUserDeckType {
	RECOMMEND = 0,
}

public static class OptionTabMode {
	public const string TAB_VOLUME = "volumeBtn";
	public const string TAB_NOTICE = "noticeBtn";
	public const string TAB_RENAME = "renameBtn";
	public const string TAB_SHIFT  = "shiftBtn";
}

public static class PresentBoxTab {
	public const string TAB_ALL      = "tabAll";
	public const string TAB_CARD     = "tabCard";
	public const string TAB_TEACHER  = "tabTeacher";
	public const string TAB_OTHER    = "tabOther";
	public const string TAB_HISTORY  = "tabHistory";
}

public enum QuestSelectPhase {
	MainScroll,
	SubScroll,
	DifficultyScroll,
	DeckSelection,
}

public enum RANKING_MODE {
	/// <summary>
	/// Starts at one, so default(RANKING_MODE) is unnamed; IRankingTab.showRanking uses MODE_TOP as
	/// its default argument.
	/// </summary>
	MODE_TOP = 1,
	MODE_OWN = 2,
}

public enum RANKING_PAGE {
	/// <summary>
	/// Zero, so an unset RANKING_PAGE equals PAGE_DEFAULT; showRanking also takes it as its
	/// default.
	/// </summary>
	PAGE_DEFAULT = 0,
	PAGE_NEXT    = 1,
	PAGE_PREV    = 2,
}

/// <summary>
/// Nine members with implicit values 0 to 8, three numbered entries per group; inserting a member
/// shifts every value after it.
/// </summary>
public enum RelationKind {
	BestFriend1,
	BestFriend2,
	BestFriend3,
	Friend1,
	Friend2,
	Friend3,
	Rival1,
	Rival2,
	Rival3,
}

public enum SELECT_CARD_MODE{
	MODE_BASE = 1,
	MODE_MATERIAL = 2,
}

public enum SHOW_MODE {
	MODE_RANKING = 1,
	MODE_REWARD  = 2,
}

public static class SkillTreeGroupID {
	/// <summary>
	/// Ids 1 to 3, named in parallel with the three tab names in SkillTreeMode below.
	/// </summary>
	public const int GROUP_LESSON  = 1;
	public const int GROUP_MISSION = 2;
	public const int GROUP_GVG 	   = 3;
}

public static class SkillTreeMode {
	public const string TAB_LESSON   = "tabPlayerSkill";
	public const string TAB_MISSION  = "tabMissionSkill";
	public const string TAB_GVG      = "tabGvgSkill";
}

public static class UserHomeTabMode {
	public const string TAB_MAIN    = "pageMain";
	public const string TAB_STORY   = "underMenuStory";
	public const string TAB_CONNECT = "underMenuConnect";
	public const string TAB_STUDENT = "underMenuStudent";
	public const string TAB_GUILD   = "underMenuGuild";
}

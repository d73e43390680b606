/*
 * Static store for the current guild JSON, the guild-battle data and the two preferred
 * guild-battle start time ids.
 */
using JSON;


public static class GuildData {
	public static JsonParse data = null;

	public static int gvgEntryTimeId1 { get; private set; } // ギルド対戦開始時刻第1希望ID
	public static int gvgEntryTimeId2 { get; private set; } // ギルド対戦開始時刻第2希望ID
	public static JsonParse gvgData;

	/// <summary>
	/// Puts a nonzero id first, and when both are nonzero, the smaller first: (7, 3) gives 3 then
	/// 7, and (0, 5) gives 5 then 0.
	/// </summary>
	public static void setGvgEntryTimeId(int id1, int id2) {
        if (id1 == 0) {
            gvgEntryTimeId1 = id2;
            gvgEntryTimeId2 = id1;
        }
        else if (id2 == 0) {
            gvgEntryTimeId1 = id1;
            gvgEntryTimeId2 = id2;
        }
        else if (id1 < id2) {
            gvgEntryTimeId1 = id1;
            gvgEntryTimeId2 = id2;
        }
        else {
            gvgEntryTimeId1 = id2;
            gvgEntryTimeId2 = id1;
        }
	}
}

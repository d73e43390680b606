/*
 * Two-way lookup between entity type codes and numeric ids. It loads from entity.entitytype on the
 * first GetId or GetCode call and keeps the result for the process. An unknown code or id throws
 * from the dictionary indexer.
 */
using System.Collections.Generic;

public static class MEntityType
{
    static Dictionary<string, int> CodeToId = null;
    static Dictionary<int, string> IdToCode;

    static void LoadData()
    {
        CodeToId = new Dictionary<string, int>();
        IdToCode = new Dictionary<int, string>();

        JSON.JsonParse allData = MasterData.GetAll("entity.entitytype");
        foreach (KeyValuePair<string, JSON.JsonParse> pair in allData.Items)
        {
            // Table keys are id strings parsed with int.Parse. A later row with the same code
            // overwrites the earlier mapping.
            int id = int.Parse(pair.Key);
            string code = pair.Value["code"].ToString();
            CodeToId[code] = id;
            IdToCode[id] = code;
        }
    }

    public static int GetId(string code)
    {
        if (CodeToId == null || IdToCode == null)
        {
            LoadData();
        }
        return CodeToId[code];
    }

    public static string GetCode(int id)
    {
        if (CodeToId == null || IdToCode == null)
        {
            LoadData();
        }
        return IdToCode[id];
    }
}

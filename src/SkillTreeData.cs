/*
 * Holds one skill's id, JSON data, open flag and level, plus a cached text table for labels;
 * SkillTreeSummaryData is a plain holder for level, next experience and available points.
 */
using System.Collections.Generic;

public class SkillTreeData
{
    public int id;
    public JSON.JsonParse Data;
    public bool isOpen;
    public int level;

    public List<JSON.JsonParse> specialSkillList = new List<JSON.JsonParse>();

    private Dictionary<string, string> _cachedDict;
	/// <summary>
	/// Built on first read and then reused; name Slash at level 3 gives Slash Lv.3. Call
	/// updateCacheText after changing level or Data, or the old text stays.
	/// </summary>
	public Dictionary<string,string> Text{
		get{
			if( _cachedDict != null ) {return _cachedDict;}
            _cachedDict = new Dictionary<string, string>() {
                { "SKILL_NAME_WITH_LEVEL", Data["name"].ToString() + " Lv." + this.level.ToString()},
            };
			return _cachedDict;
		}
	}
    public void updateCacheText()
    {
        _cachedDict = null;
    }

    public SkillTreeData(int skill_id, JSON.JsonParse json)
    {
        this.id = skill_id;
        this.Data = json;
    }
}

public class SkillTreeSummaryData
{
    public int level;
    public int nextExperience;
    public int availablePoint;
}

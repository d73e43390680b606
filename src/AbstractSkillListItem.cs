/*
 * Base for skill list entries: Awake caches the sibling LWFParts unless one is already set, and
 * each subclass renders a SkillTreeData through setItem.
 */
using UnityEngine;

public abstract class AbstractSkillListItem : MonoBehaviour{

    public SkillTreeData data;
	public bool isLocked;

    protected LWFParts lwfParts;
    public abstract void setItem(SkillTreeData item);

    void Awake ()
    {
        if (this.lwfParts == null)
        {
            this.lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
    }
}

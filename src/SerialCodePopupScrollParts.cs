/*
 * Builds a vertical scroll list of image and text rows for a serial code popup, stacking each new
 * child under the previous one. calcChildPosition keeps a running height and row count, and
 * getScrollObjectHeight caches the total height. Reset must therefore run before a list is
 * rebuilt.
 */
using UnityEngine;

public class SerialCodePopupScrollParts : VScrollParts
{
    public GameObject imagePrefab;
    public GameObject textPrefab;

    private int          itemCounter = 0;
    private float        totalHeight = 0.0f;
    private float        m_scrollObjectHeight = 0;

    public void Reset()
    {
        foreach (GameObject go in children) {
            GameObject.Destroy (go);
        }
        children.Clear ();
        itemCounter  = 0;
        totalHeight  = 0.0f;
        m_scrollObjectHeight = 0;
    }

    public GameObject createItem(GameObject prefab)
    {
        GameObject childPrefab = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        this.initRowGameObject(childPrefab);
        return childPrefab;
    }

    public override Vector3 calcChildPosition(GameObject o)
    {
        UIParts partsScript = o.GetComponent<UIParts>();
        if (partsScript == null) {
            Debug.Log("Scroll child is not UIParts");
            return Vector3.zero;
        }

        float   childHeight  = partsScript.getHeight();
        // Each call adds this child's height and advances itemCounter, so each child must be
        // placed once, from top to bottom. With top y 0, heights 200 then 100 and vMargin 10, the
        // centres land at -100 and -300 + 50 - 10 = -260.
        totalHeight += childHeight;

        return new Vector3(
            this.scrollObject.transform.position.x,
            this.scrollObject.transform.position.y - totalHeight + childHeight/2 - this.vMargin*itemCounter++,
            this.scrollObject.transform.position.z);
    }

    public override float getScrollObjectHeight()
    {
        // Zero marks the cache as empty; resetScrollSize and Reset both clear it. The height is
        // the sum of the child heights plus vMargin between rows, for example 200 + 100 + 10 =
        // 310.
        if (m_scrollObjectHeight != 0) {
            return m_scrollObjectHeight;
        }

        int numChildren = this.children.Count;
        if (numChildren == 0) {
            return 0;
        }

        m_scrollObjectHeight = (numChildren-1) * this.vMargin;
        foreach (GameObject child in this.children) {
            m_scrollObjectHeight += child.GetComponent<UIParts>().getHeight();
        }
        return m_scrollObjectHeight;
    }

    public override void resetScrollSize()
    {
        m_scrollObjectHeight = 0;
    }

    //===================================
    // UI
    //===================================

    public void setImageParts(int campaign_id)
    {
        GameObject childPrefab = this.addChild(createItem(this.imagePrefab));
        LWFParts parts = childPrefab.gameObject.GetComponent<LWFParts>();
        parts.SetTexture("_detailImg", "Images/SerialCode/Detail/" + campaign_id.ToString());
    }

    public void setTextParts(string text)
    {
        GameObject childPrefab = this.addChild(createItem(this.textPrefab));
        TextParts parts = childPrefab.gameObject.GetComponent<TextParts>();
        parts.setColor(Color.white);
        parts.setTextAnchor(TextAnchor.UpperLeft);

        float x = childPrefab.gameObject.transform.position.x;
        float y = childPrefab.gameObject.transform.position.y;
        // The text box is 880 wide, centred on the row's x, and 300 high, with font size 28. Its
        // top sits one image prefab height plus vMargin below zero.
        parts.setText(text, 28, new Rect(x - 440, -1f*(this.imagePrefab.GetComponent<LWFParts>().getHeight() + this.vMargin), 880, 300), 1.0f);
    }
}

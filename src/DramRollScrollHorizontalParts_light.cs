/*
 * Implements a horizontally scrolling list that follows pointer drags, snaps to whole columns on
 * release and reuses a fixed pool of child objects. The pointer handlers keep a screen-space x
 * built from prevDragPosX plus offsetX, along with a velocity. Drags move scrollObjectAnim
 * directly, while releases go through scrollWithDeceleration, which clamps or snaps the target and
 * hands it to an iTween tween. Every drag step and every tween update calls UpdateParts, which
 * maps the current local x to a range of data indices and repositions or rebinds pooled children,
 * and then reports RowIndex through OnDragCallback. onDown has to run before onDrag so that the
 * offset and start position are set.
 */
using UnityEngine;

public class DramRollScrollHorizontalParts_light : ScrollParts_light
{
    /// <summary>
    /// Vertical gap between rows inside a column, used only by the UpdateParts layout.
    /// </summary>
    public float vMargin;
    /// <summary>
    /// Horizontal gap between columns; it is part of the column step rowWidth + hMargin used for
    /// the limits, snapping and setIndex.
    /// </summary>
    public float hMargin;
    /// <summary>
    /// Cached result of getScrollObjectWidth; 0 means not yet computed, and resetScrollSize clears
    /// it back to 0.
    /// </summary>
    private float scrollObjectWidth = 0f;
    /// <summary>
    /// Screen-space x speed of the last drag step (d / dt); onUp and onCancel project the release
    /// target with it.
    /// </summary>
    protected float velocity = 0f;
    public System.Action<int> OnDragCallback;
    /// <summary>
    /// Screen x distance from the pointer to the scroll object at press time, so the content keeps
    /// the point where it was grabbed while it is dragged.
    /// </summary>
    private float offsetX = 0;
    /// <summary>
    /// Accumulated screen x of the pointer, advanced by the scaled drag delta rather than read from
    /// each event.
    /// </summary>
    private float prevDragPosX = 0.0f;
    /// <summary>
    /// Drag deltas are multiplied by this, so a 10-pixel pointer move shifts the content 12 pixels.
    /// </summary>
    private const float DRAG_MOVE_MUL = 1.2f;

    /// <summary>
    /// Width of one column, read from the first child and truncated to int; it is 0 when there are
    /// no children, which leaves every column step at just hMargin.
    /// </summary>
    private int rowWidth
    {
        get{
            if (children.Count == 0)
                return 0;
            return (int)children[0].GetComponent<UIParts>().getWidth();
        }
    }


    public override void awakeInit(){
        // The empty-state text is turned off after the base setup has run.
        base.awakeInit();
        SetShowNoneDataText(false);
    }

    public override bool onDrag (Vector2 p1, Vector2 p2, float dt)
    {
        // The screen target is prevDragPosX + offsetX, converted to world space at the object's
        // current screen depth and then into the parent's local space, so it can be compared with
        // getLeft and getRight.
        float d = (p2.x - p1.x) * DRAG_MOVE_MUL;
        prevDragPosX += d;
        this.velocity = dt == 0 ? 0 : d/dt;
        Vector3 wp = Camera.main.WorldToScreenPoint(this.scrollObjectAnim.transform.position);
        float x = prevDragPosX + offsetX;
        float y = wp.y;
        float z = wp.z;
        Vector3 wfp = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
        Vector3 a = scrollObjectAnim.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(wfp);
        float limitLeft = getLeft();
        float limitRight = getRight();
        // Past the left limit (local x above 0) or past the right limit (below getRight, which is
        // negative), the content follows the pointer only when boundEnabled is set; otherwise it
        // is pinned to that limit. Between the limits it always follows.
        if(a.x > limitLeft){
            if(boundEnabled)
                scrollObjectAnim.transform.position = new Vector3(wfp.x, wfp.y, wfp.z);
            else
                scrollObjectAnim.transform.localPosition = new Vector3(limitLeft, a.y, a.z);
        }else if(a.x<limitLeft && a.x < limitRight){
            if(boundEnabled)
                scrollObjectAnim.transform.position = new Vector3(wfp.x, wfp.y, wfp.z);
            else
                scrollObjectAnim.transform.localPosition = new Vector3(getFixedXWhenOverRight(), a.y, a.z);
        }
        else
            scrollObjectAnim.transform.position = new Vector3(wfp.x, wfp.y, wfp.z);
        // The pool layout is refreshed after each move and before RowIndex is reported.
        UpdateParts();
        if (OnDragCallback != null)
        {
            OnDragCallback(RowIndex());
        }
        return base.onDrag(p1, p2, dt);
    }

    /// <summary>
    /// Re-derives offsetX from where the content sits now, so a drag that resumes after an
    /// interruption does not jump.
    /// </summary>
    public override void onDragRestart(Vector2 pos)
    {
        Vector3 wp = Camera.main.WorldToScreenPoint(scrollObjectAnim.transform.position);
        offsetX = wp.x - pos.x;
        prevDragPosX = pos.x;
    }

    public override void onUp(Vector2 pos)
    {
        base.onUp(pos);
        // Release target is the last screen x plus velocity times flingScale;
        // scrollWithDeceleration then clamps it or snaps it to a column.
        float toX = prevDragPosX + offsetX + velocity * flingScale;
        scrollWithDeceleration(toX);
    }

    public override void onDragEnd(Vector2 pos){
        base.onDragEnd(pos);
    }

    public override bool onCancel(UnityEngine.Vector2 pos)
    {
        float toX = prevDragPosX + offsetX + velocity * flingScale;
        scrollWithDeceleration(toX);
        return base.onCancel(pos);
    }

    public override void onDown(Vector2 pos)
    {
        base.onDown(pos);
        // Any running tween is stopped so that a snap in progress does not keep moving the content
        // under the new press. Velocity is cleared so that a press released without dragging stays
        // in place.
        scrollStop();
        Vector3 wp = Camera.main.WorldToScreenPoint(scrollObjectAnim.transform.position);
        offsetX = wp.x - pos.x;
        prevDragPosX = pos.x;
        this.velocity = 0f;
    }

    /// <summary>
    /// Recycles the pool: children holds partsNumW * partsNumH objects, and childrenIndex records
    /// which data index each one shows, with -1 meaning free.
    /// </summary>
    public override void UpdateParts()
    {
        Vector3 wp = Camera.main.WorldToScreenPoint(scrollObjectAnim.transform.position);
        Vector3 wfp = Camera.main.ScreenToWorldPoint(wp);
        Vector3 localPos = scrollObjectAnim.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(wfp);
        float limitTop = getTop();
        float limitTail = getTail();

        if (childrenNum <= 0) return;
        GameObject row = children[0];
        UIParts parts = row.GetComponent<UIParts>();
        if (parts == null) { Debug.Log("Scroll child is not UIParts"); return; }
        float height = parts.getHeight();
        float widht = parts.getWidth();
        // Column at the left edge: local x -550 with width 100 and hMargin 10 gives column 5.
        int rowIndex = (int)(-localPos.x / (widht + hMargin));
        int childrenNumOnWindow = partsNumW * partsNumH;
        // The range starts four columns before that column; with partsNumW 10, partsNumH 1 and
        // column 7 it is 3..12, then clamped to 0..childrenNum-1.
        int first = (rowIndex - 4) * partsNumH;
        int last = first + childrenNumOnWindow - 1;
        if (first < 0)
            first = 0;
        if (last >= childrenNum)
            last = childrenNum - 1;
        int leng = children.Count;
        if (childrenNumOnWindow != leng)
        {
            Debug.Log("warning! scroll parts num...");
            return;
        }
        // First pass frees children whose data index has left the range, so the second pass has
        // free slots to reuse.
        for (int i = 0; i < leng; i++)
        {
            if (childrenIndex[i] < first || last < childrenIndex[i])
            {
                childrenIndex[i] = -1;
                children[i].SetActive(false);
            }
        }
        float x = scrollObject.transform.position.x;
        float z = scrollObject.transform.position.z;
        float y = scrollObject.transform.parent.transform.position.y;
        for (int i = first; i <= last; i++)
        {
            // Items fill a column before moving to the next one: index i goes to column i /
            // partsNumH and row i % partsNumH.
            int childrenIndexPartsW = i / partsNumH;
            int childrenIndexPartsH = i % partsNumH;
            float px = childrenIndexPartsW * (widht + hMargin);
            // Rows are centred on the parent's y: with partsNumH 3, height 40 and vMargin 0, rows
            // 0, 1 and 2 sit at -40, 0 and 40.
            float py = childrenIndexPartsH * (height + vMargin) - (height + vMargin) * partsNumH / 2f + height / 2f;
            float posX = x + px;
            float posY = y + py;
            int tapIndex;
            // A child already showing index i is only moved. Otherwise a free child is activated,
            // bound to i and passed to partsCB so it can be filled with that item.
            for (tapIndex = 0; tapIndex < leng; tapIndex++)
            {
                if (childrenIndex[tapIndex] == i) break;
            }
            if (tapIndex < leng)
            {
                children[tapIndex].transform.position = new Vector3(posX, posY, z);
            }
            else
            {
                for (tapIndex = 0; tapIndex < leng; tapIndex++)
                {
                    if (childrenIndex[tapIndex] < 0) break;
                }
                if (tapIndex < leng)
                {
                    GameObject child = children[tapIndex];
                    child.SetActive(true);
                    child.transform.position = new Vector3(posX, posY, z);
                    childrenIndex[tapIndex] = i;
                    if (partsCB != null) partsCB(i, child.GetComponent<UIParts>());

                }
            }

        }
    }

	protected virtual float getLeft() {
        return 0f;
    }

    /// <summary>
    /// Local x at which the last item's column reaches the left edge: 5 items, width 100 and
    /// hMargin 10 give -440. It counts childrenNum, not columns.
    /// </summary>
    protected virtual float getRight() {
        return -1 * ((childrenNum - 1) * (rowWidth + hMargin));
    }

    /// <summary>
    /// Where the content is pinned when it is dragged or released past the right end; subclasses
    /// can override it.
    /// </summary>
    protected virtual float getFixedXWhenOverRight(){
        return getRight();
    }

    public override void initDirection()
    {
        // Stops tweens and returns scrollObject to its local origin.
        scrollStop ();
        scrollObject.transform.localPosition = new Vector3(0, 0, 0);
    }

    public override void resetScrollSize(){
        scrollObjectWidth = 0;
    }

    public override float getScrollObjectWidth()
    {
        // Content width is ceil(childrenNum / partsNumH) columns plus the gaps between them: 7
        // items with partsNumH 3, width 100 and hMargin 10 give 3 columns and 320. The value stays
        // cached until resetScrollSize.
        if (scrollObjectWidth != 0)
            return scrollObjectWidth;
        if (children.Count == 0) return 0;
        int col = childrenNum;
        if (col == 0) return 0;
        if (col % partsNumH == 0)
            col = col / partsNumH;
        else
            col = col / partsNumH + 1;
        GameObject row = children[0];
        UIParts parts = row.GetComponent<UIParts>();
        if (parts == null) { Debug.Log("Scroll child is not UIParts"); return 0; }
        scrollObjectWidth = col * parts.getWidth() + (col - 1) * hMargin;
        return scrollObjectWidth;
    }

	public override float getScrollObjectHeight()
	{
		return height; 
	}

	public override GameObject createMaskObject ()
	{
		// The mask spans the screen's world width; the second size passed is half of height.
		Vector2 worldSize = Seisyunhime.getScreenWorldSize();
		return createMaskObjectCore(worldSize.x, (this.height/2));
	}

    public override bool onFling(Vector2 p1, Vector2 p2, float vx, float vy)
    {
        base.onFling (p1, p2, vx, vy);
        // Fling projection uses vx with three times flingScale, so it reaches further than the
        // onUp projection.
        float toX = prevDragPosX + offsetX + vx * flingScale * 3f;
        scrollWithDeceleration(toX);
        return true;
    }



    /// <summary>
    /// Column index of the content's current position, rounded to the nearest column.
    /// </summary>
    public int RowIndex()
    {
        return rowIndex((int)hMargin);
    }

    public void setIndex(int index, float timeDelta = 0f)
    {
        // Target local x for a column: index 3 with width 100 and hMargin 10 is -330.
        float x = (-1 * index) * (rowWidth + hMargin);
        if (timeDelta == 0f)
        {
            // non-animation
            scrollStop();
            Vector3 v = scrollObjectAnim.gameObject.transform.localPosition;
            scrollObjectAnim.gameObject.transform.localPosition = new Vector3(x, v.y, v.z);
            // Immediate moves call the update hook directly, since no tween will fire it.
            scrollUpdateCallback();
        }
        else
        {
            // with animation
            scrollMove(x, timeDelta);
        }
    }



	public int nextIndex(float time = 0.5f)
	{
		int currentIndex =RowIndex();
		// At the last index nothing moves and the current index is returned; previousIndex does
		// the same at 0.
		if (currentIndex == (childrenNum -1)) return currentIndex;

		int nextIndex = currentIndex +1;
		setIndex(nextIndex, time);
		return nextIndex;
	}

	public int previousIndex(float time = 0.5f)
	{
		int currentIndex =RowIndex();
		if (currentIndex == 0) return currentIndex;

		
		int previousIndex = currentIndex -1;
		setIndex(previousIndex, time);
		return previousIndex;
	}
    
    
    private int rowIndex(int margin = 0)
    {

        return rowIndex(scrollObjectAnim.transform.localPosition.x, margin);
    }

    /// <summary>
    /// Rounds to the nearest column. With width 110, (int)(-(x - 55)) / 110 gives 2 for x -200 and
    /// 1 for x -160, and width / 2 is integer division. The result is clamped, and when childrenNum
    /// is 0 the upper clamp returns -1.
    /// </summary>
    private int rowIndex(float x, int margin)
    {
        int index = 0;
        int width = rowWidth + margin;
        if (width > 0)
        {
            index = (int)(-(x - width / 2)) / width;
        }
        if (index < 0)
            index = 0;
        if (index >= childrenNum)
            index = childrenNum - 1;
        return index;
    }

    protected virtual void scrollWithDeceleration(float toX)
    {
        // Turns a projected screen x into a tween target: past the left limit it goes to getLeft,
        // past the right limit to getFixedXWhenOverRight, and otherwise to the start of the
        // nearest column.
        Vector3 wp = Camera.main.WorldToScreenPoint(scrollObjectAnim.transform.position);
        float x = toX;
        float y = wp.y;
        float z = wp.z;
        Vector3 wfp = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
        // z is reset to the object's own world z before the conversion into local space.
        wfp.z = scrollObjectAnim.transform.position.z;
        Vector3 a = scrollObjectAnim.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(wfp);
        float limitLeft = getLeft();
        float limitRight = getRight();
        if (a.x > limitLeft)
        {
            scrollMove(limitLeft ,decelationDuration);
        }
        else if (a.x < limitLeft && a.x < limitRight)
        {
            scrollMove(getFixedXWhenOverRight() ,decelationDuration);
        }else
        {
            int width = rowWidth+ (int)hMargin;
            a.x = -(rowIndex(a.x, (int)hMargin) * width);
            scrollMove(a.x, decelationDuration);
        }
    }

    public override float getTop() {
        // Half the view width; getTail is the content width minus this value.
        return width / 2f;
    }

    private float getTail() {
        return getScrollObjectWidth() - getTop();
    }

    private void scrollMove(float x, float time)
    {
        // Tweens local x over the given time. iTween calls scrollUpdateCallback each frame and
        // scrollEndCallback at the end, by method name on this.gameObject, so renaming either
        // method cuts off the callback.
        if(scrollObjectAnim == null) return;
        iTween.MoveTo(scrollObjectAnim, iTween.Hash("x", x, "time", time,
                                            "islocal", true,
            "onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
                                "oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
    }

    private void scrollStop()
    {
        if(scrollObjectAnim == null) return;
        iTween.Stop(scrollObjectAnim);
    }

    private void scrollUpdateCallback()
    {
        // Per-frame tween hook: lays out the pool again, moves the scroll bar and reports the
        // column index.
        UpdateParts();
        setScrollBarPosition();
        if (OnDragCallback != null)
        {
            OnDragCallback(RowIndex());
        }
    }

    /// <summary>
    /// Completion target named in scrollMove; it does nothing.
    /// </summary>
    public void scrollEndCallback()
    {
    }
}

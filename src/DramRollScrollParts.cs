/*
 * Implements a vertical list that snaps so that one row sits in a selection slot SelectIndex rows
 * from the top, and reports which row is there. The local y for row n is (n - SelectIndex) *
 * (rowHeight + vMargin) + defaultOffsetY. selectChild moves to that y, getTop and getTail are that
 * y for the first and last rows, and scrollWithDeceleration rounds a released position to it.
 * RowIndex inverts the same formula, and OnDragCallback receives its result during drags, after
 * drags at fling time and on each tween update. Rows can be built at awake time from the
 * newline-separated TextArea text.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// スクロール部分
/// </summary>
public class DramRollScrollParts : VScrollParts
{

	/// <summary>
	/// Number of row steps between the top of the view and the selection slot; every position
	/// formula subtracts it.
	/// </summary>
	public int SelectIndex = 1;
	/// <summary>
	/// leftMargin and topMargin are added to each child's position and to the empty-data object's
	/// position, after x has been moved left by half the width.
	/// </summary>
	public int leftMargin = 50;
	public int topMargin;
	/// <summary>
	/// Newline-separated items that awakeInit turns into rows.
	/// </summary>
	public string TextArea = string.Empty;
	public System.Action<int, Vector2, Vector2, float> OnDragCallback;
	/// <summary>
	/// True when the last drag moved downward on screen (p1.y above p2.y); rowIndex uses it to
	/// choose its rounding bias.
	/// </summary>
	public bool m_reverse = false;
	/// <summary>
	/// Set by onDrag and cleared when a tween completes; onFling reports only while it is set.
	/// </summary>
	bool isDraged = false;

	public int RowIndex()
	{
		
		// Adding SelectIndex row steps before rounding inverts selectChild. With rowHeight 40,
		// vMargin 0, SelectIndex 1 and height 200, row 3 sits at y 180, and 180 - 100 - 20 + 40 =
		// 100, whose ceiling over 40 is 3.
		return rowIndex((int)((rowHeight + vMargin) * SelectIndex));
		
	}
	public override void initDirection()
	{
		//選択設定
		if (initialSelectedIndex > 0)
		{
			selectChild(initialSelectedIndex, 0f);
		}
		else
		{
			// 初回描画位置
			GameObject anim = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
			// With no initial selection, the list is placed at half the height minus SelectIndex
			// row heights; height 200, rowHeight 40 and SelectIndex 1 give 60.
			anim.transform.localPosition = new UnityEngine.Vector3(0f, height / 2 - rowHeight * SelectIndex, 0);
		}
			
		
	}
	
	public override bool onCancel(Vector2 pos)
	{
		// Projects the release point with velocity and flingScale, and scrollWithDeceleration
		// snaps it to a row.
		float toPos = pos.y + offsetY + velocity * flingScale;
		scrollWithDeceleration(toPos);
		return base.onCancel(pos);
	}
	
	public override void onDown(Vector2 pos)
	{
		velocity = 0f;
		// While an animated selectChild is running, presses are not passed to the base.
		if (!isSelectingChild)
		{
			base.onDown(pos);
		}
		
	}
    /// <summary>
    /// When true, onUp snaps to a row itself and onDragEnd skips the base handling, so the two
    /// release paths do not both run.
    /// </summary>
    public bool isOnUpMove = false;
    public override void onUp(Vector2 pos)
	{
        if (isOnUpMove) {
            float toPos = pos.y + offsetY + velocity * flingScale;
            scrollWithDeceleration(toPos);
        }
		
		base.onUp(pos);
	}

    public override void onDragEnd(Vector2 pos)
	{
        if (!isOnUpMove) {
            base.onDragEnd(pos);
        }
	}

	public override bool onDrag(Vector2 p1, Vector2 p2, float dt)
	{
		// Direction is stored before the callback because RowIndex reads it.
		if (p1.y > p2.y) {
			m_reverse = true;
		} else {
			m_reverse = false;
		}
		
		isDraged = true;

		if (OnDragCallback != null)
		{
			OnDragCallback(RowIndex(), p1, p2, dt);
		}
		return base.onDrag(p1, p2, dt);
	}
    public override float getScrollObjectHeight()
	{
        return (children.Count - 1 -SelectIndex) * (rowHeight + vMargin);
    }
	/// <summary>
	/// getTop and getTail put the first and last rows in the selection slot: 10 rows, step 40,
	/// SelectIndex 1 and height 200 give 60 and 420.
	/// </summary>
	public override float getTop() {
        return -SelectIndex * (rowHeight + vMargin) + defaultOffsetY;
	}

	protected override float getTail() {
        return (children.Count - 1 -SelectIndex) * (rowHeight + vMargin) + defaultOffsetY;
	}
	
	
	protected override float getFixedYWhenOverTail(){
		return getTail();
	}

	
	public override bool	onFling(Vector2 p1, Vector2 p2, float vx, float vy)
	{
		// The base is not called, so a fling adds no motion here; it only reports the current row
		// if a drag happened.
		if (isDraged && OnDragCallback != null) {
			OnDragCallback (RowIndex (), Vector2.zero, Vector2.zero, 0.0f);
		}
		
		
		return true;
	}
	
	
	
	
	protected override void scrollWithDeceleration(float toPos)
	{
		GameObject scrollObjectAnim = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Any running tween is stopped before the new target is computed.
		iTween.Stop(scrollObjectAnim);
		Vector3 wp = Camera.main.WorldToScreenPoint(scrollObjectAnim.transform.position);
		float x = wp.x;
		float y = toPos;
		float z = wp.z;
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
		worldPos.z = scrollObjectAnim.transform.position.z;
		// The screen y is converted into local space at the object's own world z.
		Vector3 localPos = scrollObjectAnim.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(worldPos);
		float limitTop = getTop();
		float limitTail = getTail();

		int rowIndex = 0;
		if(rowHeight> 0)
		{
			// Adding half a row step (rowHeight + vMargin) before dividing rounds to the nearest
			// row; the result is clamped to the existing rows.
			rowIndex = (int)((localPos.y - getTop() + (rowHeight + vMargin) / 2f) / (rowHeight + vMargin));
		}
		if (rowIndex < 0)
			rowIndex = 0;
		else if (rowIndex >= children.Count)
			rowIndex = children.Count - 1;
		
		// Snapped target: with rowHeight 40, vMargin 0 and row 3 this is 120 past getTop().
		worldPos.y = rowIndex * (rowHeight + vMargin) + getTop();

		// Every branch tweens to the same snapped y; they differ only in whether the target is
		// given in local space when boundEnabled is set.
		if (localPos.y < limitTop)
		{
			if (boundEnabled)
				iTween.MoveTo(scrollObjectAnim, iTween.Hash("y", worldPos.y,
												"time", decelationDuration,
					            "onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
					            "oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
			else
				iTween.MoveTo(scrollObjectAnim, iTween.Hash("y", worldPos.y,
			             								"time", decelationDuration,
			                                            "islocal", true,
			                "onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
			                                "oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
		}
		else if (localPos.y > limitTop && localPos.y > limitTail)
		{
			if (boundEnabled)
				iTween.MoveTo(scrollObjectAnim, iTween.Hash("y", worldPos.y,
			                                                "time", decelationDuration,
				                                "onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
				                                "onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
			                                    "oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
			else
				iTween.MoveTo(scrollObjectAnim, iTween.Hash("y", worldPos.y,
			                                                "time", decelationDuration,
			                                            "islocal", true,
			                "onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
			                    "oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
		}
		else
		{
			iTween.MoveTo(scrollObjectAnim, iTween.Hash("y", worldPos.y,
			                                                "time", decelationDuration,
			                                            "islocal", true,
			                "onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
			                "oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
		}
			
	}
	
	private void scrollUpdateCallback()
	{
		// Per-frame tween hook named in the iTween calls; it moves the scroll bar and reports the
		// row with zero drag points and dt 0.
		setScrollBarPosition();
		if (OnDragCallback != null)
		{
			OnDragCallback(RowIndex(), Vector2.zero, Vector2.zero, 0.0f);
		}
	}
	
	public override void scrollEndCallback()
	{
		// Completion clears both flags, so the next press reaches the base and the next fling
		// reports only after a new drag.
		base.scrollEndCallback();
		isDraged = false;
		isSelectingChild = false;
	}
	
	bool isSelectingChild = false;
	public override void selectChild(int index, float timeDelta = 0f)
	{
        UnityEngine.Debug.Log("DramRollScrollParts selectChild "+index);
		GameObject moveObj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Uses the same row formula as getTop and getTail. A positive timeDelta tweens there
		// without a per-frame callback and blocks presses until onSelectChildEnd; otherwise the
		// list jumps there at once.
		float y = (float)(index - SelectIndex) * (rowHeight + vMargin) + defaultOffsetY;
		if (timeDelta > 0f)
		{
			isSelectingChild = true;
			iTween.MoveTo(moveObj, iTween.Hash("y", y, "time", timeDelta, "islocal", true,
				"oncomplete", "onSelectChildEnd", "oncompletetarget", this.gameObject));
		}
		else
		{
			moveObj.transform.localPosition = new Vector3(moveObj.transform.localPosition.x, y, moveObj.transform.localPosition.z);
			isSelectingChild = false;
		}
	}
	
	void onSelectChildEnd()
	{
		isSelectingChild = false;
	}

	public override void awakeInit(){
		base.awakeInit();
        SetListByText(TextArea);
        SetShowNoneDataText(false);
        // Bouncing past the ends is turned off after the base setup has run.
        boundEnabled = false;
    }

	public void SetListByText(string inspectorText)
	{
		if (inspectorText == null || inspectorText == string.Empty)
			return;

		// Splitting on '\n' leaves '\r' on CRLF text and yields an empty last item when the text
		// ends with a newline. Each item goes to its row's SortRowParts, and rows without one keep
		// their content.
		string [] eachRowText = inspectorText.Split ('\n');
		ScrollParts.setScroll (scrollObject.transform.parent.gameObject, eachRowText, 
			(string item, UIParts uiParts)=>{
				SortRowParts sortRow = uiParts.GetComponent<SortRowParts> ();
				if (sortRow == null)
				    return;
				sortRow.SetItem(item);
				return;
		});
	}

	private int defaultOffsetY {
		// Half the view height truncated to int; it is the constant term in every row position
		// formula.
		get{ return (int)(height / 2f); }
	}

	private int rowHeight
	{
		// Height of the first row truncated to int, or 0 when there are no rows.
		get{
			if (children.Count == 0)
				return 0;
			return (int)children [0].GetComponent<UIParts> ().getHeight ();
		}
	}

	private int rowIndex(int offset = 0)
	{
		GameObject animPos = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		Vector3 v = animPos.transform.localPosition;
		float rowDriScale = 0;
		int defaultY = defaultOffsetY;
		// The two biases differ only for odd heights: rowHeight 41 gives 21 when reversed and 20
		// otherwise.
		if (this.m_reverse) {
			
			rowDriScale = this.rowHeight - (this.rowHeight / 2);
		} else {
			
			rowDriScale = this.rowHeight/2 ;
		}
		float y = v.y - defaultY - rowDriScale + offset;
		// Taking the ceiling after subtracting about half a row rounds to the nearest row; the
		// result is clamped to the existing rows.
		int rowIndex = (int)Math.Ceiling(y / (rowHeight + vMargin));
		if (rowIndex < 0)
			return 0;
		if (rowIndex >= children.Count)
			return children.Count - 1;
		return rowIndex;
	}

	public override Vector3	calcChildPosition(GameObject o)
	{
		Vector3 mr = base.calcChildPosition(o);
		// Shifts x by leftMargin minus half the width, and y by topMargin.
		mr.x += leftMargin - width / 2;
		mr.y += topMargin;
		return mr;
	}

	public override void calcNoneDataObjPosition(GameObject o){
		// Applies the same shift as calcChildPosition so that the empty-data object lines up with
		// the rows.
		Vector3 pos = o.transform.position;
		pos.x += leftMargin - width / 2;
		pos.y += topMargin;
		o.transform.position = new Vector3(pos.x, pos.y, pos.z);
	}

	protected override void setScrollBarBgPosition()
	{
		if (scrollBarBg == null)
			return;
		// The background is placed at the bar's x, half the height and z -1.
		Vector3 v = new Vector3(getScrollBarLocalX(), getHeight() / 2, -1.0f);
		scrollBarBg.transform.localPosition = v;
	}

	public override float getScrollBarHeight()
	{
		// Thumb length is the height squared over the scroll range: height 200 and range 360 give
		// about 111. It becomes 0 when that is not positive or not shorter than the height; equal
		// top and tail give infinity, which also becomes 0.
		float h = (getHeight() * getHeight()) / (getTail() - getTop());
		if (h <= 0 || getHeight() <= h)
			h = 0;
		return h;
	}

	public override float getScrollBarLocalY()
	{
		// r2 is the scrolled fraction with a negative sign, since the range is taken as top minus
		// tail. The thumb travels over the height minus its length and is then shifted by
		// scrollBarOffsetY and defaultOffsetY.
		float r = getScrollObjectTop() - getTop();
		float r2 = r / (getTop() - getTail());
		float h = (getHeight() * getHeight()) / (getTail() - getTop());
		float y = (getHeight() - h) * r2;
		return y - scrollBarOffsetY + defaultOffsetY;
	}
	
	
}

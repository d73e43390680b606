/*
 * Implements a horizontal paged scroller whose children sit left to right, each one page wide plus
 * hMargin. Dragging moves the translate object under the finger through iTween. On release or
 * cancel, scrollEndCallback snaps to the previous, same or next page, depending on the drag
 * direction and whether the content moved more than 20% of the view width past the current page.
 * scrollPage animates the move and then reports the page to the callback set with
 * SetScrollEndCallback. SetIndex jumps straight to a page without animation or callback.
 * currentPage is the shared state that both paths update.
 */
using System;
using UnityEngine;

public class QuestDeckScrollParts : ScrollParts 
{
	protected float	velocity = 0;

    /// <summary>
    /// This is the fraction of the view width a release must pass to change page, for example 120
    /// units when width is 600.
    /// </summary>
    private const float pageScrollThreshold = 0.2f;

    /// <summary>
    /// Caches the total content width, where 0 means it is not yet computed, and resetScrollSize
    /// clears it back to 0.
    /// </summary>
    private float	scrollObjectWidth = 0;
	
	public float	hMargin = 0;

	private UIParts swipeParts = null;
	
	/// <summary>
	/// Holds the screen x distance between the content and the touch at onDown, so the content
	/// keeps that offset while dragging instead of jumping to the finger.
	/// </summary>
	private float	OffsetX = 0;
	
	/// <summary>
	/// Set to true when the latest drag moved rightward, toward earlier pages.
	/// </summary>
	private bool	m_reverse = false;
	
	//スクロールポジション
	private Vector2 startPos = new Vector2(0, 0);
	
	private int currentPage = 0;
	
	public LWFParts lArrow = null;
	public LWFParts rArrow = null;
	
	private Action<int> scrollend_callback = null;
	
	public int page_max_count
	{
		get
		{
			return children.Count;
		}
	}
	
	public void InitArrowRenderData(){
		setLayer( lArrow.gameObject, renderData.scrollLayer );
		setLayer( rArrow.gameObject, renderData.scrollLayer );
	}
	
	public void Reset(){
		currentPage = 0;
	}

	public override void awakeInit()
	{
		base.awakeInit();
	}
	public override void initDirection()
	{
		var top = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		top.transform.localPosition = new Vector3(-width/2, 0);
	}
	public override UnityEngine.Vector3 calcChildPosition(GameObject o)
	{
		var pp = o.GetComponent<UIParts>();
		if (pp == null) {
			Debug.Log("Scroll child is not UIParts");
			return Vector3.zero;
		}
		float width = pp.getWidth();
		int index = children.IndexOf(o);

        // Gives each child's center, for example with width 200 and margin 10, index 0 is at
        // base+100 and index 1 at base+310.
        return new Vector3(scrollObject.transform.position.x + ((index + 1) * width) - (width / 2) + (hMargin * index), scrollObject.transform.position.y, scrollObject.transform.position.z);
	}
	
	public override void resetScrollSize()
	{
		scrollObjectWidth = 0;
	}
	public override float getScrollObjectWidth()
	{
		if(scrollObjectWidth != 0.0f) {
			return scrollObjectWidth;
		}
		
		int count = children.Count;
		if(count == 0) {
			return 0;
		}
		
		var follow = children[0];
		var pp = follow.GetComponent<UIParts>();
		if (pp == null) {
			Debug.Log("Scroll child is not UIParts");
			return 0;
		}
		
		// Every child is assumed to share the first child's width, for example 3 children 200 wide
		// with margin 10 give 600+20 = 620.
		scrollObjectWidth = count * pp.getWidth() + (count - 1) * hMargin;
		
		return scrollObjectWidth;
	}
	public override float getScrollObjectHeight()
	{
		return height;
	}
	
	public override GameObject createMaskObject()
	{
		UnityEngine.Vector2 basePos = Seisyunhime.getScreenWorldSize();
		return createMaskObjectCore((basePos.x * 2), height / 2);
	}
	
	public override bool onDrag(UnityEngine.Vector2 p1, UnityEngine.Vector2 p2, float dt)
	{
		base.onDrag(p1, p2, dt);
		
		if (p1.x > p2.x) {
			m_reverse = false;
		} else {
			m_reverse = true;
		}
		
		var top = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		
		Vector3 pos = UnityEngine.Camera.main.WorldToScreenPoint(top.transform.position);
		float x = p2.x+OffsetX;
		float y = pos.y;
		float z = pos.z;
		Vector3 pp = UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
		
		Vector3 ppLocal = top.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(pp);
		
		var rightLimit = -width/2;
		var leftLimit = -(getScrollObjectWidth()-width/2);

		// When bounds are disabled, a drag past either end keeps the current x, so the content
		// stops at the first or last page.
		if (ppLocal.x > rightLimit && !boundEnabled) {
			pp.x = top.transform.position.x;
		}

		if (ppLocal.x < leftLimit && !boundEnabled) {
			pp.x = top.transform.position.x;
		}
		iTween.MoveUpdate(top, iTween.Hash("position", pp, "time", 0.2f));

		return true;
	}

	public override void onDown(UnityEngine.Vector2 pos)
	{
		base.onDown(pos);
		
		var top = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		iTween.Stop(top);
		
		Vector3 wPos = UnityEngine.Camera.main.WorldToScreenPoint(top.transform.position);
		
		startPos.x = wPos.x;
		startPos.y = wPos.y;
		OffsetX = wPos.x - pos.x;
	}
	public override void onUp(UnityEngine.Vector2 pos)
	{
		scrollEndCallback();
	}
	public override bool onCancel(UnityEngine.Vector2 pos)
	{
		scrollEndCallback();
		return base.onCancel(pos);
	}

	public override void scrollEndCallback()
	{
		base.scrollEndCallback();
		
		var top = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();

		// After a rightward drag, the content goes back one page only if it has moved more than
		// the threshold to the right of the current page's position.
		if (m_reverse && ((getLeft(currentPage) + (width * pageScrollThreshold)) < top.transform.position.x)) {
			scrollPage(currentPage - 1);
		} else if (!m_reverse && (top.transform.position.x < getLeft(currentPage) - (width * pageScrollThreshold))) {
			scrollPage(currentPage + 1);
		} else {
			scrollPage(currentPage);
		}
	}
	
	public void moveLeft() {
		// Moving left advances to the next page because the content slides left, and scrollPage
		// clamps the result at the last page.
		scrollPage(currentPage+1);
	}
	
	public void moveRight() {
		scrollPage(currentPage-1);
	}
	
	
	public int getCurrentPage(){
		var top = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// This is derived from the actual position rather than from currentPage and is 1-based. At
		// page 0 the numerator is 0, which returns 1, and at page 2 it is -2*width, which returns
		// 3.
		int page = Mathf.FloorToInt((top.transform.position.x - top.transform.parent.transform.position.x + width/2) / width);
		if (page > 0) {
			page = 0;
		}
		else if(page <= -page_max_count){
			page = -(page_max_count - 1);
		}
		return -page + 1;
	}

	//ページ送り
	public void scrollPage(int page) {
		int index = page;
		if (index < 0) {
			index = 0;
		} else if (page_max_count <= index) {
			index = page_max_count - 1;
		}
		
		var top = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		
		float x = getLeft(index);
		// After 0.5 s, iTween calls ScrollPageEndCallback on this gameObject by name.
		iTween.MoveTo(top, iTween.Hash("x", x, "time", 0.5f, "oncomplete", "ScrollPageEndCallback", "oncompletetarget", gameObject));
		// currentPage changes at once, before the tween finishes, so a new drag measures its
		// threshold against the target page.
		currentPage = index;
	}
	
	private void ScrollPageEndCallback()
	{
		if (scrollend_callback != null) {
			scrollend_callback(currentPage);
		}
	}
	
	//指定ページにスクロール ※0ページから
	public void SetIndex(int page) {
		int index = page;
		if (index < 0) {
			index = 0;
		} else if (page_max_count <= index) {
			index = page_max_count - 1;
		}
		
		var top = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		
		float x = getLeft(index);
		
		Vector3 position = top.transform.position;
		position.x = x;
		// Setting the position directly skips the tween, so ScrollPageEndCallback is not called.
		top.transform.position = position;
		
		currentPage = index;
	}
	
	public void SetScrollEndCallback(Action<int> callback) {
		scrollend_callback = callback;
	}
	
	private float getLeft(int page){
		var top = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		
		// Page 0 sits half a width left of the parent, and each later page sits one more width to
		// the left, for example width 600 and parent x 0 put page 2 at -1500.
		float x = (-(page) * width) - (width/2) + top.transform.parent.transform.position.x;
		
		return x;
	}
}

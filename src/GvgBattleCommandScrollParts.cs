/*
 * Paged horizontal scroller that shows its children three to a page and snaps to whole pages. A
 * press stops any running tween and records the finger's offset from the content. Each drag then
 * tweens the content after the finger, within the end bounds. Release or cancel picks the
 * previous, current or next page from how far the content has moved past the current page's left
 * edge. scrollPage clamps the page, tweens the content, stores currentPage, fires the page-changed
 * callback at once and the scroll-end callback when the tween completes, then refreshes the
 * arrows.
 */
using System;
using UnityEngine;

public class GvgBattleCommandScrollParts : ScrollParts
{
	private const int NumItemInPage = 3;
	/// <summary>
	/// Serves two roles. It is the fraction of the view width the content must pass to flip a page
	/// (0.2 × a 600 wide view = 120), and it is the tween time used while dragging.
	/// </summary>
	private const float pageScrollThreshold = 0.2f;

	public float hMargin = 0;	// childの水平間隔
	private float scrollObjectWidth = 0;	// scrollObjectのwidth
	protected float velocity = 0;
	/// <summary>
	/// Screen x distance from the touch to the content, captured in onDown and added to each drag
	/// point so the content does not jump under the finger.
	/// </summary>
	private float OffsetX = 0;
	private bool isArrowButtonShown = true;
	/// <summary>
	/// True when the last drag moved right, toward earlier pages; scrollEndCallback tests only the
	/// threshold for that direction.
	/// </summary>
	private bool m_reverse = false;
	private int currentPage = 0;
	private Vector2 startPos = new Vector2( 0.0f, 0.0f );
	public LWFParts baseParts = null;
	private bool isScrollLocked = false;
	private Action<int> scrollend_callback = null;
	private Action<int> pageChangedCallback = null;

	// 移動禁止にする場合
	public void LockScroll()
	{
		isScrollLocked = true;
	}

	// 移動禁止を解除する場合
	public void UnlockScroll()
	{
		isScrollLocked = false;
	}

	// page数
	public int page_count {
		// Partial pages count as full: 7 children give ceil(7 / 3.0) = 3 pages.
		get { return Mathf.CeilToInt(children.Count / (float) NumItemInPage); }
	}

	// ページをリセット
	public void Reset() {
		currentPage = 0;
	}

	// overrideメソッド
	public override void awakeInit()
	{
		base.awakeInit();
	}	
	
	public override void initDirection()
	{
		GameObject scrollObj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		scrollObj.transform.localPosition = new Vector3(- width / 2, 0, 0);
		return;
	}	
	public override Vector3 calcChildPosition(GameObject o)
	{
		UIParts p = o.GetComponent<UIParts>();
		if(p == null) {
			Debug.Log("Scroll child is not UIParts");
			return Vector3.zero;

		}
		float childWidth = p.getWidth();
		// Slot i is centred using this child's width for every earlier slot: width 100, hMargin 10
		// and i = 2 give the content x + 300 - 50 + 20 = content x + 270.
		int i = children.IndexOf(o);
		return new Vector3(scrollObject.transform.position.x + (i + 1) * childWidth - childWidth / 2 + hMargin * i,
						   scrollObject.transform.position.y,
						   scrollObject.transform.position.z);
	}
	
	public override void resetScrollSize() {
		scrollObjectWidth = 0;
	}
	
	public override float getScrollObjectWidth()
	{
		// Zero means not yet computed, so an empty list or a first child without UIParts is
		// retried on every call.
		if(scrollObjectWidth != 0) {
			return scrollObjectWidth;
		}

		int num = children.Count;
		if(num == 0) {
			return 0;
		}
		GameObject os = children[0];
		UIParts p = os.GetComponent<UIParts>();
		if(p == null) {
			Debug.Log("Scroll child is not UIParts");
			return 0;
		}
		// それぞれの幅にmarginを提供した幅を返す
		scrollObjectWidth = NumItemInPage * page_count * p.getWidth() + (NumItemInPage * page_count - 1) * hMargin;
		return scrollObjectWidth;
	}

	public override float getScrollObjectHeight()
	{
		return height;
	}
	
	public override GameObject createMaskObject()
	{
		Vector2 world_size = Seisyunhime.getScreenWorldSize();
		return createMaskObjectCore(world_size.x * 2, height / 2);
	}
	
	public override bool onDrag(Vector2 p1, Vector2 p2, float dt)
	{
		base.onDrag(p1, p2, dt);

		if ( p1.x > p2.x )
		{
			m_reverse = false;
		}
		else
		{
			m_reverse = true;
		}
		// scrollObjectからのx座標の幅を返すので、scrollObjectの幅を0に設定しておけば座標を返すようになる
		// スクリーン座標系からワールド座標系へ
		GameObject scrollObj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		Vector3 scrollObjPos = Camera.main.WorldToScreenPoint(scrollObj.transform.position);
		// Only x follows the finger, shifted by the press-time offset; y and depth stay at the
		// content's own screen values.
		float x = p2.x + OffsetX;
		float y = scrollObjPos.y;
		float z = scrollObjPos.z;
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
		// ローカル座標に変換
		Vector3 localPos = scrollObj.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(worldPos);
		// 左端と右端
		float left = -width / 2;
		// Local x may range from -width/2 (page 0) down to this value; a 980 wide content in a 300
		// wide view gives -150 to -830, and outside that range the target is held at the current
		// x.
		float right = -(getScrollObjectWidth() - width / 2);

		// 左端でスクロールしないように
		if(localPos.x > left && !boundEnabled) {
			worldPos.x = scrollObj.transform.position.x;
		}
		// 右端でスクロールしないように
		if(localPos.x < right && !boundEnabled) {
			worldPos.x = scrollObj.transform.position.x;
		}

		if(!isScrollLocked) {
			iTween.MoveUpdate(scrollObj, iTween.Hash("position", worldPos, "time", pageScrollThreshold));
		}

		return true;
	}
	
	public override void onDown(Vector2 pos)
	{
		base.onDown(pos);

		// 移動停止
		GameObject scrollObj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		iTween.Stop(scrollObj);

		// ドラッグ開始の位置を保存
		Vector3 scrollObjPos = Camera.main.WorldToScreenPoint(scrollObj.transform.position);
		startPos.x = scrollObjPos.x;
		startPos.y = scrollObjPos.y;
		OffsetX = scrollObjPos.x - pos.x;
	}
	
	public override void onUp(Vector2 pos)
	{
		scrollEndCallback();
	}
	
	public override bool onCancel(Vector2 pos)
	{
		scrollEndCallback();
		return base.onCancel(pos);
	}

	public override void scrollEndCallback() {
		base.scrollEndCallback();

		GameObject scrollObj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// 移動量が規定以下なら、現在ページへ戻す
		if(m_reverse) {
			// A right drag goes back a page once the content's x exceeds the current page's left x
			// by more than 0.2 of the view width. The left-drag test mirrors this; shorter drags
			// snap back to the current page.
			if(getLeft(currentPage) + width * pageScrollThreshold < scrollObj.transform.position.x) {
				// ページ移動
				scrollPage(currentPage - 1);
				return;
			}
		}
		if( (!m_reverse) ){
			if(scrollObj.transform.position.x < getLeft(currentPage) - width * pageScrollThreshold) {
				// ページ移動
				scrollPage(currentPage + 1);
				return;
			}
		}
	
		scrollPage(currentPage);
	}

	// つぎのページに移動
	public void moveLeft()
	{
		scrollPage(currentPage + 1);
	}
	
	// 前のページに移動
	public void moveRight()
	{
		scrollPage(currentPage - 1);
	}
	
	// 現在のページを取得
	public int getCurrentPage()
	{
		GameObject scrollObj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Derived from the content's world x, not from currentPage, and returned one-based: width
		// 600 and x -1500 give floor(-1200 / 600) = -2, which stays within 0 .. -(page_count-1)
		// and is returned as 3.
		int currentPage = Mathf.FloorToInt((scrollObj.transform.position.x + width / 2) / width);
		// ページ数を制限
		if(currentPage > 0) {
			currentPage = 0;
		}
		else if(currentPage <= -page_count) {
			currentPage = -(page_count - 1);
		}

		return -currentPage + 1;
	}
	
	public void scrollPage(int page)
	{
		if(isScrollLocked) {
			return;
		}
		// Out-of-range requests clamp: -1 becomes 0, and with 3 pages a request for 5 becomes 2.
		int resultPage = page;
		
		// ページ数を制限
		if(resultPage < 0) {
			resultPage = 0;
		}
		else if(page_count <= resultPage) {
			resultPage = page_count - 1;
		}
		
		// 移動先を設定
		GameObject scrollObj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		float moveX = getLeft(resultPage);			

		if(!isScrollLocked) {
			// iTween calls ScrollPageEndCallback by name on this GameObject when the half-second
			// move completes, so renaming that method stops the scroll-end callback.
			iTween.MoveTo(scrollObj, iTween.Hash("x", moveX, "time", 0.5f,
										   		     "oncomplete", "ScrollPageEndCallback", "oncompletetarget", gameObject
										   		    ));
		}
	
		// 現在位置を記録
		currentPage = resultPage;
		// currentPage and the page-changed callback update immediately, before the tween finishes.
		PageChangedCallback();

		if(isArrowButtonShown) {
			SetArrowButton();	// ロック表記を変更
		}
	}

	// コールバック設定
	public void SetScrollEndCallback(Action<int> callback) {
		scrollend_callback = callback;
	}
	
	// コールバック
	private void ScrollPageEndCallback() {
		if(scrollend_callback != null) {
			scrollend_callback(currentPage);
		}
	}

	// コールバック設定
	public void SetPageChangedCallback(Action<int> callback) {
		pageChangedCallback = callback;
	}
	
	// コールバック
	private void PageChangedCallback() {
		if(pageChangedCallback != null) {
			pageChangedCallback(currentPage);
		}
	}

	// ページ切り替えを行わずに指定ページを表示する
	public void SetIndex(int page) {
		// Same clamp as scrollPage, but the content is placed directly, the lock is ignored and no
		// scroll-end callback fires.
		int resultPage = page;
		
		// ページ数を制限
		if(resultPage < 0) {
			resultPage = 0;
		}
		else if(page_count <= resultPage) {
			resultPage = page_count - 1;
		}
		
		// 移動先を設定
		GameObject scrollObj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		float moveX = getLeft(resultPage);
		Vector3 pos = scrollObj.transform.position;
		pos.x = moveX;
		scrollObj.transform.position = pos;
	
		// 現在位置を記録
		currentPage = resultPage;
		PageChangedCallback();
		
		if(isArrowButtonShown) {
			SetArrowButton();	// ロック表記を変更
		}
	}
	
	// ベースカードは左寄せ
	private float getLeft(int page)
	{
		GameObject scrollObj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// World x that puts the page's first item at the view's left edge: page 2, width 600 and
		// parent x 0 give -1200 - 300 = -1500.
		float moveX = (-page * width - width / 2) + scrollObj.transform.parent.transform.position.x;			
		return moveX;
	}

	// ScrollPages固有の関数
	public void ShowArrowButton() {
		isArrowButtonShown = true;
		SetArrowButton();
	}
	
	public void HideArrowButton() {
		isArrowButtonShown = false;
		LWF.Movie lBtn = baseParts.lwfSearchMovieInstance("arrow_LBtnContainerMC");
		lBtn.SetVisible(false);
		LWF.Movie rBtn = baseParts.lwfSearchMovieInstance("arrow_RBtnContainerMC");
		rBtn.SetVisible(false);
	}
	
	// ボタンの表示を変更
	private void SetArrowButton() {
		LWF.Movie lBtn = baseParts.lwfSearchMovieInstance("arrow_LBtnContainerMC");
		LWF.Movie rBtn = baseParts.lwfSearchMovieInstance("arrow_RBtnContainerMC");

		// One page or none hides both arrows; otherwise the left arrow hides on the first page and
		// the right arrow hides on the last.
		if(page_count <= 1) {
			lBtn.SetVisible(false);
			rBtn.SetVisible(false);
		}
		else if(currentPage <= 0) {
			lBtn.SetVisible(false);
			rBtn.SetVisible(true);
		}
		else if(currentPage >= page_count - 1) {
			lBtn.SetVisible(true);
			rBtn.SetVisible(false);
		}
		else {
			lBtn.SetVisible(true);
			rBtn.SetVisible(true);
		}
	}
}

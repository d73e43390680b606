/*
 * Lays out scroll children as a paged grid of column_count by row_count cells, with pages side by
 * side horizontally, and snaps the dragged translate object to a page boundary. Touch input
 * arrives as onDown, then onDrag steps, then onUp or onCancel. onDown stops any tween and records
 * the grab offset, and onDrag moves the object with the finger and records the drag direction.
 * Release runs scrollEndCallback, which picks the current, previous or next page and tweens there
 * through scrollPage. currentPage is the page last chosen by scrollPage, while getCurrentPage
 * derives a page from the object's actual position.
 */
using UnityEngine;

public class AlbumScrollParts : ScrollParts {
	public int column_count = 5;
	public int row_count = 3;
	public float vMargin;
	public float vMarginTop;
	public float hMargin;
	public float hMarginLeft;
	
	//1ページの要素数
	public int one_page_count{get{
		return column_count * row_count;
	}}
	
	//全ページ数
	public int page_max_count{ get{
			// Ceiling division: 16 children at 15 per page gives (16 + 14) / 15 = 2 pages, and no
			// children gives 0. column_count and row_count must both be positive, or this divides
			// by zero.
			return (children.Count + one_page_count - 1) / one_page_count;
		}}
	
	/// <summary>
	/// Fraction of one page width the object must pass beyond the current page's position before a
	/// release turns the page.
	/// </summary>
	private const float pageScrollThreshold = 0.2f;
	private Vector2 startPos = new Vector2(0.0f, 0.0f);
	private float scrollObjectWidth = 0;
	/// <summary>
	/// 1-based page last targeted by scrollPage; scrollEndCallback decides relative to this, not to
	/// the live position.
	/// </summary>
	private int currentPage = 1;
	
	UIParts swipeParts;
	
	/// <summary>
	/// Screen X distance from the touch point to the translate object, set in onDown so dragging
	/// keeps the grab point fixed.
	/// </summary>
	private float OffsetX;	// DragDropScroll
	private bool m_reverse; //ドラッグの向きを逆に
	
	// OverLayDisplayContainerのawakeにて呼び出される
	public override void awakeInit (){
		//アタッチするときに
		base.awakeInit();
	}
	
	// コンテンツの入れ替え時に呼び出される。
	public override void initDirection() {
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		
		// Local (-width/2, height/2) is the page-1 position, the same X that minPos in onDrag and
		// getLeft(1) describe.
		translateObject.transform.localPosition = new Vector3(-(float)width / 2.0f, (float)height / 2.0f, 0);
		currentPage = 1;
	}
	
	// o: スクロールする子オブジェクト
	public override Vector3 calcChildPosition(GameObject o) {
		UIParts parts = o.GetComponent<UIParts>();
		if(parts == null){
			Debug.Log("Scroll child is not UIParts");
			return Vector3.zero;
		}
		
		float childHeight = parts.getHeight();
		float childWidth  = parts.getWidth();

		// Example with 5 columns by 3 rows: index 17 gives page 1 (0-based), innerIndex 2, row 0,
		// column 2.
		int index = children.IndexOf(o);
		//このアイテムが何ページ目に属しているか
		int pageIndex  = index / one_page_count;
		//ページ内での場所 0始まり
		int innerIndex = index % one_page_count;
		//ページ内での場所(行) 0始まり
		int row = innerIndex / column_count;
		//ページ内での場所(列) 0始まり
		int col = innerIndex % column_count;
		
		// 親オブジェクトからの相対位置を求める
		float x = col * (childWidth + hMargin) + childWidth / 2.0f;
		float y = row * (childHeight + vMargin) + childHeight / 2.0f;
		
		// Each page is offset right by one view width so the pages sit side by side; y grows
		// downward from the scroll object's top.
		float sx = x + scrollObject.transform.position.x  + hMarginLeft + width * pageIndex;
		float sy = scrollObject.transform.position.y - y - vMarginTop;

		return new Vector3(sx, sy, scrollObject.transform.position.z);
	}

	public override void resetScrollSize() {
		scrollObjectWidth = 0;
	}
	
	public override float getScrollObjectWidth() {
		if (scrollObjectWidth != 0) {
			return scrollObjectWidth;
		}
		// Cached until resetScrollSize clears it; with no children the result is 0, so it is
		// recomputed on every call.
		scrollObjectWidth = page_max_count * (float)width;
		return scrollObjectWidth;
	}
	
	public override float getScrollObjectHeight() {
		return (float)height;
	}
	
	public override GameObject createMaskObject() {
		Vector2 worldSize = Seisyunhime.getScreenWorldSize();
		return createMaskObjectCore(worldSize.x, (float)height / 2.0f);
	}
	
	public override bool onDrag(Vector2 p1, Vector2 p2, float dt) {
		base.onDrag(p1, p2, dt);
		//向きの計算
		if(p1.x > p2.x){
			m_reverse = false;
		}else{
			m_reverse = true;
		}
		
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		
		Vector3 screenPos = Camera.main.WorldToScreenPoint(translateObject.transform.position);
		// Follows the finger horizontally only, keeping the object's current screen Y and depth.
		float screenX = p2.x + OffsetX;
		float screenY = screenPos.y;
		float screenZ = screenPos.z;
		
		Vector3 targetWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(screenX, screenY, screenZ));
		Vector3 targetLocalPos = translateObject.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(targetWorldPos);
		
		// Local X of the first page (minPos) and the last page (maxPos); later pages lie further
		// left, and with one page both are -width/2.
		float minPos = -(float)width / 2.0f;
		float maxPos = -(getScrollObjectWidth() - (float)width / 2.0f);
		
		// はみ出てたらワールド座標のXを現在時点での値に補正
		if (targetLocalPos.x > minPos && !boundEnabled){
			targetWorldPos.x = translateObject.transform.position.x;
		}
		if (targetLocalPos.x < maxPos && !boundEnabled) {
			targetWorldPos.x = translateObject.transform.position.x;
		}
		
		iTween.MoveUpdate(translateObject, iTween.Hash("position", targetWorldPos, "time", 0.2f));
		//値が大きいと時ドラッグの効き過ぎを防げる
		return true;
	}
	
	//OverLayDisplayContainerからキャンセルされた時に呼ばれる
	public override bool onCancel(Vector2 pos) {
		scrollEndCallback();
		return base.onCancel(pos);
	}
	
	//OverLayDisplayContainerから押されたときに呼ばれる
	public override void onDown(Vector2 pos){
		base.onDown(pos);
		
		//画像の押したときの位置
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		
		// Stops any running page tween so the drag starts from the object's present position.
		iTween.Stop(translateObject);
		
		Vector3 screen = Camera.main.WorldToScreenPoint(translateObject.transform.position);
		
		startPos.x = screen.x;
		startPos.y = screen.y;
		
		// For a touch at screen x 300 over an object at screen x 320, OffsetX is 20 and onDrag
		// keeps the object 20 pixels right of the finger.
		OffsetX = screen.x - pos.x;
		
	}
	
	//OverLayDisplayContainerから離したときに呼ばれる
	public override void onUp(Vector2 pos) {
		scrollEndCallback();
	}
	
	public override void scrollEndCallback() {
		base.scrollEndCallback();
		
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		
		// A release turns the page only if the object has moved more than 20% of a page width past
		// getLeft(currentPage) in the drag direction; otherwise it returns to the current page.
		// With width 600, after a leftward drag X must fall below getLeft(currentPage) - 120.
		if(m_reverse){
			if(getLeft(currentPage) + (float)width * pageScrollThreshold < translateObject.transform.position.x){
				scrollPage(currentPage - 1);
			}else{
				scrollPage(currentPage);
			}
		}else{
			if(translateObject.transform.position.x < getLeft(currentPage) - (float)width * pageScrollThreshold){
				scrollPage(currentPage + 1);
			}else{
				scrollPage(currentPage);
			}
		}
	}
	
	//→ボタン
	public void moveLeft() {
		scrollPage(currentPage + 1);
	}
	
	//←ボタン
	public void moveRight() {
		scrollPage(currentPage - 1);
	}
	
	//現在のページ番号
	public int getCurrentPage(){
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// At page p the object sits at getLeft(p), so (offset + width/2) / width is -p + 1 and
		// rounding gives 0 for page 1 and -1 for page 2. The value is clamped to [-(page_max_count
		// - 1), 0] and converted to a 1-based page; with no children this yields 0.
		int pageNumber = Mathf.FloorToInt((translateObject.transform.position.x - translateObject.transform.parent.transform.position.x + (float)width / 2.0f) / (float)width + 0.5f);
		if(pageNumber > 0){
			pageNumber = 0;
		}else if(pageNumber <= -page_max_count){
			pageNumber = -(page_max_count - 1);
		}
		return -pageNumber + 1;
	}
	
	//ページを渡すと移動
	public void scrollPage(int page){
		int tmpPage = page;
		
		// Clamps to 1..page_max_count; when page_max_count is 0 the second branch gives page 0.
		if(tmpPage < 1){
			tmpPage = 1;
		}else if(page_max_count < tmpPage){
			tmpPage = page_max_count;
		}
		
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		float x = getLeft(tmpPage);
		
		// Tweens world X to the page position over half a second; currentPage changes at once,
		// before the tween finishes.
		iTween.MoveTo(translateObject, iTween.Hash("x", x, "time", 0.5f));
		
		currentPage = tmpPage;
	}
	
	private float getLeft(int page) {
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// World X of the translate object when the page is shown: page 1 is at the parent's X
		// minus width/2, and each later page is one width further left.
		float left = (-page + 1 )* (float)width - (float)width / 2.0f + translateObject.transform.parent.transform.position.x;
		
		return left;
	}
}

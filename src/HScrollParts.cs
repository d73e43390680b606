/*
 * Scrolls a row of same-width children sideways, driven by touch events from the base class and an
 * optional swipe detector. onDown stops any running tween and records how far the touch sits from
 * the scrolled object on screen. onDrag then makes the object follow the finger, while onDragEnd
 * and onFling project it further by velocity times flingScale through scrollWithDeceleration.
 * Targets past either end are held at getLeft or getRight. When a deceleration or swipe tween
 * finishes, scrollEndCallback snaps the object back inside. The total content width is cached
 * until resetScrollSize clears it.
 */
using UnityEngine;

/**
	横方向にスクロールするオブジェクト

    ・SwipeDetectorPartsのChildrenに子オブジェクトを設定する
    ・scrollObjectに子オブジェクトを設定する
 */
public class HScrollParts : ScrollParts, SwipeDetector.ISwipeLeftRightListener {	
	// 子オブジェクト同士の間隔
	public float hMargin;
	// 計算した横幅
	float scrollObjectWidth;
	// ドラッグスピード
	protected float velocity;
	// ドラッグ開始時のスクロールオブジェクトと入力値の差分
	float offsetX;

	/* constructor call 
	 */
	public HScrollParts() : base() {
	}

	/* awake call.
	 * setup initial resources.
	 */
	public override void awakeInit() {
		base.awakeInit();
		
		// SwipeDetectorがあるならパラメタを設定する
		if(swipeDetector != null) {
			swipeDetector.leftRightListener = this;
		}
	}

	/* コンテンツの配置方向に合わせて初期位置調整
	 */
	public override void initDirection() {
		// -width/2 equals getLeft(), so the content starts flush with the left edge.
		scrollObject.transform.localPosition = new Vector3(-width / 2.0f, 0, 0);
	}

	/* SwipeDetectorの子オブジェクトのローカル座標を算出
	 * オーバーライド可能
	 */
	public override Vector3 calcChildPosition(GameObject o) {
		UIParts p = o.GetComponent<UIParts>();
		if(p == null) {
			Debug.Log("Scroll child is not UIParts");
			return Vector3.zero;
		}
		float childWidth = p.getWidth();
		int index = (int)children.IndexOf(o);

		// The x offset lands on the child's centre: with childWidth 100, hMargin 10 and index 2,
		// it is 3*100 - 50 + 20 = 270.
		return new Vector3(
				scrollObject.transform.position.x + (index + 1) * childWidth - childWidth / 2.0f + hMargin * index,
				scrollObject.transform.position.y,
				scrollObject.transform.position.z);
	}

	/* コンテンツサイズを再初期化
	 */
	public override void resetScrollSize() {
		scrollObjectWidth = 0;
	}

	/* SwipeDetector内のスクロール対象オブジェクトのサイズを取得
	 * オーバーライド可能
	 */
	public override float getScrollObjectWidth() {
		// A cached width of 0 means "not yet computed".
		if(scrollObjectWidth != 0) {
			return scrollObjectWidth;
		}
		int num = children.Count;
		if(num == 0) {
			return 0;
		}
		GameObject scrollObject = children[0];
		UIParts uiParts = scrollObject.GetComponent<UIParts>();
		if(uiParts == null) {
			Debug.Log("Scroll child is not UIParts");
			return 0;
		}
		// Every child is sized from the first one: 3 children of width 100 with hMargin 10 give
		// 3*100 + 2*10 = 320.
		scrollObjectWidth  = num * uiParts.getWidth() + (num - 1) * hMargin;
		return scrollObjectWidth;
	}


	/* SwipeDetector内のスクロール対象オブジェクトのサイズを取得
	 * オーバーライド可能
	 */
	public override float getScrollObjectHeight() {
		return height;
	}

	/* スクロール対象オブジェクトをはみ出る部分をマスク化したManager、MeshRendererを生成する
	 * オーバーライド可能
	 */
	public override GameObject createMaskObject() {
		Vector2 sc = Seisyunhime.getScreenWorldSize();
		return createMaskObjectCore(sc.x, height / 2.0f);
	}

	/* flickイベント
	 * 1.選択可能な子オブジェクトの場合
	 *   swipeDetector.onFlingを呼び出す
	 * 2.それ以外
	 *   親クラスの処理の後、onFling発生時点での値を使用して慣性で移動する
	 */
	public override bool onFling(Vector2 p1, Vector2 p2, float vx, float vy) {
		base.onFling(p1, p2, vx, vy);
		// When a child is selected, the fling goes to the swipe detector and no inertial scroll
		// happens.
		if(selected != null && swipeDetector != null) {
			// 選択可能な子オブジェクトの場合
			return swipeDetector.onFling(p1, p2, vx, vy);
		}

		// offsetX keeps the touch point in the same place on the object, and vx * flingScale
		// carries the motion past the release point.
		float toX = p2.x + offsetX + vx * flingScale;
		scrollWithDeceleration(toX);
		return true;
	}

	/* ドラッグイベント
	 * 親クラスの処理の後、ドラッグスピードを記憶し、contentsを入力値に合わせてスクロール
	 * 左端、右端を超える場合は端に合わせて移動させる
	 */
	public override bool onDrag(Vector2 p1, Vector2 p2, float dt) {
		base.onDrag(p1, p2, dt);

		// The speed is in screen units per time unit, and a zero dt gives 0 rather than a division
		// by zero. onDragEnd reuses the value.
		velocity = dt != 0 ? (p2.x - p1.x) / dt : 0;

		GameObject o = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Only x follows the finger: screen y and depth come from the object. The result is moved
		// into the parent's local space so it can be compared with the local edge values.
		Vector3 v = Camera.main.WorldToScreenPoint(o.transform.position);
		float toX = p2.x + offsetX;
		float toY = v.y;
		float toZ = v.z;
		Vector3 toWorld = Camera.main.ScreenToWorldPoint(new Vector3(toX, toY, toZ));
		Vector3 toV = o.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(toWorld);

		float left = getLeft();
		float right = getRight();
		// Past the left edge. Example: width 10 and content 30 give left -5 and right -25.
		if(toV.x > left) {
			// if overflow left window, move to left edge of window.
			toX = left;
			if(boundEnabled) {
				// With boundEnabled the unclamped world x is used, so the content can be dragged
				// past the edge.
				iTween.MoveUpdate(o, iTween.Hash("x", toWorld.x, "time", 0.2));
			}
			else {
				iTween.MoveUpdate(o, iTween.Hash("x", toX, "time", 0.2, "islocal", true));
			}
		}
		else if(toV.x < left && toV.x < right) {
			// if overflow right window, move to right edge of window.
			toX = getFixedXWhenOverRight();
			if(boundEnabled) {
				iTween.MoveUpdate(o, iTween.Hash("x", toWorld.x, "time", 0.2));
			}
			else {
				iTween.MoveUpdate(o, iTween.Hash("x", toX, "time", 0.2, "islocal", true));
			}
		}
		else {
			toX = toV.x;
			iTween.MoveUpdate(o, iTween.Hash("x", toWorld.x, "time", 0.2));
		}
		return true;
	}
	
	protected virtual float getLeft() {
		return -width / 2.0f;
	}
	
	protected virtual float getRight() {
		return -(getScrollObjectWidth() - width / 2.0f);
	}
	
	protected virtual float getFixedXWhenOverRight() {
		return getScrollObjectWidth() > width ? getRight() : getLeft();
	}
	
	/* ドラッグ終了イベント
	 */
	public override void onDragEnd(Vector2 pos) {
		base.onDragEnd(pos);
		
		// Uses the last velocity recorded by onDrag.
		float toX = pos.x + offsetX + velocity * flingScale;
		scrollWithDeceleration(toX);
	}
	
	/* 指定した場所に慣性でスクロール
	 * ドラッグの終了時点での入力ポジションからの移動量を元に、移動量を算出
	 */
	protected virtual void scrollWithDeceleration(float toX) {
		GameObject o = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Stops the current tween so the new MoveTo does not compete with it.
		iTween.Stop(o);

		Vector3 v = Camera.main.WorldToScreenPoint(o.transform.position);
		float toY = v.y;
		float toZ = v.z;
		Vector3 toWorld = Camera.main.ScreenToWorldPoint(new Vector3(toX, toY, toZ));
		// Keeps the object's own world z instead of the depth produced by the conversion.
		toWorld.z = o.transform.position.z;
		Vector3 toV = o.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(toWorld);

		float left = getLeft();
		float right = getRight();
		if(toV.x > left) {
			// if overflow left window, move to left edge of window.
			toX = left;
			if(boundEnabled) {
				iTween.MoveTo(o, iTween.Hash("x", toWorld.x, "time", decelationDuration, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject));
			}
			else {
				iTween.MoveTo(o, iTween.Hash("x", toX, "time", decelationDuration, "islocal", true, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject));
			}
		}
		else if(toV.x < left && toV.x < right) {
			// if overflow right window, move to right edge of window.
			toX = getFixedXWhenOverRight();
			if(boundEnabled) {
				iTween.MoveTo(o, iTween.Hash("x", toWorld.x, "time", decelationDuration, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject));
			}
			else {
				iTween.MoveTo(o, iTween.Hash("x", toX, "time", decelationDuration, "islocal", true, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject));
			}
		}
		else {
			// scroll with decelation. after decelation, execute scrollEndCallback
			toX = toV.x;
			iTween.MoveTo(o, iTween.Hash("x", toWorld.x, "time", decelationDuration, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject));
		}
	}
	
	/* 押下イベント
	 * 親クラスの処理の後、ドラッグ中のオブジェクトをfreezeさせて、以降慣性で移動しないようにする
	 * 対象オブジェクトのスクリーン座標と押下位置の差分を記憶する
	 */
	public override void onDown(Vector2 pos) {
		base.onDown(pos);

		GameObject o = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		iTween.Stop(o);
		
		Vector3 v = Camera.main.WorldToScreenPoint(o.transform.position);
		// Example: object at screen x 300 and touch at 350 give offsetX -50, so a drag to 400
		// targets 350.
		offsetX = v.x - pos.x;
	}


	/* スクロールが終了した時に、停止位置が左右にはみ出していれば
	 * 端の位置へ移動させる
	 */
	public override void scrollEndCallback() {
		base.scrollEndCallback();

		GameObject o = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		Vector3 v = o.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(o.transform.position);

		float left = getLeft();
		float right = getRight();
		// A value of 0 marks "within bounds". When the edge itself is 0, no tween starts either.
		float toX = 0.0f;
		if(v.x > left) {
			// if overflow left window, move to left edge of window.
			toX = left;
		}
		else if(v.x < left && v.x < right) {
			// if overflow right window, move to right edge of window.
			toX = getFixedXWhenOverRight();
		}
		
		// adjust x position
		if(toX != 0.0f) {
			iTween.MoveTo(o, iTween.Hash("x", toX, "time", 0.5, "islocal", true));
		}
	}
	
	// ISwipeLeftRightListenerの実装
	public bool onSwipeLeft() {
		GameObject o = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Moves one view width per swipe, then scrollEndCallback pulls the content back if it
		// passed an end.
		iTween.MoveBy(o, iTween.Hash("x", -width, "time", 0.5, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject));
		return true;
	}
	
	// ISwipeLeftRightListenerの実装
	public bool onSwipeRight() {
		GameObject o = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		iTween.MoveBy(o, iTween.Hash("x", width, "time", 0.5, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject));
		return true;
	}
}

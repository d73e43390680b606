/*
 * Scrolls a vertical list of text rows: a touch-down stops the tween and stores offsetY, drags
 * follow the finger between getTop and getTail, a release or fling carries on through
 * scrollWithDeceleration, and scrollEndCallback snaps an overshoot back. It has no top margin,
 * keeps no visible-row indices, and measures the content as if every row were as tall as the first
 * child.
 */
using UnityEngine;

/// <summary>
/// Text専用 縦スクロールバー
/// </summary>
public class VTextScrollParts : ScrollParts, SwipeDetector.ISwipeUpDownListener {
	public float vMargin;			// 子の間隔
	/// <summary>
	/// Cached content height; 0 means not measured yet, and resetScrollSize clears it.
	/// </summary>
	private float scrollObjectHeight;		// scroll object サイズ
	private float velocity;
	/// <summary>
	/// Screen y gap between the translate object and the finger, set on touch-down.
	/// </summary>
	private float offsetY;		// drag/fling用

	public VTextScrollParts() : base() {
	}

	public override void awakeInit() {
		base.awakeInit();

		if (swipeDetector != null) {
			// Swipe gestures then reach onSwipeUp and onSwipeDown.
			swipeDetector.upDownListener = this;
		}

		// Turns off the base class's no-data text for this list.
		SetShowNoneDataText(false);
	}

	public override void initDirection() {
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// height/2 equals getTop(), so the first row starts at the top of the view.
		translateObject.transform.localPosition = new Vector3(0f, height/2, 0f);
	}

	// 子のpositionを計算
	public override Vector3 calcChildPosition(GameObject o) {
		UIParts uiParts = o.GetComponent<UIParts>();
		if (uiParts == null) {
			Debug.Log("Scroll child is not UIParts");
			return Vector3.zero;
		}

		// y is the total height of the children above o, before the index margin.
		float y = 0f;
		foreach (var child in children) {
			if (child == o) {
				break;
			}
			var childUIParts = child.GetComponent<UIParts>();
			y += childUIParts.getHeight();
		}

		var index = children.IndexOf(o);
		// Rows of height 30 and 50 above row 2, with vMargin 5, place it 80 + 10 = 90 below the
		// scroll object.
		return new Vector3(scrollObject.transform.position.x, 
			scrollObject.transform.position.y - y - vMargin*index, 
			scrollObject.transform.position.z);
	}

	public override void resetScrollSize() {
		scrollObjectHeight = 0f;
	}

	// 横スクロールオブジェクト幅
	public override float getScrollObjectWidth() {
		return width;
	}

	// 縦スクロールオブジェクト高さ
	public override float getScrollObjectHeight() {
		if (scrollObjectHeight != 0f) {
			return scrollObjectHeight;
		}
		
		int count = children.Count;
		if (count == 0) {
			return 0f;
		}

		// Only the first child is measured: 4 rows of 30 with vMargin 5 give 120 + 15 = 135, so
		// rows of other heights are counted at the first row's height.
		var child = children[0];
		var uiParts = child.GetComponent<UIParts>();
		if (uiParts == null) {
			Debug.Log("Scroll child is not UIParts");
			return 0f;
		}

		scrollObjectHeight = count * uiParts.getHeight() + (count-1)*vMargin;
		return scrollObjectHeight;
	}

	public override GameObject createMaskObject() {
		Vector2 screenWorldSize = Seisyunhime.getScreenWorldSize();
		return createMaskObjectCore(width/2, screenWorldSize.y*2);
	}

	public override bool onFling(Vector2 p1, Vector2 p2, float vx, float vy) {
		base.onFling(p1, p2, vx, vy);
		// While an item is selected, the fling goes to the swipe detector instead of scrolling.
		if (selected != null && swipeDetector != null) {
			return swipeDetector.onFling(p1, p2, vx, vy);
		}

		// The target screen y is the finger plus offsetY plus the fling speed times flingScale.
		float y = p2.y + offsetY + vy * flingScale;
		scrollWithDeceleration(y);

		return true;
	}

	/// <summary>
	/// Records the drag velocity for onDragEnd, using 0 when dt is 0, then moves toward the
	/// finger's y measured in parent-local space.
	/// </summary>
	public override bool onDrag(Vector2 p1, Vector2 p2, float dt) {
		base.onDrag(p1, p2, dt);

		// drag終了時fling用
		velocity = (dt != 0f ? (p2.y - p1.y)/dt : 0f);

		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();

		var spos = Camera.main.WorldToScreenPoint(translateObject.transform.position);
		float x = spos.x;
		float y = p2.y + offsetY;
		float z = spos.z;
		Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
		pos.z = translateObject.transform.position.z;
		Vector3 targetPos = translateObject.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(pos);
	
		float top = getTop();
		float tail = getTail();
		// offsetY is not adjusted past a limit, so after an overshoot the finger must come back
		// the same distance before the list moves.
		if (targetPos.y < top) {
			y = top;
			// With boundEnabled the object follows the unclamped world y; otherwise it is held at
			// the limit.
			if (boundEnabled) {
				// 早い目に移動
				iTween.MoveUpdate(translateObject, iTween.Hash("y", pos.y, "time", 0.2f));
			}
			else {
				// 早い目に移動
				iTween.MoveUpdate(translateObject, iTween.Hash("y", y, "time", 0.2f, "islocal", true));
			}
		}
		else if (targetPos.y > top && targetPos.y > tail) {
			// A list shorter than the view has tail below top, so it is held at top.
			y = getScrollObjectHeight() > height ? tail : top;
			if (boundEnabled) {
				// 早い目に移動
				iTween.MoveUpdate(translateObject, iTween.Hash("y", pos.y, "time", 0.2f));
			}
			else {
				// 早い目に移動
				iTween.MoveUpdate(translateObject, iTween.Hash("y", y, "time", 0.2f, "islocal", true));
			}
		}
		else {
			y = targetPos.y;
			// 早い目に移動
			iTween.MoveUpdate(translateObject, iTween.Hash("y", pos.y, "time", 0.2f));
		}

		return true;
	}

	public override void onDragEnd(Vector2 pos) {
		base.onDragEnd(pos);

		// The release point is carried on by the last drag velocity times flingScale.
		float y = pos.y + offsetY + velocity * flingScale;
		scrollWithDeceleration(y);
	}

	// 減速スクロール
	private void scrollWithDeceleration(float toPos) {
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Stops the running tween so that only the new move drives the object.
		iTween.Stop(translateObject);

		var spos = Camera.main.WorldToScreenPoint(translateObject.transform.position);
		float x = spos.x;
		float y = toPos;
		float z = spos.z;
		Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
		pos.z = translateObject.transform.position.z;
		Vector3 targetPos = translateObject.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(pos);

		float top = getTop();
		float tail = getTail();
		// Below top the move ends at top, and past tail it ends at getFixedYWhenOverTail; with
		// boundEnabled it aims at the unclamped y and leaves the pull-back to scrollEndCallback.
		if (targetPos.y < top) {
			y = top;
			if (boundEnabled) {
				iTween.MoveTo(translateObject, iTween.Hash("y", pos.y, "time", decelationDuration, 
					"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
					"oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
			}
			else {
				iTween.MoveTo(translateObject, iTween.Hash("y", y, "time", decelationDuration, "islocal", true, 
					"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
					"oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
			}
		}
		else if (targetPos.y > top && targetPos.y > tail) {
			y = getFixedYWhenOverTail();
			if (boundEnabled) {
				iTween.MoveTo(translateObject, iTween.Hash("y", pos.y, "time", decelationDuration, 
					"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
					"oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
			}
			else {
				iTween.MoveTo(translateObject, iTween.Hash("y", y, "time", decelationDuration, "islocal", true,
					"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
					"oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
			}
		}
		else {
			y = targetPos.y;
			iTween.MoveTo(translateObject, iTween.Hash("y", pos.y, "time", decelationDuration, 
				"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
				"oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
		}
	}

	public override float getTop() {
		// There is no top margin, so a 300-tall view gives 150.
		return height/2;
	}

	private float getTail() {
		// Content 1000 tall in a 300 view gives 1000 - 150 = 850 as the largest y.
		return getScrollObjectHeight() - height/2;
	}

	// 一番下の子がheight以下(押し上げられない場合)はtop、そうでなければ一番下の子
	protected virtual float getFixedYWhenOverTail() {
		return (getScrollObjectHeight() > height) ? getTail(): getTop();
	}

	public override void onDown(Vector2 pos) {
		base.onDown(pos);

		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Stopping the tween makes a touch halt a moving list.
		iTween.Stop(translateObject);
		Vector3 spos = Camera.main.WorldToScreenPoint(translateObject.transform.position);
		offsetY = spos.y - pos.y;
	}

	// スクロールend時、↑↓制限
	public override void scrollEndCallback() {
		base.scrollEndCallback();

		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		Vector3 targetPos = translateObject.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(translateObject.transform.position);
	
		float top = getTop();
		float tail = getTail();
		// y stays 0 while the position is within the limits, and then nothing moves.
		float y = 0f;
		if (targetPos.y < top) {
			y = top;
		}
		else if (targetPos.y > top && targetPos.y > tail) {
			y = getFixedYWhenOverTail();
		}

		if (y != 0f) {
			// Snaps back without update or end callbacks.
			iTween.MoveTo(translateObject, iTween.Hash("y", y, "time", 0.5f, "islocal", true));
		}
	}

	public bool onSwipeUp() {
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Moves one view height; scrollEndCallback then pulls back anything past a limit.
		iTween.MoveBy(translateObject, iTween.Hash("y", height, "time", 0.5f,
			"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
			"oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
		return true;
	}

	public bool onSwipeDown() {
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		iTween.MoveBy(translateObject, iTween.Hash("y", -height, "time", 0.5f, 
			"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
			"oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
		return true;
	}
}

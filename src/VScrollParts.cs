/*
 * Scrolls a vertical list: children are stacked downward from the scroll object, and the list
 * moves by tweening the local y of its translate object, with getTop as the smallest allowed y and
 * getTail as the largest. A touch-down stops any tween and records offsetY, drags follow the
 * finger within those limits, and a release or fling carries the motion on through
 * scrollWithDeceleration. When a tween ends, scrollEndCallback pulls an overshoot back into range.
 * The content height is cached in rx until resetScrollSize clears it.
 */
using UnityEngine;

public class VScrollParts : ScrollParts, SwipeDetector.ISwipeUpDownListener {
	public float topMargin;		// 子を並べるトップのマージン
	public float vMargin;			// 子の間隔
	/// <summary>
	/// Cached content height; 0 means not yet measured, so an empty list is measured again on each
	/// call.
	/// </summary>
	protected float rx;				// scroll object サイズ
	public int initialSelectedIndex;	// 初期選択位置
	protected float velocity;
	public float offsetZ;

	public VScrollParts() : base() {
	}

	public override void awakeInit() {
		base.awakeInit();

		if (swipeDetector != null) {
			// Swipe up and down gestures then reach onSwipeUp and onSwipeDown.
			swipeDetector.upDownListener = this;
		}
	}

	public override void initDirection() {
		if (initialSelectedIndex > 0) {		// 指定Indexへ
			selectChild(initialSelectedIndex, 0f);
		}
		else {											// デフォは上から
			GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
			// With topMargin 0 this equals getTop(), showing the first row at the top.
			translateObject.transform.localPosition = new Vector3(0f, height/2, 0f);
		}
	}

	// 子のpositionを計算
	public override Vector3 calcChildPosition(GameObject o) {
		UIParts uiParts = o.GetComponent<UIParts>();
		if (uiParts == null) {
			Debug.Log("Scroll child is not UIParts");
			return Vector3.zero;
		}

		float childHeight = uiParts.getHeight();
		var index = children.IndexOf(o);
		// Gives the centre of the row: with row height 100, vMargin 10 and topMargin 20, row 2
		// starts 20 + 2*110 = 240 below the top, so its centre is 290 below the scroll object.
		return new Vector3(scrollObject.transform.position.x,
			scrollObject.transform.position.y - (index+1)*childHeight + childHeight/2f - vMargin*index - topMargin,
			scrollObject.transform.position.z + offsetZ);
	}

	public override void resetScrollSize() {
		rx = 0f;
	}

	// 横スクロールオブジェクト幅
	public override float getScrollObjectWidth() {
		return width;
	}

	// 縦スクロールオブジェクト高さ
	public override float getScrollObjectHeight() {
		if (rx != 0f) {
			return rx;
		}

		if (itemPrefab == null) {
			return 0f;
		}
		
		int count = children.Count;
		if (count == 0) {
			return 0f;
		}

		UIParts uiParts = itemPrefab.GetComponent<UIParts>();
		if (uiParts == null) {
			Debug.Log("Scroll child is not UIParts");
			return 0f;
		}

		// Every row is taken to be as tall as itemPrefab: 5 rows of 100 with vMargin 10 and
		// topMargin 20 give 500 + 40 + 20 = 560.
		rx = count * uiParts.getHeight() + (count-1)*vMargin + topMargin;
		return rx;
	}

	public override GameObject createMaskObject() {
		Vector2 screenWorldSize = Seisyunhime.getScreenWorldSize();
		return createMaskObjectCore(width/2, screenWorldSize.y*2);
	}

	/// <summary>
	/// Screen y gap between the translate object and the finger, so the finger's y plus offsetY is
	/// where the object should be.
	/// </summary>
	public float offsetY { get; private set; }		// drag/fling用

	public int CurrentHeadIndex { get; private set; }
	public int CurrentTailIndex { get; private set; }

	public override bool onFling(Vector2 p1, Vector2 p2, float vx, float vy) {
		base.onFling(p1, p2, vx, vy);
		// While an item is selected, the fling is handed to the swipe detector and no scroll
		// happens here.
		if (selected != null && swipeDetector != null) {
			return swipeDetector.onFling(p1, p2, vx, vy);
		}

		float y = p2.y + offsetY + vy * flingScale;
		scrollWithDeceleration(y);
		return true;
	}

	/// <summary>
	/// Stores the drag velocity for onDragEnd, using 0 when dt is 0 instead of dividing by zero,
	/// then moves the list toward the finger within the limits.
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
		// The object's screen x and depth are kept and only y follows the finger; the point goes
		// back to world space and then into the parent's local space, where top and tail are
		// measured.
		Vector3 targetPos = translateObject.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(pos);
	
		float top = getTop();
		float tail = getTail();
		if (targetPos.y < top) {
			// Adding the finger's step back into offsetY cancels it, so dragging past the limit
			// moves nothing and a reversed drag responds at once.
			offsetY += p1.y - p2.y;
			y = top;
			// With boundEnabled the object follows the unclamped world y and overshoots; otherwise
			// it is held at the limit.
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
			offsetY += p1.y - p2.y;
			// When the content is shorter than the view, tail lies below top, so any y above top
			// lands here and getFixedYWhenOverTail returns top.
			y = getFixedYWhenOverTail();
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
			iTween.MoveUpdate(translateObject, iTween.Hash("y", y, "time", 0.2f, "islocal", true));
		}

		if (itemPrefab != null) {
			float itemHeight = itemPrefab.GetComponent<UIParts>().getHeight();
			// Uses the clamped y: with y 600, top 380, vMargin 10 and row height 100, head is
			// (600-380-10)/110 = 1.9, cut to 1, and tail is (600+380-10)/110 = 8.8, cut to 8.
			CurrentHeadIndex = (int)((y - top - vMargin)/(itemHeight + vMargin));
			CurrentTailIndex = (int)((y + top - vMargin)/(itemHeight + vMargin));
		}

		return true;
	}

	public override void onDragRestart(Vector2 pos) {
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		Vector3 spos = Camera.main.WorldToScreenPoint(translateObject.transform.position);
		// Recomputing the gap lets a resumed drag continue from where the object is, without a
		// jump.
		offsetY = spos.y - pos.y;
	}

	public override void onDragEnd(Vector2 pos) {
		base.onDragEnd(pos);

		// Carries the release point forward by the last drag velocity times flingScale.
		float y = pos.y + offsetY + velocity * flingScale;
		scrollWithDeceleration(y);
	}

	// 減速スクロール
	protected virtual void scrollWithDeceleration(float toPos) {
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Stopping the running tween first keeps two moves from driving the object at once.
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
		if (targetPos.y < top) {
			y = top;
			if (boundEnabled) {
				// scrollUpdateCallback runs on each tween step and scrollEndCallback runs at the
				// end, which pulls back an overshoot left by boundEnabled.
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
			iTween.MoveTo(translateObject, iTween.Hash("y", y, "time", decelationDuration, "islocal", true, 
				"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
				"oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
		}

		if (itemPrefab != null) {
			float itemHeight = itemPrefab.GetComponent<UIParts>().getHeight();
			CurrentHeadIndex = (int)((y - top - vMargin)/(itemHeight + vMargin));
			CurrentTailIndex = (int)((y + top - vMargin)/(itemHeight + vMargin));
		}
	}

	public override float getTop() {
		// Smallest allowed y: with height 720 and topMargin 20 it is 380, which puts the first row
		// at the top.
		return height/2 + topMargin;
	}

	protected virtual float getTail() {
		// Largest allowed y: content 1200 tall in a 720 view with topMargin 20 gives 1200 - 360 +
		// 20 = 860.
		return getScrollObjectHeight() - height/2 + topMargin;
	}

	// 一番下の子がheight以下(押し上げられない場合)はtop、そうでなければ一番下の子
	protected virtual float getFixedYWhenOverTail() {
		return (getScrollObjectHeight() > height) ? getTail(): getTop();
	}

	public override void onDown(Vector2 pos) {
		base.onDown(pos);

		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		iTween.Stop(translateObject);
		Vector3 spos = Camera.main.WorldToScreenPoint(translateObject.transform.position);
		// A touch stops any deceleration tween, so the list halts under the finger, and records
		// the gap that the drag uses.
		offsetY = spos.y - pos.y;
	}

	// スクロールend時、↑↓制限
	public override void scrollEndCallback() {
		base.scrollEndCallback();

		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		Vector3 targetPos = translateObject.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(translateObject.transform.position);
	
		float top = getTop();
		float tail = getTail();
		float y = 0f;
		// y stays 0 while the position is inside the limits, and then nothing moves.
		if (targetPos.y < top) {
			y = top;
		}
		else if (targetPos.y > top && targetPos.y > tail) {
			y = getFixedYWhenOverTail();
		}

		if (y != 0f) {
			// There is no oncomplete here, so the snap does not call this method again.
			iTween.MoveTo(translateObject, iTween.Hash("y", y, "time", 0.5f, "islocal", true,
				"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject));
		}
	}

	public bool onSwipeUp() {
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Moves one view height; if that passes a limit, scrollEndCallback pulls it back.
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

	public void toBottom() {
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();

		// Moves to the bottom stop in local space, as the drag and fling clamps do. With time 0 the
		// move is applied at once.
		float y = getFixedYWhenOverTail();

		iTween.MoveTo(translateObject, iTween.Hash("y", y, "time", 0f, "islocal", true, 
			"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject,
			"oncomplete", "scrollEndCallback", "oncompletetarget", this.gameObject));
	}

	public void setInitialSelectedIndex(int index) {
		initialSelectedIndex = index;
	}

	// 指定indexに強制移動
	public virtual void selectChild(int index, float timeDelta = 0f) {
		// An index past the last child is ignored.
		if (index >= children.Count){
			return;
		}

		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		var child = children[index].GetComponent<UIParts>();
		var top = getTop();
		var tail = getTail();
		var childHeight = child.getHeight();
		// getTop() already includes topMargin. With top 380, height 100, vMargin 10 and
		// index 3, y = 380 + 330 = 710, then it is clamped to the tail.
		float y = top + index*childHeight + vMargin*index;
		if (y < top) {
			y = top;
		}
		else if (y > top && y > tail) {
			y = getFixedYWhenOverTail();
		}
		iTween.Stop(translateObject);
		// A timeDelta of 0 places the object at once with no tween callbacks; otherwise it tweens
		// with updates but no end callback.
		if (timeDelta == 0f) {
			Vector3 pos = translateObject.transform.localPosition;
			translateObject.transform.localPosition = new Vector3(pos.x, y, pos.z);
		}
		else {
			iTween.MoveTo(translateObject, iTween.Hash("y", y, "time", timeDelta, "islocal", true,
				"onupdate", "scrollUpdateCallback", "onupdatetarget", this.gameObject));
		}
	}
}

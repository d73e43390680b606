/*
 * Makes a draggable test part that lifts, follows the finger and then springs back. onDown records
 * the translate object's local start position, detaches it from its parent, moves the part to the
 * "Top" layer, scales it to 1.5x and pulls it 50 units nearer in z. onDrag and onFling tween it by
 * screen position, and onUp or onCancel reattach it through cancel. endCallback then tweens
 * position and scale back, and its finishCallback restores layer, z and size.
 */
using UnityEngine;

public class TestParts : UIParts {
	public enum Status {none, drag, fling}

	public float width;
	public float height;

	/// <summary>
	/// Guards onFinger so oldColor is saved only on the first call and not overwritten with green.
	/// </summary>
	private bool isOnFinger = false;
	private Color oldColor;

	/// <summary>
	/// Non-null only while the translate object is detached; cancel uses it to reattach.
	/// </summary>
	private Transform parent;
	private int layer;

	private float oldZ;
	private float originalWidth, originalHeight;

	[HideInInspector]
	public Status status = Status.none;
	private Vector3 firstPos;

	private float offsetX, offsetY;

	private float defaltScaleX, defaltScaleY;

	#region implemented abstract members of UIParts
	public override float getWidth () {
		return width;
	}
		
	public override float getHeight () {
		return height;
	}
	
	public override void onFinger (Vector2 pos) {
		if(!isOnFinger) {
			oldColor = gizmoColor;
			gizmoColor = Color.green;
			isOnFinger = true;
		}
	}
	
	public override void onFingerCancel (Vector2 pos) {
		gizmoColor = oldColor;
		isOnFinger = false;
	}

	/// <summary>
	/// Aims half a second of velocity past p2: p2 (300,400) with velocity (200,-100) targets
	/// (400,350). The tween's oncomplete then runs endCallback.
	/// </summary>
	public override bool onFling (Vector2 p1, Vector2 p2, float vx, float vy) {
		GameObject translateObj = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getTranslateObject();

		Vector3 curPos = Camera.main.WorldToScreenPoint(translateObj.transform.position);

		float nx = p2.x + vx * 0.5f;
		float ny = p2.y + vy * 0.5f;

		Vector3 newPos = Camera.main.ScreenToWorldPoint(new Vector3(nx, ny, curPos.z));

		iTween.MoveTo(translateObj, iTween.Hash("x", newPos.x, "y", newPos.y, "z", newPos.z, "time", 0.5, "oncomplete", "endCallback", "oncompletetarget", gameObject));

		status = Status.fling;

		return true;
	}

	public override bool onDrag (Vector2 p1, Vector2 p2, float dt) {
		base.onDrag (p1, p2, dt);

		GameObject translateObj = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getTranslateObject();

		Vector3 curPos = Camera.main.WorldToScreenPoint(translateObj.transform.position);

		// The offset keeps the grab point fixed: object at screen (100,200) touched at (90,195)
		// gives offset (10,5), so a finger at (150,250) places it at (160,255).
		float nx = p2.x + offsetX;
		float ny = p2.y + offsetY;

		Vector3 newPos = Camera.main.ScreenToWorldPoint(new Vector3(nx, ny, curPos.z));

		iTween.MoveUpdate(translateObj, iTween.Hash("position", newPos, "time", 0.1));

		status = Status.drag;

		return true;
	}

	public override bool onCancel (Vector2 pos) {
		base.onCancel (pos);

		cancel();

		return true;
	}

	public override void onDown (Vector2 pos) {
		// Width and height read as zero from here until finishCallback restores the saved values.
		originalWidth = width;
		originalHeight = height;
		width = 0;
		height = 0;

		base.onDown (pos);

		GameObject translateObj = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getTranslateObject();

		Vector3 cur = translateObj.transform.position;

		// Stored in the parent's local space before detaching, because endCallback moves back with
		// isLocal after cancel has reattached the parent.
		firstPos = translateObj.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(cur);

		Vector3 curPos = Camera.main.WorldToScreenPoint(cur);

		offsetX = curPos.x - pos.x;
		offsetY = curPos.y - pos.y;

		// Detaches only once, so a second onDown before cancel keeps the first parent.
		if(parent == null) {
			parent = translateObj.transform.parent;

			// translateObjをいじる
			translateObj.transform.parent = null;
		}

		layer = gameObject.layer;
		setLayer(gameObject, LayerMask.NameToLayer("Top"));

		GameObject scaleObj = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getScaleObject();
		defaltScaleX = scaleObj.transform.localScale.x;
		defaltScaleY = scaleObj.transform.localScale.y;

		iTween.ScaleTo(scaleObj, iTween.Hash(
			"x", defaltScaleX * 1.5f,
			"y", defaltScaleY * 1.5f,
			"time", 0.5));

		oldZ = transform.position.z;
		transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 50);
	}
	
	public override void onUp (Vector2 pos) {
		base.onUp (pos);

		cancel();
	}

	private void cancel() {
		if(parent != null) {
			GameObject translateObj = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getTranslateObject();
			translateObj.transform.parent = parent;
			parent = null;
		}

		// A fling's own tween calls endCallback when it completes, so the return is started here
		// only for a drag or plain press.
		if(status != Status.fling) {
			endCallback();
		}

		status = Status.none;
	}

	private void endCallback() {
		GameObject translateObj = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getTranslateObject();

		iTween.MoveTo(translateObj, iTween.Hash(
			"x", firstPos.x,
			"y", firstPos.y,
			"z", firstPos.z,
			"time", 0.5f,
			"isLocal", true));

		GameObject scaleObj = TweenAnimationDetector.getTweenAnimationDetector(gameObject).getScaleObject();
		iTween.ScaleTo(scaleObj, iTween.Hash(
			"x", defaltScaleX,
			"y", defaltScaleY,
			"time", 0.5f,
			"oncomplete", "finishCallback",
			"oncompletetarget", gameObject));
	}

	private void finishCallback() {
		setLayer(gameObject, layer);
		transform.position = new Vector3(transform.position.x, transform.position.y, oldZ);

		width = originalWidth;
		height = originalHeight;
	}

	#endregion
}

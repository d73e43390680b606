/*
 * Base for touchable UI elements that register with the shared GestureObserver while enabled and
 * get its gesture callbacks through virtual handlers. contains supplies the hit test used by
 * hitSelectUIParts, getPriority orders listeners by z, and helpers notify UIReceiver ancestors,
 * reach tween wrappers and destroy the element with them.
 */
using System;

using System.Collections.Generic;

using UnityEngine;

public abstract class UIParts : MonoBehaviour, GestureObserver.IGestureListener, IComparable<GestureObserver.IGestureListener>, IComparable
{
	/// <summary>
	/// 自分からイベントリスナーの登録・削除を行うか
	/// </summary>
    public bool isNotAutoSetListener = false;

	public abstract float getWidth ();
	
	public abstract float getHeight ();
	
	public Color gizmoColor = Color.cyan;
	
	/// <summary>
	/// Returning zero from this or from getUnderLeft makes contains fall back to a box built from
	/// getWidth and getHeight.
	/// </summary>
	public virtual Vector3 getTopRight ()
	{
		return Vector3.zero;
	}
	public virtual Vector3 getUnderLeft ()
	{
		return Vector3.zero;
	}

	protected UIParts ()
	{
	}

	public virtual void awakeInit ()
	{
	}

	public virtual void startInit ()
	{
	}

	public virtual void staticInit ()
	{
	}

	/// <summary>
	/// Projects the screen point to the object's distance from the camera, transforms two local
	/// corners to world space, and tests the point strictly inside their axis-aligned box, so
	/// points on an edge miss. Example: width 4, height 2 and an identity transform give corners
	/// (2,1) and (-2,-1); world (1,0) hits and (2,0) does not.
	/// </summary>
	public virtual bool contains (Vector2 pos)
	{
		// 現時点では、xy平面にあると考えて問題ないです。

		// カメラからの距離。
		float distanceFromCamera = Mathf.Abs (Camera.main.transform.position.z - gameObject.transform.position.z);

		// 基準点からの相対位置
		Vector3 rel = Camera.main.ScreenToWorldPoint (new Vector3 (pos.x, pos.y, distanceFromCamera));

		Vector3 topRight = getTopRight ();
		Vector3 underLeft = getUnderLeft ();

		if (topRight == Vector3.zero || underLeft == Vector3.zero) {
			// 描画範囲から計算
			var halfWidth = getWidth () / 2.0f;
			var halfHelight = getHeight () / 2.0f;
			
			topRight = new Vector3 (+halfWidth, +halfHelight, 0);
			underLeft = new Vector3 (-halfWidth, -halfHelight, 0);
		}

		// Prefabの姿勢行列を作る。
		Matrix4x4 trans = transform.localToWorldMatrix;

		Vector3 xx = trans.MultiplyPoint (topRight);
		Vector3 yy = trans.MultiplyPoint (underLeft);

		// Min and max are taken per axis because rotation or negative scale can swap which corner
		// lies top-right.
		var x1 = xx.x > yy.x ? xx.x : yy.x;
		var x2 = xx.x < yy.x ? xx.x : yy.x;
		var y1 = xx.y > yy.y ? xx.y : yy.y;
		var y2 = xx.y < yy.y ? xx.y : yy.y;

		return x2 < rel.x
			&& rel.x < x1
			&& y2 < rel.y
				&& rel.y < y1;

	}

	public virtual void Awake ()
	{
		awakeInit ();
	}

	public virtual void Start ()
	{
		startInit ();
	}

	public virtual void OnEnable(){
        if (!isNotAutoSetListener) {
            setListener();
        }
    }

	public virtual void OnDisable()
	{
		if (GestureObserver.isApplicationQuit == false) {
			if (!isNotAutoSetListener) {
				removeListener ();
			}
		}
    }

	public virtual void OnDestroy(){
		if (GestureObserver.isApplicationQuit == false) {
            removeListener();
		}
    }

	public virtual void onFinger(Vector2 pos){
	}
	public virtual void onFingerCancel(Vector2 pos)
	{
	}
    
    public void listenerInit(){
        setListener();
    }
	
	public void setListener()
	{
		if (GestureObserver.isApplicationQuit == false) {
			GestureObserver.instance.addListener (this);
		}
	}
	public void removeListener()
	{
		if (GestureObserver.isApplicationQuit == false) {
			GestureObserver.instance.removeListener (this, false);
		}
	}
	
	/// <summary>
	/// A screen depth of 0 means zero distance from the camera, unlike contains, which uses the
	/// object's own depth.
	/// </summary>
	public Vector2 createLocalPos (Vector2 pos)
	{
		Vector3 worldPos = Camera.main.ScreenToWorldPoint (new Vector3 (pos.x, pos.y, 0.0f));
		Vector3 localPos = transform.worldToLocalMatrix.MultiplyPoint3x4 (worldPos);
		return new Vector2 (localPos.x, localPos.y);
	}
	
	public static void setLayer (GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in  go.transform) {
			setLayer (child.gameObject, layer);
		}
	}

	public virtual bool nonDelegateListenerp(){
		return false;
	}

	public virtual bool dontRemovep ()
	{
		return false;
	}

	public virtual GameObject getGameObject ()
	{
		return gameObject;
	}

	public virtual int getPriority(){
		// Scales z and truncates toward zero: z 0.25 gives 2500 and z -0.00005 gives 0, so depths
		// closer than 0.0001 apart can tie.
		return (int)(gameObject.transform.position.z * 10000);
	}

	public virtual bool onSingleTap (Vector2 pos)
	{
		return false;
	}

	public virtual bool onLongPress (Vector2 pos)
	{
		return false;
	}

	public virtual bool onFling (Vector2 p1, Vector2 p2, float vx, float vy)
	{
		return false;
	}

	/// <summary>
	/// The default drag and stationary handlers report the current point to onFinger, while
	/// onCancel and onUp report to onFingerCancel, so a subclass can override just those two.
	/// </summary>
	public virtual bool onDrag (Vector2 p1, Vector2 p2, float dt)
	{
		onFinger (p2);
		return false;
	}
	
	public virtual void onDragRestart (Vector2 pos)
	{
	}

	// Return false if not control
	public virtual bool onStationary (Vector2 pos) 
	{
		onFinger (pos);
		return false;
	}
	
	// Return false unless control
	public virtual bool onCancel (Vector2 pos)
	{
		onFingerCancel (pos);
		return false;
	}
	public virtual void onDown (Vector2 pos)
	{
	}
	
	public virtual void onUp (Vector2 pos)
	{
		onFingerCancel (pos);
	}
	
	public virtual int CompareTo (GestureObserver.IGestureListener obj)
	{
		return getPriority() - obj.getPriority ();
	}

	// List<IGestureListener>.Sort() compares through the non-generic interface on .NET.
	int IComparable.CompareTo (object obj)
	{
		return CompareTo ((GestureObserver.IGestureListener)obj);
	}

	/// <summary>
	/// Returns the first listener in list order that is a UIParts containing pos, skipping other
	/// listener types, or null; the caller's ordering decides overlaps.
	/// </summary>
	public static GestureObserver.IGestureListener hitSelectUIParts (Vector2 pos, List<GestureObserver.IGestureListener> list)
	{
		foreach (GestureObserver.IGestureListener l in list) {
			var uiParts = l as UIParts;
			if (uiParts != null && uiParts.contains (pos)) {
				return l;
			}
		}
		return null;
	}

	/// <summary>
	/// 子のTweenObjectも含めて、削除する。
	/// </summary>
	public void destroyGameObject(float time = 0){
		// With a detector here, tweens on the wrapper ancestors stop immediately and the outermost
		// wrapper is destroyed, taking this object with it as a descendant; time delays only the
		// destruction.
		var detector = gameObject.GetComponent<TweenAnimationDetector> ();
		GameObject obj;
		if (detector != null) {
			detector.stopAnimations();
			obj = detector.getRoot();
			if (obj == null) {
				obj = gameObject;
			}
		}else{
			obj = gameObject;
		}

		GameObject.Destroy (obj,time);
	}

	/// <summary>
	/// Adds a detector on first use, so the three getters below create it and their wrapper lazily.
	/// </summary>
	public TweenAnimationDetector getTweenAnimationDetector(){
		return TweenAnimationDetector.getTweenAnimationDetector (gameObject);
	}
	
	/// <summary>
	///I tween translate object.
	/// </summary>
	public GameObject getTranslateObject(){
		return getTweenAnimationDetector ().getTranslateObject ();
	}

	/// <summary>
	///I tween scale object.
	/// </summary>
	public GameObject getScaleObject(){
		return getTweenAnimationDetector ().getScaleObject ();
	}
	
	/// <summary>
	///I tween rotation object.
	/// </summary>
	public GameObject getRotationObject(){
		return getTweenAnimationDetector ().getRotationObject ();
	}

	/// <summary>
	/// 親をたどっていって、イベントを受け取るオブジェクトを全部返す。
	/// </summary>
	public List<GameObject> parentEventRecivers (Action<GameObject> func = null)
	{
		var lists = new List<GameObject> ();
		var trans = transform;
		
		// 親を辿る。
		while (trans != null) {
			var receiver = trans.GetComponent (typeof(UIReceiver)) as UIReceiver;
			if (receiver != null) {
				if (!lists.Contains (trans.gameObject)) {
					lists.Add (trans.gameObject);
					if (func != null) {
						func (trans.gameObject);
					}
				}

				var delegateObj = receiver.getDelegateUIReceiver ();
				if (delegateObj != null && !lists.Contains(delegateObj)) {
					lists.Add (delegateObj);
					if (func != null) {
						func (delegateObj);
					}
				}
			}
			
			trans = trans.parent;
		}
		
		return lists;
	}


	public void sendMessageAll (string message, UIEvent arg)
	{
		parentEventRecivers ((reciver) => {
			// DontRequireReceiver lets objects without a matching method be passed over silently.
			reciver.SendMessage (message, arg, SendMessageOptions.DontRequireReceiver);
		});
	}

	/// <summary>
	/// Keeps overwriting root while climbing, so it returns the outermost match including this
	/// object, or null.
	/// </summary>
	public UIParts getRootUIParts(Type type){
		UIParts root = null;
		var trans = transform;		
		// 親を辿る。
		while (trans != null) {
			var uiParts = trans.GetComponent (type) as UIParts;
			if (uiParts != null) {
				root = uiParts;
			}
			trans = trans.parent;
		}

		return root;
	}
}

/*
 * Turns raw Unity touches into gestures (down, up, tap, long press, drag, fling, stationary and
 * cancel) and sends them to registered listeners. Each frame Update reads only finger 0 and routes
 * its phase to onBegan, onMoved, onStationary, onEnded or onCancel. These handlers share the
 * position and time samples and the status field. When a touch begins, a hit test picks one
 * current listener from listenerList, while global listeners receive every event whatever was hit.
 * During the touch, delegateListener can hand the current listener over to another hit target, and
 * onEnded or onCancel clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//*********************************************************
public class GestureObserver : Singleton<GestureObserver> {
	/// <summary>
	/// Callbacks a gesture target implements. Of the bool results, only onDrag's is read here: true
	/// marks the touch as a drag, so its release is judged for fling instead of tap or long press.
	/// dontRemovep shields a listener from non-forced removal, and nonDelegateListenerp returning
	/// true stops Update from handing the touch to another hit target.
	/// </summary>
	public interface IGestureListener {
		void onDown( Vector2 pos );
		void onUp( Vector2 pos );
		bool onSingleTap( Vector2 pos );
		bool onLongPress( Vector2 pos );
		bool onFling( Vector2 p1 , Vector2 p2 , float vx , float vy );
		bool onDrag( Vector2 p1 , Vector2 p2 , float dt);
        void onDragRestart(Vector2 pos);
		bool onStationary( Vector2 pos );
		bool onCancel( Vector2 pos );
		GameObject getGameObject();
		int getPriority();
		bool dontRemovep();
		bool nonDelegateListenerp();// 委譲できないリスナーならtrue
	}

    /// <summary>
    /// Hit test signature: given a screen point and the candidate list, it returns the listener
    /// that should receive the touch, or null for none.
    /// </summary>
    public delegate IGestureListener HitSelectListenerDelegate(Vector2 pos,List<IGestureListener> list);
    private IGestureListener listener;
    /// <summary>
    /// Replaceable hit test that Update, onBegan and onMoved use to pick a listener from
    /// listenerList.
    /// </summary>
    public HitSelectListenerDelegate hitSelectListener = UIParts.hitSelectUIParts;
    /// <summary>
    /// Squared pixel distance compared against dx²+dy² in onMoved, so 400 means a move of 20 pixels
    /// from the touch-down point; for example an offset of (12,16) gives 144+256=400 and counts.
    /// </summary>
    private static float androidAllowable = 400;/*speed*/
    /// <summary>
    /// Number of moves beyond the threshold needed before dragging starts; onBegan loads it into
    /// dragCounter.
    /// </summary>
    private static int androidAllowableCnout = 1;
    private int dragCounter;// タップ時のぶれ外し
    /// <summary>
    /// Time of touch-down or of the latest drag restart; onEnded measures long press from it.
    /// </summary>
    private float firstTime;
    /// <summary>
    /// lastPos/lastTime and lastPrevPos/lastPrevTime hold the two latest move samples, and onEnded
    /// derives fling velocity from them.
    /// </summary>
    private float lastTime;
    private float lastPrevTime;
    private Vector2 firstPos = new Vector2(0, 0);
    private Vector2 lastPos = new Vector2(0, 0);
    private Vector2 lastPrevPos = new Vector2(0, 0);
    private Vector2 touchPoint = new Vector2(0, 0);
    /// <summary>
    /// Seconds from firstTime to release beyond which a release counts as a long press instead of a
    /// tap.
    /// </summary>
    public float longPressTime = 0.3f;
    /// <summary>
    /// Pixels per second that either axis must exceed for onFling to be sent.
    /// </summary>
    public float flingMinVelocity = 4000;
    private enum Status { none, down, drag };
    private Status status = Status.none;
	/// <summary>
	/// Result of the current listener's latest onDrag call; reset when a touch begins and when it
	/// ends.
	/// </summary>
	private bool is_drag_start = false;

    private List<IGestureListener> listenerList = new List<IGestureListener>();
    /// <summary>
    /// Global listeners receive every gesture in insertion order and are never hit-tested.
    /// </summary>
    private List<IGestureListener> globalListenerList = new List<IGestureListener>();

    void Start() {
    }

    void Update() {
		foreach( Touch t in Input.touches )
		{
			// Only fingerId 0 is tracked; other fingers are ignored.
			if ( t.fingerId == 0 ){
				touchPoint.x = t.position.x;
				touchPoint.y = t.position.y;
				// Before the phase is handled, a delegable current listener loses the touch to
				// whatever listener the hit test now finds under the point, so a touch moving onto
				// another target switches to it.
				if( ( listener != null ) && !listener.nonDelegateListenerp() ){
                    IGestureListener hit = hitSelectListener.Invoke(touchPoint, listenerList);
	                if ( ( hit != null ) && ( hit != listener ) ){
	                    delegateListener( hit );
	                }
				}
				string s = string.Empty;
				if (listener != null ) s = listener.getGameObject().name;

	            if ( t.phase == TouchPhase.Began ){
	                onBegan( touchPoint );
	            } else if ( t.phase == TouchPhase.Moved ){
	                onMoved( touchPoint );
	            } else if ( t.phase == TouchPhase.Ended ){
	                onEnded( touchPoint );
	            } else if ( t.phase == TouchPhase.Stationary ){
	                onStationary( touchPoint );
	            } else if ( t.phase == TouchPhase.Canceled ) {
	                onCancel( touchPoint );
	            }
			}
		}
    }

    //*********************************
    private void onBegan( Vector2 pos ) {
		is_drag_start = false;

        // If the hit test returns null, the listener field is left as it was.
        IGestureListener l = hitSelectListener.Invoke(pos, listenerList);
		if ( l != null ) {
            listener = l;
			listener.onDown( pos );
        }
        foreach (IGestureListener lsnr in globalListenerList) {
		    lsnr.onDown( pos );
        }
        // All three samples start at the down point, so a release without moves gives dx=0 and
        // dt=0.
        firstPos.x = lastPos.x = lastPrevPos.x = pos.x;
        firstPos.y = lastPos.y = lastPrevPos.y = pos.y;
        dragCounter = androidAllowableCnout;
        firstTime = lastPrevTime = lastTime = Time.time;
        status = Status.down;
    }

    private void onMoved( Vector2 pos ) {
        // Moves that arrive while status is none (no began phase seen) are ignored.
        if (status == Status.none ) return;
        
        lastPrevPos.x = lastPos.x;
        lastPrevPos.y = lastPos.y;
        lastPrevTime = lastTime;
        
        // onDragにブレを吸収
        if ( dragCounter > 0 ){
            float d = Mathf.Pow((firstPos.x - pos.x), 2) + Mathf.Pow((firstPos.y - pos.y), 2);
            if ( d >= androidAllowable ) {
                if ( status == Status.drag || --dragCounter <= 0 ){
                    // 基準位置を取り直してonDragRestartを通知
                    firstPos.x = lastPos.x = lastPrevPos.x = pos.x;
                    firstPos.y = lastPos.y = lastPrevPos.y = pos.y;
                    firstTime = lastPrevTime = lastTime = Time.time;
                    if ( listener != null ){
                        listener.onDragRestart( pos );
                    }
                }
            } else {
                dragCounter = androidAllowableCnout;
            }
        }
        
        // With no current listener, the hit test at the new point picks one, and delegateListener
        // gives it onDown. Otherwise onDrag receives the previous lastPos, the new point and the
        // time since the last sample.
        if ( dragCounter <= 0 ){
            if ( listener != null ){
                is_drag_start = listener.onDrag( lastPos, pos, Time.time - lastTime );
            } else {
                IGestureListener l = hitSelectListener.Invoke(pos, listenerList);
                if ( l != null ){
                    delegateListener( l );
                }
            }
            foreach (IGestureListener lsnr in globalListenerList) {
                lsnr.onDrag( lastPos, pos, Time.time - lastTime );
            }
        
            // lastPos advances only after listeners have seen the old value; the older pair was
            // already shifted into lastPrev at the top, which keeps both samples for fling.
            lastPos.x = pos.x;
            lastPos.y = pos.y;
            status = Status.drag;
            lastTime = Time.time;
        } else {
            // Moves still inside the jitter radius are reported as stationary.
            onStationary( pos );
        }
    }
    private void onStationary( Vector2 pos ) {
        if (status == Status.none ) return;

        // memo: lastPos はコールしない
        if ( listener != null ){
            listener.onStationary( pos );
        }
        foreach (IGestureListener lsnr in globalListenerList) {
            lsnr.onStationary( pos );
        }
    }
    private void onEnded( Vector2 pos ) {
        if (status == Status.none )
        {
            return;
        }

        float vx, vy, dt;
        // After the guard, status is always down or drag, so the branch rests on is_drag_start: a
        // touch whose listener never returned true from onDrag ends as a tap or long press even if
        // it moved.
        if( !is_drag_start && ( ( status == Status.drag) || ( status == Status.down) ) ) {
            // Example: firstTime 1.0 s and release at 1.5 s give 0.5 > 0.3, so onLongPress fires;
            // release at 1.2 s gives onSingleTap. A long press is reported only at release.
            if ((Time.time - firstTime) > longPressTime){
                if (listener != null ) {
					listener.onLongPress( pos );
                }
                foreach ( IGestureListener lsnr in globalListenerList) {
                    lsnr.onLongPress( pos );
                }
            } else {
                if (listener != null ) {
					listener.onSingleTap( pos );
                }
                foreach ( IGestureListener lsnr in globalListenerList) {
                    lsnr.onSingleTap( pos );
                }
            }
        } else {
            // Velocity comes only from the last two move samples. Example: lastPrevPos.x 100 at
            // 1.00 s and lastPos.x 150 at 1.01 s give vx = 50/0.01 = 5000, above 4000, so onFling
            // fires. When dt is zero both stay 0 and no fling is sent.
            float dx = lastPos.x - lastPrevPos.x;
            float dy = lastPos.y - lastPrevPos.y;
            dt = lastTime - lastPrevTime;

			vx = 0f;
			vy = 0f;

            if ( dt != 0 ) {
                vx = dx * ( 1 / dt );
                vy = dy * ( 1 / dt );
            }

            if ( ( Mathf.Abs(vx) > flingMinVelocity) || ( Mathf.Abs(vy) > flingMinVelocity ) ) {
                if (listener != null ) {
					listener.onFling( lastPrevPos , lastPos , vx , vy );
                }
                foreach ( IGestureListener lsnr in globalListenerList) {
                    lsnr.onFling( lastPrevPos , lastPos , vx , vy );
                }
            }
        }
		// onUp follows every ended touch after any tap, long press or fling, and the current
		// listener is dropped so the next touch is hit-tested afresh.
		is_drag_start = false;
        if (listener != null ) {
			listener.onUp( pos );
            listener = null;
        }
        foreach ( IGestureListener lsnr in globalListenerList) {
		    lsnr.onUp( pos );
        }
        status = Status.none;
    }
    private void onCancel( Vector2 pos ) {
        if (status == Status.none ) return;

        // The field is cleared before onCancel runs, so GetCurrentListener returns null from
        // inside the callback.
        IGestureListener l = listener;
        listener = null;
        if ( l != null ) {
            l.onCancel( pos );
        }
        foreach (IGestureListener lsnr in globalListenerList) {
		    lsnr.onCancel( pos );
        }
        status = Status.none;
    }

    //***************************************************
    // リスナーの登録
    public void addListener( IGestureListener l ) {
        // Duplicates are skipped, and the list is re-sorted on each add using the elements'
        // default comparison.
        if ( !listenerList.Contains(l) ) {
            listenerList.Add( l );
            listenerList.Sort();
        }
    }
    public void addGlobalListener( IGestureListener l ) {
        if ( !globalListenerList.Contains(l) ) {
            globalListenerList.Add( l );
        }
    }
    public void removeListener( IGestureListener l, bool isFull = false ) {
        // Listeners whose dontRemovep is true stay unless isFull is set; removing the current
        // listener also clears it so no further events reach it.
        if ( isFull || !l.dontRemovep() ){
            listenerList.Remove( l );
            if ( listener == l ) listener = null;
        }
    }
    public void removeGlobalListener( IGestureListener l, bool isFull = false ) {
        if ( isFull || !l.dontRemovep() ){
            globalListenerList.Remove( l );
        }
    }
    // リスナーを委譲する時
    public void delegateListener( IGestureListener l ) {
        // l must be non-null because it is dereferenced below. The old listener gets onCancel and
        // the new one onDown, both at lastPos rather than at the point where the hit happened.
        IGestureListener pre = listener;
        listener = l;
        if ( pre != null ){
            pre.onCancel( lastPos );
        }
        listener.onDown( lastPos );
    }
    //　リスナーのソート
    public void sortListener() {
        listenerList.Sort();
    }
    //　不要なリスナーを掃除
    public void cleanup() {
        // Removals are collected first because changing a List while foreach enumerates it throws.
        // A listener in both lists appears twice, and the second Remove simply finds nothing.
        List<IGestureListener> removeList = new List<IGestureListener>();
        
        foreach (IGestureListener l in listenerList) {
            if ( !l.dontRemovep() ) {
                removeList.Add( l );
            }
        }
        foreach (IGestureListener l in globalListenerList) {
            if ( !l.dontRemovep() ){
                removeList.Add( l );
            }                
        }
        foreach ( IGestureListener l in removeList ) {
            removeListener( l, false );
            removeGlobalListener( l, false );
        }
    }
    // 強制消去
    public void fullCleanup() {
        // Both lists are emptied whatever dontRemovep returns.
        listenerList.Clear();
        globalListenerList.Clear();
    }

    //********************
    // カレントのリスナーを返す
    public IGestureListener GetCurrentListener(){
        return listener;
    }

}   // GestureObserver
//EOF

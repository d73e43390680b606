/*
 * Implements the shared behaviour of a scrolling list: it keeps a list of child rows under a
 * generated container, positions them through subclass hooks, and draws a mask, a fading scroll
 * bar and a placeholder shown when there is no data. Setup runs through staticInit, awakeInit and
 * startInit, and awakeInit builds the mask and render data before any rows are added. Touches
 * arrive as gesture callbacks, with onDown picking the child under the finger, onStationary and
 * onDrag tracking long press or drag, and onUp or onCancel resetting the state. The static
 * setScroll helpers fill the list from an item collection and then rebuild the scroll bar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// ScrollPartsの基本クラス.
/// </summary>
public abstract class ScrollParts : UIParts {
    /// <summary>
    /// ScrollPartsの状態.
    /// </summary>
    /// <remarks>
    /// .
    /// </remarks>
    public enum Status {
        /// <summary>
        /// Idle state, restored by cancel after every touch ends or is cancelled.
        /// </summary>
        none,
        /// <summary>
        /// Set by onDrag; onUp and onCancel check it to decide whether onDragEnd runs.
        /// </summary>
        drag,
        /// <summary>
        /// Set by onFling, which keeps the state until the finger-up path resets it to none.
        /// </summary>
        fling
    }

	/// <summary>
	/// ScrollPartsの幅.
	/// </summary>
	/// <remarks>
	/// an.
	/// </remarks>
	public float width;

	/// <summary>
	/// ScrollPartsの高さ.
	/// </summary>
	/// <remarks>
	/// an.
	/// </remarks>
	public float height;

	/// <summary>
	/// ScrollPartsの子に使用するプレハブ.
	/// </summary>
	/// <remarks>
	/// an.
	/// </remarks>
	public GameObject itemPrefab;

    /// <summary>
    /// 長押しとみなされる時間.
    /// </summary>
    /// <remarks>
    /// s.
    /// </remarks>
    public float delegatePressTime;
    
    /// <summary>
    /// スワイプを検出するのに使用するクラス.
    /// </summary>
    /// <remarks>
    /// an.
    /// </remarks>
    public SwipeDetector swipeDetector;

	/// <summary>
	/// ScrollPartsの子を保持するオブジェクト.
	/// </summary>
	/// <remarks>
	/// an.
	/// </remarks>
	public GameObject scrollObject;

    /// <summary>
    /// スクロール可能/不可状態のときにフリックした場合の変化割合.
    /// </summary>
    /// <remarks>
    /// default = 0.1f .
    /// </remarks>
    public float flingScale = 0.1f;

    /// <summary>
    /// スクロール可能/不可状態のときにフリックした場合に変化しきるまでに掛かる時間.
    /// </summary>
    /// <remarks>
    /// s, default = 0.1f .
    /// </remarks>
    public float flingTime = 0.1f;

    /// <summary>
    /// 表示するデータがない場合の文字列.
    /// </summary>
    /// <remarks>
    /// default = null .
    /// 自動改行はされない.
    /// </remarks>
    public string noneDataText = null;

    /// <summary>
    /// データがない場合の文字列を表示するかどうか.
    /// </summary>
    public bool isShowNoneDataText = true;

	/// <summary>
	/// ScrollPartsの子オブジェクトリスト.
	/// </summary>
	/// <remarks>
	/// nonpublic .
	/// </remarks>
	[HideInInspector]
	public List<GameObject> children = new List<GameObject>();

	/// <summary>
	/// Bounce時間.
	/// </summary>
	/// <remarks>
	/// s.
	/// </remarks>
	protected float decelationDuration = 0.7f;

	/// <summary>
	/// スクロールバーのフェードアウト時間.
	/// </summary>
	/// <remarks>
	/// s.
	/// </remarks>
	protected float scrollBarFadeOutDuration = 0.1f;

	/// <summary>
	/// Scroll bounceの有効/無効.
	/// </summary>
	/// <remarks>
	/// nonpublic .
	/// </remarks>
	protected bool boundEnabled = false;

	/// <summary>
	/// ScrollParts内でタップしたオブジェクト.
	/// </summary>
	/// <remarks>
	/// nonpublic .
	/// </remarks>
	[HideInInspector]
	public UIParts selected;

	/// <summary>
	/// ScrollPartsの状態.
	/// </summary>
	[HideInInspector]
	public Status status;

	/// <summary>
	/// ScrollPartsの描画データ.
	/// </summary>
	protected ScrollRenderData renderData;

	/// <summary>
	/// ScrollPartsの子を含める領域を表すマスクオブジェクト.
	/// </summary>
	/// <remarks>
	/// an.
	/// </remarks>
	[HideInInspector]
	public GameObject maskObject;
    
    /// <summary>
    /// データがなかった場合に表示する文字列オブジェクト.
    /// </summary>
    private GameObject noneDataTextObj = null;

    /// <summary>
    /// データがなかった場合に表示する背景オブジェクト.
    /// </summary>
    private GameObject noneDataBackObj = null;
    
    /// <summary>
	/// 遅延用の時間値.
	/// </summary>
    /// <remarks>
    /// 長押し判定
    /// nonpublic
    /// </remarks>
	private float delegateFirstTime = 0.0f;

    /// <summary>
    /// GetTextクラスのインスタンス.
    /// </summary>
    private GetText textDict = null;

	/// <summary>
	/// スクロールバーの位置Xのオフセット.
	/// </summary>
	public float scrollBarOffsetX;

	/// <summary>
	/// スクロールバーの位置Yのオフセット.
	/// </summary>
	public float scrollBarOffsetY;

    /// <summary>
    /// スクロールバーを表示するかどうか.
    /// </summary>
    public bool isScrollBarVisible = true;

	/// <summary>
	/// スクロールバーの幅.
	/// </summary>
	protected float scrollBarWidth = 10f;

	/// <summary>
	/// スクロールバー本体.
	/// </summary>
	private GameObject scrollBar;

	/// <summary>
	/// スクロールバー本体のメッシュ.
	/// </summary>
	private Mesh scrollBarMesh;

	/// <summary>
	/// スクロールバー本体のメッシュレンダラー.
	/// </summary>
	private MeshRenderer scrollBarMeshRenderer;

	/// <summary>
	/// スクロールバー本体のメッシュフィルター.
	/// </summary>
	private MeshFilter scrollBarMeshFilter;

	/// <summary>
	/// スクロールバー背景.
	/// </summary>
	protected GameObject scrollBarBg;

	/// <summary>
	/// スクロールバー背景のメッシュ.
	/// </summary>
	private Mesh scrollBarBgMesh;

	/// <summary>
	/// スクロールバー背景のメッシュレンダラー.
	/// </summary>
	private MeshRenderer scrollBarBgMeshRenderer;

	/// <summary>
	/// スクロールバー背景のメッシュフィルター.
	/// </summary>
	private MeshFilter scrollBarBgMeshFilter;


	/// <summary>
	/// ScrollPartsの子の位置を計算する抽象メソッド.
	/// </summary>
	/// <param name="o">子のオブジェクト</param>
	/// <returns>子の位置</returns>
	/// <remarks>abstract.</remarks>
	public abstract Vector3 calcChildPosition(GameObject o);

    /// <summary>
    /// データがなかった場合に表示する文字列オブジェクトの位置を決めるメソッド.
    /// </summary>
    /// <param name="o">位置を決めるオブジェクト</param>
    /// <remarks>'you can overriding'.</remarks>
    public virtual void calcNoneDataObjPosition(GameObject o) {
    }
    
    /// <summary>
	/// ScrollPartsのサイズを再計算する抽象メソッド.
	/// </summary>
	/// <remarks>abstract.</remarks>
	public abstract void resetScrollSize();

	/// <summary>
	/// inspectorで設定する抽象メソッド.
	/// </summary>
	/// <remarks>abstract.</remarks>
	public abstract void initDirection();

	/// <summary>
	/// scrollする子全体の幅を取得する抽象メソッド.
	/// </summary>
	/// <returns>scrollする子全体の幅</returns>
	/// <remarks>abstract.</remarks>
	public abstract float getScrollObjectWidth();

	/// <summary>
	/// scrollする子全体の高さを取得する抽象メソッド.
	/// </summary>
	/// <returns>scrollする子全体の高さ</returns>
	/// <remarks>abstract.</remarks>
	public abstract float getScrollObjectHeight();

	/// <summary>
	/// ScrollPartsのタップ可能領域を作る抽象メソッド.
	/// </summary>
	/// <returns>マスクオブジェクト</returns>
	/// <remarks>abstract.</remarks>
	public abstract GameObject createMaskObject();

	/// <summary>
	/// ScrollPartsの幅を返す.
	/// </summary>
	/// <returns>ScrollPartsの幅</returns>
	/// <remarks>an.</remarks>
	public override float getWidth() {         //parts間のレイアウト時に呼ぶこと
		// Gives the configured view width, not the content width; getScrollObjectWidth gives the
		// content size.
		return width;
	}

	/// <summary>
	/// ScrollPartsの高さを返す.
	/// </summary>
	/// <returns>ScrollPartsの高さ</returns>
	/// <remarks>an.</remarks>
	public override float getHeight() {        //parts間のレイアウト時に呼ぶこと
		return height;
	}

	/// <summary>
	/// static_scopeで呼ばれるメソッド.
	/// </summary>
	/// <remarks>an.</remarks>
	public override void staticInit() {
		//class: ScrollParts
		//扱う子全体のオブジェクト
		scrollObject = new GameObject("scrollObject");
		// The container is placed at this object's world position before it is parented, so it
		// keeps that position under the parent and starts centred.
		scrollObject.transform.position = this.transform.position;
		scrollObject.transform.parent = this.transform;
		// The subclass sets its scroll direction once the container exists; startInit and
		// setScroll call this again.
		initDirection();
	}

	/// <summary>
	/// awake_scopeで呼ばれるメソッド.
	/// </summary>
	/// <remarks>an.</remarks>
	public override void awakeInit() {
		//class: ScrollParts
		base.awakeInit();
		// The container is rebuilt here only when it is missing, so a second pass never creates a
		// duplicate; initRender below needs it because its render-data callback sets the
		// container's layer.
		if (scrollObject == null) {
			//recoveryの場合を考慮してawakeにも置く
			//扱う子全体のオブジェクト
			scrollObject = new GameObject("scrollObject");
			scrollObject.transform.position = this.transform.position;
			scrollObject.transform.parent = this.transform;
		}
		// Builds the mask, the no-data objects and the render data; these must exist before
		// createItem so that new rows get the scroll layer.
		initRender();
		// When no detector is assigned in the inspector, the one on this same GameObject is used,
		// if it has one.
		if (swipeDetector == null) {
			//代替手段がないので仕方なく
			this.swipeDetector = this.gameObject.GetComponent<SwipeDetector>();
		}
        // The text dictionary is created only once, so later awake passes reuse it for the default
        // no-data message.
        textDict = textDict ?? new GetText("parts_scrollParts");  //確保していなければ確保する
	}

	/// <summary>
	/// start_scopeで呼ばれるメソッド.
	/// </summary>
	/// <remarks>an.</remarks>
	public override void startInit() {
		//class: ScrollParts
		base.startInit();

		// Runs the direction setup again after the base start logic, so subclasses see the state
		// set during start.
		initDirection();
	}

	/// <summary>
	/// ScrollPartsの子を追加する.
	/// </summary>
	/// <param name="o">追加する子オブジェクト</param>
	/// <returns>追加された子オブジェクト</returns>
	/// <remarks>an.</remarks>
	public GameObject addChild(GameObject o) {
        //添加時に表示順等で位置はきまるので、専用メソッドが必要
        children.Add(o);
		// The object is added without initRowGameObject, so it should come from createItem or
		// already be set up, or its own listener and layer are left as they were.
		setChildHierarchy(o);
		return o;
	}

	/// <summary>
	/// ScrollPartsの子を挿入する.
	/// </summary>
	/// <param name="idx">挿入する位置</param>
	/// <param name="o">追加する子オブジェクト</param>
	/// <returns>追加された子オブジェクト</returns>
	/// <remarks>an.</remarks>
	public GameObject  insertChild(int idx, GameObject o) {
		// The row is set up before it enters the list: layer, startInit, and removal of its own
		// listener so that this scroll routes touches to it.
		initRowGameObject(o);
		children.Insert(idx, o);
		// It is added to the list before positioning, so calcChildPosition sees the new row at its
		// index and the scroll size is recalculated.
		setChildHierarchy(o);
		// Each row after the insert point is placed again; for example, inserting at 2 in a list
		// of 5 moves rows 3 to 5 and leaves rows 0 and 1 where they are.
		for (int i = idx + 1; i < children.Count; i++) {
            TweenAnimationDetector t = children[i].GetComponent<TweenAnimationDetector>();
            if(t != null) {
                GameObject translate = t.getTranslateObject();
                // A row with a TweenAnimationDetector is moved through its translate object, so an
                // animated row and its tween stay consistent rather than the root jumping.
                translate.transform.position = calcChildPosition(children[i]);
            } else {
			    children[i].transform.position = calcChildPosition(children[i]);
            }
		}
		return o;
	}

	/// <summary>
	/// ScrollPartsの子を削除する.
	/// </summary>
	/// <param name="o">削除する子オブジェクト</param>
	/// <returns>削除された子オブジェクト</returns>
	/// <remarks>an.</remarks>
	public GameObject removeChild(GameObject o) {
		// A row not in the list returns -1, and the object is then returned with no layout or
		// callback changes.
		int idx = children.IndexOf(o);
		if (idx != -1) {
			// The row is removed first, so every following row is placed again against the
			// shortened list; the removed object is neither destroyed nor unparented, and the
			// caller keeps ownership.
			children.RemoveAt(idx);
			for (int i = idx; i < children.Count; i++) {
                TweenAnimationDetector t = children[i].GetComponent<TweenAnimationDetector>();
                if(t != null) {
                    GameObject translate = t.getTranslateObject();
                    translate.transform.position = calcChildPosition(children[i]);
                } else {
    				children[i].transform.position = calcChildPosition(children[i]);
                }
			}
			// The size is recalculated after the rows move, then the end hook is called so
			// subclasses can react to the new bounds.
			resetScrollSize();
			scrollEndCallback();
		}
		return o;
	}

	/// <summary>
	/// ScrollPartsの子と親の関連付けをする.
	/// </summary>
	/// <param name="o">子オブジェクト</param>
	/// <remarks>an.</remarks>
	private void setChildHierarchy(GameObject o) {
		// The world position is set before parenting; setting transform.parent keeps the world
		// position, so the calculated spot survives the move under the container.
		o.transform.position = calcChildPosition(o);
		o.transform.parent = scrollObject.transform;
		resetScrollSize();
	}

	/// <summary>
	/// ScrollPartsの子にセットするオブジェクトを作る.
	/// </summary>
	/// <returns>子オブジェクト</returns>
	/// <remarks>an.</remarks>
	public GameObject createItem() {
		// The prefab is created at the world origin, because its real position is set later when
		// it is added as a child.
		GameObject row = MonoBehaviour.Instantiate(itemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		initRowGameObject(row);
		return row;
	}

	/// <summary>
	/// ScrollPartsの子にセットするオブジェクトを初期化する.
	/// </summary>
	/// <param name="o">子オブジェクト</param>
	/// <remarks>an, 子なのでlistenerはremoveListener.</remarks>
	protected void initRowGameObject(GameObject o) {
        // Before awakeInit has created the render data, the layer is left unchanged.
        if(renderData != null) {
		    UIParts.setLayer(o, renderData.scrollLayer);
        }
        UIParts part = o.GetComponent<UIParts>();
		if (part != null) {
			part.startInit();
			part.gizmoColor = Color.red;
			// The row stops receiving gestures directly, and isNotAutoSetListener stops it from
			// registering again; onDown then forwards the touch to it through selected.
			part.removeListener();
			part.isNotAutoSetListener = true;
		} else {
			Debug.LogError("Scroll child is not UIParts!");
		}
	}

    /// <summary>
    /// scrollの子オブジェクト全体のtopを取得する.
    /// </summary>
    /// <returns>top</returns>
    /// <remarks>'you can overriding'.</remarks>
    public virtual float getScrollObjectTop() {
        // Reads the local y of the container's tween translate object, which moves during
        // scrolling, rather than the container itself.
        GameObject tween = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
        return tween.transform.localPosition.y;
    }

	/// <summary>
	/// 無効化時にスクロールバーのアニメーションを止めて透明にする.
	/// </summary>
	/// <remarks>an.</remarks>
	public override void OnDisable() {
		// Stopping the tweens and setting alpha to 0 means a fade cut off by disabling cannot
		// leave the bar half visible when the object is enabled again.
		base.OnDisable();
		if (scrollBar != null) {
			iTween.Stop(scrollBar.gameObject);
			this.setAlpha(scrollBar, 0f);
		}
		if (scrollBarBg != null) {
			iTween.Stop(scrollBarBg.gameObject);
			this.setAlpha(scrollBarBg,0f);
		}
	}

	/// <summary>
	/// 'you can overriding'タップする含める範囲より優先度を下げる.
	/// </summary>
	/// <returns>優先度</returns>
	/// <remarks>an.</remarks>
	public override int getPriority() {
		// Sits one step below the base priority, so a part with the base priority is chosen ahead
		// of this scroll area.
		return base.getPriority() - 1;
	}

	/// <summary>
	/// ジェスチャー系のイベントリスナの基本クラスにないタップイベントを設定する.
	/// </summary>
	/// <param name="pos">タップ位置座標</param>
	/// <returns>選択中の子があればその結果、なければtrue</returns>
	/// <remarks>an.</remarks>
	public override bool onSingleTap(Vector2 pos) {
		if (selected != null) {
			// A tap is passed to the child chosen in onDown; with no child the tap is still
			// reported as handled.
			return selected.onSingleTap(pos);
		}
		return true;
	}

	/// <summary>
	/// ジェスチャー系のイベントリスナの基本クラスにないタップイベントを設定する.
	/// </summary>
	/// <param name="pos">タップ位置座標</param>
	/// <returns>選択中の子があればその結果、なければtrue</returns>
	/// <remarks>an.</remarks>
	public override bool onLongPress(Vector2 pos) {
		if (selected != null) {
			return selected.onLongPress(pos);
		}
		return true;
	}

	/// <summary>
	/// ジェスチャー系のイベントリスナのフリックイベントを設定する.
	/// </summary>
	/// <param name="p1">フリックの始点</param>
	/// <param name="p2">フリックの終点</param>
	/// <param name="vx">Xの速度</param>
	/// <param name="vy">Yの速度</param>
	/// <returns>フリックをトリガとする場合は真.それ以外は偽.</returns>
	/// <remarks>an.</remarks>
	public override bool onFling(Vector2 p1, Vector2 p2, float vx, float vy) {		//スクロール
		//brushの仕事はここまで.ここからはmainのイベントに変わる
		status = Status.fling;
        // The fade is delayed by 0.7 - 0.1 = 0.6 s with the defaults, so the 0.1 s fade ends at
        // the same time as the 0.7 s deceleration.
        hideScrollBar(decelationDuration - scrollBarFadeOutDuration);
		return true;
	}

	/// <summary>
	/// ジェスチャー系のイベントリスナのドラッグイベントを設定する.
	/// </summary>
	/// <param name="p1">ドラッグのベクトルの始点</param>
	/// <param name="p2">ドラッグのベクトルの終点</param>
	/// <param name="dt">ドラッグの前回のメソッドドラッグが呼ばれてからの時間</param>
	/// <returns>ドラッグをトリガとする場合は真.それ以外は偽.</returns>
	/// <remarks>an.</remarks>
	public override bool onDrag(Vector2 p1, Vector2 p2, float dt) {
        // Once the finger moves, the long-press timer restarts and any pending press on a child is
        // cancelled, so a drag never turns into a tap or long press on a row.
        delegateFirstTime = 0f;                     //長押し判定を初期化
        if (selected != null) {
            selected.onFingerCancel(p2);
            selected = null;
        }
        status = Status.drag;
        // The bar is shown at full opacity at once, then moved to match the current scroll offset.
        showScrollBar();
        scrollUpdateCallback();
        return true;
    }

	/// <summary>
	/// ジェスチャー系のイベントリスナのドラッグ再開イベントを設定する.
	/// </summary>
	/// <param name="pos">再開位置</param>
	/// <remarks>an, no used  ?.</remarks>
	public override void onDragRestart(Vector2 pos) {
	}

	/// <summary>
	/// ジェスチャー系のイベントリスナの停留イベントを設定する.
	/// </summary>
	/// <param name="pos">停留位置</param>
	/// <remarks>an.</remarks>
	public override bool onStationary(Vector2 pos) {
        //長押しを検出する
        if(delegatePressTime == 0f) {   //0秒に設定している場合は長押しを検出しない
			// With a press time of 0 the method returns false before the timer starts or the
			// selected child is told about the finger.
			return false;
		}

        //長押し判定
		if (delegateFirstTime == 0.0f) {
            // The first stationary report only records the start time; the next reports measure
            // from it.
            delegateFirstTime = Time.time;
        } else {
            // For example, with delegatePressTime 0.5 and a start time of 10.0, the first report
            // after 10.5 hands the child to the gesture observer and resets the timer, so later
            // reports start a new count.
            if ((Time.time - delegateFirstTime) > delegatePressTime) {
                //長押し
                if (selected != null) {
                    GestureObserver.instance.delegateListener(selected);
				}
				delegateFirstTime = 0.0f;
            }
        }
		if (selected != null) {
			// The selected child keeps getting the hold position on every stationary report,
			// including the one that fires the long press.
			selected.onFinger(pos);
		}
		return true;
	}

	/// <summary>
	/// ジェスチャー系のイベントリスナのキャンセルイベントを設定する.
	/// </summary>
	/// <param name="pos">キャンセルされた位置</param>
	/// <remarks>an.</remarks>
	public override bool onCancel(Vector2 pos) {
		if (selected != null) {
			selected.onFingerCancel(pos);
		}
		if (status == Status.drag) {
			// onDragEnd runs only after a drag; taps and flings skip it because their status is
			// not drag.
			onDragEnd(pos);
		}
		// The bar fade, the cleared selection and the reset status happen after the drag-end hook,
		// so an override still sees status drag.
		this.cancel();
		return true;
	}

	/// <summary>
	/// ジェスチャー系のイベントリスナのタッチ開始イベントを設定する'you can overriding'.
	/// </summary>
	/// <param name="pos">タッチされた位置</param>
	/// <remarks>an.</remarks>
	public override void onDown(Vector2 pos) {	//タップ中判定フラグ
        // Each new touch starts the long-press timer from zero, even when an earlier hold was cut
        // short.
        delegateFirstTime = 0f;                 //長押し判定をリセットしておく

		// Each row's root part and every nested part are gathered; GetComponentsInChildren also
		// returns the root's own component, so the root appears twice, which has no effect because
		// the search stops at the first match.
		List<UIParts> events = new List<UIParts>();		//あまり行儀は良くないが重なりOKにする

		foreach (GameObject o in children) {
			UIParts obj = o.GetComponent<UIParts>();
			//リストにpartsを追加
			events.Add(obj);
			//リストにparts_in_partsを追加する
			UIParts[] UIPartsList = o.GetComponentsInChildren<UIParts>();
			// Nested parts let a button inside a row be hit before the row itself when its z is
			// lower.
			events.AddRange(UIPartsList);
		}

		// Sorted by world z in ascending order, so the part nearest the camera is tested first in
		// the usual setup; List.Sort is unstable, so parts with equal z have no fixed order.
		events.Sort(delegate (UIParts a, UIParts b) {
			if(a.transform.position.z < b.transform.position.z) {
				return -1;
			} else if(a.transform.position.z > b.transform.position.z) {
				return 1;
			} else {
				return 0;
			}
		}
		);

		// Only the first part whose area contains the point is chosen; with no match, selected
		// keeps whatever value it had, which cancel clears to null at the end of each touch.
		foreach(UIParts o in events) {
			if (o.contains(pos)) {
				selected = o;
				selected.onFinger(pos);
				break;
			}
		}
	}

	/// <summary>
	/// ジェスチャー系のイベントリスナのタッチ終了イベントを設定する'you can overriding'.
	/// </summary>
	/// <param name="pos">タッチが離された位置</param>
	/// <remarks>an.</remarks>
	public override void onUp(Vector2 pos) {	//タップ中判定フラグ
		// The finger-up path matches onCancel: the child is released, the drag ends if one was
		// active, and the state is reset.
		if (selected != null) {
			selected.onFingerCancel(pos);
		}
		if (status == Status.drag) {
			onDragEnd(pos);
		}
		this.cancel();
	}
    
    /// <summary>
    /// ドラッグの終わりに呼ばれる.
    /// </summary>
    /// <param name="pos">ドラッグの終点の座標</param>
    /// <remarks>'you can overriding'.</remarks>
    public virtual void onDragEnd(Vector2 pos) {
    }

	/// <summary>
	/// ScrollPartsをキャンセルさせる.
	/// </summary>
	/// <remarks>an.</remarks>
	private void cancel() {
        // selected is cleared here, so every touch sequence must begin with onDown to choose a
        // child again.
        hideScrollBar(decelationDuration - scrollBarFadeOutDuration);
		selected = null;
		status = Status.none;
	}

	/// <summary>
	/// ScrollPartsのマスクオブジェクトを作る.
	/// </summary>
	/// <remarks>'you can overriding' protected , an.</remarks>
	protected GameObject createMaskObjectCore(float baseW, float baseH) {       //子クラスから呼び出し可能
		// The corners are centred on the origin; for a 400 by 300 area they run from (-200, -150)
		// to (200, 150), all at z -1.
		float positionX = -width / 2f;
		float positionY = -height / 2f;
		//invisibleでmaskだから関係ないけど、前後もにも余裕を持たせておく
		Vector3 slt = new Vector3(positionX, positionY + height, -1f);  //maskObjectは画面外
		Vector3 srt = new Vector3(positionX + width, positionY + height, -1f); //maskObjectは画面外
		Vector3 slb = new Vector3(positionX, positionY, -1f);  //maskObjectは画面外
		Vector3 srb = new Vector3(positionX + width, positionY, -1f);  //maskObjectは画面外

        //座標はマスクをちょっぴり大きめに取っておく（マスクをずらすまでもない微小なもの）
        Mesh mesh = CreateMesh.createBoxMesh(null, 
            new Vector3[] {
                new Vector3(baseW, baseH, -1f),
                new Vector3(baseW, -baseH, -1f),
                new Vector3(-baseW, baseH, -1f),
                new Vector3(-baseW, -baseH, -1f)
            },
            new Vector3[] {
                srt,srb,slt,slb
            }
        );

		GameObject obj = new GameObject("maskObject");
		MeshRenderer rend = obj.AddComponent<MeshRenderer>();
		// The mask gets a material from the Custom/MaskShader shader; its layer is set later by
		// the render-data callback in initRender.
		rend.material = new Material(Shader.Find("Custom/MaskShader"));
		MeshFilter meshF = obj.AddComponent<MeshFilter>();
		meshF.mesh = mesh;
		mesh.name = "maskMesh";

		return obj;
	}

	/// <summary>
	/// スクロールバーの高さを取得する.
	/// </summary>
	/// <returns>高さ</returns>
	/// <remarks>'you can overriding'.</remarks>
	public virtual float getScrollBarHeight() {
		// Bar length is view height squared over content height; for example, a view of 400 and
		// content of 1600 give 400 * 400 / 1600 = 100.
		float barHeight = ((getHeight() * getHeight()) / getScrollObjectHeight());
		// When the content is no taller than the view (content 400 gives 400, which equals the
		// view height), the result becomes 0, and callers treat 0 as no bar.
		if (barHeight <= 0f || getHeight() <= barHeight) {
			barHeight = 0f;
		}
		return barHeight;
	}

    /// <summary>
    /// スクロールバーの位置Xを取得する.
    /// </summary>
    /// <returns>スクロールバーの位置Xの値</returns>
	/// <remarks>'you can overriding'.</remarks>
    public virtual float getScrollBarLocalX() {
        // Placed at half the content width plus the offset, for example 600 / 2 + 0 = 300, which
        // matches the right edge of the bar mesh since the mesh extends to the left of its origin.
        return getScrollObjectWidth() / 2f + scrollBarOffsetX;
    }

    /// <summary>
    /// スクロールバーの位置Yを取得する.
    /// </summary>
    /// <returns>スクロールバーの位置Yの値</returns>
	/// <remarks>'you can overriding'.</remarks>
    public virtual float getScrollBarLocalY() {
		// With top 200, content top -100, content 1600, view 400 and bar 100: diff 300, rate 300 /
		// 1200 = 0.25, pixel (400 - 100) * 0.25 = 75, giving 275 minus scrollBarOffsetY.
		float diff = getTop() - getScrollObjectTop();
		float rate = diff / (getScrollObjectHeight() - getHeight());
		float pixel = (getHeight() - getScrollBarHeight()) * rate;
        return getTop() + pixel - scrollBarOffsetY;
    }

	/// <summary>
	/// スクロールバーを作る.
	/// </summary>
	/// <remarks>an.</remarks>
	public void createScrollBar() {
		// UVs come from a 16-unit texture grid: u is 0 or 5 * 2 / 16 = 0.625, and v is 1, 11/16,
		// 9/16 or 4/16.
		float UNIT_SIZE = 16f;
        float rad = 12f; //角の大きさ
        float edge = 5f;    //角の減り具合
        Vector2[] uvs = new Vector2[] {
            new Vector2(edge*2f/UNIT_SIZE, 1f), 
            new Vector2(edge*2f/UNIT_SIZE, (UNIT_SIZE-edge)/UNIT_SIZE),
            new Vector2(edge*2f/UNIT_SIZE, (UNIT_SIZE-rad+edge)/UNIT_SIZE),
            new Vector2(edge*2f/UNIT_SIZE, (UNIT_SIZE-rad)/UNIT_SIZE),
            new Vector2(0, 1f), 
            new Vector2(0, (UNIT_SIZE-edge)/UNIT_SIZE), 
            new Vector2(0, (UNIT_SIZE-rad+edge)/UNIT_SIZE), 
            new Vector2(0, (UNIT_SIZE-rad)/UNIT_SIZE)
        };
        //スクロールバー
        float height = getScrollBarHeight();
        // This `height` is a local that hides the field, so the background below uses getHeight()
        // for the view height; the bar extends down and to the left from its origin, so its
        // position is its top-right corner.
        Vector3[] scrollBarVertices = new Vector3[] {
			new Vector3(0, 0f, 0f),
			new Vector3(0, -height, 0f),
			new Vector3(-scrollBarWidth, 0f, 0f),
			new Vector3(-scrollBarWidth, -height, 0f)
        };

		// The GameObjects are created only on the first call and reused later, while a new mesh
		// and material are built on every call.
		if (scrollBar == null) {
			scrollBar = new GameObject("ScrollParts.ScrollBar");
			scrollBarMeshRenderer = scrollBar.AddComponent<MeshRenderer>();
			scrollBarMeshFilter= scrollBar.AddComponent<MeshFilter>();
		}
		Mesh mesh = CreateMesh.createRoundRectMesh(null, scrollBarVertices, uvs);
        Material mat = new Material(Shader.Find("LWF/Normal"));
		mat.mainTexture = Resources.Load("Images/ScrollBar_tex") as Texture2D;
		scrollBarMeshRenderer.material = mat;
		scrollBarMeshFilter.mesh = mesh;
		scrollBar.transform.parent = this.gameObject.transform;
		// Both bar objects go on the layer named Top, separate from the scroll layer that the mask
		// clips.
		scrollBar.layer = LayerMask.NameToLayer("Top");

        //スクロールバー背景
        Vector3[] scrollBarBgVertices = new Vector3[] {
			new Vector3(0, 0f, 0f),
			new Vector3(0, -this.getHeight(), 0f),
			new Vector3(-scrollBarWidth, 0f, 0f),
			new Vector3(-scrollBarWidth, -this.getHeight(), 0f)
        };

		if (scrollBarBg == null) {
			scrollBarBg = new GameObject("ScrollParts.ScrollBarBg");
			scrollBarBgMeshRenderer = scrollBarBg.AddComponent<MeshRenderer>();
			scrollBarBgMeshFilter = scrollBarBg.AddComponent<MeshFilter>();
		}
		Mesh bgMesh = CreateMesh.createRoundRectMesh(null, scrollBarBgVertices, uvs);
        Material bgMat = new Material(Shader.Find("LWF/Normal"));
		bgMat.mainTexture = Resources.Load("Images/ScrollBar_tex") as Texture2D;
		// The background uses the same texture tinted to 0.25 grey, so it shows as a darker track
		// behind the bar.
		bgMat.color = new Color(0.25f, 0.25f, 0.25f, 1f);
		scrollBarBgMeshRenderer.material = bgMat;
		scrollBarBgMeshFilter.mesh = bgMesh;
		scrollBarBg.transform.parent = this.gameObject.transform;
		scrollBarBg.layer = LayerMask.NameToLayer("Top");
        
        // The positions are set before the active state so that the bar, once shown, is already at
        // the right offset.
        setScrollBarPosition();
        setScrollBarBgPosition();
        // With no scrollable length both objects are disabled whatever isScrollBarVisible says;
        // otherwise that flag decides.
        if(height <= 0f) {
            scrollBar.SetActive(false);
            scrollBarBg.SetActive(false);
        } else {
            scrollBar.SetActive(isScrollBarVisible);
            scrollBarBg.SetActive(isScrollBarVisible);
        }

		//フェードさせておく
		this.setAlpha(scrollBar, 0f);
		this.setAlpha(scrollBarBg, 0f);
	}

	/// <summary>
	/// スクロールバーの位置を設定する.
	/// </summary>
	/// <remarks>an.</remarks>
	protected void setScrollBarPosition() {
		// Both objects must exist, which means createScrollBar has run; before then the call does
		// nothing.
		if (scrollBar == null || scrollBarBg == null)
			return;
        float height = getScrollBarHeight();
        // With no bar length the last position is kept, which is fine because createScrollBar has
        // disabled the bar in that case.
        if(height <= 0f) {
            return;
        }
		// z -2 puts the bar in front of its background at z -1 in local space.
		Vector3 position = new Vector3(this.getScrollBarLocalX(), getScrollBarLocalY(), -2f);
		scrollBar.transform.localPosition = position;
	}

	/// <summary>
	/// スクロールバー背景の位置を設定する.
	/// </summary>
	/// <remarks>an.</remarks>
	protected virtual void setScrollBarBgPosition() {
		if (scrollBarBg == null)
			return;
		// The background does not move: it is anchored at the view's top and runs the full view
		// height.
		Vector3 position = new Vector3(this.getScrollBarLocalX(), getTop(), -1f);
		scrollBarBg.transform.localPosition = position;
	}

	/// <summary>
	/// ScrollPartsの領域を作る.
	/// </summary>
	/// <remarks>an.</remarks>
	public void initRender() {
		// Objects that already exist from an earlier pass are kept, so calling this again does not
		// duplicate them.
		if (maskObject == null) { //recovery対策
			maskObject = createMaskObject();
			maskObject.transform.position = this.transform.position;
			maskObject.transform.parent = this.transform;
        }
        if(noneDataTextObj == null) {
            noneDataTextObj = new GameObject("noneDataTextArea");
            noneDataTextObj.AddComponent<TextParts>();
            noneDataTextObj.transform.position = this.transform.position;
            // Subclasses place the placeholder text here, before it is parented, so a world
            // position set by the override is kept.
            calcNoneDataObjPosition(noneDataTextObj);
            noneDataTextObj.transform.parent = this.transform;
        }
        // Both placeholders start hidden each time; ShowNoneDataText is what makes them visible.
        noneDataTextObj.SetActive(false);

        if(noneDataBackObj == null) {
            noneDataBackObj = new GameObject("noneDataBackGround");
            BackgroundScript bs = noneDataBackObj.AddComponent<BackgroundScript>();
            bs.Name = "Images/Background/cautionBase";
            bs.enabled = false;
            // The background is moved back by Calc.BackgroundZ so that the text, left at this
            // object's z, draws in front of it.
            noneDataBackObj.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 
                                                            this.transform.position.z - Calc.BackgroundZ);
            calcNoneDataObjPosition(noneDataBackObj);
            noneDataBackObj.transform.parent = this.transform;
        }
        noneDataBackObj.SetActive(false);

        // UIParts親の探索
        RenderData parentRenderDataComponent = null;
        // Walks up the hierarchy to the nearest ancestor with a RenderData, so a scroll inside
        // another scroll is linked to the outer one; with none found, null is passed.
        for(Transform parentTransform = this.transform.parent; parentTransform != null; parentTransform = parentTransform.parent) {
            parentRenderDataComponent = parentTransform.gameObject.GetComponent<RenderData>();
            if(parentRenderDataComponent != null) {
                break;
            }
        }

        //underscopeで呼ぶと、リストアのタイミングでRenderDataRegistは削除されているため.awake以降に呼び出すことにする
        renderData = RenderManager.instance.createScrollRenderData(this.gameObject, delegate (RenderData rd) { 
            ScrollRenderData srd = rd as ScrollRenderData;

            // When the render data is supplied, the mask takes its mask layer and the whole
            // content tree takes the scroll layer, which ties the content to the mask.
            maskObject.layer  = srd.maskLayer;
			UIParts.setLayer(scrollObject, srd.scrollLayer); //foldableを持つscrollInScrollの場合、子の子が描画されなくなる

            return true;
        }, parentRenderDataComponent);
	}

	/// <summary>
	/// 子にスクロール範囲項目のコンポーネントがあったらそのコンポーネントのリストを返す.
	/// </summary>
	/// <returns>子のUIPartsコンポーネントのリスト</returns>
	/// <remarks>an.</remarks>
	public List<UIParts> getUIPartsList() {
		// Rows with no UIParts are skipped, so the result can be shorter than children.
		List<UIParts> result = new List<UIParts>();
		foreach (GameObject row in children) {
			UIParts component = row.GetComponent<UIParts>();
			if (component != null) {
				result.Add(component);
			}
		}
		return result;
	}
	
	
	public void sortChildren(Comparison<GameObject> comparison) {
		// The new order applies right away; unlike insertChild and removeChild, rows are moved at
		// their root and not through a tween translate object, and the scroll size is not
		// recalculated.
		children.Sort(comparison);
		
		foreach(GameObject child in children) {
			child.transform.position = calcChildPosition(child);
		}
	}
	
	public void SetShowNoneDataText(bool flag) {
        isShowNoneDataText = flag;
    }

	public void SetNoneDataText(string text) {
        noneDataText = text;
    }

    public virtual void ShowNoneDataText(bool isShow) {
        // While the flag is off, calls do nothing at all, including hiding placeholders that are
        // already shown.
        if(isShowNoneDataText == false) return;
        if(noneDataTextObj == null || noneDataBackObj == null) return;

        TextParts textParts = noneDataTextObj.GetComponent<TextParts>();
        BackgroundScript backScript = noneDataBackObj.GetComponent<BackgroundScript>();
        if(isShow == false) {
            noneDataTextObj.SetActive(false);
            noneDataBackObj.SetActive(false);
            backScript.enabled = false;
            return;
        }
        noneDataTextObj.SetActive(true);
        noneDataBackObj.SetActive(true);
        backScript.enabled = true;

        textParts.setColor(Color.white);
        string disp = string.Empty;
        if(noneDataText != null && noneDataText.Length > 0) {
            disp = noneDataText;
        } else {
            // With no custom text, or an empty one, the message comes from the dictionary key
            // DEFAULT_NONE_DATA_TEXT.
            disp = textDict["DEFAULT_NONE_DATA_TEXT"].ToString();
        }

        textParts.setTextAnchor(TextAnchor.MiddleCenter);
        // The text box is 560 by 60 at the text object's local position, centred, at size 30.
        Rect textRect = new Rect(noneDataTextObj.transform.localPosition.x ,noneDataTextObj.transform.localPosition.y, 560, 60);
        textParts.setText(disp, 30, textRect);
    }

    public static ScrollParts setScroll<T>(string name, List<T> items, Action<T, UIParts> callback) {
        // Every overload leads to the GameObject and array version; the name overloads return null
        // when GameObject.Find finds nothing.
        return setScroll(name, items.ToArray(), callback);
    }

    public static ScrollParts setScroll<T>(string name, T[] items, Action<T, UIParts> callback) {
        return setScroll(GameObject.Find(name), items, callback);
    }

    public static ScrollParts setScroll<T>(GameObject go, List<T> items, Action<T, UIParts> callback) {
        return setScroll(go, items.ToArray(), callback);
    }

    public static ScrollParts setScroll<T>(GameObject go, T[] items, Action<T, UIParts> callback) {
        if(go == null) {
            return null;
        }
        // Returns null when the object has no ScrollParts, and the callback is not called.
        ScrollParts scroll = go.GetComponent(typeof(ScrollParts)) as ScrollParts;
        if(scroll == null) {
            return null;
        }
        
        //子がすでにある場合は空にしてくださいオーラを出す
        if(scroll.children.Count > 0) {
            // Existing rows are destroyed and the list emptied first, so repeated calls replace
            // the contents rather than add to them.
            scroll.ClearChildren();
        }

        //子作成処理
        int i = 0;
        foreach(T item in items) {
            // For a prefab named Row, Unity names the instance Row(Clone), and the suffix makes it
            // Row(Clone).0, Row(Clone).1 and so on, in item order.
            GameObject itemRow = scroll.addChild(scroll.createItem());
            itemRow.name = itemRow.name + "." + i.ToString();

            UIParts listPart = itemRow.GetComponent<UIParts>();
            // The callback gets the row's UIParts after the row is laid out, and fills it from the
            // item.
            callback(item, listPart);       //オブジェクトの初期化位置調整の記述

            i++;
        }
        // The placeholder shows only for an empty collection; a non-empty one hides any
        // placeholder left from before.
        scroll.ShowNoneDataText(items.Length == 0);

        scroll.initDirection();       //スクロール方向を更新

		// The bar is rebuilt last, so its length and position use the final content size.
		scroll.createScrollBar();

        return scroll;        
    }

    public void ClearChildren() {
        if(children.Count > 0) {
            foreach (GameObject o in children) {
                // Destroy takes effect at the end of the frame, but the list is cleared at once,
                // so layout code sees no children right away.
                Destroy(o);
            }
            children.Clear();
            resetScrollSize();
        }
    }

	/// <summary>
	/// ScrollPartsの上辺を取得する.
	/// </summary>
	/// <returns>ScrollPartsの上辺</returns>
	/// <remarks>'you can overriding'.</remarks>
	public virtual float getTop() {
		// The view's top edge in local space, for example 400 / 2 = 200, matching the centred
		// mask.
		return height / 2f;
	}

	/// <summary>
	/// スクロールを止める.
	/// </summary>
	/// <remarks>an.</remarks>
	public virtual void stopScroll() {
		// Stops any motion tween on the container's translate object, which freezes the content at
		// its current offset.
		GameObject tween = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		iTween.Stop(tween);
	}

	/// <summary>
	/// スクロールバーを表示する.
	/// </summary>
	/// <remarks>an.</remarks>
	private void showScrollBar() {
        if(this.isScrollBarVisible) {
            if(scrollBar != null) {
                // Pending fade tweens are stopped first, so a delayed fade from the last touch
                // cannot hide the bar during a new drag.
                iTween.Stop(scrollBar.gameObject);
                this.setAlpha(scrollBar, 0.85f);
            }
            if (scrollBarBg != null) {
                iTween.Stop(scrollBarBg.gameObject);
                this.setAlpha(scrollBarBg, 0.6f);
            }
        }
	}

	/// <summary>
	/// スクロールバーをフェードアウトさせる.
	/// </summary>
	/// <remarks>an.</remarks>
	public void hideScrollBar(float delay) {
		if (scrollBar != null) {
			// Fades to 0 over scrollBarFadeOutDuration after the given delay; a later
			// showScrollBar cancels it.
			iTween.FadeTo(scrollBar.gameObject, iTween.Hash("alpha", 0, "time", scrollBarFadeOutDuration, "delay", delay));
		}
		if (scrollBarBg != null) {
			iTween.FadeTo(scrollBarBg.gameObject, iTween.Hash("alpha", 0, "time", scrollBarFadeOutDuration, "delay", delay));
		}
	}

	/// <summary>
	/// オブジェクトの透明度を設定する.
	/// </summary>
	/// <param name="obj">オブジェクト</param>
	/// <param name="alpha">透明度</param>
	/// <remarks>an.</remarks>
	private void setAlpha(GameObject obj, float alpha) {
		// The material colour is read, its alpha changed and the colour written back, leaving RGB
		// alone, so the background keeps its grey tint.
		Color color = obj.renderer.material.color;
		color.a = alpha;
		obj.renderer.material.color = color;
	}

    /// <summary>
    /// スクロール時に呼ばれる処理.
    /// </summary>
    /// <remarks>'you can overriding'.</remarks>
	protected virtual void scrollUpdateCallback() {
        // Overrides that skip the base call leave the bar where it was during drags.
        setScrollBarPosition();
    }

	/// <summary>
	/// Empty hook, called after a removal has laid the rows out again and resized the content.
	/// </summary>
	public virtual void scrollEndCallback() {
    }
}

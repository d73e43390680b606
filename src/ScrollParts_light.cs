/*
 * Abstract scrolling list that fills its view with a fixed pool of partsNumW × partsNumH copies of
 * itemPrefab, however many data items there are, and hands each pooled row to a callback with the
 * data index it should show. setScroll rebuilds that pool under the moving scrollObject and stores
 * the item count and callback. It then runs the subclass hooks initDirection, createScrollBar and
 * UpdateParts in that order. Pool slot i in children pairs with childrenIndex[i], which starts at
 * -1, and only non-negative entries reach the callback in UpdatePartsInfo. Touch handling forwards
 * finger events to the row picked in onDown. A drag drops that row and shows the scroll bar, and
 * release or cancel ends the drag and schedules the bar's fade-out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 初期化（リストを構築）→UpdatePartsでスクロールするスクロールバー可能なテーブル型リスト
/// </summary>
public abstract class ScrollParts_light : UIParts
{
	protected const float flingScaleMul = 3.0f;

	/// <summary>
	/// none when idle, drag once onDrag runs, fling once onFling runs; cancel puts it back to none
	/// after every up or cancel.
	/// </summary>
	public enum Status
	{
		none,
		drag,
		fling
	}

	/// <summary>
	/// Size of the visible area; it is returned by getWidth/getHeight and drives the mask rectangle
	/// and the scroll bar ratio.
	/// </summary>
	public float width;
	public float height;
	/// <summary>
	/// Instantiated once per pool slot by createItem. It needs a UIParts component: otherwise an
	/// error is logged, and setScroll returns right after the first row.
	/// </summary>
	public GameObject itemPrefab;
	
	// コールバックまでの秒数
	public float delegatePressTime = 0;
	/// <summary>
	/// Their product is the pool size: 1 column by 8 rows gives 8 row objects whether there are 3
	/// items or 300.
	/// </summary>
	public int partsNumW;
	public int partsNumH;
	
	/// <summary>Creates the mask object.</summary>
	public abstract GameObject createMaskObject();
	
	/// <summary>
	/// Built once in initRender and left inactive until ShowNoneDataText(true) switches them on.
	/// </summary>
	private GameObject noneDataTextObj;
	private GameObject noneDataBackObj;
	/// <summary>
	/// データがない時のテキスト
	/// </summary>
	public string noneDataText;
	/// <summary>
	/// Created through the subclass's createMaskObject in initRender only when still null; the
	/// render-data callback later gives it maskLayer.
	/// </summary>
	[HideInInspector]
	public GameObject maskObject;
	/// <summary>
	/// 選択中のパーツ
	/// とりあえず、タップ中は親（スクロール）にアクセスしないようにする方針
	/// </summary>
	[HideInInspector]
	public UIParts selected = null;
	
	protected bool boundEnabled;
	
	// スクロールバー関係
	public float scrollBarOffsetX;
	public float scrollBarOffsetY;
	public float flingScale = 0.1f;
	
	/// <summary>
	/// When false, ShowNoneDataText returns at once, so the message is neither shown nor hidden by
	/// it.
	/// </summary>
	public bool isShowNoneDataText = true;

	[HideInInspector]
	public Status status = Status.none;

	/// <summary>
	/// Pool of row objects in creation order; the index into this list is the slot index used by
	/// childrenIndex.
	/// </summary>
	[HideInInspector]
	public List<GameObject> children = new List<GameObject>();
	// スクロールの移動部分（例：リスト要素のパーツはこのオブジェクトを親に持つ）
	public GameObject scrollObject;
	/// <summary>
	/// Translate object that TweenAnimationDetector returns for scrollObject; getScrollObjectTop
	/// reads the scroll offset from that same object.
	/// </summary>
	protected GameObject scrollObjectAnim;
	
	// パフォーマンス改善のリスト用変数
	protected int childrenNum;
	/// <summary>
	/// Per pool slot, the data index the row shows, or -1 for none; its length is partsNumW ×
	/// partsNumH after setScroll.
	/// </summary>
	protected int[] childrenIndex;
	// チルダのコール
	protected Action<int, UIParts> partsCB;

	/// <summary>
	/// The fade-out is scheduled at decelationDuration - scrollBarFadeOutDuration = 1.5 - 0.1 = 1.4
	/// s, so the bar is gone when 1.5 s have passed.
	/// </summary>
	protected float decelationDuration = 1.5f;
	
	private GameObject scrollBar;
	private Mesh scrollBarMesh;
	private MeshRenderer scrollBarMeshRenderer;
	private MeshFilter scrollBarMeshFilter;
	protected GameObject scrollBarBg;
	private Mesh scrollBarBgMesh;
	private MeshRenderer scrollBarBgMeshRenderer;
	private MeshFilter scrollBarBgMeshFilter;
	protected float scrollBarFadeOutDuration = 0.1f;
	public bool isScrollBarVisible = true;
	/// <summary>
	/// The bar quads reach this far to the left of their anchor point, from x 0 to x -10.
	/// </summary>
	protected float scrollBarWidth = 10;
	
	/// <summary>
	/// Time.time at which the current stationary hold began, with 0 meaning no hold is being timed;
	/// onDown and onDrag reset it.
	/// </summary>
	private float delegateFirstTime = 0;
	/// <summary>
	/// Lookup for the default empty-list message; awakeInit creates it only if it is still null.
	/// </summary>
	private GetText textDict ;
	
	/// <summary>
	/// Set by initRender; while it is null, initRowGameObject leaves new rows on their prefab
	/// layer.
	/// </summary>
	protected ScrollRenderData renderData;  
	
	public abstract void UpdateParts();
	public abstract void resetScrollSize();
	public abstract void initDirection();
	public abstract float getScrollObjectWidth();
	public abstract float getScrollObjectHeight();
	
	public virtual void calcNoneDataObjPosition(GameObject o) {}
	
	public override float getWidth()
	{
	    return this.width;
	}
	public override float getHeight()
	{
	    return this.height;
	}
	
	/// <summary>
	/// Unlike awakeInit, this creates a fresh scrollObject on every call without checking for an
	/// existing one, then calls initDirection.
	/// </summary>
	public override void staticInit()
	{
		this.scrollObject = new GameObject("scrollObject");
		this.scrollObject.transform.position = this.transform.position;
		this.scrollObject.transform.parent = this.transform;
		this.scrollObjectAnim = TweenAnimationDetector.getTweenAnimationDetector(this.scrollObject).getTranslateObject();

		this.initDirection();
	}

	/// <summary>
	/// 初期化。リストを制作する。
	/// </summary>
	/// <returns>リスト自信。</returns>
	public static ScrollParts_light setScroll(GameObject go, int itemNum, Action<int, UIParts> callback)
	{
		// A null object, or an object without a ScrollParts_light component, gives null instead of
		// a list.
		if (go == null)
			return null;

		ScrollParts_light sc = go.GetComponent(typeof(ScrollParts_light)) as ScrollParts_light;
		
		if(sc == null)
			return null;
			
		// Reset before anything else so that every early return below leaves the list reporting
		// zero items.
		sc.childrenNum = 0;
		
		// The old pool is destroyed before rebuilding; ClearChildren also calls resetScrollSize.
		if (sc.children.Count > 0)
		{
			sc.ClearChildren();
		}
		// An empty or negative count leaves the list cleared with childrenNum at 0 and no rows,
		// scroll bar or callback set, and shows the empty-list message.
		if (itemNum <= 0)
		{
			sc.ShowNoneDataText(true);
			return sc;
		}
		
		// ２のたくさんのスクロールに比んでのパフォーマンスを改善のリスト用
		GameObject first = sc.addChild(sc.createItem());
		// This first row is checked for UIParts. Without one, the method returns with only that
		// row added, and before childrenIndex, childrenNum or the callback are set.
		UIParts first_parts = first.GetComponent<UIParts>();
		if(first_parts == null)
			return sc;
		// !初期化の中に、Listの数を初期化する！
		if(sc.childrenIndex != null)
			sc.childrenIndex = null;
		// With partsNumW 2 and partsNumH 5 this gives 10 slots: slot 0 is the row already made,
		// the loop makes 9 more, and all 10 start at -1.
		int numx = sc.partsNumW * sc.partsNumH;
		sc.childrenIndex = new int[numx];
		sc.childrenIndex[0] = -1;
		
		for (int i = 1; i < numx; i++)
		{
			sc.addChild(sc.createItem());
			sc.childrenIndex[i] = -1;
		}

		// itemNum is positive on this path, so this call always hides the empty-list message.
		sc.ShowNoneDataText(itemNum == 0);
		sc.childrenNum = itemNum;
		// チルダのコール
		sc.partsCB = callback;
		// initDirection runs again now that the rows exist. The bar is then built from the current
		// scroll size before UpdateParts lays out the rows.
		sc.initDirection();
		sc.createScrollBar();
		sc.UpdateParts();

		return sc;
	}

	/// <summary>
	/// Awakeイベント。
	/// 初期化。
	/// </summary>
	public override void awakeInit()
	{
		// Base initialisation runs first, before the scroll object and render data are set up.
		base.awakeInit();

		// scrollObject may already exist, for example after staticInit, so a new one is created
		// only when it is null.
		if (scrollObject == null)
		{
			this.scrollObject = new GameObject("scrollObject");		// スクロールの移動部分
			this.scrollObject.transform.position = this.transform.position;
			this.scrollObject.transform.parent = this.transform;
		}
		
		// Refreshed on every awake so it always matches the current scrollObject.
		this.scrollObjectAnim = TweenAnimationDetector.getTweenAnimationDetector(this.scrollObject).getTranslateObject();
		
		// This must follow the creation of scrollObject, because the render-data callback sets
		// scrollObject's layer.
		initRender ();
		
		textDict = textDict ?? new GetText ("parts_scrollParts");
	}
	
	/// <summary>
	/// Starts this instance.
	/// </summary>
	public override void startInit()
	{
		base.startInit();
		this.initDirection();
	}

	/// <summary>
	/// Adds the child.
	/// </summary>
	/// <param name="o">The UI Object.</param>
	private GameObject addChild(GameObject o)
	{
		// Each added row triggers resetScrollSize through setChildHierarchy, so a pool of n rows
		// causes n resizes while it is built.
		this.children.Add(o);
		this.setChildHierarchy(o);
		
		return o;
	}
	
	/// <summary>
	/// Sets the child hierarchy.
	/// </summary>
	/// <param name="o">The game object.</param>
	private void setChildHierarchy(GameObject o)
	{
		o.transform.parent = this.scrollObject.transform;
		this.resetScrollSize();		// 子供の数に応じてScrollのサイズを調整する
	}
	
	/// <summary>
	/// Creates the item.
	/// </summary>
	/// <returns>The item.</returns>
	private GameObject createItem()
	{
		// The row is created at the world origin. addChild reparents it under scrollObject
		// afterwards, keeping that world position until UpdateParts places it.
		GameObject row = GameObject.Instantiate(this.itemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		
		this.initRowGameObject(row);
		return row;
	}
	
	/// <summary>
	/// Initializes the row game object.
	/// </summary>
	/// <param name="o">The game object.</param>
	protected void initRowGameObject(GameObject o)
	{
		// renderDataがnullの場合はlayer不明とする
		if (renderData != null)
		{
			setLayer(o, renderData.scrollLayer);
		}
		
		// The row is started, and its own listener is detached with isNotAutoSetListener set. From
		// then on it is driven by this class calling onFinger, onFingerCancel, onSingleTap and
		// onLongPress on the selected row.
		UIParts uip = o.GetComponent<UIParts>();
		
		if		(uip !=  null)
		{
			uip.startInit();
			uip.gizmoColor = Color.red;
			uip.removeListener();
			uip.isNotAutoSetListener = true;
		} 
		else		
		{
			// A row without UIParts stays in the pool; only this error is logged.
			Debug.LogError("Scroll child is not UIParts!");
		}
	}
	
	/// <summary>
	/// MonoBehaviour.OnDisable
	/// </summary>
	public override void OnDisable()
	{
		// Running fades are stopped and alpha forced to 0, so a re-enabled list starts with a
		// hidden bar instead of resuming a fade.
		base.OnDisable();
		
		if (scrollBar != null)
		{
			iTween.Stop(scrollBar.gameObject);
			setAlpha(scrollBar, 0f);
		}
		if (scrollBarBg != null)
		{
			iTween.Stop(scrollBarBg.gameObject);
			setAlpha(scrollBarBg, 0f);
		}
	}
	
	/// <summary>
	/// Gets the priority.
	/// </summary>
	/// <returns>The priority.</returns>
	public override int getPriority()
	{
		return base.getPriority() - 1;
	}
	
	/// <summary>
	/// Raises the single tap event.
	/// </summary>
	/// <param name="pos">Position.</param>
	public override bool onSingleTap(Vector2 pos)
	{
		// A tap goes to the selected row and returns its result; with no selection the tap is
		// claimed by returning true.
		if (this.selected != null)
			return this.selected.onSingleTap (pos);
		return true;
	}
	
	/// <summary>
	/// Raises the long press event.
	/// </summary>
	/// <param name="pos">Position.</param>
	public override bool onLongPress(Vector2 pos)
	{
		if (this.selected != null)
			return this.selected.onLongPress (pos);
		return true;
	}
	
	/// <summary>
	/// Raises the fling event.
	/// </summary>
	/// <param name="p1">P1.</param>
	/// <param name="p2">P2.</param>
	/// <param name="vx">Vx.</param>
	/// <param name="vy">Vy.</param>
	public override bool onFling(Vector2 p1, Vector2 p2, float vx, float vy)
	{
		// The bar fade starts after the delay; showScrollBar is not called here, so a fling alone
		// does not raise the bar's alpha.
		this.status = Status.fling;
		// デシレーション時間に合わせてフェードアウト開始
		this.hideScrollBar (decelationDuration - scrollBarFadeOutDuration);
		
		return true;
	}
	
	/// <summary>
	/// 前回の更新時点から、ドラッグが起こったときの処理。
	/// </summary>
	/// <param name="p1">1回目の更新時のタッチ位置</param>
	/// <param name="p2">2回目の更新時のタッチ位置</param>
	/// <param name="dt">更新間隔</param>
	public override bool onDrag(Vector2 p1, Vector2 p2, float dt)
	{
		// ボタンを押しているかはカウンタで
		this.delegateFirstTime = 0;
		
		// 選択中のオブジェクトを削除（通常きっとないはず）
		if (this.selected != null)
		{
			// A drag cancels the press on the row under the finger, so the release does not act on
			// that row.
			this.selected.onFingerCancel (p2);
			this.selected = null;
		}
		
		this.status = Status.drag;
		// スクロールバー文を表示
		this.showScrollBar ();
		//スクロールバーを動かす
		this.setScrollBarPosition ();
		
		return true;
	}
	public override void onDragRestart(Vector2 pos) {}
	
	// 長押しコールバック
	public override bool onStationary(Vector2 pos)
	{
		// 押しっぱなしの判定
		if (this.delegatePressTime == 0)
		{
			// A press time of 0 switches hold handling off: false is returned and the selected row
			// gets no onFinger from here.
			return false;
		}
		// The first stationary call only records the start time; because of the else-if, the
		// elapsed check runs from the next call on.
		if (this.delegateFirstTime == 0)
		{
			// フルタッチ状態
			this.delegateFirstTime = Time.time;
		}
		// ?秒以上押しっぱだったら
		else if(Time.time - this.delegateFirstTime > this.delegatePressTime)
		{
			// With delegatePressTime 0.5, a hold stamped at t 10.0 passes the check at t 10.6. The
			// selected row then goes to GestureObserver.delegateListener, and the timer resets so
			// the next call starts timing again.
			if (this.selected != null)
				GestureObserver.instance.delegateListener(this.selected);
			this.delegateFirstTime = 0;
		}
		// The selected row receives onFinger on every stationary call once hold handling is on.
		if (this.selected != null) 
		{
			this.selected.onFinger(pos);
		}
			
		return true;
	}

	/// <summary>
	/// タッチがキャンセルされた時。
	/// </summary>
	/// <param name="pos">Position.</param>
	public override bool onCancel(Vector2 pos)
	{
		// Same sequence as onUp, but this one returns true to claim the cancel.
		if (this.selected != null)
		{
			this.selected.onFingerCancel (pos);
		}
		
		// onDragEnd runs only during a drag; after a fling the status is fling, so it is skipped.
		if (this.status == Status.drag)
			this.onDragEnd(pos);
		
		this.cancel();
		
		return true;
	}
	
	/// <summary>
	/// 画面に指が触った時。
	/// </summary>
	/// <param name="pos">指が触った座標</param>
	public override void onDown(Vector2 pos)
	{
		// ボタンを押しているかはカウンタで
		this.delegateFirstTime = 0;
		
		// Rows are scanned in pool order and inactive ones are skipped; the first row whose
		// contains(pos) is true becomes selected. If none matches, selected is left unchanged.
		foreach (GameObject o in this.children)
		{
			if (!o.activeInHierarchy)
			{
				continue;
			}
			
			UIParts uip = o.GetComponent<UIParts>();
			
			// リストの中身の判定
			if		(uip != null && uip.contains(pos))
			{
				this.selected = uip;
				this.selected.onFinger(pos);
				break;
			}
		}
	}
	
	/// <summary>
	/// 画面から指が離れた時。
	/// </summary>
	/// <param name="pos">指が離れた時の座標</param>
	public override void onUp(Vector2 pos)
	{
		// The row is sent onFingerCancel rather than a tap on release; taps reach it separately
		// through onSingleTap.
		if (this.selected != null)
		{
			this.selected.onFingerCancel (pos);
		}
		if (this.status == Status.drag)
			this.onDragEnd (pos);
		
		this.cancel();
	}
	
	// DragEndで呼ばれる、リストのスナッピングの時にoverrideする
	public virtual void onDragEnd(Vector2 pos) { }
	
	/// <summary>
	/// リストの状態を、キャンセルする。
	/// </summary>
	private void cancel()
	{
		// デシレーション時間に合わせてフェードアウト開始
		this.hideScrollBar (decelationDuration - scrollBarFadeOutDuration);
		
		// Cleared after every up or cancel, so the next onDown starts with no selection.
		this.selected = null;
		this.status = Status.none;
	}
	
	/// <summary>
	/// マスク（スクロール描画領域）の生成。
	/// </summary>
	/// <returns>The mask object core.</returns>
	/// <param name="baseW">Base w.</param>
	/// <param name="baseH">Base h.</param>
	protected GameObject createMaskObjectCore(float baseW, float baseH)
	{
		// パーツの左下位置
		float left_x = -this.width / 2;
		float left_y = -this.height / 2;
		
		// マスクUVで指定するパーツの左上
		Vector3 pos0 = new Vector3(left_x, left_y + this.height, - 1);
		// マスクUVで指定するパーツの右上
		Vector3 pos1 = new Vector3(left_x + this.width, left_y + this.height, - 1);
		// マスクUVで指定するパーツの左下
		Vector3 pos2 = new Vector3(left_x, left_y, - 1);
		// マスクUVで指定するパーツの右下
		Vector3 pos3 = new Vector3(left_x + this.width, left_y, - 1);

		// マスクUVで指定するparts描画範囲外の左上
		Vector3 mask0 = new Vector3(baseW, baseH, -1);
		// マスクUVで指定するparts描画範囲外の右上
		Vector3 mask1 = new Vector3(baseW, -baseH, -1);
		// マスクUVで指定するparts描画範囲外の左下
		Vector3 mask2 = new Vector3(-baseW, baseH, -1);
		// マスクUVで指定するparts描画範囲外の右下
		Vector3 mask3 = new Vector3(-baseW, -baseH, -1);
		
		// The outer corners (±baseW, ±baseH) and the inner corners of the width × height area
		// centred on this object go to createBoxMesh. With width 600 and height 400, the inner
		// corners are at x ±300 and y ±200, all at z -1.
		Mesh mesh = CreateMesh.createBoxMesh(null, new Vector3[]{mask0, mask1, mask2, mask3}, new Vector3[]{pos1, pos3, pos0, pos2});
		
		GameObject maskParts = new GameObject("maskObject");
		
		MeshRenderer meshRenderer = maskParts.AddComponent<MeshRenderer>();
		// Each call creates a new material and mesh for a new object; the caller owns the result.
		meshRenderer.material = new Material(Shader.Find("Custom/MaskShader"));
		
		MeshFilter meshFilter = maskParts.AddComponent<MeshFilter>();
		meshFilter.mesh = mesh;
		mesh.name = "maskMesh";
		
		return maskParts;
	}
	
	/// <summary>
	/// スクロールバーの高さ。
	/// </summary>
	/// <returns>The scroll bar height.</returns>
	public virtual float getScrollBarHeight()
	{
		// スクロールすべき領域が無い場合は比率計算できないのでゼロ
		var objHeight = getScrollObjectHeight ();
		// A content height of zero would divide by zero below, so a zero bar height is returned
		// instead.
		if (objHeight == 0)
			return 0;
		
		// With a view height of 400 and content of 1600, the bar is 400 × 400 / 1600 = 100.
		// Content of 400 or less gives a bar of 400 or more, which is turned into 0 (no bar).
		float barHeight = this.getHeight() * this.getHeight() / this.getScrollObjectHeight();
		if (barHeight <= 0 || this.getHeight() <= barHeight)
		{
			barHeight = 0;
		}
		return barHeight;
	}
	
	/// <summary>
	/// スクロールバーを作る。
	/// </summary>
	public void createScrollBar()
	{
		// テクスチャ上のスクロールバーの大きさ
		float texWidth = 16;
		float texHeight = 12;
		// With these values the UVs below come to u 0.625 or 0 and v 1, 0.6875, 0.5625 and 0.25;
		// every v is divided by texWidth.
		float texMargin = 5;
		
		// UV
		Vector2[] uv = new Vector2[]{
			new Vector2(texMargin*2 / texWidth, 1)
			, new Vector2(texMargin*2 / texWidth, (texWidth-texMargin) / texWidth)
			, new Vector2(texMargin*2 / texWidth, (texWidth-texHeight+texMargin) / texWidth)
			, new Vector2(texMargin*2 / texWidth, (texWidth-texHeight) / texWidth)
			, new Vector2(0                     , 1)
			, new Vector2(0                     , (texWidth-texMargin) / texWidth)
			, new Vector2(0                     , (texWidth-texHeight+texMargin) / texWidth)
			, new Vector2(0                     , (texWidth-texHeight) / texWidth)
		};
		
		// 頂点
		float barHeight = getScrollBarHeight();
		// The bar quad hangs from its pivot, reaching barHeight down and scrollBarWidth to the
		// left.
		Vector3[] vertices = new Vector3[]{
			new Vector3(0,0,0)
			, new Vector3(0,-barHeight,0)
			, new Vector3(-scrollBarWidth,0,0)
			, new Vector3(-scrollBarWidth,-barHeight,0)
		};
		
		// Bar objects are made once and reused; each call still builds a new mesh and material for
		// them.
		if (this.scrollBar == null)
		{
			this.scrollBar = new GameObject("ScrollParts.ScrollBar");
			this.scrollBarMeshRenderer = this.scrollBar.AddComponent<MeshRenderer>();
			this.scrollBarMeshFilter = this.scrollBar.AddComponent<MeshFilter>();
		}
		
		var scrollBarMesh = CreateMesh.createRoundRectMesh(null, vertices, uv);
		Material mat;
		mat = new Material(Shader.Find("LWF/Normal"));
		mat.mainTexture = Resources.Load("Images/ScrollBar_tex") as Texture2D;
		this.scrollBarMeshRenderer.material = mat;
		this.scrollBarMeshFilter.mesh = scrollBarMesh;
		this.scrollBar.transform.parent = this.gameObject.transform;

		this.scrollBar.layer = LayerMask.NameToLayer ("Top");
		
		// 背景
		Vector3[] verticesBg = new Vector3[]{
			new Vector3(0,0,0)
			, new Vector3(0,-this.getHeight(),0)
			, new Vector3(-scrollBarWidth,0,0)
			, new Vector3(-scrollBarWidth,-this.getHeight(),0)
		};
		
		// The background spans the full view height using the same UVs, and is tinted dark grey
		// below.
		if (this.scrollBarBg == null)
		{
			this.scrollBarBg = new GameObject("ScrollParts.ScrollBarBg");
			this.scrollBarBgMeshRenderer = this.scrollBarBg.AddComponent<MeshRenderer>();
			this.scrollBarBgMeshFilter = this.scrollBarBg.AddComponent<MeshFilter>();
		}
		
		var scrollBarBgMesh = CreateMesh.createRoundRectMesh(null, verticesBg, uv);
		var matBg = new Material(Shader.Find("LWF/Normal"));
		matBg.mainTexture = Resources.Load("Images/ScrollBar_tex") as Texture2D;
		matBg.color = new Color(0.25f,0.25f,0.25f,1);
		
		this.scrollBarBgMeshRenderer.material = matBg;
		this.scrollBarBgMeshFilter.mesh = scrollBarBgMesh;
		this.scrollBarBg.transform.parent = this.gameObject.transform;
		this.scrollBarBg.layer = LayerMask.NameToLayer ("Top");
		
		// setScrollBarPosition returns early when the bar height is 0, leaving the bar where it
		// was.
		this.setScrollBarPosition ();
		this.setScrollBarBgPosition ();
		
		// スクロールバーを出すか判定
		if (barHeight <= 0) 
		{
			// With no bar height both objects are deactivated; otherwise isScrollBarVisible
			// decides.
			this.scrollBar.SetActive (false);
			this.scrollBarBg.SetActive (false);
		} 
		else 
		{
			this.scrollBar.SetActive (isScrollBarVisible);
			this.scrollBarBg.SetActive (isScrollBarVisible);
		}
		// Both start fully transparent; only showScrollBar, on a drag, raises their alpha.
		setAlpha (scrollBar, 0);
		setAlpha (scrollBarBg, 0);
	}
	
	/// <summary>
	/// スクロールバーの移動。
	/// </summary>
	protected void setScrollBarPosition()
	{
		// Returns early when either object is missing, which is the case until createScrollBar has
		// run.
		if (this.scrollBar == null || this.scrollBarBg == null)
			return;
		
		// 高さ0の場合（スクロールの必要がない場合）は処理しない
		// ゲーム開始時でScrollBarが作られていない場合もここへ来る
		float barHeight = getScrollBarHeight ();
		if (barHeight <= 0)
			return;
		
		// z -2 puts the bar in front of its background at z -1.
		Vector3 pos = new Vector3(this.getScrollBarLocalX(), this.getScrollBarLocalY(), - 2);
		
		this.scrollBar.transform.localPosition = pos;
	}
	
	/// <summary>
	/// スクロールバー背景位置設定
	/// </summary>
	protected virtual void setScrollBarBgPosition()
	{
		if (this.scrollBarBg == null)
			return;
		
		// The background's top edge is aligned with the top of the view.
		Vector3 pos = new Vector3(this.getScrollBarLocalX(), getTop(), - 1);
		
		this.scrollBarBg.transform.localPosition = pos;
	}

	public void initRender()
	{
		// マスクの作成
		if (this.maskObject == null)
		{
			// Built once; the subclass decides the mask geometry.
			this.maskObject = createMaskObject();
			this.maskObject.transform.position = this.transform.position;
			this.maskObject.transform.parent = this.transform;
		}

        if (noneDataTextObj == null)
		{
			noneDataTextObj = new GameObject("noneDataTextArea");
			noneDataTextObj.AddComponent<TextParts>();
			noneDataTextObj.transform.position = this.transform.position;
			// Called before reparenting, while the object still sits at this list's world
			// position.
			calcNoneDataObjPosition(noneDataTextObj);
			noneDataTextObj.transform.parent = this.transform;
		}
		noneDataTextObj.SetActive (false);

		if (noneDataBackObj == null)
		{
			noneDataBackObj = new GameObject("noneDataBackGround");
			noneDataBackObj.AddComponent<BackgroundScript>().Name = "Images/Background/cautionBase";
			noneDataBackObj.GetComponent<BackgroundScript>().enabled = false;
			// The background is moved back along z by Calc.BackgroundZ, and its BackgroundScript
			// stays disabled until ShowNoneDataText enables it.
			noneDataBackObj.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - Calc.BackgroundZ);
			calcNoneDataObjPosition(noneDataBackObj);
			noneDataBackObj.transform.parent = this.transform;
		}
		noneDataBackObj.SetActive (false);

		// 親を遡ってRenderDataを探す
		RenderData parent = null;
		// Walks up the ancestors to the nearest RenderData; parent stays null when none is found.
		for (var trans = this.transform.parent; null != trans; trans = trans.parent) 
		{
			parent = trans.gameObject.GetComponent<RenderData>();
			if (null != parent)
				break;
		}
		// The callback casts the data to ScrollRenderData and gives the mask maskLayer and
		// scrollObject scrollLayer. Rows created later get scrollLayer through initRowGameObject.
		renderData = RenderManager.instance.createScrollRenderData(this.gameObject,  (RenderData rd) =>
		{
			var srd = rd as ScrollRenderData;

			maskObject.layer = srd.maskLayer;
			setLayer(this.scrollObject, srd.scrollLayer);
				
			return true;
		}, parent);
	}
	
	/// <summary>
	/// Rows without UIParts are skipped, so list positions can differ from pool slots.
	/// </summary>
	public List<UIParts> getUIPartsList()
	{
		var list = new List<UIParts>();
		
		foreach (GameObject o in this.children)
		{
			var p = o.GetComponent<UIParts>();
			if (p != null)
				list.Add(p);
		}
		
		return list;
	}

	public void SetShowNoneDataText (bool flag) {
		isShowNoneDataText = flag;
	}

	public void SetNoneDataText (string text) {
		noneDataText = text;
	}

	public virtual void ShowNoneDataText (bool isShow) {
		if(!isShowNoneDataText)
			return;

		// Before initRender has run these objects are null, and nothing happens.
		if(noneDataTextObj == null || noneDataBackObj == null) return ;

		var textParts = noneDataTextObj.GetComponent<TextParts> ();
		var backScript = noneDataBackObj.GetComponent<BackgroundScript>();

		if(!isShow) 
		{
			noneDataTextObj.SetActive (false);
			noneDataBackObj.SetActive (false);
			backScript.enabled = false;	
			return ;
		}

		noneDataTextObj.SetActive (true);
		noneDataBackObj.SetActive (true);
		backScript.enabled = true;
		textParts.setColor (Color.white);
		
		string text = string.Empty;
		// A non-empty noneDataText wins over the dictionary's DEFAULT_NONE_DATA_TEXT entry.
		if(noneDataText != null && noneDataText.Length > 0)
		{
			text = noneDataText;
		} 
		else 
		{
			text = textDict["DEFAULT_NONE_DATA_TEXT"].ToString();
		}
		textParts.setTextAnchor (TextAnchor.MiddleCenter);
		// Size 30 in a 560 × 60 box at the text object's local position, z -1.
		textParts.setText(text, 30, new Rect(noneDataTextObj.transform.localPosition.x, noneDataTextObj.transform.localPosition.y, 560, 60), -1);
	}

	/// <summary>
	/// パーツの初期化
	/// </summary>
	public void ClearChildren()
	{
		// Destroy takes effect at the end of the frame, but the list is cleared at once, so no
		// destroyed row stays reachable through children.
		if (this.children.Count > 0)
		{
			foreach (GameObject dest in children)
			{
				GameObject.Destroy(dest);
			}
			this.children.Clear();
			this.resetScrollSize();
		}
	}
	
	/// <summary>
	/// Half the height, that is, the top edge in local coordinates.
	/// </summary>
	public virtual float getTop()
	{
		return this.height / 2;
	}

	// スクロールTopの現在値を取得
	public virtual float getScrollObjectTop()
	{
		// The scroll offset is the translate object's local y.
		var translate = TweenAnimationDetector.getTweenAnimationDetector(this.scrollObject).getTranslateObject();
		return translate.transform.localPosition.y;
	}
	
	// スクロールバー設置箇所取得
	public virtual float getScrollBarLocalX()
	{
		//  スクロールリストの右端　＋　スクロールバーのオフセット値
		return this.getScrollObjectWidth() / 2 + this.scrollBarOffsetX;
	}
	
	// スクロールバー設置箇所取得
	public virtual float getScrollBarLocalY()
	{
		// With height 400, content 1600, bar 100 and translate y 0, top is 200 and ratio is
		// 200/1200, so the offset is 300 × ratio = 50 and the result is 250 - scrollBarOffsetY.
		// The denominator is positive here, because setScrollBarPosition calls this only when the
		// content is taller than the view.
		var top = this.getTop() - this.getScrollObjectTop ();
		var ratio = top / (this.getScrollObjectHeight () - this.getHeight ());
		var offset = (this.getHeight() - this.getScrollBarHeight ()) * ratio;
		
		return this.getTop () + offset - this.scrollBarOffsetY;
	}
	
	/// <summary>
	/// スクロールバーの表示
	/// </summary>
	private void showScrollBar()
	{
		// スクロール可能な場合のみ表示
		if (this.isScrollBarVisible && this.childrenNum > 0)
		{
			// アニメーションを止める
			if (this.scrollBar != null)
			{
				// A pending fade is stopped so it cannot override these alphas: 0.85 for the bar
				// and 0.6 for its background.
				iTween.Stop(this.scrollBar.gameObject);
				setAlpha (scrollBar, 0.85f);
			}
			if (this.scrollBarBg != null)
			{
				iTween.Stop(this.scrollBarBg.gameObject);
				setAlpha (scrollBarBg, 0.6f);
			}
		}
	}
	
	/// <summary>
	/// スクロールバーの非表示
	/// </summary>
	public void hideScrollBar(float delay)
	{
		// Each existing object fades to alpha 0 over scrollBarFadeOutDuration after the given
		// delay.
		if (this.scrollBar != null)
		{
			iTween.FadeTo(scrollBar.gameObject, iTween.Hash(
				"alpha", 0,
				"time", scrollBarFadeOutDuration,
				"delay", delay));
		}
		if (this.scrollBarBg != null)
		{
			iTween.FadeTo(scrollBarBg.gameObject, iTween.Hash(
				"alpha", 0,
				"time", scrollBarFadeOutDuration,
				"delay", delay));
		}
	}
	
	/// <summary>
	/// 引数のゲームオブジェクトについているマテリアルの透明度を変える
	/// </summary>
	/// <param name="obj"></param>
	private void setAlpha(GameObject obj, float alpha)
	{
		// Colorの初期化
		var c = new Color();
		// MeshにColorのMaterialを入れる
		c = obj.renderer.material.color;
		// Colorのアルファに引数を入れる
		c.a = alpha;
		// Meshにちゃんと入れ込む
		obj.renderer.material.color = c;
	}

	#region リストのインデックスを利用して、子供のListパーツを更新する処理
	/// <summary>
	/// Move/refresh on update.
	/// </summary>
	public virtual void UpdatePartsInfo()
	{
		// Does nothing until setScroll has built childrenIndex and stored a callback.
		if (childrenIndex == null || partsCB == null)
			return;
		// 親子関係にしている子供のパーツ、子供の順番→親のパーツの順番でやっている！
		for (int i = 0; i < childrenIndex.Length; i++)
		{
			// The Count check skips slots with no row; childrenIndex {3, 4, -1} calls partsCB(3,
			// row 0) and partsCB(4, row 1) and skips row 2.
			if (childrenIndex[i] >= 0 && children.Count > i)
			{
				// 名前が固定で、決めるしかないパーツに渡して
				partsCB(childrenIndex[i], children[i].GetComponent<UIParts>());
			}
		}
	}
	#endregion
}

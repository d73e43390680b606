/*
 * Runs a swipeable banner carousel that also advances on its own after a set idle time.
 * CreateBanner loads one texture and one indicator dot per entry, and resetPostion keeps up to
 * three reused items under scrollObject showing the previous, current and next banner, parks the
 * strip at -width/2 and highlights the current dot. A touch goes through onDown, which records the
 * start and picks the item under the finger, then onDrag, which makes the strip follow the finger,
 * then onUp or onCancel, which either taps that item or lets DragEnd choose a slide or a
 * snap-back. Every slide tween ends by calling resetPostion, and is_anime blocks new touches until
 * then. Update moves to the next banner with MoveLeft once banner_change_time seconds pass without
 * a slide, unless the part is asleep.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ホーム画面のバナーパーツ
/// </summary>
public class UserHomeBannerParts : UIParts 
{

	/// <summary>
	/// Upper bound, in local units, on the gap between indicator dots; narrower parts use width
	/// divided by the banner count instead.
	/// </summary>
	private const int dot_sub_x = 30;

	public float width;
	public float height;

	/// <summary>
	/// バナー1つ分のプレハブ
	/// </summary>
	public GameObject itemPrefab;
	public GameObject dotPrefab;

	/// <summary>
	/// The reused banner items, at most three: item 0 shows the previous banner, item 1 the current
	/// one and item 2 the next; resetPostion creates them on first use.
	/// </summary>
	private readonly List<GameObject> children = new List<GameObject>();
	/// <summary>
	/// One indicator dot per banner, rebuilt by every CreateBanner call.
	/// </summary>
	private readonly List<GameObject> dot_children = new List<GameObject>();

	/// <summary>
	/// 下に表示されるバナー
	/// </summary>
	public GameObject scrollObject;

	private GameObject maskObject;

	protected ScrollRenderData renderData;

	/// <summary>
	/// One texture per banner entry, in list order, indexed by current_index and its wrapped
	/// neighbours.
	/// </summary>
	private Texture2D[] bannerTextures;

	/// <summary>
	/// The item under the finger at onDown; it gets onFinger, then either a tap on release or a
	/// cancel as soon as a drag starts.
	/// </summary>
	private UIParts selected;

	/// <summary>
	/// Screen-space x distance from the finger to the strip at touch-down, so onDrag moves the
	/// strip without it jumping to the finger.
	/// </summary>
	private float offsetX;
	/// <summary>
	/// World x of the strip at touch-down; DragEnd measures a slow drag's distance from it.
	/// </summary>
	private float begin_X;

	/// <summary>
	/// Minimum release speed, in screen units per second, for a drag to count as a fling and slide
	/// whatever its distance.
	/// </summary>
	public float filng_velocity = 40.0f;
	/// <summary>
	/// Horizontal finger speed from the latest onDrag; reset on every touch-down.
	/// </summary>
	private float velocity;

	private int current_index;
	/// <summary>
	/// Banner count; 0 means no items, no dots and sleep.
	/// </summary>
	private int max_index;

	/// <summary>
	/// スクロール中の操作を受け付けないへのフラグ
	/// </summary>
	private bool is_anime;
	/// <summary>
	/// Set only when onDown accepted the touch; onUp, onCancel and onDrag ignore input while it is
	/// false.
	/// </summary>
	private bool is_down;

	/// <summary>
	/// バナーの情報リスト
	/// </summary>
	private JSON.JsonParse banner_list;

	/// <summary>
	/// 指定時間たったらバナー移動させるまでの時間
	/// </summary>
	private float wait_time;

	/// <summary>
	/// 指定時間たったらバナー移動設定
	/// </summary>
	public float banner_change_time = 6f;

	/// <summary>
	/// スリープ（稼働停止）状態へのフラグ
	/// </summary>
	private bool is_sleep;


	/// <summary>
	/// 横幅を返す
	/// </summary>
	/// <returns></returns>
	public override float getWidth() {
		return width;
	}

	/// <summary>
	/// 高さを返す
	/// </summary>
	/// <returns></returns>
	public override float getHeight() {
		return height;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void awakeInit() {
		base.awakeInit ();
		if (scrollObject == null) {
			scrollObject = new GameObject("scrollObject");
			scrollObject.transform.position = this.transform.position;
			scrollObject.transform.parent = this.transform;
		}
		// scrollObject must exist first, since the render callback assigns its layer.
		initRender();
	}

	/// <summary>
	/// レンダー設定の初期化
	/// </summary>
	public void initRender() {
		if( maskObject == null ){
			
			maskObject = createMaskObject();
			maskObject.transform.position = this.transform.position;
			maskObject.transform.parent = this.transform;
		}
		
		RenderData parentData=null;
		// Finds the nearest ancestor with a RenderData to pass as the parent of the new scroll
		// render data; null if there is none.
		for( Transform tf=transform.parent;tf!=null;tf=tf.parent ){
			parentData = tf.gameObject.GetComponent<RenderData>();
			if( parentData != null ) break;
		}
		
		// The callback puts the mask on the mask layer and everything under scrollObject on the
		// scroll layer; items created later get the scroll layer in initRowGameObject.
		renderData = Singleton<RenderManager>.instance.createScrollRenderData(
			gameObject, 
			delegate(RenderData rd) {
			
			ScrollRenderData srd = rd as ScrollRenderData;
			maskObject.layer = srd.maskLayer;
			setLayer(scrollObject, srd.scrollLayer);
			
			return true;
		},
		parentData );
	}

	/// <summary>
	/// バナーリストを元にバナーを生成
	/// </summary>
	/// <param name="data_list">バナーリスト</param>
	public void CreateBanner(JSON.JsonParse data_list) {

		//一旦全部削除
		foreach (GameObject obj in children) {
			Object.Destroy (obj);
		}
		// Emptying children makes resetPostion build three fresh items for the new list.
		children.Clear ();
		foreach (GameObject dot in dot_children) {
			Object.Destroy (dot);
		}
		dot_children.Clear ();

		banner_list = data_list;
		int i = 0;

		max_index = data_list.Count;
		bannerTextures = new Texture2D[max_index];
		// An empty list leaves no items and no dots and puts the part to sleep, so Update never
		// tries to advance.
		if (max_index == 0) {
			current_index = 0;
			is_down = false;
			is_sleep = true;
			return;
		}

		//バナー本体の画像作成
		foreach (JSON.JsonParse banner_data in data_list) {
			// Each texture is loaded by the entry's id from the banner image folder.
			bannerTextures[i] = GlobalObject.Disk.LoadTexture("Images/Banner/MyClass/" + banner_data["id"].ToString()
			                                                  , ".png");
			++i;
		}

		//ドット絵（下の丸いやつ）のx座標生成
		int dot_margin_x = (int)width / max_index;
		// The gap is width / count, capped at dot_sub_x: width 300 with 4 banners gives 75, capped
		// to 30.
		dot_margin_x = (dot_sub_x < dot_margin_x) ? dot_sub_x : dot_margin_x;
		//ドット絵の位置を割り出し
		int start_x = -dot_margin_x * (max_index / 2);
		//偶数枚時の補正
		if (max_index % 2 == 0) {
			// Centres the row: 4 dots with gap 30 start at -60 + 15 = -45, giving -45, -15, 15 and
			// 45; 3 dots need no correction and sit at -30, 0 and 30.
			start_x += (dot_margin_x / 2);
		}
	
		for (int k = 0; k < max_index; ++k) {
			GameObject dot_obj = Object.Instantiate (dotPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			dot_children.Add (dot_obj);
			LWFParts parts = dot_obj.GetComponent<LWFParts>();

			int x = start_x + (dot_margin_x * k);
			dot_obj.transform.parent = base.gameObject.transform;
			dot_obj.layer = base.gameObject.layer;
			// Dots are children of this part, not of scrollObject, so they stay put while the
			// strip slides; they sit 80 units below the centre.
			dot_obj.transform.localPosition = new Vector3(x, -80, 0f);
		}
		// Starts at the first banner and lets resetPostion build the items and the dot highlight
		// before waking.
		current_index = 0;
		is_down = false;
		resetPostion ();
		is_sleep = false;
	}

	/// <summary>
	/// index計算
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	private int CalcIndex(int index){
		// Wraps by one step only: -1 becomes the last index and max_index becomes 0; with 3
		// banners, 5 also gives 0 and -2 gives 2, so callers step by one.
		if (index < 0) {
			index = max_index - 1;
		}else if (index >= max_index) {
			index = 0;
		}
		return index;
	}

	/// <summary>
	/// バナー本体の生成
	/// </summary>
	/// <returns></returns>
	public GameObject createItem() {
		GameObject item = Object.Instantiate(itemPrefab,
		                                     Vector3.zero,Quaternion.identity) as GameObject;
		
		initRowGameObject(item);
		
		return item;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="o"></param>
	protected void initRowGameObject(GameObject o) {
		
		// Before initRender has run, the item keeps its own layer.
		if( renderData != null ){
			setLayer(o, renderData.scrollLayer);
		}
		
		UIParts p = o.GetComponent<UIParts>();
		if( p!=null ){
			// Initialises the item, then removes its listeners and stops it from setting its own;
			// this part's onDown and onUp forward finger and tap calls to it instead.
			p.startInit();
			p.gizmoColor = Color.red;
			p.removeListener();
			p.isNotAutoSetListener = true;
		}
	}
	
	/// <summary>
	/// 親オブジェクト設定をしちゃう
	/// </summary>
	/// <param name="o">オブジェクト</param>
	/// <param name="pos">位置</param>
	private void setChildHierarchy(GameObject o, Vector3 pos) {
		// Items live under scrollObject, whose translate object is the one the tweens move.
		o.transform.parent = this.scrollObject.transform;
		o.transform.localPosition = pos;
	}

	/// <summary>
	/// バナーマスクオブジェクト作成
	/// </summary>
	/// <returns></returns>
	public GameObject createMaskObject() {
		// コンテンツのルートが変更になってから幅が変になるのでゲーム表示の幅で作成する
		Vector2 size = Seisyunhime.getScreenWorldSize();
		// Mask width comes from the screen's world size and its height from half this part's
		// height.
		return createMaskObjectCore(size.x , this.height / 2);
	}

	/// <summary>
	/// 実態
	/// </summary>
	/// <param name="baseW"></param>
	/// <param name="baseH"></param>
	/// <returns></returns>
	protected GameObject createMaskObjectCore(float baseW, float baseH) {
		
		// Corners of a box of this part's width and height, centred on the origin, all at z -1.
		float x = - (width / 2);
		float y = - (height / 2);
		
		Vector3 v1 = new Vector3(x, y + height, -1f);
		Vector3 v2 = new Vector3(x + width, y + height, -1f);
		Vector3 v3 = new Vector3(x, y, -1f);
		Vector3 v4 = new Vector3(x + width, y, -1f);
		
		// Builds a quad from two corner sets, one from baseW/baseH and one from the box above, and
		// draws it with the custom mask shader.
		Mesh mesh = CreateMesh.createBoxMesh(
			null,
			new Vector3[] {
				new Vector3(baseW, baseH, -1f),
				new Vector3(baseW, -baseH, -1f),
				new Vector3(-baseW, baseH, -1f),
				new Vector3(-baseW, -baseH, -1f)
			},
			new Vector3[] {
				v2, v4, v1, v3
			},
			null
		);
		
		GameObject go = new GameObject("maskObject");
		
		MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
		meshRenderer.material = new Material(Shader.Find("Custom/MaskShader"));
		
		MeshFilter filter = go.AddComponent<MeshFilter>();
		filter.mesh = mesh;
		
		mesh.name = "maskMesh";
		
		return go;
	}

	/// <summary>
	/// タッチされている場合の処理
	/// </summary>
	/// <param name="pos"></param>
	public override void onDown(Vector2 pos) {

		// Velocity and begin_X are reset even when the touch is turned away just below.
		velocity = 0.0f;
		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		begin_X = obj.transform.position.x;

		//autoScroll中は操作不能にする
		if (is_anime) return;

		// Reached only when no slide is animating; the early return leaves is_down false, so the
		// rest of that touch is ignored.
		base.onDown(pos);
		// Hit-tests the items in order; the first one containing the finger becomes selected.
		foreach( GameObject o in children ){	

			UIParts p = o.GetComponent<UIParts>();
			if( p!=null && p.contains(pos) ){
				selected = p;
				selected.onFinger(pos);
				break;
			}
		}

		// Stops any running tween so the strip stays under the finger.
		iTween.Stop(obj);

		Vector3 screenPos = Camera.main.WorldToScreenPoint (obj.transform.position);
		offsetX = screenPos.x - pos.x;

		is_down = true;

		wait_time = 0f;
	}
	
	/// <summary>
	/// タッチ終了
	/// </summary>
	/// <param name="pos"></param>
	public override void onUp(Vector2 pos) {
		// Ignores the release of a touch that onDown turned away.
		if (!is_down)
			return;

		wait_time = 0.0f;
		if (selected != null) {
			// A touch that never became a drag ends as a tap on the selected item; otherwise the
			// strip settles through DragEnd.
			selected.onFingerCancel(pos);
			selected.onSingleTap(pos);
			selected = null;
		} else {
			DragEnd ();
		}
		
		base.onUp (pos);

		is_down = false;
	}
	
	/// <summary>
	/// タッチキャンセル
	/// </summary>
	/// <param name="pos"></param>
	public override bool onCancel(Vector2 pos) {

		// Works like onUp, but a selected item only gets its finger cancelled and no tap.
		if (!is_down)
			return false;
		
		wait_time = 0.0f;
		if (selected != null) {
			selected.onFingerCancel(pos);
			selected = null;
		} else {
			DragEnd();
		}

		is_down = false;

		return base.onCancel(pos);
	}

	/// <summary>
	/// 左にスライドした場合のスクロールの位置を返す
	/// </summary>
	/// <returns>左にスライドした場合の位置</returns>
	public float toLeft() {
		// Rest position -width/2 minus one width, which centres item 2 (the next banner); width
		// 600 gives -900.
		return - (width / 2 ) - width;
	}

	/// <summary>
	/// 右にスライドした場合のスクロールの位置を返す
	/// </summary>
	/// <returns>右にスライドした場合の位置</returns>
	public float toRight() {
		// Rest position plus one width, which centres item 0 (the previous banner); width 600
		// gives 300.
		return - (width / 2 ) + width;
	}
	
	/// <summary>
	/// ドラッグ
	/// </summary>
	/// <param name="p1">1つ前の位置</param>
	/// <param name="p2">現在の位置</param>
	/// <param name="dt"></param>
	public override bool onDrag(Vector2 p1, Vector2 p2, float dt) {

		if (!is_down)
			return false;
		wait_time = 0.0f;
		//操作中だったら選択状態解除
		if (selected != null) {
			// Any drag cancels the pending tap, so a finger that moved never taps.
			selected.onFingerCancel(p2);
			selected = null;
		}
	
		base.onDrag(p1, p2, dt);

		// Speed in screen units per second for DragEnd's fling test; a zero dt gives 0.
		velocity = (dt != 0.0f) ? (p2.x - p1.x) / dt : 0.0f;

		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();

		Vector3 spos = Camera.main.WorldToScreenPoint(obj.transform.position);
		// Finger x plus offsetX is turned into a world point at the strip's screen depth, then
		// into the parent's local space.
		Vector3 wpos = Camera.main.ScreenToWorldPoint(new Vector3(p2.x + offsetX, spos.y, spos.z));
		Vector3 lpos = obj.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(wpos);
		float x = lpos.x;

		// Clamped so the strip never moves past one full banner either way.
		if (x > toRight()) {
			x = toRight();
		}else if (x < toLeft()) {
			x = toLeft();
		}

		iTween.MoveUpdate (
			obj ,
			iTween.Hash ("x", x , "time", 0.2f , "islocal" , true)
		);

		return true;
	}

	/// <summary>
	/// ドラッグ終了後の挙動
	/// </summary>
	private void DragEnd() {

		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();

		//強制的に止める
		iTween.Stop (obj);
		// Fling test comes first: a release faster than filng_velocity slides one banner in the
		// finger's direction; a positive speed means rightward, which shows the previous banner.
		if (Mathf.Abs (velocity) > filng_velocity) {
			if (velocity > 0) {
				//右にスライドさせる
				current_index = CalcIndex(current_index - 1);

				is_anime = true;

				// Each slide and snap-back ends with iTween calling resetPostion by name on this
				// object, which clears is_anime; if that method were renamed, is_anime would stay
				// true and onDown would turn away every touch.
				iTween.MoveTo (
						obj ,
						iTween.Hash ("x",toRight() , "time", 0.2f , "islocal" , true , 
							"oncomplete" , "resetPostion" , "oncompletetarget" , this.gameObject)
				);

			} else if( velocity < 0){
				//左にスライドさせる
				current_index = CalcIndex(current_index + 1);

				is_anime = true;

				iTween.MoveTo (
						obj ,
						iTween.Hash ("x", toLeft(), "time", 0.2f , "islocal" , true ,
							"oncomplete" , "resetPostion" , "oncompletetarget" , this.gameObject)
				);
			}
		} else {

			// On a slow release the distance moved since touch-down decides: with width 600 the
			// strip must move more than 200 to change banner, otherwise it snaps back.
			float now_x = obj.transform.position.x;
			float target_distance = now_x - begin_X;
			if( Mathf.Abs(target_distance) > width / 3.0f ){
				//タッチした位置から指定の距離、移動している場合
				if( target_distance > 0 ){
					current_index = CalcIndex(current_index - 1);

					is_anime = true;
					
					iTween.MoveTo (
						obj ,
						iTween.Hash ("x",toRight() , "time", 0.2f , "islocal" , true , 
						             "oncomplete" , "resetPostion" , "oncompletetarget" , this.gameObject)
						);


				}else if( target_distance < 0 ){
					current_index = CalcIndex(current_index + 1);

					is_anime = true;
					
					iTween.MoveTo (
						obj ,
						iTween.Hash ("x", toLeft(), "time", 0.2f , "islocal" , true ,
						             "oncomplete" , "resetPostion" , "oncompletetarget" , this.gameObject)
						);
				}
			}else {
				// Snaps back to the rest position without changing current_index.
				is_anime = true;

				iTween.MoveTo (
						obj ,
						iTween.Hash ("x", -width / 2, "time", 0.2f , "islocal" , true ,
							"oncomplete" , "resetPostion" , "oncompletetarget" , this.gameObject)
				);
			}
		}
	}

	/// <summary>
	/// スクロールの位置リセット
	/// </summary>
	public void resetPostion() {
		// Runs at the end of every slide: it parks the strip at rest and retextures the items so
		// the centre item always shows current_index.
		wait_time = 0;
		is_anime = false;
		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// The strip rests at -width/2, the same rest position used by slides and snap-back.
		obj.transform.localPosition = new Vector3 (-width / 2 , 0f, 0f);
		// With no banners only the strip position is reset.
		if (max_index == 0) {
			return;
		}

		// Items are created once and reused after that.
		for (int i = 0; i < 3; ++i) {

			//バナー本体の作成
			if( children.Count <= i){
				GameObject child = createItem();
				child.name = this.gameObject.name + i;
				children.Add(child);
			}

			//左右オブジェクトは、幅の広さ分ずらして位置調整
			Vector3 posType = new Vector3(((i * width) - (width / 2))
			                              , 0f, 1f);

			// Items sit at -width/2, width/2 and 3*width/2 inside the strip; with the strip at
			// -width/2 they appear at -width, 0 and width, so item 1 is centred.
			setChildHierarchy(children[i], posType);

			//バナーの画像を変更
			//左のオブジェクトは、前の画像にしたいので、-1に
			LWFParts parts = children[i].GetComponent<LWFParts>();
			// Item i shows banner current_index + i - 1, wrapped: with 3 banners and current 0 the
			// items show 2, 0 and 1; with one banner all three show banner 0.
			parts.SetTexture("0_subBanner", bannerTextures[CalcIndex(current_index + (i - 1))], null);		 		
		}

		//ドット絵の設定
		for (int i = 0; i < dot_children.Count; ++i) {
			LWFParts parts = dot_children[i].GetComponent<LWFParts>();

			LWF.Movie movie = parts.lwfSearchMovieInstance("pointMC");
			if( movie != null ){
				//選択しているドットの画像を白丸に変更
				if( i == current_index){
					movie.GotoAndStop(2);
				}else{
					movie.GotoAndStop(1);
				}
			}
		}
	}

	/// <summary>
	/// 現在表示されているバナー情報を返す
	/// </summary>
	/// <returns></returns>
	public JSON.JsonParse getCurrentBannerData() {

		// Returns null when no list is set or current_index is out of range.
		if (banner_list == null 
		    	|| current_index < 0 
		    	|| banner_list.Count <= current_index )
			return null;
		
		return banner_list[current_index];
	}

	/// <summary>
	/// Counts idle time while no slide is animating and moves to the next banner once it exceeds
	/// banner_change_time; MoveLeft resets the timer.
	/// </summary>
	private void Update() {

		//スリープ中だったら何もしないで即抜ける
		if (is_sleep)
			return;

		if (!is_anime) {
			wait_time += Time.deltaTime;
			if (wait_time > banner_change_time) {
				MoveLeft();
			}
		}
	}

	/// <summary>
	/// スリープ状態を設定
	/// </summary>
	/// <param name="sleep"></param>
	public void SetSleep(bool sleep) {
		// Sleeping also deactivates the object; waking reactivates it and restarts the wait from
		// zero.
		wait_time = 0f;
		is_sleep = sleep;
		//隠す時は、非アクティブにする
		this.gameObject.SetActive (!sleep);
	}

	/// <summary>
	/// バナーが左に移動する
	/// </summary>
	public void MoveLeft() {

		// The index moves forward before the tween, and resetPostion retextures the items once the
		// strip reaches toLeft.
		wait_time = 0f;
		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();

		is_anime = true;
		current_index = CalcIndex(current_index + 1);
		
		iTween.MoveTo (
			obj ,
			iTween.Hash ("x", toLeft(), "time", 0.2f , "islocal" , true ,
			             "oncomplete" , "resetPostion" , "oncompletetarget" , this.gameObject)
			);
	}

	/// <summary>
	/// バナーが右に移動する
	/// </summary>
	public void MoveRight() {
		wait_time = 0f;
		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		
		is_anime = true;
		// The index moves back before the tween, and resetPostion retextures the items once the
		// strip reaches toRight.
		current_index = CalcIndex(current_index - 1);
		
		iTween.MoveTo (
			obj ,
			iTween.Hash ("x",toRight() , "time", 0.2f , "islocal" , true , 
			             "oncomplete" , "resetPostion" , "oncompletetarget" , this.gameObject)
			);
	}

	public void UnloadTexture() {
		// Releases each loaded texture through the disk loader and drops the array; CreateBanner
		// allocates a new one.
		for (int i = 0; i < bannerTextures.Length; ++i) {
			GlobalObject.Disk.UnloadTexture(bannerTextures[i]);
		}
		bannerTextures = null;
	}
}

/*
 * Shows a horizontally slidable object through a rectangular mask and snaps it to one of three
 * stops when the touch ends. On awake it builds a mask mesh child and registers scroll render data
 * whose callback puts the mask and the masked object on their layers. On touch down, any running
 * tween is stopped and the offset between the object and the finger is recorded. On drag, the
 * object follows the finger horizontally within ±320 in its parent's space. On release, it glides
 * to -370, 0 or 370. Every touch handler moves the same translate object taken from maskedObject's
 * TweenAnimationDetector.
 */
using UnityEngine;

public class QuestMaskObject : UIParts
{

	//マスクを被せるゲームオブジェクト
	GameObject maskObject;
	/// <summary>
	/// The object that is actually moved is the translate object its TweenAnimationDetector
	/// returns, and the render callback assigns it the scroll layer.
	/// </summary>
	public GameObject maskedObject;
	/// <summary>
	/// Width and height set the size of the hole in the mask mesh and are what getWidth and
	/// getHeight report.
	/// </summary>
	public float width;
	public float height;
	
	protected ScrollRenderData renderData;
	
	
	
	
	/// <summary>
	/// Set by onDrag: false when the finger moved left (p1.x &gt; p2.x), true otherwise, including
	/// no horizontal movement.
	/// </summary>
	bool m_reverse = false;
	
	Vector2 startPos;//自分の始まり場所
	/// <summary>
	/// Object screen x minus touch x at onDown, added to each drag point so the object keeps its
	/// grip offset; object at 500 touched at 450 gives 50, so dragging to 300 targets 350.
	/// </summary>
	float OffsetX;//onDownの所に比べて、onDragの位置調整
	
	/// <summary>
	/// Places the slide object directly in local space with no tween, so it does not interact with
	/// a running iTween move.
	/// </summary>
	public void InitPosition(Vector3 pos )
	{
		//初回位置設定
		GameObject slideObj  = TweenAnimationDetector.getTweenAnimationDetector(maskedObject).getTranslateObject();
		slideObj.transform.localPosition = pos;
	}
	
	public override float getWidth()
	{
		return this.width;
	}
	
	public override float getHeight()
	{
		return this.height;
	}
	
	public override void awakeInit ()
	{
		base.awakeInit ();
		initRender();
	}
	
	public override void startInit ()
	{
		base.startInit ();
	}
	
	/// <summary>
	/// Reports one less than what UIParts would return, ranking this part just below its base
	/// priority.
	/// </summary>
	public override int getPriority ()
	{
		
		
		
		return base.getPriority () - 1;
	}
	
	/// <summary>
	/// Builds a box mesh from an outer rectangle at ±baseW, ±baseH and an inner rectangle centred
	/// on the origin, all at z = -1; with width 640 and height 400 the inner corners run from
	/// (-320,-200) to (320,200).
	/// </summary>
	protected GameObject createMaskObject(float baseW,float baseH){
		
		float halfWidth = this.width / 2;
		float halfHeight = this.height / 2;
		
		Vector3 ul = new Vector3( -halfWidth, -halfHeight + height, -1 );
		Vector3 ur = new Vector3(-halfWidth + width, -halfHeight + height, -1);
		
		Vector3 dl = new Vector3(-halfWidth, -halfHeight, -1);
		Vector3 dr = new Vector3(-halfWidth + width, -halfHeight, -1);
		
		//平面
		Mesh plane = CreateMesh.createBoxMesh(null, 
		                                      new Vector3[] {
			new Vector3(baseW, baseH, -1), new Vector3(baseW, -baseH, -1), new Vector3(-baseW, baseH, -1),
			new Vector3(-baseW, -baseH, -1)
		}, new Vector3[]{
			ur,dr,ul,dl
		}
		
		, null);
		
		
		//四角オブジェクト作成
		GameObject ret = new GameObject("maskObject");
		
		//レンダラー
		ret.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Custom/MaskShader"));
			
		
		//メッシュ
		MeshFilter mf = ret.AddComponent<MeshFilter>();
		mf.mesh = plane;
		plane.name = "maskMesh";
		
		return ret;
	}
	
	/// <summary>
	/// Creates the mask only once, since the null check skips it on later calls, then registers
	/// render data; called from awakeInit.
	/// </summary>
	public void initRender()
	{
		
		//maskobject作成
		if(maskObject == null){
			Vector2 s = Seisyunhime.getScreenWorldSize();
			// The outer edge of the mask uses twice the screen world width horizontally and this
			// part's height vertically.
			maskObject = createMaskObject(s.x * 2, height);
			//Scrollの位置のところにひとまず
			maskObject.transform.position = this.transform.position;
			
			maskObject.transform.parent = this.transform;
		}
		
		
		
		
		
		
		//RenderDataの作成
		RenderData pdata = null;//親
		
		// Starts at the parent, not this object, and stops at the nearest ancestor holding
		// RenderData; pdata stays null when none is found.
		for( Transform t = this.transform.parent ; t != null ; t = t.parent )
		{
			pdata = t.gameObject.GetComponent<RenderData>();
			if( pdata != null )break;
		}
		
		renderData = Singleton<RenderManager>.instance.createScrollRenderData(
			this.gameObject, // objects that wait rendering completion
			delegate(RenderData rd) {
				
				// Relies on RenderManager passing back scroll render data; the layer assignment
				// then makes the mask and the masked object render on the layers it chose.
				ScrollRenderData srd = (rd as ScrollRenderData);
				this.maskObject.layer = srd.maskLayer;
				setLayer(maskedObject,srd.scrollLayer);
				return true;
			}, pdata);
		
		
		
		
		
	}
	
	
	public override bool onDrag(Vector2 p1, Vector2 p2, float dt)
	{
		base.onDrag (p1, p2, dt);
		
		
		if(p1.x > p2.x){
			m_reverse = false;
			//右スワイプ
		}
		else{
			//左スワイプ
			m_reverse = true;
		}
		
		
		
		
		
		//ドラッグした時点の最初の位置を基点とする
		
		
		GameObject slideObj  = TweenAnimationDetector.getTweenAnimationDetector(maskedObject).getTranslateObject();
		
		// The screen-space z is the camera distance, reused below so ScreenToWorldPoint returns a
		// point at the object's own depth and height.
		Vector3 pos = Camera.main.WorldToScreenPoint (slideObj.transform.position);
		float x = p2.x + OffsetX;
		float y = pos.y;
		float z = pos.z;
		Vector3 vt = Camera.main.ScreenToWorldPoint (new Vector3(x,y ,z));
		
		//親から見たローカル位置で移動範囲を制限する
		Vector3 localP = slideObj.transform.parent.worldToLocalMatrix.MultiplyPoint3x4( vt );
		// A target beyond ±320 in parent-local x is not clamped to the edge: the x is reset to the
		// current position, so the object stops where it is.
		if(localP.x < -320 ){
			vt.x = (slideObj.transform.position).x;
		}
		if(localP.x > 320 ){
			vt.x = (slideObj.transform.position).x;
		}
		
		// MoveUpdate eases toward the target over 0.2 s each drag call, so the object trails the
		// finger smoothly.
		iTween.MoveUpdate(slideObj,iTween.Hash("position",vt , "time" , 0.2f ));
		
		return true;
	}
	
	
	public override void onDown(Vector2 pos)
	{
		base.onDown (pos);
		
		
		GameObject slideObj  = TweenAnimationDetector.getTweenAnimationDetector(maskedObject).getTranslateObject();
		
		// Stops a snap tween still running from the last release so it does not fight the new
		// drag.
		iTween.Stop(slideObj);

		Vector3 v3 = Camera.main.WorldToScreenPoint (slideObj.transform.position);
		startPos.x = v3.x;
		startPos.y = v3.y;
		OffsetX = (v3.x) - (pos.x);
	}
	
	public override void onUp(Vector2 pos)
	{
		
		
		
		scrollEndCallback();
		
	
		
	}
	
	/// <summary>
	/// Picks the stop from the released local x: below -185 gives -370, above 185 gives 370,
	/// anything else gives 0; for example, 200 gives 370 and 100 gives 0.
	/// </summary>
	public void scrollEndCallback(){
		
		//Touchを離したときの位置に応じて移動後の位置を変更する。
		
		GameObject slideObj  = TweenAnimationDetector.getTweenAnimationDetector(maskedObject).getTranslateObject();
		
		Vector3 localP = slideObj.transform.parent.worldToLocalMatrix.MultiplyPoint3x4( slideObj.transform.position );
		
		float des = 0;
		if(localP.x < -185){
			des = 0 - 370f;
		}
		if (localP.x > 185 ){
			des = 370f;
			
		}
		iTween.Stop(slideObj);
			// Moves only local x, over 0.5 s, after stopping any drag tween.
			iTween.MoveTo(slideObj ,iTween.Hash("x" , des , "time" , 0.5f , "islocal" , true));
		
	}
	
	public LWFParts getLWFParts(){
		return maskedObject.GetComponent<LWFParts>();
	}
	
}

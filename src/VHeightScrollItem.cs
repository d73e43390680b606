/*
 * Fixed-width UI item whose height is read from _height, drawn with a base texture that is either
 * assigned or loaded from _baseTexturePath. The texture lives only while the object is enabled:
 * OnEnable loads it and sets it on the MeshRenderer when it is missing, and OnDisable clears it
 * from the renderer and unloads it. createFreeSizeMesh builds a nine-slice mesh, a 4x4 grid of
 * vertices whose outer cells keep the texture's border sizes while the centre stretches to the
 * requested height.
 */
using UnityEngine;

public class VHeightScrollItem : UIParts
{
	// コンストラクト関連

	// 後はコレとメソッド持ってくれば大丈夫
	public	float	_width;
	/// <summary>
	/// The four border sizes are used both as mesh distances and as texture pixel counts for the UV
	/// splits.
	/// </summary>
	public	float	_top;
	public	float	_bottom;
	public	float	_left;
	public	float	_right;
	public  float   _marginHeight;

	public	string	_baseTexturePath;
	public Texture2D	_baseTex;
	/// <summary>
	/// Texture size cached when the texture is loaded.
	/// </summary>
	private float 		_baseTexture_width;
	private float 		_baseTexture_height;

	// 縦
	protected float _height;

	// 基本
	private const int _point_num	= 16;
	/// <summary>
	/// 16 vertices make a 4x4 grid, and 18 triangles cover its 9 cells with two each.
	/// </summary>
	private const int _triangle_num = 18;

	// 基本初期化
	public override void awakeInit()
	{
		base.awakeInit();

		// A texture is loaded only when none is assigned and a path is given; by the next line
		// _baseTex must be non-null.
		if (_baseTex == null && !string.IsNullOrEmpty(_baseTexturePath))
		{
			_baseTex = GlobalObject.Disk.LoadTexture(_baseTexturePath, ".png", false);
		}

		_baseTexture_width = _baseTex.width;
		_baseTexture_height = _baseTex.height;
	}

	// widthは固定
	public override float getWidth()
	{
		return _width;
	}

	// 高さを返却
	public override float getHeight()
	{
		return _height;
	}

	// 基本コンポーネント描画
	public void initRender()
	{
		// Asks RenderManager for upper render data; the callback moves this object onto the layer
		// that data carries.
		RenderManager.instance.createUpperRenderData(gameObject,
		(RenderData rd)=>
		{
			UpperRenderData uprd = rd as UpperRenderData;
			UIParts.setLayer( gameObject, uprd.layer );
			return true;
		},
		null
		);

	}

	/// <summary>
	/// Does nothing here; as a virtual method it lets a derived item take JSON data.
	/// </summary>
	public virtual void SetItem(JSON.JsonParse jsonData)
	{

	}

	void OnEnable()
	{
		base.OnEnable();

		// Reloads the texture released by OnDisable; the cached size is only updated when a
		// MeshRenderer exists.
		if (_baseTex == null && !string.IsNullOrEmpty(_baseTexturePath))
		{
			_baseTex = GlobalObject.Disk.LoadTexture(_baseTexturePath, ".png", false);
			
			MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
			if (renderer != null)
			{
				renderer.material.mainTexture = _baseTex;
				_baseTexture_width = _baseTex.width;
				_baseTexture_height = _baseTex.height;
			}

		}
	}

	void OnDisable()
	{
		base.OnDisable();

		// Clearing the renderer's texture before unloading leaves no reference on the material,
		// and setting _baseTex to null lets the next OnEnable load it again.
		if (_baseTex != null)
		{
			MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
			if (renderer != null)
			{
				renderer.material.mainTexture = null;
			}

			GlobalObject.Disk.UnloadTexture(_baseTex);
			_baseTex = null;
		}
	}


    // テスト用メッシュ生成カスタム
	protected static void createFreeSizeMesh(GameObject go, float base_width, float base_height, float base_left, float base_right, float base_top, float base_bottom, float tex_width, float tex_height, Texture2D tex)
    {
		// Returns without building a mesh only when there is no texture and both sizes are
		// non-positive.
		if( tex == null && tex_width <= 0 && tex_height <= 0 )
		{
			return;
		}

		// A texture's real size replaces the passed sizes.
		if (tex != null)
		{
			tex_width = tex.width;
			tex_height = tex.height;
		}

        Mesh mesh = new Mesh();

        // Example: a texture 64 wide with left and right borders of 16 gives sml 0.25 and smr
        // 0.75; smt is measured from the top edge and smb from the bottom.
        float	sml		= ( base_left)   / tex_width;
		float	smr		= 1.0f - ( base_right  / tex_width );
		float	smt		= 1.0f - ( base_top    / tex_height );
		float	smb		= ( base_bottom) / tex_height;

        Vector2[] uvs   = new Vector2[_point_num ]
        {
            // Top
		    new Vector2(0f, 1),
		    new Vector2(sml, 1),
		    new Vector2(smr, 1),
		    new Vector2(1f, 1),

		    // Next
		    new Vector2(0f, smt),
		    new Vector2(sml, smt),
		    new Vector2(smr, smt),
		    new Vector2(1f, smt),

		    new Vector2(0f, smb),
		    new Vector2(sml, smb),
		    new Vector2(smr, smb),
		    new Vector2(1f, smb),

		    // Bottom
		    new Vector2(0f, 0f),
		    new Vector2(sml, 0f),
		    new Vector2(smr, 0f),
		    new Vector2(1f, 0f),
	    };

        float wh    = base_width/2;
        // The mesh hangs down from y = 0: with base_height 100 and borders of 10, the rows sit at
        // 0, -10, -110 and -120.
        float hh    = (base_height+base_top+base_bottom);
	    Vector3[] vertices  = new Vector3[_point_num ]
	    {
		    new Vector3(-wh, 0, 0),
		    new Vector3(-wh + base_left, 0, 0),
		    new Vector3(wh - base_right, 0, 0),
		    new Vector3( wh, 0, 0),

		    new Vector3(-wh, -base_top, 0),
		    new Vector3(-wh + base_left, -base_top, 0),
		    new Vector3(wh - base_right, -base_top, 0),
		    new Vector3( wh, -base_top, 0),

		    new Vector3(-wh, -hh + base_bottom, 0),
		    new Vector3(-wh + base_left, -hh + base_bottom, 0),
		    new Vector3(wh - base_right, -hh + base_bottom, 0),
		    new Vector3( wh, -hh + base_bottom, 0),

		    new Vector3(-wh, -hh, 0),
		    new Vector3(-wh + base_left, -hh, 0),
		    new Vector3(wh - base_right, -hh, 0),
		    new Vector3( wh, -hh, 0),
	    };

	    // Vertices are numbered row by row, four per row, and each cell is split into two
	    // triangles.
	    int[] triangles =
	    {
            // Top
		    0,1,4,
		    4,1,5,
		    1,2,5, // 中央 Top
		    5,2,6,
            2,3,6, // 右　Top
		    6,3,7,

		    // Center
		    4,5,8,
		    8,5,9,
		    5,6,9, // 中央 Center
		    9,6,10,
            6,7,10, // 右　Center
		    10,7,11,

		    // Bottom
		    8,9,12,
		    12,9,13,
		    9,10,13, // 中央 Bottom
		    13,10,14,
            10,11,14, // 右　Bottom
		    14,11,15,
	    };

        mesh.vertices   = vertices;
        mesh.uv         = uvs;
        mesh.triangles  = triangles;

	    mesh.RecalculateNormals();
	    mesh.RecalculateBounds();

	    mesh.Optimize();

		MeshRenderer spriteRenderer		= go.GetComponent<MeshRenderer>();
		if( null == spriteRenderer )
		{
			spriteRenderer				= go.AddComponent<MeshRenderer>();
			// Only a newly added renderer gets the LWF/Normal material; an existing renderer keeps
			// its material and just gets the texture.
			spriteRenderer.material		= new Material(Shader.Find("LWF/Normal"));
		}
	    spriteRenderer.material.mainTexture = tex;

		MeshFilter filter = go.GetComponent<MeshFilter>();
		if( null == filter )
		{
			filter = go.AddComponent<MeshFilter>();
	    }
	    filter.sharedMesh   = mesh;

	    mesh.name           = "test";
	}
}

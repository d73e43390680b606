/*
 * Keeps game-wide state in static fields that outlive scene changes. This covers the shared
 * DiskClass, the font and its two materials, the loaded config and payment data, and a loading
 * icon. Init loads the data, turns on DLC lookup, builds the loading mesh and font materials, runs
 * the scene setup calls, and sets isInit last. The loading icon is a 40×40 quad whose UVs step
 * through 40-pixel cells of a 128-pixel sheet, and UpdateUV advances it.
 */
using UnityEngine;

/// <summary>
/// ゲームに固有の値と動的な値を一時的に格納しておくクラスです
/// 一部の例外を除いて、インスタンスを作らずとも各スクリプトから参照できます
/// 多くのリソースの依存性が存在し、もしかしたら複雑になり過ぎるかも知れないので
/// 必要であれば分割を行ってください！
/// </summary>
static class GlobalObject
{

	/// <summary>
	/// ロード画像のテクスチャ幅
	/// </summary>
	public const float LoadingTextureBaseSize = 128f;
	
	/// <summary>
	/// ロード画像の分割幅
	/// </summary>
	public const float LoadingTextureSplitSize = 40f;
	
	/// <summary>
	/// ロード画像の分割カウント
	/// </summary>
	public const int LoadingTextureSplitCount = 8;
	
	/// <summary>
	/// ロード画像の分割列数
	/// </summary>
	public const int LoadingTextureSplitRow = 3;
	
	/// <summary>
	/// ロード画像の分割行数
	/// </summary>
	public const int LoadingTextureSplitCol = 3;
	
	[HideInInspector]
	public static bool isInit = false;

	public static DiskClass Disk = new DiskClass();
	public static Font font = null;
	public static Material fontMaterial = null;
	public static Material lwfFontMaterial = null;
	public static ConfigClass Config = null;
	public static PaymentDataClass paymentData = null;
	public static float FontBaseSize = 22.0f;
	public static float current_time = 0;
	public static int LoadingNowCount = 0;
	public static float uvchange_time = 0.33f;
	public static Material LoadingTexture = null;
	public static Mesh LoadingMesh = null;
	public static Vector2[] LoadingTextureUV = new Vector2[4];
	//scriptはシーンが変更されたときに消えるから。
	public static bool opendNewsInfo = false;
	
	/// <summary>
	/// Loads the font once and makes two copies of its material with different shaders. Both copies
	/// are created together, so a null check on either one triggers the whole setup.
	/// </summary>
	public static void FontInit ()
	{
		if (GlobalObject.font == null) {
			GlobalObject.font = Resources.Load ("SeuratPro-DB") as Font;
			GlobalObject.fontMaterial = new Material (font.material);
			GlobalObject.fontMaterial.shader = Shader.Find ("Custom/FontEx");
			GlobalObject.lwfFontMaterial = new Material (font.material);
			GlobalObject.lwfFontMaterial.shader = Shader.Find ("Custom/LWFFontEx");
		}
	}
	
	public static Font GetFont ()
	{
		if (GlobalObject.font == null) {
			GlobalObject.FontInit ();
		}
		return GlobalObject.font;
	}
	
	public static Material GetFontMaterial ()
	{
		if (GlobalObject.lwfFontMaterial == null) {
			GlobalObject.FontInit ();
		}
		return GlobalObject.fontMaterial;
	}

	public static Material GetLWFFontMaterial ()
	{
		if (GlobalObject.lwfFontMaterial == null) {
			GlobalObject.FontInit ();
		}
		return GlobalObject.lwfFontMaterial;
	}

	public static void  InitLoading ()
	{
		// Each call creates a new material and mesh, starting from the current LoadingNowCount.
		GlobalObject.LoadingTexture = new Material (Shader.Find ("LWF/Normal"));
		GlobalObject.LoadingTexture.mainTexture = Resources.Load ("Images/imgLoading_tex") as Texture2D;
		
		GlobalObject.current_time = 0;
		// LoadingNowCount picks the cell, with three cells per row: i is the column and k the row
		// counted from the top. For frame 4, i = 1 and k = 1, giving U from 0.3125 to 0.625 and V
		// from 0.375 to 0.6875. V runs upward, so the top edge is (128 - 40) / 128 = 0.6875.
		int i = GlobalObject.LoadingNowCount % GlobalObject.LoadingTextureSplitRow;
		int k = GlobalObject.LoadingNowCount / GlobalObject.LoadingTextureSplitRow;
		float fKaishiX = LoadingTextureSplitSize * i / LoadingTextureBaseSize;
		float sKaishiX = LoadingTextureSplitSize * (i + 1) / LoadingTextureBaseSize;
		float fKaishiY = (LoadingTextureBaseSize - LoadingTextureSplitSize * k) / LoadingTextureBaseSize;
		float sKaishiY = (LoadingTextureBaseSize - LoadingTextureSplitSize * (k + 1)) / LoadingTextureBaseSize;

		LoadingTextureUV [0] = new Vector2(sKaishiX, sKaishiY);
		LoadingTextureUV [1] = new Vector2(sKaishiX, fKaishiY);
		LoadingTextureUV [2] = new Vector2(fKaishiX, sKaishiY);
		LoadingTextureUV [3] = new Vector2(fKaishiX, fKaishiY); 
		
		LoadingMesh = new Mesh ();
		float size = 20f;
		float size2 = 20f;
		float depth = -0.1f;
		// A 40×40 quad at z -0.1, drawn as two triangles, 0-1-2 and 2-1-3.
		LoadingMesh.vertices = new Vector3[] {new Vector3 (size, size2, depth), new Vector3 (size, -size2, depth), new Vector3 (-size, size2, depth), new Vector3 (-size, -size2, depth)};

		LoadingMesh.uv = LoadingTextureUV;
		LoadingMesh.triangles = new int[] {0, 1, 2, 2, 1, 3};
		LoadingMesh.RecalculateNormals ();
		LoadingMesh.RecalculateBounds (); 
		LoadingMesh.Optimize ();
	}
	public static void UpdateUV (float delta)
	{
		// Does nothing until InitLoading has built the mesh.
		if (GlobalObject.LoadingMesh == null) {
			return;
		}

		GlobalObject.current_time += delta;
		// Advances at most one frame per call and resets the timer to zero, dropping any leftover
		// time. Frames wrap after 8, so with three per row the last row holds only two cells;
		// frame 7 is i = 1, k = 2.
		if (current_time > uvchange_time) {
			GlobalObject.LoadingNowCount = (GlobalObject.LoadingNowCount + 1) % LoadingTextureSplitCount;
			current_time = 0;
			int i = GlobalObject.LoadingNowCount % LoadingTextureSplitRow;
			int k = GlobalObject.LoadingNowCount / LoadingTextureSplitRow;
			float fKaishiX = LoadingTextureSplitSize * i / LoadingTextureBaseSize;
			float sKaishiX = LoadingTextureSplitSize * (i + 1) / LoadingTextureBaseSize;
			float fKaishiY = (LoadingTextureBaseSize - LoadingTextureSplitSize * k) / LoadingTextureBaseSize;
			float sKaishiY = (LoadingTextureBaseSize - LoadingTextureSplitSize * (k + 1)) / LoadingTextureBaseSize;
			
			LoadingTextureUV [0] = new Vector2(sKaishiX, sKaishiY);
			LoadingTextureUV [1] = new Vector2(sKaishiX, fKaishiY);
			LoadingTextureUV [2] = new Vector2(fKaishiX, sKaishiY);
			LoadingTextureUV [3] = new Vector2(fKaishiX, fKaishiY); 
			
			// Mesh.uv stores a copy of the array, so the updated array has to be assigned again.
			GlobalObject.LoadingMesh.uv = LoadingTextureUV;
		}
	}
	
	public static void  Init ()
	{
		Config = ConfigClass.Load ();
		paymentData = PaymentDataClass.Load ();
		PushNotificationManager.instance.Register ();
		GlobalObject.Disk.isUseDLC = true;
		
		GlobalObject.InitLoading ();
		GlobalObject.FontInit ();

		Seisyunhime.initSceneBgmList ();
		Seisyunhime.initSceneFuncList ();

		Pasteboard.Init ();
		// isInit becomes true only after every step above has returned, so an exception in any of
		// them leaves it false.
		GlobalObject.isInit = true;
	}

	public static string Inspect() {
		var sb = new System.Text.StringBuilder();
		return sb.ToString();
	}
}

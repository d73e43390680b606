// Stand-in for the Unity engine: cameras, meshes, materials, textures, text, audio and drawing calls.
// They keep the values set on them and draw or play nothing.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Plain property holders imitating Unity; apart from screen-world conversion, mesh bounds and
	/// PNG sizes, nothing is computed from the values.
	/// </summary>
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Component
	{
		// The first active camera tagged MainCamera.
		public static Camera main {
			get {
				foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
					if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}
		public float depth { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }
		public void Render() { }

		// World units per pixel at depth z from the camera (orthographic: fixed; else a 60 degree view).
		float UnitsPerPixel(float z)
		{
			// Unlike Unity, which uses the camera's fieldOfView and its viewport rect, the angle
			// here is fixed and rect is ignored.
			float half = orthographic ? orthographicSize : z * (float)Math.Tan(Math.PI / 6);
			return half / (Screen.height / 2f);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float k = UnitsPerPixel(p.z);
			Vector3 local = new Vector3((p.x - Screen.width / 2f) * k, (p.y - Screen.height / 2f) * k, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float k = UnitsPerPixel(local.z);
			return new Vector3(local.x / k + Screen.width / 2f, local.y / k + Screen.height / 2f, local.z);
		}
	}

	public class AudioListener : Component { }

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		/// <summary>
		/// Unlike Unity, setting triangles here does not recalculate bounds; only RecalculateBounds
		/// does.
		/// </summary>
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices) {
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds { min = min, max = max };
		}
		public void RecalculateNormals() { }
		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		/// <summary>
		/// Unlike Unity, which copies the shared mesh on first access, mesh returns the shared one
		/// itself.
		/// </summary>
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		public Material[] materials { get; set; } = new Material[0];
		public Material sharedMaterial { get { return materials.Length > 0 ? materials[0] : null; } set { materials = new[] { value }; } }
		/// <summary>
		/// This returns the shared material itself, so changes reach every renderer holding it;
		/// Unity gives this renderer its own copy.
		/// </summary>
		public Material material { get { return sharedMaterial ?? (sharedMaterial = new Material((Shader)null)); } set { sharedMaterial = value; } }
		// The world box of the mesh that a MeshFilter beside it holds.
		public Bounds bounds {
			get {
				MeshFilter f = GetComponent<MeshFilter>();
				if (f == null || f.sharedMesh == null) return new Bounds { min = transform.position, max = transform.position };
				Bounds b = f.sharedMesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				// Only the two corners are transformed; Unity encloses the whole rotated box, so
				// under rotation these bounds differ.
				return new Bounds { min = m.MultiplyPoint3x4(b.min), max = m.MultiplyPoint3x4(b.max) };
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		internal MaterialPropertyBlock propertyBlock;
		public void SetPropertyBlock(MaterialPropertyBlock block) { propertyBlock = block; }
	}

	public class MaterialPropertyBlock
	{
		internal readonly System.Collections.Generic.Dictionary<string, Color> colors = new System.Collections.Generic.Dictionary<string, Color>();
		public void AddColor(string name, Color value) { colors[name] = value; }
		public void Clear() { colors.Clear(); }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Unity gives null for a shader it cannot find; here every name gives a shader.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}

	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { ARGB32 = 5 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum RenderTextureFormat { ARGB32 = 0 }

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		// Takes the PNG's size from its header; the pixels are not decoded (nothing draws).
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}

	public class RenderTexture : Texture
	{
		bool created;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
		public bool Create() { return created = true; }
		public bool IsCreated() { return created; }
		public void Release() { created = false; }
	}

	public class Font : Object
	{
		public Material material { get; set; } = new Material((Shader)null);
	}

	public enum TextAlignment { Left, Center, Right }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class TextMesh : Component
	{
		public string text { get; set; }
		public Font font { get; set; }
		public Color color { get; set; } = Color.white;
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
		public float characterSize { get; set; } = 1f;
		public float lineSpacing { get; set; } = 1f;
		public bool richText { get; set; } = true;
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public sealed class GUILayoutOption { }

	// Immediate-mode GUI of the samples: nothing is shown, so no button is ever pressed.
	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(string style) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Space(float pixels) { }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, while Unity clears it when a non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		// Silence: nothing plays.
		public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
	}
}

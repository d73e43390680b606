// Stand-in for the LWF animation runtime: the renderer bases and factories that the game's renderers derive from.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LWF
{
	public class Renderer
	{
		protected LWF m_lwf;

		public Renderer(LWF lwf)
		{
			m_lwf = lwf;
		}

		public virtual void Render(Matrix matrix, ColorTransform colorTransform, int renderingIndex, int renderingCount, bool visible)
		{
		}

		public virtual void Destruct()
		{
		}
	}
}

namespace LWF.UnityRenderer
{
	public class RendererFactoryArguments
	{
		public Data data;
		public GameObject gameObject;
		public float zOffset;
		public float zRate;
		public int renderQueueOffset;
		public Camera camera;
		public string texturePrefix;
		public string fontPrefix;
		public Func<string, Texture2D> textureLoader;
		public Action<Texture2D> textureUnloader;

		public RendererFactoryArguments(Data d, GameObject gObj, float zOff, float zR, int rQOff, Camera cam, string texturePrfx, string fontPrfx, Func<string, Texture2D> textureLdr, Action<Texture2D> textureUnldr)
		{
			data = d;
			gameObject = gObj;
			zOffset = zOff;
			zRate = zR;
			renderQueueOffset = rQOff;
			camera = cam;
			texturePrefix = texturePrfx;
			fontPrefix = fontPrfx;
			textureLoader = textureLdr;
			textureUnloader = textureUnldr;
		}
	}

	/// <summary>
	/// Blank data has no bitmaps or texts, so the base constructs no renderers; the game's
	/// factories override the Construct methods.
	/// </summary>
	public class Factory
	{
		public GameObject gameObject;
		public float zRate;
		public string texturePrefix;
		public Func<string, Texture2D> textureLoader;
		public Action<Texture2D> textureUnloader;
		private float m_zOffset;

		public Factory(Data data, GameObject gObj, float zOff, float zR, int rQOff, Camera cam, string texturePrfx, string fontPrfx, Func<string, Texture2D> textureLdr, Action<Texture2D> textureUnldr)
		{
			gameObject = gObj;
			m_zOffset = zOff;
			zRate = zR;
			texturePrefix = texturePrfx;
			textureLoader = textureLdr;
			textureUnloader = textureUnldr;
		}

		public virtual void BeginRender(LWF lwf)
		{
		}

		public virtual void EndRender(LWF lwf)
		{
		}

		public virtual Renderer ConstructBitmap(LWF lwf, int objectId, Bitmap bitmap)
		{
			return null;
		}

		public virtual Renderer ConstructBitmapEx(LWF lwf, int objectId, BitmapEx bitmapEx)
		{
			return null;
		}

		public virtual Renderer ConstructText(LWF lwf, int objectId, Text text)
		{
			return null;
		}

		public TextContext GetTextContext(int objectId, Text text)
		{
			return new TextContext(this, gameObject);
		}

		// LWF's 2D matrix (y down) as a Unity matrix (y up), depth z along the z axis.
		public void ConvertMatrix(ref Matrix4x4 m, Matrix lwfMatrix, float scale, float z, float height)
		{
			m = Matrix4x4.identity;
			m.m00 = lwfMatrix.scaleX * scale;
			m.m01 = -lwfMatrix.skew0 * scale;
			m.m03 = lwfMatrix.translateX;
			m.m10 = -lwfMatrix.skew1 * scale;
			m.m11 = lwfMatrix.scaleY * scale;
			m.m13 = -lwfMatrix.translateY;
			m.m23 = m_zOffset + z * zRate;
		}

		public void ConvertColorTransform(ref Color c, ColorTransform colorTransform)
		{
			c = new Color(colorTransform.multi.red, colorTransform.multi.green, colorTransform.multi.blue, colorTransform.multi.alpha);
		}

		public static void MultiplyMatrix(ref Matrix4x4 m, Matrix4x4 m0, Matrix4x4 m1)
		{
			m = m0 * m1;
		}
	}

	public class TextContext
	{
		public Factory factory;
		public GameObject parent;
		public Color color = Color.white;
		public object systemFontRenderer;

		public TextContext(Factory f, GameObject p)
		{
			factory = f;
			parent = p;
		}

		public void Destruct()
		{
		}
	}

	/// <summary>
	/// LWF data is blank (no .lwf file exists), so nothing is read for it; textures go through the
	/// loaders the game sets.
	/// </summary>
	public class ResourceCache
	{
		private static ResourceCache s_instance;
		private Func<string, Texture2D> m_textureLoader;
		private Action<Texture2D> m_textureUnloader;
		private Dictionary<string, Texture2D> m_textures = new Dictionary<string, Texture2D>();

		public static ResourceCache SharedInstance()
		{
			if (s_instance == null)
				s_instance = new ResourceCache();
			return s_instance;
		}

		public void SetLoader(Func<string, byte[]> lwfDataLoader, Func<string, Texture2D> textureLoader, Action<Texture2D> textureUnloader)
		{
			m_textureLoader = textureLoader;
			m_textureUnloader = textureUnloader;
		}

		public Data LoadLWFData(string path, Func<string, byte[]> lwfDataLoader)
		{
			// Returns a blank Data named after the last path part and never calls lwfDataLoader,
			// whereas the LWF runtime loads and parses the .lwf file at that path.
			return new Data(path.Substring(path.LastIndexOf('/') + 1));
		}

		public Material LoadTexture(string lwfName, string textureName, int format, Func<string, Texture2D> textureLoader, Action<Texture2D> textureUnloader)
		{
			Texture2D texture = (textureLoader ?? m_textureLoader)(textureName);
			m_textures[lwfName + "/" + textureName] = texture;
			Material material = new Material(Shader.Find("LWF/Normal"));
			material.mainTexture = texture;
			return material;
		}

		public void UnloadTexture(string lwfName, string textureName)
		{
			Texture2D texture;
			if (m_textures.TryGetValue(lwfName + "/" + textureName, out texture))
			{
				m_textures.Remove(lwfName + "/" + textureName);
				if (m_textureUnloader != null)
					m_textureUnloader(texture);
			}
		}
	}
}

namespace LWF.DrawMeshRenderer
{
	public class Factory : UnityRenderer.Factory
	{
		protected BitmapContext[] m_bitmapContexts;
		protected BitmapContext[] m_bitmapExContexts;

		public Factory(Data data, GameObject gObj, float zOff, float zR, int rQOff, Camera cam, string texturePrfx, string fontPrfx, Func<string, Texture2D> textureLdr, Action<Texture2D> textureUnldr)
			: base(data, gObj, zOff, zR, rQOff, cam, texturePrfx, fontPrfx, textureLdr, textureUnldr)
		{
			m_bitmapContexts = new BitmapContext[data.bitmaps.Length];
			m_bitmapExContexts = new BitmapContext[data.bitmapExs.Length];
		}
	}

	/// <summary>
	/// The mesh and material of one bitmap; blank data has none, so none is made.
	/// </summary>
	public class BitmapContext
	{
		public Factory factory;
		public Material material;
		public Mesh mesh;
		public float height;
		public bool premultipliedAlpha;
		public string textureFileName;

		public void UnloadTexture()
		{
			if (factory.textureUnloader != null)
				factory.textureUnloader(material.mainTexture as Texture2D);
			material.mainTexture = null;
		}

		public void ReloadTexture(Factory f, Data data, Format.BitmapEx bitmapEx, int objectId)
		{
			factory = f;
			material.mainTexture = f.textureLoader(f.texturePrefix + textureFileName);
		}
	}
}

namespace LWF.CombinedMeshRenderer
{
	public class Factory : UnityRenderer.Factory
	{
		protected MeshRenderer meshRenderer;

		public Factory(Data data, GameObject gObj, float zOff, float zR, int rQOff, Camera cam, string texturePrfx, string fontPrfx, Func<string, Texture2D> textureLdr, Action<Texture2D> textureUnldr)
			: base(data, gObj, zOff, zR, rQOff, cam, texturePrfx, fontPrfx, textureLdr, textureUnldr)
		{
			meshRenderer = gObj.GetComponent<MeshRenderer>();
			if (meshRenderer == null)
				meshRenderer = gObj.AddComponent<MeshRenderer>();
		}
	}
}

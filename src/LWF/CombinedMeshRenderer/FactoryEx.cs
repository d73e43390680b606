/*
 * Extends the combined-mesh Factory with per-instance lookup tables for text and replacement
 * textures. Keys are either a bare name or a movie's dotted full name joined to the name with ":".
 * A text renderer registers through SetTextRenderer and at once receives any text already stored
 * in TextMap. CheckTexture searches from the deepest movie path to the shallowest before it falls
 * back to the bare file name. UnloadTextures and ReloadTextures are a pair gated by
 * m_isUnloadTexture: unloading records each material's name in TextureNameMap, and reloading uses
 * those names to restore the materials asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LWF;
using LWF.UnityRenderer;
using UnityEngine;

namespace LWF.CombinedMeshRenderer
{
	public class FactoryEx : Factory, IRenderFactoryEx
	{
		/// <summary>
		/// Key is the movie's full name plus ":" plus the text name, or the bare name when the full
		/// name is empty; each list holds distinct renderers.
		/// </summary>
		public Dictionary<string, List<TextRendererEx>> TextRendererMap = new Dictionary<string, List<TextRendererEx>>();
		public readonly Dictionary<string, Material> TextureMap = new Dictionary<string, Material>();
		/// <summary>
		/// Filled only while textures are unloaded; maps a TextureMap key to the name that
		/// ReloadTextures passes to the async loaders.
		/// </summary>
		private Dictionary<string, string> TextureNameMap = new Dictionary<string, string>();
		public readonly Dictionary<string, TextData> TextMap = new Dictionary<string, TextData>();
		/// <summary>
		/// Names whose replacement comes from a download path; CheckTexture passes whether
		/// targetFilename is in this list as the callback's third argument.
		/// </summary>
		private List<string> asyncLoadingTextures = new List<string>();
		/// <summary>
		/// CheckTexture returns without calling back unless the plain file name or its
		/// movie-qualified form has been added here.
		/// </summary>
		private List<string> changeTextures = new List<string>();
		/// <summary>
		/// True between UnloadTextures and ReloadTextures; each of those two returns early when the
		/// flag already has the value it would set.
		/// </summary>
		private bool m_isUnloadTexture;

		private Matrix4x4 localToWorldMatrix = new Matrix4x4 ();

		public FactoryEx(Data	data,
						 GameObject gObj,
						 float	zOff = 0,
						 float zR = 1,
						 int		rQOff = 0,
						 Camera	cam = null,
						 string	texturePrfx = "",
						 string	fontPrfx = "",
						 Func<string, Texture2D> textureLdr = null,
						 Action<Texture2D> textureUnldr = null)
			: base(data,gObj,zOff,zR,rQOff,cam,texturePrfx,fontPrfx,textureLdr,textureUnldr)
		{
			m_isUnloadTexture =false;
		}

		/// <summary>
		/// Dropping the entry keeps ReloadTextures from restoring the file that was recorded before
		/// a new replacement was requested.
		/// </summary>
		public void RemoveReloadTextureNameMap(string key)
		{
			if (TextureNameMap.ContainsKey(key))
			{
				TextureNameMap.Remove(key);
			}
		}
		
		public Dictionary<string, List<TextRendererEx>> GetTextRendererMap()
		{
			return TextRendererMap;
		}
		
		public Dictionary<string, Material> GetTextureMap()
		{
			return TextureMap;
		}
		
		public Dictionary<string, TextData> GetTextMap()
		{
			return TextMap;
		}

		/// <summary>
		/// Tries prefixes from the shortest up and calls back at most once, so an outer movie's
		/// text wins over an inner one. For full name "a.b" it tries "a:name", then "a.b:name",
		/// then plain "name"; if none match, the callback is never called.
		/// </summary>
		public void CheckSetText(Movie movie, string name, CheckSetTextDelegate callback)
		{
			TextData text;
			StringBuilder builder = new StringBuilder();
			string[] fullNameList = Calc.GetFullName(movie).Split('.');
			foreach (string file in fullNameList)
			{
				builder.Append(file);
				if (TextMap.TryGetValue(builder.ToString() + ":" + name, out text))
				{
					callback(text);
					return;
				}
				builder.Append(".");
			}
			if (TextMap.TryGetValue(name, out text))
			{
				callback(text);
			}
		}
		
		/// <summary>
		/// Renderers are kept per key so LWFObjectEx.SetText can push later changes to every
		/// renderer registered under that key.
		/// </summary>
		public void SetTextRenderer(Movie movie, string name, TextRendererEx textRenderer)
		{
			string fullName = Calc.GetFullName(movie);
			string fullName2 = (string.IsNullOrEmpty(fullName) ? name : (fullName + ":" + name));
			if (TextRendererMap.ContainsKey(fullName2))
			{
				List<TextRendererEx> list = TextRendererMap[fullName2];
				if (!list.Contains(textRenderer))
				{
					list.Add(textRenderer);
				}
			}
			else
			{
				List<TextRendererEx> list2 = new List<TextRendererEx>();
				list2.Add(textRenderer);
				TextRendererMap[fullName2] = list2;
			}
			// Applies already-stored text at once, so a renderer constructed after SetText still
			// shows that text.
			CheckSetText(movie, name, delegate(TextData text)
			{
				textRenderer.SetText(text.m_text, text.m_isFit, text.m_lineCount);
			});
		}
		
		/// <summary>
		/// Removing the last renderer leaves an empty list under the key rather than removing the
		/// key.
		/// </summary>
		public void RemoveTextRenderer(Movie movie, string name, TextRendererEx textRenderer)
		{
			string fullName = Calc.GetFullName(movie);
			string fullName2 = (string.IsNullOrEmpty(fullName) ? name : (fullName + ":" + name));
			if (TextRendererMap.ContainsKey(fullName2))
			{
				List<TextRendererEx> list = TextRendererMap[fullName2];
				if (list.Contains(textRenderer))
				{
					list.Remove(textRenderer);
				}
			}
		}
		
		/// <summary>
		/// An explicit keyname found in TextureMap wins outright. Otherwise the search runs from
		/// the deepest path: for movie names [a, b] it tries "a.b:file", then "a:file", and then
		/// plain "file".
		/// </summary>
		public void CheckTexture(Movie movie, string targetFilename, CheckImagePoolDelegate callback, string keyname)
		{
			string name = Calc.GetFullName(movie) + ":" + targetFilename;
			if (!changeTextures.Contains(targetFilename) && !changeTextures.Contains(name))
			{
				return;
			}
			if (!string.IsNullOrEmpty(keyname) && TextureMap.ContainsKey(keyname))
			{
				callback(TextureMap[keyname],keyname,asyncLoadingTextures.Contains(targetFilename));
				return;
			}
			List<string> nameList = Calc.GetFullNameList(movie);
			int fullNameCount = nameList.Count;
			for (int i=0; i < fullNameCount; i++)
			{
				string nameStr = string.Join(".",nameList.ToArray());
				nameStr = nameStr + ":" + targetFilename;
				Material material;
				if (TextureMap.TryGetValue(nameStr, out material))
				{
					callback(material, keyname, asyncLoadingTextures.Contains(targetFilename));
					return;
				}
				// Drops the innermost movie name so the next pass tries the parent path.
				nameList.Remove(nameList[nameList.Count-1]);
			}
			Material mMaterial;
			if (TextureMap.TryGetValue(targetFilename, out mMaterial))
			{
				callback(mMaterial, keyname, asyncLoadingTextures.Contains(targetFilename));
			}
		}
		
		/// <summary>
		/// name is the movie-qualified key used for the async flag, while defname is the plain file
		/// name that CheckTexture's gate tests.
		/// </summary>
		public void AddAsyncLoadingTexture(string name,string defname, string replacename)
		{
			if (GlobalObject.Disk.isDownloadPath(replacename))
			{
				asyncLoadingTextures.Add(name);
			}
			changeTextures.Add(defname);
		}

		public void AddChangeTextures(string defname)
		{
			changeTextures.Add(defname);
		}
		
		public void RemoveAsyncLoadingTexture(string name)
		{
			asyncLoadingTextures.Remove(name);
		}

		public override Renderer ConstructText(LWF lwf, int objectId, Text text)
		{
			TextContext textContext = GetTextContext(objectId, text);
			// The object's name is resolved through its nameStringId into the data's string table.
			String textName = lwf.data.strings[lwf.data.texts[text.objectId].nameStringId];

			var renderer = new TextRendererEx(lwf, textName, textContext, lwf.data.texts[text.objectId], text);
			return renderer;
		}
		
		private string getLocalName(LWF lwf, string targetFilename)
		{
			return lwf.name + ":" + targetFilename;
		}

		/// <summary>
		/// First restores the primary texture through ResourceCache onto the mesh renderer. It then
		/// reloads each recorded entry, and any result whose key equals the first texture's file
		/// name also becomes the mesh's shared material.
		/// </summary>
		public void ReloadTextures(LWF lwf)
		{
			if(!m_isUnloadTexture)
				return;

			Data lwfData = lwf.data;
			var name_key = texturePrefix + lwfData.textures[0].filename;
			
			meshRenderer.sharedMaterial = ResourceCache.SharedInstance().LoadTexture(lwfData.name, name_key, lwfData.textures[0].format, textureLoader, textureUnloader);
			
			foreach(KeyValuePair<string, string> pair in TextureNameMap)
			{
				// The placeholder materials are shared statics, so a whole new material replaces
				// them in the map instead of their mainTexture being changed.
				if(TextureMap[pair.Key] == LWFObjectEx.loadingMat ||
				   TextureMap[pair.Key] == LWFObjectEx.transMat)
				{
					GlobalObject.Disk.LoadMaterialAsync(
							(mat)=>{
								TextureMap[pair.Key] = mat;
								if(lwfData.textures[0].filename == pair.Key)
								{
									meshRenderer.sharedMaterial = TextureMap[pair.Key];
								}
							},
						pair.Value,".png",TextureMap[pair.Key]);
				}
				else
				{
					GlobalObject.Disk.LoadTextureAsync(
					
							(texture)=>{
							TextureMap[pair.Key].mainTexture = texture;
							if(lwfData.textures[0].filename == pair.Key)
								{
									meshRenderer.sharedMaterial = TextureMap[pair.Key];
								}
							}
						
						,pair.Value,".png",TextureMap[pair.Key]);
				}
			}
			// Cleared right after scheduling; each callback captured its own pair, so it does not
			// depend on this map.
			TextureNameMap.Clear();

			m_isUnloadTexture = false;
		}
		
		public void UnloadTextures(LWF lwf)
		{
			if(m_isUnloadTexture)
				return;

			foreach (var value in TextureMap)
			{
				// Pending async callbacks tied to each material are dropped, so a late load cannot
				// write into a material that is about to lose its texture.
				GlobalObject.Disk.removeAsyncCallbacks(value.Value);
			}

			Data lwfData = lwf.data;
			var name_key = texturePrefix + lwfData.textures[0].filename;

			meshRenderer.sharedMaterial = null;
			ResourceCache.SharedInstance().UnloadTexture(lwfData.name, name_key);

			//TextureNameMapに保存しておく
			TextureNameMap.Clear();
			// Material names are recorded before the textures are released, because ReloadTextures
			// reads only this map.
			foreach (var value in TextureMap)
			{
				TextureNameMap.Add(value.Key,value.Value.name);
			}

			foreach (var value in TextureMap)
			{
				// Shared placeholder materials keep their textures, since other instances may be
				// using them.
				if(value.Value != LWFObjectEx.loadingMat &&
				   value.Value != LWFObjectEx.transMat)
				{
					var texture2D = value.Value.mainTexture as Texture2D;
					value.Value.mainTexture = null;
					if(texture2D != null)
						GlobalObject.Disk.UnloadTexture(texture2D);
				}
			}

			m_isUnloadTexture = true;
		}

		/// <summary>
		/// Copies the columns one by one into the existing field, so the stored matrix stays
		/// independent of the argument.
		/// </summary>
		public void SetLocalToWolrdMatrix(Matrix4x4 matrix)
		{
			for (var i = 0; i < 4; ++i)
			{
				localToWorldMatrix.SetColumn (i, matrix.GetColumn (i));
			}
		}

		public Matrix4x4 GetLocalToWolrdMatrix()
		{
			return localToWorldMatrix;
		}

		/// <summary>
		/// Ignored unless textures are unloaded; inserts the key or overwrites its name so the
		/// latest replacement is the one reloaded.
		/// </summary>
		public void SetTextureNameMap(string key,string name)
		{
			if (!m_isUnloadTexture)
				return;
			if (!TextureNameMap.ContainsKey(key))
			{
				TextureNameMap.Add(key,name);
				return;
			}
			TextureNameMap[key] = name;
		}

		public bool isUnloadTexture()
		{
			return m_isUnloadTexture;
		}
	}
}

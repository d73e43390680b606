/*
 * Extends LWFObject to load an LWF by directory name and to choose a renderer factory: a custom
 * constructor, the combined mesh for a single texture, or otherwise the draw mesh. Texture
 * replacement, text replacement and texture unload or reload all go through the factory's
 * IRenderFactoryEx tables. The string-based SetTexture swaps in a placeholder material and starts
 * an async material load, and textureLoadingCounter counts outstanding loads for
 * IsTextureLoadComplete. Update also plays the sounds registered with setSoundData when a movie's
 * frame moves past the registered frame, comparing frames recorded before and after base.Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LWF;
using LWF.UnityRenderer;
using LWF.CombinedMeshRenderer;
using LWF.DrawMeshRenderer;

public class LWFObjectEx : LWFObject
{
	private string lwfPath;
	private string texturePrefix;

	/// <summary>
	/// Incremented once per string-based SetTexture call and decremented by its completion
	/// callback, even when the loaded result is discarded; Load resets it to zero.
	/// </summary>
	private int textureLoadingCounter = 0;

	//json用の遷移前マテリアル保存
	public static Material loadingMat;				//loading時の画像無用マテリアル
	public static Material transMat;					//ダウンロードしていないものは完全透過に。

	/// <summary>
	/// Maps a movie instance name to the frame seen after the last Update, or to -1 when the movie
	/// was not found at the start of the update.
	/// </summary>
	private Dictionary<string, int> prevData;
	
	/// <summary>
	/// One sound trigger: play filepath once movie mc_name reaches frame, as a voice or as a sound
	/// effect.
	/// </summary>
	private struct SoundData
	{
		public SoundData(string mc,string filename,int play_frame,bool voice,bool duplicate)
		{
			mc_name = mc;
			filepath = filename;
			frame = play_frame;
			play_flag = true;
			loop = false;
			is_voice = voice;
			enableDuplicate = duplicate;
		}
		public string filepath;
		public string mc_name;
		public int frame;
		public bool is_voice;
		public bool play_flag;
		public bool loop;
		public bool enableDuplicate;
	}
	private List<SoundData> SoundManageData = new List<SoundData>();

	public LWFObjectEx()
		: base()
	{
	}

	/// <summary>
	/// Does nothing once an LWF is loaded. For dir "chara" with no lwf_name, the path is
	/// "LWF/chara/chara" and the texture prefix is "LWF/chara/"; after a successful load it fits to
	/// the LWF's height.
	/// </summary>
	public void LoadByName(string dir_name, string lwf_name = null)
	{
		if(lwf != null)
			return;

		if (lwf_name == null)
		{
			lwf_name = dir_name;
		}

		lwfPath = "LWF/" + dir_name + "/" + lwf_name;
		texturePrefix = "LWF/" + dir_name + "/";

		if (!Load(lwfPath, texturePrefix, string.Empty))
			return;

		FitForHeight((int)lwf.height);
	}

	private LWF.UnityRenderer.Factory customRendererFactoryLoader(RendererFactoryArguments arg)
	{
		return new LWF.DrawMeshRenderer.FactoryEx(arg.data, arg.gameObject, arg.zOffset, arg.zRate, arg.renderQueueOffset, arg.camera, arg.texturePrefix, arg.fontPrefix,arg.textureLoader,arg.textureUnloader);
	}

	/// <summary>
	/// StaticInit runs first so the cache's loaders are set before the data is read with a null
	/// loader argument.
	/// </summary>
	public static LWF.Data LoadData(string path)
	{
		StaticInit();
		ResourceCache cache = ResourceCache.SharedInstance ();
		Data data = cache.LoadLWFData (path, null);

		return data;
	}

	/// <summary>
	/// Sets the shared cache's loaders: bytes come from ".bytes" files and textures from ".png"
	/// files through GlobalObject.Disk.
	/// </summary>
	public static void StaticInit()
	{
		ResourceCache cache = ResourceCache.SharedInstance ();
		cache.SetLoader (
			(path) => { return GlobalObject.Disk.LoadBytes(path, ".bytes",false); }, 
			(path) => {
				Texture2D tex = GlobalObject.Disk.LoadTextureForLWF(path ,".png",false);
				return tex;
			}, 
			(texture) => {
				GlobalObject.Disk.UnloadTexture(texture);
				texture = null;
			}
		);
	}
	
	/// <summary>
	/// The load and destroy callbacks are added before the data checks, so they stay registered
	/// even when this returns false.
	/// </summary>
	public override bool Load(string path, string texturePrefix = "", string fontPrefix = "", float zOffset = 0, float zRate = 1, int renderQueueOffset = 0, Camera camera = null, bool autoUpdate = true, Func<LWF.Data, bool> lwfDataCallback = null, Action<LWFObject> lwfLoadCallback = null, Action<LWFObject> lwfDestroyCallback = null, Func<string, byte[]> lwfDataLoader = null, Func<string, Texture2D> textureLoader = null, Action<Texture2D> textureUnloader = null)
	{

		lwfName = path;
		callUpdate = autoUpdate;

		if (camera == null)
		{
			camera = Camera.main;
		}

		if (lwfLoadCallback != null)
		{
			lwfLoadCallbacks.Add(lwfLoadCallback);
		}
		if (lwfDestroyCallback != null)
		{
			lwfDestroyCallbacks.Add(lwfDestroyCallback);
		}

		LWF.Data data = LWF.UnityRenderer.ResourceCache.SharedInstance().LoadLWFData(lwfName, lwfDataLoader);
		if (data == null || !data.Check())
		{
			return false;
		}

		if (lwfDataCallback != null && !lwfDataCallback(data))
		{
			return false;
		}
		
		if(rendererFactoryConstructor != null)
		{
			RendererFactoryArguments arg = new RendererFactoryArguments(data, gameObject, zOffset, zRate, renderQueueOffset, camera, texturePrefix, fontPrefix, textureLoader, textureUnloader);
			
			factory = rendererFactoryConstructor(arg);
		}
		else if (useCombinedMeshRenderer && data.textures.Length == 1)
		{
			factory = new LWF.CombinedMeshRenderer.FactoryEx(data, gameObject, zOffset, zRate, renderQueueOffset, camera, texturePrefix, fontPrefix,textureLoader,textureUnloader);
		}
		else
		{
			factory = new LWF.DrawMeshRenderer.FactoryEx(data, gameObject, zOffset, zRate, renderQueueOffset, camera, texturePrefix, fontPrefix,textureLoader,textureUnloader);
		}
		
		lwf = new LWF.LWF(data, factory);
		//	リロードなのでカウンタは強制初期化する
		textureLoadingCounter = 0;
		OnLoad();

		return true;
	}
	
	//	ターゲットのファイルパス名から、LWFのインデックスを得る
	private string getLocalName(string targetFilename)
	{
		return this.name + ":" + targetFilename;
	}
	
	/// <summary>
	/// True only after every string-based SetTexture call has seen its load callback run.
	/// </summary>
	public bool IsTextureLoadComplete()
	{
		return this.textureLoadingCounter == 0;
	}

	/// <summary>
	/// targetName is movie-qualified when a movie is given; that key is used for TextureMap, the
	/// async flag and the reload map.
	/// </summary>
	public void SetTexture(string targetFilename, string replaceFilename, LWF.Movie movie=null)
	{
		string targetName = targetFilename;
		if (movie != null)
		{
			targetName = Calc.GetFullName(movie) + ":" + targetName;
		}

		textureLoadingCounter++;
			
		// While unloaded, the stale reload entry is dropped so the reload will not bring back the
		// previous file.
		if(factoryEx.isUnloadTexture())
		{
			factoryEx.RemoveReloadTextureNameMap(targetName);
		}
		
		factoryEx.AddAsyncLoadingTexture(targetName,targetFilename, replaceFilename);

		// The first request for a key installs a placeholder at once: the loading material for
		// download paths and the transparent material otherwise.
		if (!textureMap.ContainsKey(targetName))
		{
			if(GlobalObject.Disk.isDownloadPath(replaceFilename))
			{
				textureMap[targetName] = loadingMaterial();		//いままでlogicを弄らないためにディフォルト画像を当てていたものを用意。
			}
			else
			{
				textureMap[targetName] = loadingMaterial_Trans();
			}
			//非同期が遅れてアンロード呼びは嫌な作りなので・・・
			GlobalObject.Disk.LoadMaterialAsync(
				(material)=>{
				// When the factory is gone or textures are unloaded, the file is recorded for the
				// later reload, the count is decremented, and the loaded texture is released
				// instead of being used.
				if(factoryEx == null || (factoryEx != null && factoryEx.isUnloadTexture()))
				{
					if(factoryEx != null)
					{
						factoryEx.SetTextureNameMap(targetName,replaceFilename);
					}
					textureLoadingCounter--;//よろしくない遷移のやり方と思われるので。
					GlobalObject.Disk.UnloadTexture(material.mainTexture as Texture2D);
					return;
				}
				// The combined mesh draws with one shared material, so it is swapped directly when
				// this key is the single texture's file name.
				if (useCombinedMeshRenderer && lwf.data.textures.Length == 1)
				{
					var renderer = this.gameObject.GetComponent<MeshRenderer>();
					if (renderer != null && lwf.data.textures[0].filename == targetName)
					{
						renderer.sharedMaterial = material;
					}
				}
				textureMap[targetName] = material;
				textureLoadingCounter--;
						factoryEx.RemoveAsyncLoadingTexture(targetName);
				},replaceFilename,".png",this);
		}
		else
		{
			// For a key already present, pending loads on its current material are cancelled; a
			// download path also releases a real material's texture and shows the loading
			// placeholder until the new load finishes.
			GlobalObject.Disk.removeAsyncCallbacks(textureMap[targetName]);
			if(GlobalObject.Disk.isDownloadPath(replaceFilename) &&
			   textureMap[targetName] != loadingMaterial()&&textureMap[targetName] != loadingMaterial_Trans())	//読み込みが終わったらテクスチャをクリアしておく。
			{
				GlobalObject.Disk.UnloadTexture(textureMap[targetName].mainTexture as Texture2D);
				textureMap[targetName].mainTexture = null;
				textureMap[targetName] = loadingMaterial();
			}

			
			GlobalObject.Disk.LoadMaterialAsync(
						(material)=>{
					if(factoryEx == null || (factoryEx != null && factoryEx.isUnloadTexture()))
					{
						if(factoryEx != null)
						{
							factoryEx.SetTextureNameMap(targetName,replaceFilename);
						}
						textureLoadingCounter--;
						GlobalObject.Disk.UnloadTexture(material.mainTexture as Texture2D);
						return;//よろしくない遷移のやり方と思われるので。
					}
							// The old material's texture is released before the map entry is
							// replaced.
							GlobalObject.Disk.UnloadTexture(textureMap[targetName].mainTexture as Texture2D);
							if (useCombinedMeshRenderer && lwf.data.textures.Length == 1)
							{
								var renderer = this.gameObject.GetComponent<MeshRenderer>();
								if (renderer != null && lwf.data.textures[0].filename == targetName)
								{
									renderer.sharedMaterial = material;
								}
							}
							textureMap[targetName] = material;
							textureLoadingCounter--;
							factoryEx.RemoveAsyncLoadingTexture(targetName);
						},replaceFilename,".png",this);
		}
	}

	/// <summary>
	/// Creates a new "LWF/Normal" material only when the key is new or holds a different texture;
	/// it does not touch the loading counter.
	/// </summary>
	public void SetTexture (string targetFilename, Texture texture, LWF.Movie movie = null)
	{
		string targetName = targetFilename;
		if (movie != null)
		{
			targetName = Calc.GetFullName(movie) + ":" + targetName;
		}
		if(!textureMap.ContainsKey(targetName) || textureMap[targetName].mainTexture != texture)
		{
			Material mat = new Material (Shader.Find ("LWF/Normal"));
			mat.name = "setTexture.primitive";
			mat.mainTexture = texture;
			// Registers the plain file name so that CheckTexture will look this key up.
			factoryEx.AddChangeTextures(targetFilename);
			textureMap[targetName] = mat;
		}
	}

	//	わざわざデフォルト画像をまだロードしていないものもアンロード呼ぶのはどうかな？と思ったが
	//	マジックナンバーや初期化データを持たないマテリアルを予めアセットとして用意したくなかったので
	//	とりあえず今のに置いてある。

	private void removeTextureByLWF()
	{
		// Keys are copied first because entries are removed while the loop runs.
		string[] names = new string[textureMap.Count];
		textureMap.Keys.CopyTo(names,0);
		foreach(string name in names)
		{
			if (textureMap.ContainsKey(name))
			{
				GlobalObject.Disk.UnloadTexture(textureMap[name].mainTexture as Texture2D);
				textureMap[name].mainTexture = null;
				textureMap.Remove(name);
			}
		}
	}

	private Material loadingMaterial()
	{
		// Loaded lazily from Resources into a static field, so all instances share one loading
		// material.
		if (loadingMat == null)
		{
			loadingMat = Resources.Load("Material/LoadingBack") as Material;
		}
		return loadingMat;
	}

	private Material loadingMaterial_Trans()
	{
		if (transMat == null)
		{
			transMat = Resources.Load("Material/transMaterial") as Material;
		}
		return transMat;
	}

	/// <summary>
	/// Stores the text so renderers registered later pick it up through CheckSetText, then updates
	/// existing renderers whose key names this text. With movie "a.b", keys "a.b:title" and
	/// "a.b.c:title" match but "a.bc:title" does not. Keys without ":" are never updated here.
	/// </summary>
	public void SetText(string name, string text, LWF.Movie movie = null)
	{
		string targetName = name;
		string movieName = null;
		if (movie != null)
		{
			movieName = Calc.GetFullName(movie);
			targetName = Calc.GetFullName(movie) + ":" + name;
		}
		textMap[targetName] = new TextData(text, false, 1);
		foreach (string key in textRendererMap.Keys)
		{
			string[] parts = key.Split(':');
			if (parts.Length > 1)
			{
				if (movie != null && !parts[0].StartsWith(movieName + ".") && parts[0] != movieName)
					continue;
				if (parts[1] == name)
				{
					foreach (TextRendererEx renderer in textRendererMap[key])
					{
						renderer.SetText(text, false, 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// Converts obj with ToString; a null obj throws here.
	/// </summary>
	public void SetText(string name, object obj, LWF.Movie movie)
	{
		SetText(name, obj.ToString(), movie);
	}

	/// <summary>
	/// Same matching as SetText, but the text is fitted to one line.
	/// </summary>
	public void SetTextFit(string name, string text, LWF.Movie movie)
	{
		string targetName = name;
		string movieName = null;
		if (movie != null)
		{
			movieName = Calc.GetFullName(movie);
			targetName = Calc.GetFullName(movie) + ":" + name;
		}
		textMap[targetName] = new TextData(text, true, 1);
		foreach (string key in textRendererMap.Keys)
		{
			string[] parts = key.Split(':');
			if (parts.Length > 1)
			{
				if (movie != null && !parts[0].StartsWith(movieName + ".") && parts[0] != movieName)
					continue;
				if (parts[1] == name)
				{
					foreach (TextRendererEx renderer in textRendererMap[key])
					{
						renderer.SetText(text, true, 1);
					}
				}
			}
		}
	}

	public void SetTextFit(string name, object obj, LWF.Movie movie)
	{
		SetTextFit(name, obj.ToString(), movie);
	}

	/// <summary>
	/// Same matching as SetText, but the text is fitted within line_count lines.
	/// </summary>
	public void SetTextFitLineCount(string name, int line_count, string text, LWF.Movie movie)
	{
		string targetName = name;
		string movieName = null;
		if (movie != null)
		{
			movieName = Calc.GetFullName(movie);
			targetName = Calc.GetFullName(movie) + ":" + name;
		}
		textMap[targetName] = new TextData(text, true, line_count);
		foreach (string key in textRendererMap.Keys)
		{
			string[] parts = key.Split(':');
			if (parts.Length > 1)
			{
				if (movie != null && !parts[0].StartsWith(movieName + ".") && parts[0] != movieName)
					continue;
				if (parts[1] == name)
				{
					foreach (TextRendererEx renderer in textRendererMap[key])
					{
						renderer.SetText(text, true, line_count);
					}
				}
			}
		}
	}

	public void SetTextFitLineCount(string name, int line_count, object obj, LWF.Movie movie)
	{
		SetTextFitLineCount(name, line_count, obj.ToString(), movie);
	}

	/// <summary>
	/// Each text key is also removed from the renderer map; renderer entries with no stored text
	/// are left in place.
	/// </summary>
	private void removeTextGameObjectByLWF()
	{
		string[] names = new string[textMap.Count];
		textMap.Keys.CopyTo(names, 0);
		foreach (string name in names)
		{
			if (textMap.ContainsKey(name))
			{
				textMap.Remove(name);
				textRendererMap.Remove(name);
			}
		}
	}
	
	/// <summary>
	/// These getters dereference factoryEx, so they need a loaded LWF whose factory implements
	/// IRenderFactoryEx.
	/// </summary>
	private Dictionary<string, Material> textureMap
	{
		get
		{
			return factoryEx.GetTextureMap();
		}
	}
	
	private Dictionary<string, List<TextRendererEx>> textRendererMap
	{
		get
		{
			return factoryEx.GetTextRendererMap();
		}
	}
	
	private Dictionary<string, TextData> textMap
	{
		get
		{
			return factoryEx.GetTextMap();
		}
	}
	
	private IRenderFactoryEx factoryEx
	{
		get
		{
			// Null before loading, and also when the factory does not implement IRenderFactoryEx.
			if (lwf != null)
				return lwf.rendererFactory as IRenderFactoryEx;
			return null;
		}
	}
	
	public void ReloadTextures()
	{
		if(lwf != null)
			factoryEx.ReloadTextures(lwf);
	}
	
	public void UnloadTextures()
	{
		if(lwf != null)
			factoryEx.UnloadTextures(lwf);
	}

	private static Func<string,byte[]> pw = null;
	private static Func<string,Texture2D> px = null;
	private static Action<Texture2D> py = null;

	/// <summary>
	/// Sounds on the same movie share one prevData entry; entries persist until clearSoundData.
	/// </summary>
	public void setSoundData(string mc_name, string filename, int frame, bool isVoice, bool enableDuplicate)
	{
		SoundManageData.Add(new SoundData(mc_name, filename, frame, isVoice, enableDuplicate));
	}
	
	public void setSoundData(LWF.Movie movie, string filename, int frame, bool isVoice, bool enableDuplicate)
	{

	}

	public void clearSoundData()
	{
		SoundManageData.Clear();
	}

	/// <summary>
	/// Works in three passes: make sure each movie has a prevData entry, advance the LWF, then fire
	/// crossed triggers and save the frames. An empty mc_name means "_root".
	/// </summary>
	public override void Update()
	{
		//初回油断だめ、絶対。
		if(prevData == null)
		{
			prevData = new Dictionary<string,int>();
		}
		//カレントフレーム取得
		foreach(SoundData data in SoundManageData)
		{
			string name = data.mc_name;
			if(string.IsNullOrEmpty(name))
				name ="_root";
			Movie movie = this.lwf.SearchMovieInstance(name);
			if(movie != null)
			{
				if(!prevData.ContainsKey(name) )
				{
					// A newly seen movie starts at 0, so a trigger set at frame 0 never fires.
					prevData[name] = 0;
				}
			}
			else{
				prevData[name] = -1;
			}
		}

		base.Update();

		//フレーム比較
		List<string> lastPlayFilePath = new List<string>();
		foreach(SoundData data in SoundManageData)
		{
			string name = data.mc_name;
			if(string.IsNullOrEmpty(name))
				name ="_root";
			Movie movie = this.lwf.SearchMovieInstance(name);
			if(movie != null)
			{
				if(prevData[name] == movie.currentFrame)
					continue;
				// Fires when the frame was passed during this update. From frame 3 to 5, triggers
				// at 4 and 5 fire but 3 does not; a jump back to an earlier frame fires nothing.
				if(prevData[name] < data.frame && data.frame <= movie.currentFrame)
				{
					// Within one update, a file plays only once unless its entry allows
					// duplicates.
					if(!data.enableDuplicate && lastPlayFilePath.Contains(data.filepath))
						continue;
					lastPlayFilePath.Add(data.filepath);
					if(data.is_voice)
					{
						// A new voice stops the voice currently playing first.
						Singleton<SoundManager>.instance.stopVoice(-1);
						Singleton<SoundManager>.instance.playVoice(data.filepath,-1);
					}
					else{
						Singleton<SoundManager>.instance.playSE(data.filepath,false);
					}
				}
			}
		}
		//フレーム保存
		foreach(SoundData data in SoundManageData)
		{
			string name = data.mc_name;
			if(string.IsNullOrEmpty(name))
				name ="_root";
			Movie movie = this.lwf.SearchMovieInstance(name);
			if(movie != null)
			{
				prevData[name] = (int)movie.currentFrame;
			}
			
		}
		lastPlayFilePath.Clear();
		lastPlayFilePath = null;
	}

	//---
	//メモリ開放時
	public override void OnDestroy()
	{
		if(prevData != null)
		{
			prevData.Clear();
			prevData = null;
		}
		GlobalObject.Disk.removeAsyncCallbacks(this);
		//テクスチャは呼ばれないこと前提で作って有ることと上位からも当たらないので
		this.UnloadTextures();
		base.OnDestroy();
	}

	public override void Pause()
	{
		// Pause delegates only while resumeCount is above zero, and Resume only while it is zero
		// or below.
		if(this.resumeCount > 0)
		{
			base.Pause();
		}
	}

	public override void Resume()
	{
		if(this.resumeCount <= 0)
		{
			base.Resume();
		}
	}
}

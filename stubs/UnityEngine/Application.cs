// Stand-in for the Unity engine: Application, levels' AsyncOperation, Resources, assets, Time, Debug,
// device values (Screen, SystemInfo, ...) and the attributes.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string DataDir {
			get {
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string persistentDataPath { get { return DataDir; } }
		public static string dataPath { get { return Path.Combine(DataDir, "Data"); } }
		/// <summary>
		/// Always Android in this stub, whatever machine runs it, unlike Unity, which reports the
		/// platform the player really runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string loadedLevelName { get; internal set; }

		public static void LoadLevel(string name) { LoadLevelAsync(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Queue(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Queue(name, true); }
		static AsyncOperation Queue(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation { levelName = name, additive = additive };
			EngineHost.loads.Add(op);
			return op;
		}
		public static void OpenURL(string url) { EngineHost.Report("open " + url); }
		/// <summary>
		/// Only writes a line to standard error and the program keeps running, unlike Unity, where
		/// Quit closes the player.
		/// </summary>
		public static void Quit() { Console.Error.WriteLine("Application.Quit"); }
	}

	public enum RuntimePlatform { Android = 11 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	// A level load: done at the end of the frame once allowSceneActivation is set.
	public class AsyncOperation
	{
		internal string levelName;
		internal bool additive;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public int priority { get; set; }
	}

	public static class Resources
	{
		// A text asset where src/Resources/<path> (or <path> plus an extension) exists; otherwise a
		// blank placeholder of the kind the path's folder holds.
		public static Object Load(string path)
		{
			string dir = null, file = null;
			for (string d = Directory.GetCurrentDirectory(); d != null && !Directory.Exists(dir); d = Path.GetDirectoryName(d))
				dir = Path.Combine(d, "src", "Resources");
			if (Directory.Exists(dir)) {
				string full = Path.Combine(dir, path);
				if (File.Exists(full)) file = full;
				else if (Directory.Exists(Path.GetDirectoryName(full)))
					file = Array.Find(Directory.GetFiles(Path.GetDirectoryName(full), Path.GetFileName(full) + ".*"), f => true);
			}
			if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			// Unity's Resources.Load gives null where no asset exists at the path; this stub never
			// returns null.
			string top = path.Split('/')[0];
			Object blank = top == "Prefabs" ? Prefab(path)
				: top == "Images" ? new Texture2D(1, 1)
				: top == "Sound" ? new AudioClip()
				: top == "Material" ? new Material((Shader)null)
				: path.EndsWith(".json") ? new TextAsset(new byte[0])
				: (Object)new Font();
			blank.name = Path.GetFileName(path);
			return blank;
		}

		static GameObject Prefab(string path)
		{
			GameObject prefab = new GameObject(Path.GetFileName(path), true) { blankPrefab = true };
			// A UI part finds its own movie or mesh when it wakes; a script beside it is filled as a
			// scene file fills it, its parts the root's own.
			foreach (Type part in EngineHost.PrefabParts?.Invoke(path) ?? new Type[0])
				if (part.Name.EndsWith("Parts")) prefab.Attach((Component)Activator.CreateInstance(part, true));
				else EngineHost.SceneFile(prefab, part, new System.Collections.Generic.List<Type>());
			return prefab;
		}
		/// <summary>
		/// Does nothing here, unlike Unity, which frees unreferenced assets and returns an
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public class TextAsset : Object
	{
		internal TextAsset(byte[] bytes) { this.bytes = bytes; }
		public byte[] bytes { get; private set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public class AssetBundle : Object
	{
		public Object mainAsset { get; internal set; }
		/// <summary>
		/// Never reads the file: any existing path gives a bundle whose main asset is a 1x1
		/// texture, unlike Unity, which loads the bundle's contents.
		/// </summary>
		public static AssetBundle CreateFromFile(string path) { return File.Exists(path) ? new AssetBundle { mainAsset = new Texture2D(1, 1) } : null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Time
	{
		public static float deltaTime { get { return EngineHost.frameTime; } }
		public static float time { get { return EngineHost.time; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine("[Log] " + message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("[Error] " + message); }
	}

	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 320f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless"; } }
		public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
	}

	public static class iPhoneSettings
	{
		public static string systemVersion { get { return "4.4.2"; } }
	}

	public static class Caching
	{
		public static int expirationDelay { get; set; }
		public static long maximumAvailableDiskSpace { get; set; }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { }
	}

	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}
}

// Stand-in for the Unity engine: the player loop (frames, messages, coroutines, destroys, levels)
// and the host API that the start, the tests and the plug-in stand-ins drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal const float frameTime = 1f / 30f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Type> levels = new Dictionary<string, Type>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		// Requests in flight: the next frame starts once they are answered, so every run repeats.
		static readonly List<Task> inFlight = new List<Task>();
		public static void InFlight(Task request) { lock (inFlight) inFlight.Add(request); }
		// A native plug-in's answers reach the game in the next frame (as UnitySendMessage does).
		static readonly List<Action> nextFrame = new List<Action>();
		public static void NextFrame(Action answer) { nextFrame.Add(answer); }
		static readonly Queue<Action> touchSteps = new Queue<Action>(), keySteps = new Queue<Action>();
		static bool clearTouchTarget;

		public static int frameCount { get; private set; }
		internal static float time;
		internal static Touch[] touches = new Touch[0];
		internal static KeyCode keyDown = KeyCode.None, keyUp = KeyCode.None;
		internal static TouchScreenKeyboard keyboard;

		public static Action<string> Output = Console.WriteLine;
		public static void Report(string line) { Output(line); }
		public static IEnumerable<GameObject> AllObjects { get { return objects.Where(o => !o.destroyed).ToArray(); } }
		public static string TouchTarget { get; set; }

		// OTHERS: components the level holds that no field names, each on an object of its own.
		public static void RegisterLevel(string name, Type rootComponent, params Type[] others) { RegisterLevel(name, rootComponent, Array.ConvertAll(others, t => t.Name), others); }
		// NAMES: the objects that carry the OTHERS (code finds some by name).
		public static void RegisterLevel(string name, Type rootComponent, string[] names, Type[] others) { levels[name] = rootComponent; levelOthers[name] = others; levelOtherNames[name] = names; }
		static readonly Dictionary<string, Type[]> levelOthers = new Dictionary<string, Type[]>();
		static readonly Dictionary<string, string[]> levelOtherNames = new Dictionary<string, string[]>();
		// Objects level NAME holds that the code finds by name (GameObject.Find): a blank under the
		// level's root for each path ("a/b"; a leading "NAME/" is the root itself), made before the
		// level wakes.
		public static void RegisterLevelObjects(string name, params string[] paths) { levelObjects[name] = paths; }
		static readonly Dictionary<string, string[]> levelObjects = new Dictionary<string, string[]>();
		// The start's answer for a scene-file field that a blank can't fill by its type alone (an
		// abstract part type, a list or array of parts, or a GameObject whose component the code
		// casts to a subclass): the component types the scene file holds there, in order; null
		// leaves it as Unity would (null, an empty list, or a blank object), none leaves it empty.
		public static Func<FieldInfo, Type[]> SceneParts;
		// A part level NAME holds on an object of its own called OBJECT (the code finds it by a name
		// The start's answer for a scene file's text field on an object (null leaves it empty, as
		// Unity's serializer does).
		public static Func<FieldInfo, GameObject, string> SceneText;
		// The start's answer for a blank prefab (Resources.Load("Prefabs/...")): the components its
		// root holds that the code never asks it for by type.
		public static Func<string, Type[]> PrefabParts;
		// The start's answer for a value a scene file sets on a field that is not a part (ids set
		// in the inspector): the value, or null to leave it as Unity would.
		public static Func<FieldInfo, object> SceneValues;
		// Component types the game only adds itself at run time (no scene or prefab file holds
		// them): a blank never grows them when asked, so the game's presence checks hold.
		public static Type[] RunTimeOnly = new Type[0];
		// The start's values that a scene or prefab file sets on a whole part it fills (its
		// object's state, say), set before the part wakes.
		public static Action<Component> PartValues;

		// A touch on the button; held HELD frames before it comes up (a long press), moving BY
		// pixels on the way, evenly a frame (a drag).
		public static void Tap(string buttonName, int held = 0, Vector2 by = default(Vector2))
		{
			TouchTarget = buttonName;
			touchSteps.Enqueue(() => { TouchTarget = buttonName; SetTouch(TouchPhase.Began, Vector2.zero); });
			for (int i = 1; i <= held; i++) {
				Vector2 at = new Vector2(by.x * i / held, by.y * i / held);
				touchSteps.Enqueue(() => SetTouch(by.Equals(Vector2.zero) ? TouchPhase.Stationary : TouchPhase.Moved, at));
			}
			touchSteps.Enqueue(() => { SetTouch(TouchPhase.Ended, by); clearTouchTarget = true; });
		}
		static void SetTouch(TouchPhase phase, Vector2 moved)
		{
			touches = new[] { new Touch { fingerId = 0, phase = phase, position = new Vector2(Screen.width / 2f + moved.x, Screen.height / 2f + moved.y) } };
		}
		// A key pressed stays down for FRAMES frames, then comes up.
		public static void PressKey(KeyCode key, int frames = 1)
		{
			for (int i = 0; i < frames; i++) keySteps.Enqueue(() => keyDown = key);
			keySteps.Enqueue(() => keyUp = key);
		}
		public static void SetKeyboardText(string text)
		{
			if (keyboard == null) return;
			keyboard.text = text;
			keyboard.done = true;
			keyboard.active = false;
		}

		// A URL on a host that src/HTTP/ServerManager.cs names goes to GAME_SERVER; any other gives null.
		static readonly string[] gameHosts = { "app.example", "staging-app.example", "static.example", "staging-static.example", "live-api.example", "live-staging.example" };
		public static string MapUrl(string url)
		{
			Uri u, server;
			string target = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (!Uri.TryCreate(url, UriKind.Absolute, out u) || !gameHosts.Contains(u.Host) || string.IsNullOrEmpty(target)
				|| !Uri.TryCreate(target, UriKind.Absolute, out server)) return null;
			return server.GetLeftPart(UriPartial.Authority) + u.PathAndQuery;
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Frame()
		{
			Task[] waiting;
			lock (inFlight) { waiting = inFlight.ToArray(); inFlight.Clear(); }
			Task.WaitAll(waiting, TimeSpan.FromSeconds(30));
			frameCount++;
			time = frameCount * frameTime;
			touches = new Touch[0];
			keyDown = keyUp = KeyCode.None;
			if (touchSteps.Count > 0) touchSteps.Dequeue()();
			if (keySteps.Count > 0) keySteps.Dequeue()();
			Action[] answers = nextFrame.ToArray();
			nextFrame.Clear();
			foreach (Action answer in answers) answer();

			foreach (MonoBehaviour b in Behaviours())
				if (!b.started) { b.started = true; Call(b, "Start", null); }
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "Update", null);
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && Ready(c)) Step(c);
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "LateUpdate", null);
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.waitFor is WaitForEndOfFrame) Step(c);

			foreach (AsyncOperation op in loads.ToArray()) {
				op.progress = 0.9f;
				if (!op.allowSceneActivation) continue;
				loads.Remove(op);
				Load(op.levelName, op.additive);
				op.progress = 1f;
				op.isDone = true;
			}
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (d.Value <= time + 1e-4f) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			if (clearTouchTarget) { TouchTarget = null; clearTouchTarget = false; }
		}

		// Behaviours that take part in the frame: awake, enabled, on active objects.
		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) {
						MonoBehaviour b = c as MonoBehaviour;
						if (b != null && b.awoken && b.enabled && !b.destroyed && go.activeInHierarchy) yield return b;
					}
		}

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			// What OnDestroy handlers made meanwhile (a singleton's getter) goes too, without messages.
			foreach (GameObject go in objects) {
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); levels.Clear(); levelOthers.Clear(); levelObjects.Clear(); levelOtherNames.Clear(); loads.Clear();
			touchSteps.Clear(); keySteps.Clear(); nextFrame.Clear();
			touches = new Touch[0];
			keyDown = keyUp = KeyCode.None;
			keyboard = null;
			TouchTarget = null;
			frameCount = 0;
			time = 0;
			Application.loadedLevelName = null;
			Random.Reset();
		}

		// ---- messages ----

		static MethodInfo Method(Type type, string name, object arg)
		{
			string key = type.FullName + ":" + name + ":" + arg?.GetType().FullName;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					int n = c.GetParameters().Length;
					if (c.Name == name && !c.IsGenericMethodDefinition && (n == 0 || n == 1 && (arg == null || c.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))) {
						if (m == null || n == (arg == null ? 0 : 1)) m = c;
					}
				}
			methods[key] = m;
			return m;
		}

		// Calls the method NAME (public or not) on a behaviour; an IEnumerator result runs as a coroutine.
		internal static bool Call(Component c, string name, object arg)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || Method(c.GetType(), name, arg) == null) return false;
			IEnumerator routine = Invoke(b, name, arg) as IEnumerator;
			if (routine != null) StartCoroutine(b, routine, name);
			return true;
		}

		internal static object Invoke(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = Method(b.GetType(), name, arg);
			if (m == null) { Debug.LogError("Method " + name + " not found in " + b.GetType().Name); return null; }
			try {
				return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
			} catch (Exception e) {
				LogException(e is TargetInvocationException ? e.InnerException : e);
				return null;
			}
		}

		static void LogException(Exception e) { Console.Error.WriteLine("[Exception] " + e); }

		// HELD: a component the scene file held from the start on an object that has woken already
		// (a blank asked for it later) wakes even while the object is inactive.
		internal static void Awaken(Component c, bool held = false)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken || !held && !c.gameObject.activeInHierarchy) return;
			b.awoken = true;
			c.gameObject.woke = true;
			Call(b, "Awake", null);
			if (b.enabled && !b.destroyed && c.gameObject.activeInHierarchy) Call(b, "OnEnable", null);
		}

		// GO's place in the hierarchy turned active or inactive: Awake/OnEnable or OnDisable below it.
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null) continue;
				if (!nowActive) {
					StopCoroutines(b, co => true);
					if (b.awoken && b.enabled) Call(b, "OnDisable", null);
				} else if (!b.awoken) Awaken(b);
				else if (b.enabled) Call(b, "OnEnable", null);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
		}

		static bool Ready(Coroutine c)
		{
			object w = c.waitFor;
			if (w is WaitForEndOfFrame || frameCount <= c.waitFrame) return false;
			if (w is WaitForSeconds) return time + 1e-4f >= c.waitUntil;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		// Runs the coroutine to its next yield and notes what it waits for.
		static void Step(Coroutine c)
		{
			bool more;
			try {
				more = !c.done && c.owner && c.routine.MoveNext();
			} catch (Exception e) {
				LogException(e);
				more = false;
			}
			if (!more) { Finish(c); return; }
			object w = c.routine.Current;
			c.waitFrame = frameCount;
			if (w is WaitForSeconds) c.waitUntil = time + ((WaitForSeconds)w).seconds;
			if (w is IEnumerator) w = StartCoroutine(c.owner, (IEnumerator)w, null);
			c.waitFor = w;
			if (w is Coroutine && ((Coroutine)w).done) Step(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			foreach (Coroutine waiting in coroutines.ToArray())
				if (waiting.waitFor == c && !waiting.done) Step(waiting);
		}

		// ---- destroy and copy ----

		internal static void Destroy(Object obj, float t)
		{
			if (obj) destroyQueue.Add(new KeyValuePair<Object, float>(obj, time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (comp is Transform) go = comp.gameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) Detach(c);
				go.transform.parent?.children.Remove(go.transform);
				objects.Remove(go);
				go.destroyed = true;
			} else if (comp != null) {
				Detach(comp);
				comp.gameObject.components.Remove(comp);
			} else obj.destroyed = true;
		}

		static void Detach(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				StopCoroutines(b, co => true);
				if (b.awoken && b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable", null);
				if (b.awoken) Call(b, "OnDestroy", null);
			}
			c.destroyed = true;
		}

		// Instantiate: copies an object tree (scene-file fields, with references inside the tree
		// pointing to the copies), or a plain object such as a material.
		internal static Object Copy(Object original)
		{
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null) return original.CloneObject();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(go, null, map);
			copy.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map) if (p.Key is Component) CopyFields(p.Key, p.Value, map);
			if (copy.activeInHierarchy) Wake(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject go, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(go.name) { layer = go.layer, tag = go.tag, blankPrefab = go.blankPrefab };
			map[go] = copy;
			map[go.transform] = copy.transform;
			copy.SetActive(go.activeSelf);
			copy.transform.localPosition = go.transform.localPosition;
			copy.transform.localRotation = go.transform.localRotation;
			copy.transform.localScale = go.transform.localScale;
			if (parent != null) { parent.children.Add(copy.transform); SetParentField(copy.transform, parent); }
			foreach (Component c in go.components.Skip(1)) {
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in go.transform.children) CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static readonly FieldInfo parentField = typeof(Transform).GetField("parentValue", BindingFlags.Instance | BindingFlags.NonPublic);
		static void SetParentField(Transform t, Transform parent) { parentField.SetValue(t, parent); }

		static void Wake(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Awaken(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Wake(child.gameObject);
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool engine = t.Assembly == typeof(Object).Assembly;
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !engine && (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || !Kept(f.FieldType))) continue;
					object v = f.GetValue(from);
					Object o = v as Object, mapped;
					if (o != null && map.TryGetValue(o, out mapped)) v = mapped;
					f.SetValue(to, v);
				}
			if (from is MonoBehaviour) ((MonoBehaviour)to).enabled = ((MonoBehaviour)from).enabled;
		}

		// A field type Unity's serializer keeps, alone or in an array or List; a copy makes the rest
		// (an LWF runtime instance, delegates, dictionaries) anew, as its constructor leaves them.
		static bool Kept(Type t)
		{
			Type element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : t;
			return Serialized(element) && !typeof(Delegate).IsAssignableFrom(element);
		}

		// ---- levels ----

		static void Load(string name, bool additive)
		{
			Report("level " + name);
			if (!additive) {
				foreach (GameObject go in objects.ToArray())
					if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
				Application.loadedLevelName = name;
			}
			Type type;
			if (!levels.TryGetValue(name, out type)) {
				Console.Error.WriteLine("level " + name + " is not registered: loaded an empty level");
				return;
			}
			GameObject root = new GameObject(name);
			fieldObjects = new HashSet<GameObject>();
			string[] paths;
			if (levelObjects.TryGetValue(name, out paths))
				foreach (string path in paths) {
					Transform at = root.transform;
					foreach (string part in (path.StartsWith(name + "/") ? path.Substring(name.Length + 1) : path).Split('/')) {
						at = at.Cast<Transform>().FirstOrDefault(c => c.gameObject.name == part) ?? ((GameObject)Blank(at.gameObject, part, typeof(GameObject), null)).transform;
						fieldObjects.Add(at.gameObject);
					}
				}
			// Every object of a level is there before the root wakes (Init looks for them). A held
			// part's name may be a path ("a/b/c") through the objects that fields name (the field a
			// of the root's part, then its part's field b): a field named like one of these objects
			// at its place holds that object (and its own part joins the ones it carries). So does a
			// field named like an object the level names by path, on an object above it (a scene
			// file nests the objects it holds).
			for (int i = 0; i < levelOthers[name].Length; i++) {
				string[] held = levelOtherNames[name][i].Split('/');
				GameObject at = root;
				for (int j = 0; j < held.Length - 1; j++) {
					at = at.transform.Cast<Transform>().Select(c => c.gameObject).FirstOrDefault(c => c.name == held[j]) ?? (GameObject)Blank(at, held[j], typeof(GameObject), null);
					fieldObjects.Add(at);
				}
				fieldObjects.Add(((Component)Blank(at, held[held.Length - 1], levelOthers[name][i], new List<Type>())).gameObject);
			}
			// The root names the level's main parts: a type it holds in exactly one field is one
			// object in the level, which every field of that type refers to (the held parts' own
			// fields are theirs).
			shared = new Dictionary<Type, Component>();
			foreach (IGrouping<Type, FieldInfo> g in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.IsPublic || f.GetCustomAttribute<SerializeField>() != null).GroupBy(f => f.FieldType))
				if (g.Count() == 1 && typeof(Component).IsAssignableFrom(g.Key)) shared[g.Key] = null;
			SceneFile(root, type, new List<Type>());
			shared = null;
			fieldObjects = null;
		}
		static Dictionary<Type, Component> shared;
		static HashSet<GameObject> fieldObjects;

		// What a scene file (or a prefab file) would have held: the component TYPE on GO, and for
		// each of its fields of a GameObject or Component type that is null, a blank child object
		// carrying that component, filled the same way (a type met again along the way is left
		// out); an abstract type, a list, an array or a GameObject SceneParts names holds the parts
		// it names. As Unity's serializer does, a string is never null but empty, and a list or
		// array never null.
		// Blanks carry the components the code asks of them, as blank prefabs do. Blanks wake
		// before the component that holds them.
		internal static Component SceneFile(GameObject go, Type type, List<Type> chain)
		{
			Component main = type == typeof(Transform) ? go.transform : (Component)Activator.CreateInstance(type, true);
			if (main == go.transform) return main;
			go.Attach(main);
			// A renderer that a scene file holds has its material.
			if (main is Renderer) ((Renderer)main).sharedMaterial = new Material((Shader)null);
			chain.Add(type);
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool field = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
					if (!field || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					object value = SceneValues == null ? null : SceneValues(f);
					if (value != null) { f.SetValue(main, value); continue; }
					if (f.GetValue(main) != null) continue;
					Type ft = f.FieldType;
					Type item = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
					if (ft == typeof(string)) { f.SetValue(main, (SceneText != null ? SceneText(f, go) : null) ?? ""); continue; }
					if (item != null) {
						if (!Serialized(item)) continue;
						Type[] parts = typeof(Component).IsAssignableFrom(item) && SceneParts != null ? SceneParts(f) ?? new Type[0] : new Type[0];
						IList list = ft.IsArray ? (IList)Array.CreateInstance(item, parts.Length) : (IList)Activator.CreateInstance(ft);
						for (int i = 0; i < parts.Length; i++) {
							object part = Blank(go, f.Name + i, parts[i], chain);
							if (ft.IsArray) list[i] = part; else list.Add(part);
						}
						f.SetValue(main, list);
						continue;
					}
					// A part the start names none for is left empty (the component makes its own).
					Type[] named = typeof(Component).IsAssignableFrom(ft) && SceneParts != null ? SceneParts(f) : null;
					Type part1 = ft.IsAbstract || named != null && named.Length == 0 ? named?.FirstOrDefault() : ft;
					bool typed = ft == typeof(GameObject) || part1 != null && typeof(Component).IsAssignableFrom(part1) && !part1.IsAbstract && !chain.Contains(part1);
					Component one;
					// A part the object itself carries is the one its field refers to.
					Component own = typed && part1 != null && ft != typeof(GameObject) ? go.components.FirstOrDefault(c => c != main && part1.IsInstanceOfType(c)) : null;
					// A field named like a level's held object at its place holds that object (its part
					// of the field's type, if it carries one), before the level's main part of that type.
					GameObject held = typed && own == null && fieldObjects != null ? fieldObjects.FirstOrDefault(o => o.transform.parent == go.transform && o.name == f.Name) : null;
					Component heldPart = held != null && ft != typeof(GameObject) ? held.components.FirstOrDefault(c => part1.IsInstanceOfType(c)) : null;
					if (own != null) f.SetValue(main, own);
					else if (heldPart != null) f.SetValue(main, heldPart);
					else if (held != null) f.SetValue(main, Blank(go, f.Name, ft == typeof(GameObject) ? ft : part1, chain));
					else if (shared != null && part1 != null && shared.TryGetValue(part1, out one) && one != null) f.SetValue(main, one);
					// A GameObject field the start names parts for: a prefab (never woken) where the
					// field is named one, else an object of the level carrying them.
					else if (ft == typeof(GameObject) && SceneParts != null && SceneParts(f) != null) f.SetValue(main, f.Name.EndsWith("Prefab") ? Prefab(f, chain) : ((Component)Blank(go, f.Name, SceneParts(f)[0], chain)).gameObject);
					else if (typed) f.SetValue(main, Blank(go, f.Name, ft == typeof(GameObject) ? ft : part1, chain));
					if (shared != null && part1 != null && shared.ContainsKey(part1) && shared[part1] == null) shared[part1] = (Component)f.GetValue(main);
				}
			chain.Remove(type);
			if (PartValues != null) PartValues(main);
			Awaken(main, go.woke);
			return main;
		}

		// A GameObject field for which SceneParts names parts holds a prefab (an asset, never
		// woken) carrying them; its copies are live.
		static GameObject Prefab(FieldInfo f, List<Type> chain)
		{
			Type[] parts = SceneParts == null ? null : SceneParts(f);
			if (parts == null || parts.Length == 0) return null;
			GameObject prefab = new GameObject(f.Name, true) { blankPrefab = true };
			foreach (Type part in parts) SceneFile(prefab, part, chain);
			return prefab;
		}

		static object Blank(GameObject parent, string name, Type type, List<Type> chain)
		{
			GameObject blank = fieldObjects == null ? null : fieldObjects.FirstOrDefault(o => o.name == name && Below(o.transform, parent.transform));
			if (blank == null) {
				blank = new GameObject(name) { blankPrefab = true };
				blank.transform.parent = parent.transform;
				// A scene file's part lies at its parent's own place, as a prefab's children do,
				// wherever the parent has moved to since.
				blank.transform.localPosition = Vector3.zero;
				blank.transform.localRotation = Quaternion.identity;
				blank.transform.localScale = Vector3.one;
			}
			return type == typeof(GameObject) ? (object)blank : SceneFile(blank, type, chain);
		}

		static bool Below(Transform t, Transform parent)
		{
			for (t = t.parent; t != null; t = t.parent) if (t == parent) return true;
			return false;
		}

		// The element types Unity's serializer keeps in a list or array.
		static bool Serialized(Type t)
		{
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
		}
	}
}

// Stand-in for the Unity engine: Object, GameObject, Component and Transform (the object tree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objName;
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }
		internal Object CloneObject() { Object o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }
		/// <summary>
		/// Gives the short type name, as "Cube (GameObject)", where Unity writes the full one, as
		/// "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		// A destroyed object compares equal to null and converts to false, as in the engine.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return this == (o as Object); }
		public override int GetHashCode() { return id; }

		public static void Destroy(Object obj, float t = 0f) { EngineHost.Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}
		public static Object Instantiate(Object original) { return EngineHost.Copy(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = EngineHost.Copy(original);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.objects) {
				if (!go.activeInHierarchy || go.destroyed) continue;
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return arr as Object[] ?? found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public Renderer renderer { get { return go.renderer; } }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			go.SendMessage(methodName, value, options);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool activeSelfValue = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		// An asset (a prefab from Resources) is outside the scene: no frames, never found.
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			if (!asset) EngineHost.objects.Add(this);
			Attach(new Transform());
		}
		readonly bool isAsset;
		// A blank prefab (no prefab file exists) and its copies: the component the code asks for
		// is the one the prefab file would have held, so it is added when first asked for, on the
		// object itself (GetComponent) or on a new child (GetComponentInChildren).
		internal bool blankPrefab;
		// Some component of it has run Awake.
		internal bool woke;

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here; Unity's setter throws for a tag not defined in the
		/// project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get { return !isAsset && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (value == activeSelfValue) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			if (was != activeInHierarchy) EngineHost.ActiveChanged(this, !was);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}
		public Component AddComponent(Type type)
		{
			// RequireComponent attributes on the type are not acted on here, unlike Unity's
			// AddComponent, which also adds the components they name.
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			EngineHost.Awaken(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			// Unlike Unity, whose GetComponent only looks and gives null when nothing matches, a
			// blank prefab here makes the missing component through the host; a behaviour of a
			// kind it already holds is not made and gives null.
			if (!IsBlankPrefab(type) || Holds(Kind(type))) return null;
			grewBehaviour |= Kind(type) == typeof(MonoBehaviour);
			return EngineHost.SceneFile(this, type, new List<Type>());
		}
		// A blank holds one part of a kind: one UI part (the game's parts share a base), and one
		// plain behaviour grown on asking; the code's question for another of a kind it holds (a
		// popup among a part's parents, a row's part of another list) is a check, so none grows.
		bool grewBehaviour;
		static Type Kind(Type t)
		{
			for (t = typeof(MonoBehaviour).IsAssignableFrom(t) ? t.BaseType : null; t != null && t != typeof(MonoBehaviour) && t.BaseType != typeof(MonoBehaviour); t = t.BaseType) { }
			return t;
		}
		bool Holds(Type kind) { return kind == typeof(MonoBehaviour) ? grewBehaviour : kind != null && components.Exists(c => Kind(c.GetType()) == kind); }
		bool IsBlankPrefab(Type asked) { return blankPrefab && !isAsset && !asked.IsAbstract && typeof(Component).IsAssignableFrom(asked) && Array.IndexOf(EngineHost.RunTimeOnly, asked) < 0; }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			if (all.Length > 0 || !IsBlankPrefab(typeof(T))) return all.Length > 0 ? all[0] : default(T);
			GameObject child = new GameObject(typeof(T).Name) { blankPrefab = true };
			child.transform.parent = transform;
			// Unity's GetComponentInChildren only searches; here a blank prefab with no match gets
			// a new child named after the type, holding the new component.
			return (T)(object)EngineHost.SceneFile(child, typeof(T), new List<Type>());
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components) if (c is T) found.Add((T)(object)c);
			foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, found);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour) received |= EngineHost.Call(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// "name" or "a/b/c", over active objects only.
		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.objects) {
				if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				int i = path.Length - 2;
				for (; i >= 0 && t.parent != null && t.parent.name == path[i]; i--) t = t.parent;
				if (i < 0 && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform root { get { return parentValue == null ? this : parentValue.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// Setting the parent keeps the world position, rotation and scale, as in the engine.
		public Transform parent {
			get { return parentValue; }
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool was = gameObject.activeInHierarchy;
				parentValue?.children.Remove(this);
				parentValue = value;
				value?.children.Add(this);
				position = p; rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
				if (was != gameObject.activeInHierarchy) EngineHost.ActiveChanged(gameObject, !was);
			}
		}

		public Vector3 position {
			get { return parentValue == null ? localPosition : parentValue.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = parentValue == null ? value : parentValue.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation {
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}
		public Vector3 lossyScale {
			get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
		}
		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentValue == null ? local : parentValue.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix {
			get {
				Vector3 s = localScale;
				Matrix4x4 inv = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1 / s.x, 1 / s.y, 1 / s.z))
					* Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(localRotation), Vector3.one)
					* Matrix4x4.TRS(-localPosition, Quaternion.identity, Vector3.one);
				return parentValue == null ? inv : inv * parentValue.worldToLocalMatrix;
			}
		}
		// Moves along the object's own axes.
		public void Translate(float x, float y, float z) { position = position + rotation * new Vector3(x, y, z); }
	}
}

// Stand-in for the iTween tween library: a working replacement that tweens on the frame loop.
// Each tween is an iTween component on its target that moves the named values over `time` (after
// `delay`) and sends onstart/onupdate/oncomplete to their targets by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only ten of iTween's ease types exist here; a text easetype naming another one, such as
	/// easeInOutCubic, makes Enum.Parse in Launch throw.
	/// </summary>
	public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeOutCubic, easeInSine, easeOutSine, easeInExpo, easeOutExpo, easeOutBounce, linear }

	static readonly List<iTween> tweens = new List<iTween>();

	string kind;				// "move", "scale", "rotate" or "color"
	Hashtable args;
	bool isLocal, running, paused, stopped;
	float time, delay, clock;
	EaseType easeType;
	Vector3 from, to;
	Vector3? fixedTo;			// the end point of a From tween, taken at launch
	Renderer[] renderers;
	Color[] fromColors, toColors;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		// An odd trailing item is dropped silently, whereas iTween's Hash logs an error and
		// returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>
	/// These return the new component, whereas iTween's matching methods return nothing.
	/// </summary>
	public static iTween MoveTo(GameObject target, Hashtable args) { return Launch(target, "move", args, false); }
	public static iTween MoveFrom(GameObject target, Hashtable args) { return Launch(target, "move", args, true); }
	public static iTween MoveBy(GameObject target, Hashtable args) { return Launch(target, "moveby", args, false); }
	public static iTween ScaleTo(GameObject target, Hashtable args) { return Launch(target, "scale", args, false); }
	public static iTween ScaleFrom(GameObject target, Hashtable args) { return Launch(target, "scale", args, true); }
	public static iTween RotateTo(GameObject target, Hashtable args) { return Launch(target, "rotate", args, false); }
	public static iTween FadeTo(GameObject target, Hashtable args) { return Launch(target, "color", args, false); }
	public static iTween ColorTo(GameObject target, Color color, float time) { return Launch(target, "color", Hash("color", color, "time", time), false); }

	// Not a tween: moves the position part of the way to its target in this frame (called every frame).
	public static void MoveUpdate(GameObject target, Hashtable args)
	{
		args = Clean(args);
		bool local = Bool(args, "islocal", false);
		float t = Float(args, "time", 1f);
		Vector3 current = Get("move", local, target.transform);
		Set("move", local, target.transform, Lerp(current, Target("move", args, current), t > 0 ? Math.Min(1f, Time.deltaTime / t) : 1f));
	}

	public static void Stop() { foreach (iTween t in tweens.ToArray()) t.Dispose(); }
	public static void Stop(GameObject target) { foreach (iTween t in On(target)) t.Dispose(); }
	public static void Pause(GameObject target) { foreach (iTween t in On(target)) t.paused = true; }
	public static void Resume(GameObject target) { foreach (iTween t in On(target)) t.paused = false; }

	static List<iTween> On(GameObject target) { return tweens.FindAll(t => t.gameObject == target); }

	static Hashtable Clean(Hashtable args) { return new Hashtable(args, StringComparer.OrdinalIgnoreCase); }

	static iTween Launch(GameObject target, string kind, Hashtable args, bool isFrom)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = Clean(args);
		tween.isLocal = Bool(tween.args, "islocal", false);
		tween.time = Float(tween.args, "time", 1f);
		tween.delay = Float(tween.args, "delay", 0f);
		object ease = tween.args["easetype"];
		tween.easeType = ease is EaseType ? (EaseType)ease : ease != null ? (EaseType)Enum.Parse(typeof(EaseType), ease.ToString()) : EaseType.easeOutExpo;
		if (isFrom) {
			// A From tween jumps to the given values now and goes back to where the object was.
			Vector3 original = Get(kind, tween.isLocal, target.transform);
			Set(kind, tween.isLocal, target.transform, Target(kind, tween.args, original));
			tween.fixedTo = original;
		}
		tweens.Add(tween);
		return tween;
	}

	void Update()
	{
		if (paused || stopped) return;
		clock += Time.deltaTime;
		if (clock < delay) return;
		if (!running) Begin();
		float t = time > 0 ? Math.Min(1f, (clock - delay) / time) : 1f;
		Apply(Ease(easeType, t));
		Callback("onupdate");
		if (t >= 1f) {
			Callback("oncomplete");
			Dispose();
		}
	}

	void OnDestroy() { stopped = true; tweens.Remove(this); }

	void Begin()
	{
		running = true;
		// A newer tween of the same kind on the same object takes over from a running one.
		foreach (iTween other in On(gameObject))
			if (other != this && other.running && other.kind == kind) other.Dispose();
		if (kind == "color") {
			renderers = gameObject.GetComponentsInChildren<Renderer>();
			fromColors = new Color[renderers.Length];
			toColors = new Color[renderers.Length];
			for (int i = 0; i < renderers.Length; i++) {
				fromColors[i] = toColors[i] = renderers[i].material.color;
				if (args.Contains("color")) toColors[i] = (Color)args["color"];
				if (args.Contains("alpha")) toColors[i].a = Float(args, "alpha", 1f);
			}
		} else {
			from = Get(kind, isLocal, transform);
			to = fixedTo ?? Target(kind, args, from);
		}
		Callback("onstart");
	}

	void Apply(float e)
	{
		if (kind == "color") {
			for (int i = 0; i < renderers.Length; i++)
				if (renderers[i]) renderers[i].material.color = Lerp(fromColors[i], toColors[i], e);
		} else Set(kind, isLocal, transform, Lerp(from, to, e));
	}

	void Dispose()
	{
		stopped = true;
		tweens.Remove(this);
		Destroy(this);
	}

	static Vector3 Get(string kind, bool local, Transform tr)
	{
		switch (kind) {
		case "scale": return tr.localScale;
		case "rotate": return local ? tr.localEulerAngles : tr.rotation.eulerAngles;
		case "moveby": return tr.position;
		default: return local ? tr.localPosition : tr.position;
		}
	}

	static void Set(string kind, bool local, Transform tr, Vector3 v)
	{
		switch (kind) {
		case "scale": tr.localScale = v; break;
		case "rotate": if (local) tr.localEulerAngles = v; else tr.rotation = Quaternion.Euler(v.x, v.y, v.z); break;
		case "moveby": tr.position = v; break;
		default: if (local) tr.localPosition = v; else tr.position = v; break;
		}
	}

	// The end point: the current values with those the arguments name put in (added, for MoveBy).
	static Vector3 Target(string kind, Hashtable args, Vector3 current)
	{
		string whole = kind == "scale" ? "scale" : kind == "rotate" ? "rotation" : kind == "moveby" ? "amount" : "position";
		Vector3 v = kind == "moveby" ? Vector3.zero : current;
		object given = args[whole];
		if (given is Transform) v = kind == "scale" ? ((Transform)given).localScale : ((Transform)given).position;
		else if (given is Vector3) v = (Vector3)given;
		v = new Vector3(Float(args, "x", v.x), Float(args, "y", v.y), Float(args, "z", v.z));
		if (kind == "moveby") return current + v;
		if (kind == "rotate")	// the short way round
			v = new Vector3(current.x + ShortAngle(v.x - current.x), current.y + ShortAngle(v.y - current.y), current.z + ShortAngle(v.z - current.z));
		return v;
	}

	static float ShortAngle(float d)
	{
		d %= 360f;
		return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	static Color Lerp(Color a, Color b, float t)
	{
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}

	static float Float(Hashtable args, string key, float fallback) { return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback; }
	static bool Bool(Hashtable args, string key, bool fallback) { return args.Contains(key) ? (bool)args[key] : fallback; }

	void Callback(string name)
	{
		string method = args[name] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = args[name + "target"] as GameObject ?? gameObject;
		if (target) target.SendMessage(method, args[name + "params"], SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType type, float t)
	{
		switch (type) {
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return t * (2f - t);
		case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
		case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
		case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
		case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
		case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
		case EaseType.easeOutBounce:
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		default: return t;
		}
	}
}

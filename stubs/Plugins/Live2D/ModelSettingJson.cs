// Stand-in for the Live2D Cubism 2 Unity framework's ModelSettingJson: reads the settings text it is given.
// A blank or missing text gives empty settings. Keys as in Cubism 2's model.json: "model",
// "textures", "physics", "pose", "expressions" [{name, file}], "motions" {group: [{file, sound,
// fade_in, fade_out}]}, "init_param" and "init_parts_visible" [{id, value}]; the game's own
// additions are read from "loop" (in a motion), "eye_center" {x, y} and "reactions" [{motion,
// position {x, y}, rect {x, y, width, height}}].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Parses the settings text once and answers each getter by walking the parsed tree again; a key
/// that is absent or JSON null gives null text, an empty list or that getter's default (fades 1000,
/// values 0, loop false, eye centre 0.5, 0.5).
/// </summary>
public class ModelSettingJson
{
	readonly JsonElement root;

	public ModelSettingJson(byte[] bytes)
	{
		string text = bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes).Trim('\uFEFF', ' ', '\r', '\n', '\t');
		root = JsonDocument.Parse(text.Length == 0 ? "{}" : text).RootElement.Clone();
	}

	static JsonElement? Get(JsonElement e, string key)
	{
		JsonElement value;
		return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out value) && value.ValueKind != JsonValueKind.Null ? value : (JsonElement?)null;
	}

	static JsonElement[] List(JsonElement e, string key)
	{
		JsonElement? list = Get(e, key);
		return list.HasValue && list.Value.ValueKind == JsonValueKind.Array ? list.Value.EnumerateArray().ToArray() : new JsonElement[0];
	}

	static string Text(JsonElement e, string key)
	{
		JsonElement? value = Get(e, key);
		return value.HasValue ? value.Value.GetString() : null;
	}

	static float Number(JsonElement e, string key, float fallback)
	{
		JsonElement? value = Get(e, key);
		return value.HasValue ? value.Value.GetSingle() : fallback;
	}

	public string getModelFile() { return Text(root, "model"); }
	public string getPhysicsFile() { return Text(root, "physics"); }
	public string getPoseFile() { return Text(root, "pose"); }
	public string[] getTextureFiles() { return List(root, "textures").Select(e => e.GetString()).ToArray(); }
	public string[] getExpressionNames() { return List(root, "expressions").Select(e => Text(e, "name")).ToArray(); }
	public string[] getExpressionFiles() { return List(root, "expressions").Select(e => Text(e, "file")).ToArray(); }

	// Motion groups: null when the settings have none.
	public string[] getMotionGroupNames()
	{
		JsonElement? motions = Get(root, "motions");
		return motions.HasValue ? motions.Value.EnumerateObject().Select(p => p.Name).ToArray() : null;
	}

	public bool existMotion(string name) { return Get(root, "motions").HasValue && Get(Get(root, "motions").Value, name).HasValue; }
	public int getMotionNum(string name) { return Motions(name).Length; }

	JsonElement[] Motions(string name)
	{
		JsonElement? motions = Get(root, "motions");
		return motions.HasValue ? List(motions.Value, name) : new JsonElement[0];
	}

	JsonElement Motion(string name, int no)
	{
		JsonElement[] list = Motions(name);
		// A number out of range gives an undefined element, which Get treats as having no keys, so
		// the motion getters fall back to null or their defaults.
		return no >= 0 && no < list.Length ? list[no] : default(JsonElement);
	}

	public string getMotionFile(string name, int no) { return Text(Motion(name, no), "file"); }
	public string getMotionSound(string name, int no) { return Text(Motion(name, no), "sound"); }
	public int getMotionFadeIn(string name, int no) { return (int)Number(Motion(name, no), "fade_in", 1000); }
	public int getMotionFadeOut(string name, int no) { return (int)Number(Motion(name, no), "fade_out", 1000); }

	public bool getMotionLoop(string name, int no)
	{
		JsonElement? loop = Get(Motion(name, no), "loop");
		return loop.HasValue && loop.Value.GetBoolean();
	}

	public int getInitParamNum() { return List(root, "init_param").Length; }
	public string getInitParamID(int i) { return Text(List(root, "init_param")[i], "id"); }
	public float getInitParamValue(int i) { return Number(List(root, "init_param")[i], "value", 0f); }
	public int getInitPartsVisibleNum() { return List(root, "init_parts_visible").Length; }
	public string getInitPartsVisibleID(int i) { return Text(List(root, "init_parts_visible")[i], "id"); }
	public float getInitPartsVisibleValue(int i) { return Number(List(root, "init_parts_visible")[i], "value", 0f); }

	// The eye centre on the model canvas (0..1); the middle when not given.
	public Vector2 getEyeCenterPosition()
	{
		JsonElement? eye = Get(root, "eye_center");
		return eye.HasValue ? new Vector2(Number(eye.Value, "x", 0.5f), Number(eye.Value, "y", 0.5f)) : new Vector2(0.5f, 0.5f);
	}

	public int getReactionsNum() { return List(root, "reactions").Length; }
	public string getReactionsMotionTag(int i) { return Text(List(root, "reactions")[i], "motion"); }

	public Vector2 getReactionsPosition(int i)
	{
		JsonElement? position = Get(List(root, "reactions")[i], "position");
		return position.HasValue ? new Vector2(Number(position.Value, "x", 0f), Number(position.Value, "y", 0f)) : new Vector2(0f, 0f);
	}

	public Rect getReactionsRect(int i)
	{
		JsonElement? rect = Get(List(root, "reactions")[i], "rect");
		return rect.HasValue
			? new Rect(Number(rect.Value, "x", 0f), Number(rect.Value, "y", 0f), Number(rect.Value, "width", 0f), Number(rect.Value, "height", 0f))
			: new Rect(0f, 0f, 0f, 0f);
	}
}

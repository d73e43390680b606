// Stand-in for the Live2D Cubism 2 SDK core (namespace live2d): state only, draws nothing.
// A model loads blank (its .moc data is art) and keeps the parameters set on it; a motion keeps
// the length its .mtn text gives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace live2d
{
	public static class Live2D
	{
		public static void init() { }
	}

	public static class UtSystem
	{
		// Follows the engine's clock.
		public static long getUserTimeMSec() { return (long)(Time.time * 1000f); }
	}

	public class PartsDataID
	{
		static readonly Dictionary<string, PartsDataID> ids = new Dictionary<string, PartsDataID>();
		public readonly string id;

		PartsDataID(string id) { this.id = id; }

		public static PartsDataID getID(string id)
		{
			PartsDataID partsId;
			if (!ids.TryGetValue(id, out partsId)) ids[id] = partsId = new PartsDataID(id);
			return partsId;
		}
	}

	public class ALive2DModel
	{
		readonly List<string> paramIds = new List<string>();
		readonly List<float> paramValues = new List<float>();
		float[] savedValues = new float[0];
		readonly List<string> partsIds = new List<string>();
		readonly Dictionary<string, float> partsOpacity = new Dictionary<string, float>();

		// A parameter the model has not seen yet is added with the value 0.
		public int getParamIndex(string id)
		{
			int index = paramIds.IndexOf(id);
			if (index >= 0) return index;
			paramIds.Add(id);
			paramValues.Add(0f);
			return paramIds.Count - 1;
		}

		public int getPartsDataIndex(PartsDataID id)
		{
			if (!partsIds.Contains(id.id)) partsIds.Add(id.id);
			return partsIds.IndexOf(id.id);
		}

		public float getParamFloat(string id) { return paramValues[getParamIndex(id)]; }

		public void setParamFloat(int index, float value) { paramValues[index] = value; }

		// With a weight below 1 the new value is blended into the current one.
		public void setParamFloat(string id, float value, float weight = 1f)
		{
			int index = getParamIndex(id);
			paramValues[index] = paramValues[index] * (1f - weight) + value * weight;
		}

		public void addToParamFloat(string id, float value, float weight = 1f)
		{
			int index = getParamIndex(id);
			paramValues[index] += value * weight;
		}

		public void setPartsOpacity(string id, float opacity) { partsOpacity[id] = opacity; }

		public void saveParam() { savedValues = paramValues.ToArray(); }

		public void loadParam()
		{
			for (int i = 0; i < savedValues.Length; i++) paramValues[i] = savedValues[i];
		}

		public float getCanvasWidth() { return 0f; }
		public float getCanvasHeight() { return 0f; }
		public void update() { }
	}

	// What a model needs for drawing (textures, layer, matrix) is taken and dropped: nothing is drawn.
	public class Live2DModelUnity : ALive2DModel
	{
		public static Live2DModelUnity loadModel(byte[] mocBytes) { return new Live2DModelUnity(); }

		public void setTexture(int no, Texture2D texture) { }
		public void deleteTextures() { }
		public void setLayer(int layer) { }
		public void setRenderMode(int mode) { }
		public void setMatrix(Matrix4x4 matrix) { }
		public void draw() { }
	}

	public class AMotion
	{
		public int fadeInMSec, fadeOutMSec;
		public bool loop;
		// How long one play lasts; a negative length never ends (expressions).
		public long durationMSec = -1;

		public void setFadeIn(int msec) { fadeInMSec = msec; }
		public void setFadeOut(int msec) { fadeOutMSec = msec; }
		public void setLoop(bool loop) { this.loop = loop; }
	}

	public class Live2DMotion : AMotion
	{
		// Reads the .mtn text: "$fps=N" (30 if absent) and one "PARAM=v0,v1,..." line per
		// parameter, a value per frame; the motion lasts as many frames as its longest line.
		public static Live2DMotion loadMotion(byte[] bytes)
		{
			int fps = 30, frames = 0;
			foreach (string raw in Encoding.UTF8.GetString(bytes).Split('\n')) {
				string line = raw.Trim();
				int eq = line.IndexOf('=');
				if (line.Length == 0 || line[0] == '#' || eq < 0) continue;
				if (line.StartsWith("$fps", StringComparison.Ordinal)) fps = int.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture);
				else if (line[0] != '$') frames = Math.Max(frames, line.Substring(eq + 1).Split(',').Length);
			}
			return new Live2DMotion { durationMSec = frames * 1000L / fps };
		}
	}
}

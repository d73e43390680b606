/*
 * Sets out a render factory that tracks text renderers, textures and materials for each movie. The
 * checks report through callbacks, not return values: CheckSetText hands over TextData, and
 * CheckTexture hands over a Material, the key name passed in and a loading flag. The three Get*Map
 * methods expose the string-keyed dictionaries directly, so callers can change the factory's state
 * through them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LWF {
	public interface IRenderFactoryEx {
		void CheckSetText(Movie movie, string name, global::CheckSetTextDelegate callback);
		void SetTextRenderer(Movie movie, string name, UnityRenderer.TextRendererEx textRenderer);
		void RemoveTextRenderer(Movie movie, string name, UnityRenderer.TextRendererEx textRenderer);
		void CheckTexture(Movie movie, string targetFilename, global::CheckImagePoolDelegate callback, string keyname);
		void AddAsyncLoadingTexture(string name, string defname, string replacename);
		void RemoveAsyncLoadingTexture(string name);
		void SetLocalToWolrdMatrix(Matrix4x4 matrix);
		Matrix4x4 GetLocalToWolrdMatrix();
		void ReloadTextures(LWF lwf);
		void UnloadTextures(LWF lwf);
		void SetTextureNameMap(string key, string name);
		Dictionary<string, List<UnityRenderer.TextRendererEx>> GetTextRendererMap();
		Dictionary<string, TextData> GetTextMap();
		Dictionary<string, Material> GetTextureMap();
		void AddChangeTextures(string defname);
		bool isUnloadTexture();
		void RemoveReloadTextureNameMap(string key);
	}
}

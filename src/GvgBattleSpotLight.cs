/*
 * Loads a PNG from _texPath on Awake and sets it as m_baseMat's main texture.
 */
using UnityEngine;

public class GvgBattleSpotLight : MonoBehaviour {
	public Material m_baseMat;
	public string _texPath = string.Empty;

	void Awake () {
		Texture2D lightTex = GlobalObject.Disk.LoadTexture (_texPath, ".png", false);
		m_baseMat.mainTexture = lightTex;
	}
}

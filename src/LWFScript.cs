/*
 * Loads an LWF animation into an LWFObjectEx on the same object, reusing one that is already
 * attached, starts the root movie at its lwfStart label with input turned off, and forces one
 * execution step at once.
 */
using UnityEngine;

/**
 * LWFシーン
 */
[ExecuteInEditMode]
public class LWFScript : MonoBehaviour {
	/**
	 * シーンの最大領域 (プレビュー用)
	 */
	public int Width;
	public int Height;

	public string Dir = string.Empty;
	public string File = string.Empty;

	/// <summary>
	/// An empty File falls back to Dir, so Dir abc gives LWF/abc/abc.
	/// </summary>
	public string Path { get { return string.Format("LWF/{0}/{1}", Dir, File == string.Empty ? Dir : File); } }
	public string TextureDir { get { return "LWF/" + Dir + "/"; } }
	public string TexturePath { get { return string.Format("LWF/{0}/{0}_tex.png", Dir); } }

	public void Init() {
		LWFObjectEx lwfObject = gameObject.GetComponent<LWFObjectEx>();
		if (lwfObject == null) {
			lwfObject = gameObject.AddComponent<LWFObjectEx>();
		}
		lwfObject.LoadByName(Dir, File);
		lwfObject.GotoAndPlayMovie("_root", "lwfStart", false);
		lwfObject.lwf.interactive = false;
		lwfObject.lwf.ForceExec(null, null);
	}
}

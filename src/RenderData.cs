/*
 * Records which layers and cameras RenderManager has lent to one object, along with the draw depth
 * and parent that child data stack on. When the object is destroyed, it gives them back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RenderManagerが描画レイヤーとカメラを割り当てたオブジェクトに付く。
/// 子はGetComponent&lt;RenderData&gt;で親を辿り、その上に重ねて描く。
/// </summary>
public class RenderData : MonoBehaviour
{
	/// <summary>
	/// 親の描画データ（nullならメインカメラの上）
	/// </summary>
	[HideInInspector]
	public RenderData parent;

	/// <summary>
	/// このデータの内容を描くカメラのdepth
	/// </summary>
	[HideInInspector]
	public float depth;

	/// <summary>
	/// このデータが持つレイヤーとカメラ。破棄した時にRenderManagerへ返す
	/// </summary>
	[HideInInspector]
	public List<int> layers = new List<int>();
	[HideInInspector]
	public List<Camera> cameras = new List<Camera>();

	/// <summary>
	/// この上に重ねる子たちが共有するレイヤー（種類ごと）
	/// </summary>
	[HideInInspector]
	public Dictionary<string, int> sharedLayers = new Dictionary<string, int>();

	/// <summary>
	/// レイヤーを割り当て直す（作った時と同じ呼び出し）。suspendedの間はレイヤーを返している
	/// </summary>
	[HideInInspector]
	public System.Action retake;
	[HideInInspector]
	public bool suspended;

	private void OnDestroy()
	{
		// Release ignores data RenderManager no longer tracks, so data already freed by reset is
		// not freed twice.
		if (Singleton<RenderManager>.instance != null) {
			Singleton<RenderManager>.instance.release(this);
		}
	}
}

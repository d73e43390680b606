/*
 * Lends layers 8 to 31, leaving out the one named Top, to RenderData objects, giving each one its
 * own camera that draws only that layer at a depth offset from its parent. Upper and Live2D-front
 * data share one layer per parent and kind, while scroll data gets a mask layer and a scroll layer
 * of its own. Each create call stores itself as retake, so resume can rebuild everything suspend
 * or release returned. Freed layers go back into a sorted free list, and the lowest is handed out
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 描画レイヤーとそのカメラを割り当てる。メインカメラは0-4、トップカメラは"Top"を描き、
/// それ以外のレイヤーを描画データ(RenderData)ごとに貸し出す。
/// </summary>
public class RenderManager : Singleton<RenderManager>
{
	// 貸し出すレイヤーの範囲
	private const int firstLayer = 8;
	private const int lastLayer = 31;

	// カメラのdepth（親のdepthからの差）
	private const float scrollDepth = 1.0f;
	private const float live2DFrontDepth = 5.0f;
	private const float upperDepth = 10.0f;
	private const float topDepth = 100.0f;

	private Camera topCamera;
	private List<int> freeLayers;
	private List<RenderData> renderDataList = new List<RenderData>();

	// 親を持たない描画データの共有レイヤーとそのカメラ
	private Dictionary<string, int> rootSharedLayers = new Dictionary<string, int>();
	private List<Camera> rootCameras = new List<Camera>();

	/// <summary>
	/// ワールド(worldWidth x worldHeight)が画面に収まるビューポート。
	/// 画面が縦長なら上下を空ける（横長の時の左右はOutSideMaskが隠す）
	/// </summary>
	public Rect GetViewPortRect()
	{
		// If the screen is narrower than the world, the height shrinks and the view is centred: at
		// half the world aspect, h is 0.5 and the rect starts at y = 0.25.
		float screenAspect = (float)Screen.width / Screen.height;
		float worldAspect = Seisyunhime.worldWidth / Seisyunhime.worldHeight;
		if (screenAspect < worldAspect) {
			float h = screenAspect / worldAspect;
			return new Rect(0.0f, (1.0f - h) / 2.0f, 1.0f, h);
		}
		return new Rect(0.0f, 0.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// "Top"レイヤー（ローディング等）を一番手前に描くカメラ
	/// </summary>
	public void createTopCamera()
	{
		if (this.topCamera == null) {
			this.topCamera = createCamera("TopCamera", LayerMask.NameToLayer("Top"), topDepth);
		}
	}

	/// <summary>
	/// 親の上に重ねて描く。同じ親の下では一つのレイヤーを共有する
	/// </summary>
	public UpperRenderData createUpperRenderData(GameObject go, RenderDataSetupFunc func, RenderData parent = null)
	{
		// With a scroll parent at depth 1, this data sits at depth 11.
		UpperRenderData rd = getRenderData<UpperRenderData>(go, parent, upperDepth);
		rd.retake = () => createUpperRenderData(go, func, parent);
		// Only the first upper data under a parent allocates a layer and camera; later ones reuse
		// it.
		rd.layer = sharedLayer(parent, "upper", upperDepth);
		func(rd);
		return rd;
	}

	/// <summary>
	/// Live2Dの手前に描く。同じ親の下では一つのレイヤーを共有する
	/// </summary>
	public Live2DFrontRenderData createLive2DFrontRenderData(GameObject go, RenderDataSetupFunc func, RenderData parent)
	{
		Live2DFrontRenderData rd = getRenderData<Live2DFrontRenderData>(go, parent, live2DFrontDepth);
		rd.retake = () => createLive2DFrontRenderData(go, func, parent);
		rd.layer = sharedLayer(parent, "live2DFront", live2DFrontDepth);
		func(rd);
		return rd;
	}

	/// <summary>
	/// スクロール領域。マスク用と中身用のレイヤーを一つずつ持つ
	/// </summary>
	public ScrollRenderData createScrollRenderData(GameObject go, RenderDataSetupFunc func, RenderData parent)
	{
		ScrollRenderData rd = getRenderData<ScrollRenderData>(go, parent, scrollDepth);
		rd.retake = () => createScrollRenderData(go, func, parent);
		// 初回だけ割り当てる（initRenderが何度呼ばれても同じレイヤー）
		if (rd.layers.Count == 0) {
			rd.maskLayer = allocLayer();
			rd.scrollLayer = allocLayer();
			rd.layers.Add(rd.maskLayer);
			rd.layers.Add(rd.scrollLayer);
			rd.cameras.Add(createCamera("ScrollMaskCamera", rd.maskLayer, rd.depth));
			// The scroll content camera sits half a step above its mask camera.
			Camera scrollCamera = createCamera("ScrollCamera", rd.scrollLayer, rd.depth + 0.5f);
			// 後のカメラが上に描けるよう、描画後に深度をクリアする
			scrollCamera.gameObject.AddComponent<ScrollCameraScript>();
			rd.cameras.Add(scrollCamera);
		}
		func(rd);
		return rd;
	}

	/// <summary>
	/// 全ての描画データを解放する（シーンを丸ごと読み替える時）
	/// </summary>
	public void reset()
	{
		// Iterates over a copy because release removes entries from the list.
		foreach (RenderData rd in new List<RenderData>(this.renderDataList)) {
			release(rd);
		}
		foreach (int layer in this.rootSharedLayers.Values) {
			freeLayer(layer);
		}
		this.rootSharedLayers.Clear();
		foreach (Camera camera in this.rootCameras) {
			if (camera != null) {
				Destroy(camera.gameObject);
			}
		}
		this.rootCameras.Clear();
	}

	/// <summary>
	/// 描画データのレイヤーとカメラを返す
	/// </summary>
	public void release(RenderData rd)
	{
		// Data that is not tracked is ignored, so releasing twice frees nothing twice.
		if (!this.renderDataList.Remove(rd)) {
			return;
		}
		returnLayers(rd);
	}

	/// <summary>
	/// 離れたシーン（SceneManagerが残して隠す）の描画データのレイヤーとカメラを返す
	/// </summary>
	public void suspend(GameObject scene)
	{
		foreach (RenderData rd in scene.GetComponentsInChildren<RenderData>(true)) {
			// Suspended data stays tracked, so a later release still removes it.
			if (this.renderDataList.Contains(rd) && !rd.suspended) {
				returnLayers(rd);
				rd.suspended = true;
			}
		}
	}

	/// <summary>
	/// 戻ったシーンの描画データにレイヤーとカメラを割り当て直す（親から順に）
	/// </summary>
	public void resume(GameObject scene)
	{
		foreach (RenderData rd in scene.GetComponentsInChildren<RenderData>(true)) {
			if (rd.suspended) {
				rd.suspended = false;
				// Runs the original create call again, which allocates new layers and cameras.
				rd.retake();
			}
		}
	}

	private void returnLayers(RenderData rd)
	{
		foreach (int layer in rd.layers) {
			freeLayer(layer);
		}
		rd.layers.Clear();
		// Clearing the shared map makes children allocate a new shared layer on their next create.
		rd.sharedLayers.Clear();
		foreach (Camera camera in rd.cameras) {
			if (camera != null) {
				Destroy(camera.gameObject);
			}
		}
		rd.cameras.Clear();
	}

	/// <summary>
	/// goの描画データ（無ければ付ける）。depthは親のdepth+depthOffset
	/// </summary>
	private T getRenderData<T>(GameObject go, RenderData parent, float depthOffset) where T : RenderData
	{
		T rd = go.GetComponent<T>();
		if (rd == null) {
			rd = go.AddComponent<T>();
		}
		// 既に付いていた描画データも貸し出し中に数える（release、suspendで返せるように）
		if (!this.renderDataList.Contains(rd)) {
			this.renderDataList.Add(rd);
		}
		rd.parent = parent;
		rd.depth = parentDepth(parent) + depthOffset;
		return rd;
	}

	private float parentDepth(RenderData parent)
	{
		return (parent != null) ? parent.depth : 0.0f;
	}

	/// <summary>
	/// 親の上に共有するレイヤー。無ければ割り当ててカメラを作る（親が破棄されたら返す）
	/// </summary>
	private int sharedLayer(RenderData parent, string kind, float depthOffset)
	{
		// Data without a parent shares root layers, which only reset frees.
		Dictionary<string, int> shared = (parent != null) ? parent.sharedLayers : this.rootSharedLayers;
		int layer;
		if (!shared.TryGetValue(kind, out layer)) {
			layer = allocLayer();
			shared[kind] = layer;
			Camera camera = createCamera(kind + "Camera", layer, parentDepth(parent) + depthOffset);
			if (parent != null) {
				// The shared layer is owned by the parent, so it is freed together with the
				// parent.
				parent.layers.Add(layer);
				parent.cameras.Add(camera);
			} else {
				this.rootCameras.Add(camera);
			}
		}
		return layer;
	}

	private int allocLayer()
	{
		// Built on first use, leaving out the layer named Top.
		if (this.freeLayers == null) {
			this.freeLayers = new List<int>();
			int top = LayerMask.NameToLayer("Top");
			for (int i = firstLayer; i <= lastLayer; i++) {
				if (i != top) {
					this.freeLayers.Add(i);
				}
			}
		}
		if (this.freeLayers.Count == 0) {
			// 足りない時は最後のレイヤーを重ねて使う
			Debug.LogError("RenderManager: no free layer");
			// Once the range is used up, every further request gets layer 31 and they all share
			// it.
			return lastLayer;
		}
		int layer = this.freeLayers[0];
		this.freeLayers.RemoveAt(0);
		return layer;
	}

	private void freeLayer(int layer)
	{
		if (this.freeLayers != null && !this.freeLayers.Contains(layer)) {
			this.freeLayers.Add(layer);
			// Kept sorted so the lowest free layer is reused first.
			this.freeLayers.Sort();
		}
	}

	/// <summary>
	/// layerだけを描くカメラ。設定はメインカメラと同じで、下のカメラの絵は消さない
	/// </summary>
	private Camera createCamera(string name, int layer, float depth)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = base.gameObject.transform;
		Camera camera = go.AddComponent<Camera>();
		Seisyunhime.setDefaultCameraSetting(camera);
		// Clearing only depth keeps the image drawn by lower cameras.
		camera.clearFlags = CameraClearFlags.Depth;
		// Draws one layer only, for example layer 9 gives mask 512.
		camera.cullingMask = 1 << layer;
		camera.depth = depth;
		camera.rect = GetViewPortRect();
		return camera;
	}
}

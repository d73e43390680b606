//
// Live2DModel用の改造ローダー
// このスクリプトはLive2Dモデルを、Unityのオブジェクトにテクスチャ投影する
//
using UnityEngine;

/// <summary>
/// Awake renders the referenced model into a 1024 x 1024 texture and shows it on a plane mesh of
/// the model's width and height, parented under the model; l2dModel must be assigned before Awake.
/// </summary>
public class Live2DTexturePlane : MonoBehaviour {
    public Live2DModel l2dModel;            // 参照元のLive2Dモデル

    Live2DToTextureHelper textureHelper;

    void Awake() {
        textureHelper = new Live2DToTextureHelper();
        textureHelper.setup(l2dModel, 1024, 1024);

        // layer with transparent
        GameObject planeObject = CreateMesh.createPlaneObject(l2dModel.width, l2dModel.height, l2dModel.transform.position, new Material(Shader.Find("LWF/Normal")), textureHelper.getTexture(), "Live2D render plane");
		planeObject.transform.parent = l2dModel.transform;
	}
}

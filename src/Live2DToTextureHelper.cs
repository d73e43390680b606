/*
 * Renders a Live2DModel into a RenderTexture through a camera parented under the model that sees
 * only the model's layer. setup stores the model, size and optional layer name and then calls
 * init, which puts the model on that layer, creates or reuses the camera, attaches a texture and
 * renders once. getTexture returns the texture, and releaseTexture and cleanup free the texture
 * and the camera object.
 */
using UnityEngine;

/// Live2Dをテクスチャに焼き付けて、平面プリミティブにテクスチャ投影するサンプル
public class Live2DToTextureHelper {
    Live2DModel l2dModel;
    int width;
    int height;
    Camera camera;
    RenderTexture renderTexture;
    /// <summary>
    /// Layer name used when setup is given none.
    /// </summary>
    string layerName = "Other16";

    void init() {
        if (camera == null) {
            GameObject cameraObject = new GameObject("Live2D camera");
            camera = cameraObject.AddComponent<Camera>();
            Seisyunhime.setDefaultCameraSetting(camera);
            camera.backgroundColor = new Color(0, 0, 0, 0);
        }

        //Live2Dのキャラと同じレイヤー内のオブジェクトだけにあたり判定を行う
        int layer16 = LayerMask.NameToLayer(layerName);
        // Moves the model onto the layer, and the culling mask below limits the camera to it;
        // layer 16, for example, gives mask 1 << 16 = 65536.
        l2dModel.gameObject.layer = layer16;
        camera.cullingMask = 1 << layer16;      // 指定したレイヤーだけ描く

        // スクリーンの下にカメラを置く
        camera.transform.parent = l2dModel.transform;
        // The camera sits at the model's x and y but keeps its own z offset.
        camera.transform.localPosition = new Vector3(0, 0, camera.transform.localPosition.z);


        // テクスチャを用意してカメラに割り当てる
        if (renderTexture == null) {
            renderTexture = createTexture(width, height);
            camera.targetTexture = createTexture(width, height);
        } else {
            camera.targetTexture = renderTexture;
        }

        // 1度だけ描画して、テクスチャに描画させる
        camera.Render();
    }

    RenderTexture createTexture(int w, int h) {
        // Any texture already created is released before the field is replaced.
        if(renderTexture != null && renderTexture.IsCreated()) {
            renderTexture.Release();
        }
        renderTexture = new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32);
        renderTexture.wrapMode = TextureWrapMode.Clamp;
        renderTexture.filterMode = FilterMode.Bilinear;
        renderTexture.Create();
        return renderTexture;
    }

    /// <summary>
    /// 参照元のLive2D
    /// </summary>
    /// <param name="m">M.</param>
    public void setup(Live2DModel m, int w, int h, string layer = null) {
        l2dModel = m;
        width = w;
        height = h;
        if(layer != null) layerName = layer;
        // init reads width, height and layerName, so they are stored first.
        init();
    }

    public Texture getTexture() {
        return renderTexture;
    }

    public void releaseTexture() {
        // Only a created texture is released and destroyed; otherwise the field is left as it is.
        if(renderTexture != null && renderTexture.IsCreated()) {
            renderTexture.Release();
            Object.Destroy(renderTexture);
            renderTexture = null;
        }
    }

    public void cleanup() {
        releaseTexture();
        if (camera != null) {
            // Destroys the whole camera GameObject, not just the component.
            Object.Destroy(camera.gameObject);
            camera = null;
        }
    }
}

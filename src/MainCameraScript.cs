/*
 * Sets up one orthographic main camera with a black solid background and prepares LWF drawing,
 * while any later copy destroys its own object. In the editor it sorts every Transform from far to
 * near and sends RenderGizmos to background and LWF objects in that order.
 */
using UnityEngine;

/**
 * カメラ
 */
public class MainCameraScript : MonoBehaviour {

	static MainCameraScript instance = null;
	
	private void Awake() {
		if (instance == null) {
			instance = this;
		} else {
			Destroy(gameObject);
			return;
		}

		Camera cameraObj = GetComponent<Camera>();
		
		/**
		 * コンテンツはすべて OrthographicCamera で描画
		 */
		cameraObj.orthographic = true;
		// This is half the view height, so 360 shows 720 world units from top to bottom.
		cameraObj.orthographicSize = 360;

		/**
		 * カメラがクリアする内容
		 */
		cameraObj.clearFlags = CameraClearFlags.SolidColor;		//デフォはSkybox

		/**
		 * 背景色
		 */
		cameraObj.backgroundColor = new Color(0, 0, 0);

		/**
		 * LWFの描画用変数を初期化
		 */
		LWFObjectEx.StaticInit();
	}

	private void OnDrawGizmos() {	// ExecuteInEditMode時はGizmos表示。オブジェクトはソートして描画。
		Transform[] objects = FindObjectsOfType(typeof (Transform)) as Transform[];
		System.Array.Sort<Transform>(objects, gameObjectZCompare);
		foreach (Transform transform in objects) {
			GameObject obj = transform.gameObject;
			BackgroundScript backgroundScript = obj.GetComponent<BackgroundScript>();
			if (backgroundScript != null) {
				backgroundScript.SendMessage("RenderGizmos");
			}
			LWFScript lwfScript = obj.GetComponent<LWFScript>();
			if (lwfScript != null) {
				lwfScript.SendMessage("RenderGizmos");
			}
		}
	}

	// ExecuteInEditMode時Gizmos表示のソート用
	private static int gameObjectZCompare(Transform a, Transform b) {
		// Larger z sorts first; the difference is cut to an int, so gaps under 1 compare as equal.
		return (int)(gameObjectZWeight(b) - gameObjectZWeight(a));
	}

	// オブジェクトのBackgroundScriptの有無でZに補正値をつけてソートする。
	private static float gameObjectZWeight(Transform t) {
		BackgroundScript backgroundScript = t.gameObject.GetComponent<BackgroundScript>();
		if (backgroundScript) {
			// The extra 1 puts a background ahead of other objects at the same z.
			return t.position.z + 1.0f;
		}

		return t.position.z;
	}
}

/*
 * Tags a wrapper GameObject with the priority that orders wrapper stacking, stops any running
 * tween when it is destroyed, and looks up the detector among its children.
 */
using UnityEngine;

/// <summary>
/// TweenAnimationDetectorによって、生成・管理されるTweenObject
/// </summary>
public class TweenObjcectData : MonoBehaviour {
	/// <summary>
	/// 優先度。
	/// </summary>
	public int priority;

	private void OnDestroy(){
		// TweenAnimationの途中で、削除されたらエラーなので、
		if (gameObject.GetComponent<iTween> () != null) {
			iTween.Stop (gameObject);
		}
	}

	/// <summary>
	/// このオブジェクトの子(一層目)から、該当のものを探す。
	/// </summary>
	public TweenAnimationDetector parentTweenAnimationDetector(){
		foreach (Transform c in transform) {
			TweenAnimationDetector result = c.GetComponent<TweenAnimationDetector>();
			if (result != null) {
				return result;
			}
		}
		return null;
	}
}

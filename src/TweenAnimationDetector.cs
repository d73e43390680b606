/*
 * Splices helper GameObjects into an object's parent chain so that separate tweens can move, scale
 * and rotate it through different transforms. getTweenObject creates each named wrapper once per
 * detector, tags it with TweenObjcectData holding a priority, and inserts it above this object.
 * getRoot, stopAnimations and destroyObject then walk up through the consecutive tagged ancestors
 * or undo a wrapper.
 */
using System;

using UnityEngine;
using System.Collections.Generic;

public class TweenAnimationDetector : MonoBehaviour {

	public static string translateName = "iTweenTranslate";
	public static string scaleName = "iTweenScale";
	public static string rotationName = "iTweenRotation";

	public static int TRANSLATE_BASE_PRIORITY = 200;
	public static int SCALE_BASE_PRIORITY = 100;
	public static int ROTATION_BASE_PRIORITY = 0;

	public Dictionary<string,GameObject> tweenObjects = new Dictionary<string, GameObject>();

	/// <summary>
	/// TweenAnimationによって、移動やスケール変更が行われたときに呼ぶもの
	/// </summary>
	public GameObject getTweenObject(string name,int priority,Func<GameObject,Transform,GameObject> callback = null){

		GameObject obj;
		// 以前作っていたら、それを使う
		if (tweenObjects.ContainsKey(name)) {
			obj = tweenObjects[name];
		}
		// 作ってなかったら、作る
		else {
			obj = new GameObject(name);
			obj.AddComponent<TweenObjcectData> ().priority = priority;
			tweenObjects[name] = obj;

			// Climbs past tagged ancestors whose priority is at most the new one, so higher
			// priorities end up outermost: with rotation 0 already wrapping, translate 200 goes
			// above it, and a later scale 100 lands between them.
			Transform last = transform;
			var parent = transform.parent;
			while(parent != null) {
				var data = parent.gameObject.GetComponent<TweenObjcectData>(); 
				if(data == null || data.priority > priority) break;
				last = parent;
				parent = parent.parent;
			}

			obj.transform.position = new Vector3 (last.position.x, last.position.y, last.position.z);
			obj.transform.localScale = new Vector3 (last.localScale.x, last.localScale.y, last.localScale.z);
			obj.transform.rotation = new Quaternion (last.rotation.x, last.rotation.y, last.rotation.z, last.rotation.w); 
			if(callback != null){
				callback(obj,last);
			}
			obj.transform.parent = last.parent;
			last.parent = obj.transform;
		}

		return obj;
	}

	public void destroyObject(GameObject o){
		// Children are lifted to the wrapper's parent first so the wrapped object survives;
		// GetChild(0) works because each reparenting shrinks childCount. Untracked objects are
		// destroyed with their children.
		if (tweenObjects.ContainsKey (o.name)) {
			tweenObjects.Remove (o.name);
			while(o.transform.childCount > 0){
				o.transform.GetChild(0).parent = o.transform.parent;
			}
		}
		GameObject.Destroy (o);
	}

	public GameObject getTranslateObject(){
		return getTweenObject (translateName, TRANSLATE_BASE_PRIORITY);
	}

	public GameObject getScaleObject(){
		return getTweenObject (scaleName, SCALE_BASE_PRIORITY);
	}
	
	public GameObject getRotationObject(){
		return getTweenObject (rotationName, ROTATION_BASE_PRIORITY);
	}


	/// <summary>
	/// Returns the outermost of the unbroken run of tagged ancestors, or null when the direct
	/// parent is untagged.
	/// </summary>
	public GameObject getRoot(){

		Transform last = null;
		var trans = this.transform.parent;
		while(trans != null) {
			var data = trans.gameObject.GetComponent<TweenObjcectData>(); 
			if(data == null) break;
			last = trans;
			trans = trans.parent;
		}

		return last != null ? last.gameObject : null;
	}

	/// <summary>
	/// TweenAnimationを止める。
	/// </summary>
	public void stopAnimations(){
		var trans = this.transform.parent;
		while(trans != null) {
			var data = trans.gameObject.GetComponent<TweenObjcectData>(); 
			if(data == null) break;
			iTween.Stop(trans.gameObject);
			trans = trans.parent;
		}
	}

	public static TweenAnimationDetector getTweenAnimationDetector(GameObject obj){
		var d = obj.GetComponent<TweenAnimationDetector> ();
		if (d == null) {
			d = obj.AddComponent<TweenAnimationDetector> ();
		}
		return d;
	}
}

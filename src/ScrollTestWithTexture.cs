using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class ScrollTestWithTexture : MonoBehaviour {
	public int maxCard = 30;

	private CardParts.Quality quality = CardParts.Quality.Medium;

	// Use this for initialization
	private void Start() {
		List<string> idList = getIds(quality, CardParts.Rank.Rank3);

#if true
		VScrollParts[] vsps = (VScrollParts[])FindObjectsOfType(typeof(VScrollParts));
		int cnt = 0;

		foreach(VScrollParts vsp in vsps) {
			foreach(string id in idList) {
				GameObject obj = vsp.createItem();
				CardParts parts = obj.GetComponent<CardParts>();
				if(parts != null) {
					parts.id = id;
					parts.rank = CardParts.Rank.Rank3;
					parts.quality = quality;
					parts.hookMoveEnd = hookMoveEndFunc;
					parts.setupObject();
				}
				vsp.addChild(obj);
				cnt++;
				if(cnt > maxCard) {
					break;
				}
			}
		}
#endif

#if true
		HScrollParts[] hsps = (HScrollParts[])FindObjectsOfType(typeof(HScrollParts));
		cnt = 0;

		foreach(HScrollParts hsp in hsps) {
			foreach(string id in idList) {
				GameObject obj = hsp.createItem();
				CardParts parts = obj.GetComponent<CardParts>();
				if(parts != null) {
					parts.id = id;
					parts.rank = CardParts.Rank.Rank3;
					parts.quality = quality;
					parts.hookMoveEnd = hookMoveEndFunc;
					parts.setupObject();
				}
				hsp.addChild(obj);
				cnt++;
				if(cnt > maxCard) {
					break;
				}
			}
		}
#endif
	}

	private List<string> getIds(CardParts.Quality q, CardParts.Rank r) {
		List<string> ids = new List<string>();

		try {
			string[] tmp = Directory.GetFiles(Application.dataPath + "/../../../sh.native.dlc/singular/Images/Card/" + CardParts.qualityString(q) + "/", "*.png");
			foreach(string s in tmp) {
				int n = s.LastIndexOf(CardParts.rankString(r));
				if(n != -1) {
					int m = s.LastIndexOf("/");
					string id = s.Substring(m + 1, n - m - 1);
					ids.Add(id);
				}
			}
		}
		catch(DirectoryNotFoundException) {
		}

		return ids;
	}

	private bool hookMoveEndFunc(Vector2 screenPos, CardParts parts) {
		GameObject obj = parts.getGameObject();

		Transform parent = obj.transform;
		ScrollParts tgtSp = null, myPp = null;
		VScrollParts vsp = null;
		HScrollParts hsp = null;
		for(Transform parentTrans = parent.parent; parentTrans != null; parentTrans = parentTrans.parent) {
			vsp = parentTrans.gameObject.GetComponent<VScrollParts>();
			if(vsp != null) {
				HScrollParts[] hsps = (HScrollParts[])FindObjectsOfType(typeof(HScrollParts));
				tgtSp = hsps[0];
				myPp = vsp;
				break;
			}

			hsp = parentTrans.gameObject.GetComponent<HScrollParts>();
			if(hsp != null) {
				VScrollParts[] vsps = (VScrollParts[])FindObjectsOfType(typeof(VScrollParts));
				tgtSp = vsps[0];
				myPp = hsp;
				break;
			}
		}

		if(tgtSp != null && tgtSp.contains(new Vector2(screenPos.x, screenPos.y))) {
			myPp.removeChild(obj);

			TweenAnimationDetector detector = parts.getTweenAnimationDetector();

			GameObject rootObj = detector.getRoot();
			rootObj.transform.parent = null;

			GameObject translateObj = detector.getTranslateObject();
			Vector3 newPos = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
			iTween.MoveTo(translateObj, iTween.Hash("x", newPos.x, "y", newPos.y, "time", 0.5f));
			
			GameObject scaleObj = detector.getScaleObject();
			iTween.ScaleTo(scaleObj, iTween.Hash("x", 0, "y", 0, "time", 0.5, "oncomplete", "destroryFunc", "oncompletetarget", gameObject, "oncompleteparams", parts));

			GameObject newObj = tgtSp.createItem();
			CardParts npp = newObj.GetComponent<CardParts>();
			if(npp != null) {
				npp.id = parts.id;
				npp.rank = parts.rank;
				npp.quality = parts.quality;
				npp.hookMoveEnd = hookMoveEndFunc;
				npp.setupObject();
				UIParts.setLayer(newObj, tgtSp.scrollObject.layer);
			}

			int n = 0;
			foreach(GameObject tmpObj in tgtSp.children) {
				CardParts tmpPP = tmpObj.GetComponent<CardParts>();
				if(npp.id.CompareTo(tmpPP.id) < 0) {
					tgtSp.insertChild(n, newObj);
					break;
				}
				n++;
			}
			if(n == tgtSp.children.Count) {
				tgtSp.addChild(newObj);
			}

			return true;
		}

		return false;
	}

	private void destroryFunc(UIParts parts) {
		parts.destroyGameObject(0f);
	}
}

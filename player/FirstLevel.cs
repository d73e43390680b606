// The first level's scene file, which is not written: the shared DontDestroyObject with what the
// scene sets on it, and the object holding StartScript with the title and its three popups (the
// PopupParts that StartScript shows by name), each with an LWF part that takes touches, and the
// long popup's text list.
using UnityEngine;

namespace Player
{
	public static class FirstLevel
	{
		public static void Build()
		{
			Keep();

			// The parts wake first, as the level's active objects do when it loads; StartScript's
			// Awake then hides the popups.
			LWFObjectEx title = Part(null, "title");
			GameObject popupS = Popup("Popup.StartStartPopUp_S");
			GameObject popupL = Popup("Popup.StartStartPopUp_L");
			GameObject popupF = Popup("Popup.StartStartPopUp_First");
			// The long popup's text list: a scroll list whose rows are text parts (StartScript.setText_PopupL).
			GameObject scroll = (GameObject)Object.Instantiate(Resources.Load("Prefabs/scrollGameObject"));
			scroll.name = "scrollGameObject";
			scroll.GetComponent<VScrollParts>().itemPrefab = (GameObject)Resources.Load("Prefabs/TextParts");

			GameObject root = new GameObject(Levels.First);
			root.SetActive(false);
			foreach (GameObject child in new[] { title.gameObject, popupS, popupL, popupF, scroll }) {
				child.transform.parent = root.transform;
			}
			StartScript start = root.AddComponent<StartScript>();
			start.title = title;
			start.go_popup_s = popupS;
			start.go_popup_l = popupL;
			start.go_popup_f = popupF;
			start.popup_s = popupS.GetComponentsInChildren<LWFObjectEx>(true)[0];
			start.popup_l = popupL.GetComponentsInChildren<LWFObjectEx>(true)[0];
			start.popup_f = popupF.GetComponentsInChildren<LWFObjectEx>(true)[0];
			start.popupFirstLWF = start.popup_f.GetComponent<LWFParts>();
			start.scrollGameObject = scroll;
			root.SetActive(true);
		}

		// The shared DontDestroyObject, which the game's scenes find from then on (a level opened
		// by name has it too). The billing listener waits disabled until the product query
		// enables it; the global menu is a prefab the scene names (a blank prefab here).
		public static void Keep()
		{
			GameObject keep = new GameObject(Singleton<SceneManager>.dontDestroyObjectName);
			keep.SetActive(false);
			keep.AddComponent<ShopGoogleIABEventListener>().enabled = false;
			keep.AddComponent<SceneManager>().globalMenuPrefab = (GameObject)Resources.Load("Prefabs/GlobalMenu");
			keep.SetActive(true);
		}

		static GameObject Popup(string name)
		{
			GameObject popup = new GameObject(name);
			popup.SetActive(false);
			Part(popup, name.Replace("Popup.StartStartPopUp", "popup"));
			popup.AddComponent<PopupParts>();
			popup.SetActive(true);
			return popup;
		}

		static LWFObjectEx Part(GameObject parent, string name)
		{
			GameObject part = new GameObject(name);
			if (parent != null) {
				part.transform.parent = parent.transform;
			}
			LWFObjectEx lwf = part.AddComponent<LWFObjectEx>();
			part.AddComponent<LWFParts>().lwfObject = lwf;
			return lwf;
		}
	}
}

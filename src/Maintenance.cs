/// <summary>
/// Maintenance.
/// </summary>
using UnityEngine;

public class Maintenance : MonoBehaviour {
	private LWFParts lwfParts;

	/// <summary>
	/// The scroll area.
	/// </summary>
	public GameObject scrollArea;
	
	void Awake () {

		// Keeps lwfParts if it is already set, and otherwise takes it from this GameObject.
		lwfParts = lwfParts ?? this.gameObject.GetComponent<LWFParts>();
	}
	
	public void SetItem (string text) {
		// Shows the text as the only item in the scroll area: black, anchored top-center, at size
		// 28 inside a 500x400 rect.
		ScrollParts.setScroll(scrollArea, new string[]{text} , (string item, UIParts parts) => {
			TextParts textParts = parts as TextParts;
			if (parts == null) {
				return;
			}
			textParts.setColor (Color.black);
			textParts.setTextAnchor (TextAnchor.UpperCenter);
			textParts.setText (item, 28, new Rect (0, 0, 500, 400), 1.0f);
		});
	}
}

/*
 * Vertical list for rows of different heights: the content height adds up each child's own height
 * plus margins, and a row's position is the sum of the heights of the rows above it.
 */
using UnityEngine;

public class VScrollPartsVariableHeight : VScrollParts {
	public VScrollPartsVariableHeight() : base() {
	}

	// 縦スクロールオブジェクト高さ
	public override float getScrollObjectHeight() {
		if (rx != 0f) {
			return rx;
		}

		if (itemPrefab == null) {
			return 0f;
		}
		
		int count = children.Count;
		if (count == 0) {
			return 0f;
		}

		foreach (var child in children) {
			var uiParts = child.GetComponent<UIParts>();
			rx += uiParts.getHeight();
		}

		rx += (count-1)*vMargin + topMargin;
		return rx;
	}

	// 子のpositionを計算
	public override Vector3 calcChildPosition(GameObject o) {
		float childHeight = 0f;
		var index = children.IndexOf(o);
		for (int i = 0; i < index; i++) {
			var uiParts = children[i].GetComponent<UIParts>();
			childHeight += uiParts.getHeight();
		}

		// Rows of height 80 and 120 above row 2, with vMargin 10 and topMargin 20, put it 240
		// below the scroll object; no half height and no offsetZ are added here.
		return new Vector3(scrollObject.transform.position.x, scrollObject.transform.position.y - childHeight - vMargin*index - topMargin, scrollObject.transform.position.z);
	}
}

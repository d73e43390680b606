/*
 * Fills every vertical and horizontal scroll component found at Awake with 20 created items each.
 * It also defines a button handler that reorders a scroll's children by card id.
 */
using UnityEngine;

public class ScrollTest : MonoBehaviour
{
	void Awake()
	{
		VScrollParts[] activeScrolls = GameObject.FindObjectsOfType(typeof(VScrollParts)) as VScrollParts[];
		foreach (VScrollParts scroll in activeScrolls)
		{
			scroll.initRender();
			for (int i = 0; i < 20; i++)
				scroll.addChild(scroll.createItem());
		}

		HScrollParts[] activeScrolls2 = GameObject.FindObjectsOfType(typeof(HScrollParts)) as HScrollParts[];
		foreach (HScrollParts scroll in activeScrolls2)
		{
			scroll.initRender();
			for (int i = 0; i < 20; i++)
				scroll.addChild(scroll.createItem());
		}
	}
}




public class ButtonReceiver : MonoBehaviour ,UIReceiver
{
	private bool isReverse;
	
	private void e_side_getBT(UIEvent ev)
	{
		// The ScrollParts must sit on this object's direct parent; otherwise the press does
		// nothing.
		ScrollParts scroll = transform.parent.gameObject.GetComponent<ScrollParts>();
		if (scroll != null)
		{
			// Toggles the order on each press. isReverse starts false, so the first press sorts by
			// descending id and the next by ascending id.
			if (isReverse)
			{
				scroll.sortChildren(delegate(GameObject o1, GameObject o2)
				{
					CardParts cp1 = o1.GetComponent<CardParts>();
					CardParts cp2 = o2.GetComponent<CardParts>();
					return cp1.id.CompareTo(cp2.id);
				});
				isReverse = false;
			}
			else
			{
				scroll.sortChildren(delegate(GameObject o1, GameObject o2)
				{
					CardParts cp1 = o1.GetComponent<CardParts>();
					CardParts cp2 = o2.GetComponent<CardParts>();
					return cp2.id.CompareTo(cp1.id);
				});
				isReverse = true;
			}
		}
	}
	
	public void UIReceiverReset()
	{
	
	}
	
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}

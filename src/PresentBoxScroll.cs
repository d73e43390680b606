/*
 * A vertical gift scroller: InitScroll clears any old rows, then stores a copy of the items and a
 * load callback. Reset tears the rows down and reinitialises the scroller, and dragging logs the
 * visible index range.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

#pragma warning disable 0219

public class PresentBoxScroll : VScrollParts
{
	System.Action<object, UIParts> loadCallback = null;
	private List<object> items = new List<object>();

	public void Reset()
	{
		// Clears the row list and destroys the scroll object's parent before staticInit
		// reinitialises the scroller.
		children.Clear();

		//「Gift(Clone)」ゲームオブジェクトを破壊
		UnityEngine.GameObject.Destroy(this.scrollObject.gameObject.transform.parent.gameObject);
		staticInit();
	}

	public GameObject createItem(GameObject prefab)
	{
		GameObject go = UnityEngine.GameObject.Instantiate(prefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
		initRowGameObject(go);
		return go;
	}

	/**
	*    scrollプレハブに配置されたスクロール部品に項目リストを設定する
	*
	*    loadCallbackは項目のロード時に実行されます
	*/
	static public ScrollParts InitScroll( GameObject go, IList<object> items, Action<object, UIParts> callback )
	{
		if (go == null)
		{
			return null;
		}

		// The component must be a PresentBoxScroll, because the casts below would otherwise yield
		// null.
		ScrollParts scr = go.GetComponent(typeof(ScrollParts)) as ScrollParts;
		if (scr == null)
		{
			return null;
		}

		// Rows from an earlier call are destroyed and the scroll size reset; the items are then
		// copied, so later changes to the caller's list are not seen.
		if( scr.children.Count > 0 )
		{
			// 不必要になった要素を削除
			foreach( UnityEngine.GameObject child in scr.children )
			{
				UnityEngine.GameObject.Destroy( child );
			}

			scr.children.Clear();
			scr.resetScrollSize();
		}

		(scr as PresentBoxScroll).loadCallback = callback;
		(scr as PresentBoxScroll).items = new List<object>(items);

		// Logs the height and how many prefab-height rows fit in it.
		Logger.debug( "***** {0}, {1}", scr.height, scr.height / scr.itemPrefab.GetComponent<UIParts>().getHeight() );
		return scr;
	}

	public override bool onDrag(UnityEngine.Vector2 p1, UnityEngine.Vector2 p2, float dt)
	{
		bool ret = base.onDrag(p1, p2, dt);
		if (ret)
		{
			Logger.debug("**** {0}, {1}", CurrentHeadIndex, CurrentTailIndex);
		}
		return ret;
	}
} // PresentBoxScroll

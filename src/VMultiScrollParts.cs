/*
 * Vertical list that mixes header rows and item rows of different heights. setMultiScroll clears
 * the list, then for each dictionary key from 0 upward adds a header from _headerItemList followed
 * by one item row per element, passing each row to the callback to fill. Afterwards it updates the
 * no-data text, resets the direction and builds the scroll bar. calcChildPosition stacks each
 * child under the one before it, and getScrollObjectHeight sums every child's height into the
 * cached rx.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class VMultiScrollParts : VScrollParts
{
	/*	ヘッダ関連 */
	public List<GameObject>		_headerItemList;	// ヘッダ

	/// <summary>
	/// スクロールのオブジェクトの高さ
	/// </summary>
	/// <returns></returns>
	public override float getScrollObjectHeight()
	{
		// rx caches the total height; since the sum below adds into rx, it must be 0 on entry,
		// which this early return ensures.
		if( 0.0f != rx )
		{
			return rx;
		}

		if( null == itemPrefab )
		{
			return 0.0f;
		}

		int		childrenNum	= children.Count;
		if( 0 == childrenNum )
		{
			return 0.0f;
		}

		foreach (GameObject parts in children)
		{
			UIParts p = parts.GetComponent<UIParts>();
			// Each child needs a UIParts component here.
			rx += p.getHeight();
		}

		// Example: heights 40, 80 and 80 with vMargin 10 and topMargin 5 give 200 + 20 + 5 = 225.
		rx += ((childrenNum-1)	* vMargin) + topMargin;

		return rx;
	}
	
	/// <summary>
	/// スクロールに挿入する子の座標を計算して返却
	/// [2]ブランク付き
	/// </summary>
	/// <param name="o"></param>
	/// <returns></returns>
	public override Vector3 calcChildPosition(GameObject o)
	{
        // 同値のチェック、同値じゃないとまわす必要がでてくる
        UIParts p = o.GetComponent<UIParts>();
		if (p == null)
		{
			return Vector3.zero;
		}

        int		childIndex	= children.IndexOf(o);
		Vector3	tempPos		= scrollObject.transform.position;

		// The first child's centre sits half its height plus topMargin below the scroll object.
		if( 0 == childIndex )
		{
			tempPos.y	= tempPos.y - (p.getHeight()*0.5f) - topMargin;
		}
		else
		{
			UIParts p2	= children[childIndex-1].GetComponent<UIParts>();
			tempPos	= children[childIndex-1].transform.position;
			// Later children are placed under the previous child's current position, so children
			// must be placed in order. Example: previous centre -50, previous height 40, own
			// height 80, vMargin 10 gives -50 - 10 - 20 - 40 = -120.
			tempPos.y	= tempPos.y - vMargin - (p.getHeight()*0.5f) - (p2.getHeight()*0.5f);
		}

		return tempPos;
	}

	/// <summary>
	/// スクロールに挿入するヘッダオブジェクトの作成
	/// </summary>
	/// <returns></returns>
	public GameObject createHeaderItem(int index)
	{
		GameObject	obj	= null;

		// An index with no header prefab returns null.
		if( _headerItemList.Count > index )
		{
			// オブジェクトの作成
			obj		= UnityEngine.Object.Instantiate( _headerItemList[index], Vector3.zero, Quaternion.identity ) as GameObject;
			
			initRowGameObject( obj );
		}

		return obj;
	}

	static public ScrollParts setMultiScroll<T>( GameObject go, Dictionary<int, List<T>> itemDict, Action<T, UIParts> callback )
	{
		if( null == go )
		{
			return null;
		}

		// コンポーネント取得
		VMultiScrollParts scroll	= go.GetComponent( typeof(ScrollParts) ) as VMultiScrollParts;
		if( null == scroll )
		{
			return null;
		}

		// 全削除
		if( scroll.children.Count > 0 )
		{
			scroll.ClearChildren();
		}

		int baseIndex		= 0;
		int cmpIndex		= 0;
		int parts_count		= 0;
		// Keys are walked from 0 upward and the loop stops at the first missing key; a key with an
		// empty list adds no header but does not stop the loop.
		while( true == itemDict.ContainsKey(baseIndex) )
		{
			// リストを取得
			List<T> tempList = itemDict[baseIndex];

			if( 0 < tempList.Count )
			{
				// パーツ作成
				GameObject headerParts = scroll.addChild( scroll.createHeaderItem(baseIndex) );
				if( null == headerParts )
				{
					// A missing header ends the whole build.
					break;
				}
				headerParts.name = headerParts.name + "." + baseIndex.ToString(); 

				foreach( var item in tempList.ToArray() )
				{
					// パーツ作成
					GameObject itemParts = scroll.addChild( scroll.createItem() );
					// Names end in key-position, for example ".2-0" for the first item under key
					// 2.
					itemParts.name = itemParts.name + "." + baseIndex.ToString() + "-" + cmpIndex.ToString(); 

					// コンポーネント
					UIParts tempParts = itemParts.GetComponent<UIParts>();

					// コールバック呼び出し
					callback(item, tempParts);

					cmpIndex ++;
					parts_count ++;

				}
			}

			baseIndex	++;
			cmpIndex	=0;
		}

		// parts_count counts item rows only, not headers, so the no-data text shows when every
		// list is empty.
		scroll.ShowNoneDataText(parts_count == 0);

        // z軸の方向初期化
		scroll.initDirection();

		// スクロールバー作成
		scroll.createScrollBar();

		return scroll;
	}
}

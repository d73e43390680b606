/*
 * Lays out the student ranking scroll as one top-three block followed by one row per further
 * entry, stacking children from the top downward. calcChildPosition accumulates heights in
 * totalHeight and counts items to apply margins. getScrollObjectHeight caches the total height
 * until resetScrollSize or Reset clears it.
 */
using UnityEngine;


public class RankingStudentScrollParts : VScrollParts
{

	/// <summary>
	/// item prefab
	/// </summary>
	public GameObject top3Prefab;
	public GameObject under4Prefab;

	private int	itemCounter;	//項目位置計算用
	private float	totalHeight;			//scroll-object height

	private float	m_scrollObjectHeight;

	/// <summary>
	/// スクロール内のアイテムをリセット
	/// </summary>
	public void Reset()
	{
		// 前のパーツを削除
		children.Clear();
		// Destroys the parent of scrollObject and rebuilds through staticInit, then zeroes the
		// layout counters so the next child starts at the top again.
		Destroy(scrollObject.gameObject.transform.parent.gameObject);

		// 再初期化
		staticInit();
		itemCounter = 0;

		totalHeight = 0;

		m_scrollObjectHeight = 0;
	}

	/// <summary>
	/// prefabの複製
	/// </summary>
	/// <returns>The item.</returns>
	public GameObject createItem(GameObject prefab)
	{
		GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity)  as GameObject;
		initRowGameObject(obj);
		return obj;
	}

	/// <summary>
	/// position計算
	/// </summary>
	/// <returns>The child position.</returns>
	/// <param name="o">項目object</param>
	public override Vector3 calcChildPosition(GameObject o)  //項目位置計算
	{
		UIParts parts = o.GetComponent<UIParts> () ;

		if (parts == null)
		{
			Debug.Log("Scroll child is not UIParts");
			return Vector3.zero;
		}

		float height = parts.getHeight();

		totalHeight += height;

		// Each child is centred in its slot. With heights 300 then 100 and vMargin 10, the first
		// centre is 150 below the top and the second is 400 - 50 + 10 = 360 below.
		return new Vector3(	scrollObject.transform.position.x,
			scrollObject.transform.position.y 
			- totalHeight
			+ height/2
			- vMargin * itemCounter++,
			scrollObject.transform.position.z );
	}

	/// <summary>
	/// scroll全体の高さ＝各アイテムの高さの総和を求める
	/// </summary>
	public override float getScrollObjectHeight()
	{
		// A cached nonzero height is returned without recounting children, so the cache must be
		// cleared whenever the children change.
		if ( m_scrollObjectHeight != 0)
		{
			return m_scrollObjectHeight;
		}
		int childrenCount = children.Count;
		if (childrenCount == 0) 
		{
			return 0;
		}

		UIParts top3parts = top3Prefab.GetComponent<UIParts>();
		UIParts under4parts =  under4Prefab.GetComponent<UIParts>();

		if (top3parts == null && under4parts == null)
		{
			Debug.Log("Scroll child is not UIParts");
			return 0;
		}
		// Treats the first child as the top-three block and the rest as rows. With 5 children of
		// heights 300 and 100 and vMargin 10, the total is 300 + 4*100 + 4*10 = 740.
		m_scrollObjectHeight = top3parts.getHeight() + (childrenCount-1) * under4parts.getHeight() + (childrenCount - 1) * vMargin;

		return m_scrollObjectHeight;
	}

	public override void resetScrollSize()
	{
		m_scrollObjectHeight = 0;
	}

	/// <summary>
	/// トップ3のデータをセット
	/// </summary>
	/// <param name="topList">渡されてくるのは配列</param>
	public void setTop3Parts(JSON.JsonParse[] topList)
	{
		// Called before setUnder4Parts so the top block becomes the first child, which both layout
		// methods rely on.
		GameObject obj = addChild(createItem(top3Prefab));

		RankingStudentRankingTop3Item item = obj.gameObject.GetComponent<RankingStudentRankingTop3Item>();
		item.setItem(topList);
	}

	/// <summary>
	/// アンダー4のデータをセット
	/// </summary>
	/// <param name="rankingList">渡されてくるのは配列</param>
	public void setUnder4Parts(JSON.JsonParse[] rankingList)
	{
		foreach (var item in rankingList)
		{
			GameObject obj = addChild(createItem(under4Prefab));

			RankingStudentRankingUnder4Item itemParts = obj.gameObject.GetComponent<RankingStudentRankingUnder4Item>();
			itemParts.setItem(item);
		}
	}
}

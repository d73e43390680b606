using UnityEngine;

/// <summary>
/// 紹介クラス
/// </summary>
public class ReferralType {
	/// 紹介する
	public const int TYPE_TO = 0;
	/// 紹介された
	public const int TYPE_FROM = 1;
}

/// <summary>
/// 紹介リスト用クラス
/// </summary>
public class ReferralListData
{
	/// <summary>
	/// 紹介タイプ
	/// </summary>
	public int type;

	/// <summary>
	/// カード情報
	/// </summary>
	public MCard leadercard;

	/// <summary>
	/// JSONデータ
	/// </summary>
	public JSON.JsonParse Data;

	/// <summary>
	/// ReferralListData生成
	/// </summary>
	public ReferralListData (JSON.JsonParse json)
	{
		// leadercard is resolved once at construction; type is not set here and stays at its
		// default until assigned elsewhere.
		leadercard = MCard.Get(json["leadercard"]["card_id"].ToInt());
		Data = json;
	}
}

/// <summary>
/// スクロール生成(紹介用アイテム)
/// </summary>
public class ReferralPopupScrollParts : VScrollParts
{
	/// <summary>
	/// アイテムの生成(画像)
	/// </summary>
	public GameObject imagePrefab;
	/// <summary>
	/// アイテムの生成(テキスト)
	/// </summary>
	public GameObject textPrefab;

	/// <summary>
	/// スクロール位置
	/// </summary>
	private int itemCounter;
	/// <summary>
	/// スクロールの縦幅
	/// </summary>
	private float totalHeight;
	/// <summary>
	/// スクロール高調
	/// </summary>
	private float m_scrollObjectHeight;

	/// <summary>
	/// リセット
	/// </summary>
	public void Reset ()
	{
		// All counters are reset with the children so that positions and the cached height start
		// from zero again.
		children.Clear ();
		itemCounter = 0;
		totalHeight = 0;
		m_scrollObjectHeight = 0;
	}

	/// <summary>
	/// アイテム作成
	/// </summary>
	/// <param name="prefab">prefab</param>
	/// <returns></returns>
	public GameObject createItem (GameObject prefab)
	{
		GameObject ret = Instantiate (prefab, Vector3.zero, Quaternion.identity) as GameObject;
		initRowGameObject (ret);
		return ret;
	}

	/// <summary>
	/// 位置計算(画像は左上から計算)
	/// </summary>
	/// <param name="o">オブジェクト</param>
	/// <returns>スクロールの位置</returns>
	public override Vector3 calcChildPosition (GameObject o)
	{
		UIParts parts = o.GetComponent<UIParts>();
		if (parts == null) {
			Debug.Log ("Scroll child is not UIParts");
			return Vector3.zero;
		}
		float height = parts.getHeight();
		// Each child is placed below all earlier ones: its centre sits half its height above the
		// running bottom edge, minus one vMargin per earlier item.
		totalHeight += height;

		return new Vector3 (scrollObject.transform.position.x,
			scrollObject.transform.position.y - totalHeight + height / 2 - vMargin * itemCounter++,
		                    scrollObject.transform.position.z);
	}
	
	/// <summary>
	/// スクロールした最終時の場所の取得
	/// </summary>
	/// <returns>スクロール位置</returns>
	public override float getScrollObjectHeight ()
	{
		// The height is cached; 0 means not yet computed, so resetScrollSize must be called after
		// children change.
		if (m_scrollObjectHeight != 0)
		{
			return m_scrollObjectHeight;
		}
		int children_cnt = children.Count;
		if (children_cnt == 0)
		{
			return 0;
		}
		// The margins fall between items, so n items add n-1 margins, e.g. three items of 100 with
		// margin 10 give 320.
		m_scrollObjectHeight = (children_cnt - 1) * vMargin;
		foreach (GameObject child in children)
		{
			m_scrollObjectHeight += child.GetComponent<UIParts>().getHeight();
		}
		return m_scrollObjectHeight;
	}
	
	/// <summary>
	/// スクロール高さ
	/// </summary>
	public override void resetScrollSize()
	{
		m_scrollObjectHeight = 0;
	}

	/// <summary>
	/// ポップアップ画像
	/// </summary>
	public void setImageParts ()
	{
		GameObject temp = addChild (createItem (imagePrefab));
		LWFParts parts = temp.gameObject.GetComponent<LWFParts> ();
		parts.SetTexture("_detailImg", "Images/Referral/detail");
	}

	/// <summary>
	/// ポップアップテキスト
	/// </summary>
	public void setTextParts (string text)
	{
		GameObject temp = addChild (createItem (textPrefab));

		TextParts parts = temp.gameObject.GetComponent<TextParts> ();
		parts.setColor (Color.white);
		parts.setTextAnchor (TextAnchor.UpperLeft);
		float x = temp.gameObject.transform.position.x;
		float y = temp.gameObject.transform.position.y;
		// The text box is 880 wide and centred on the row (x-440); its top is placed one image
		// height plus one margin down.
		parts.setText (text, 28, new Rect (x - 440, -1 * (imagePrefab.GetComponent<LWFParts>().getHeight() + vMargin), 880, 300));
	}
}

/*
 * Fills one candidate row in the guild settings favorite-card list with a character's name and
 * small thumbnail, and keeps that MCharactor in charactor for code that reads the selected row.
 */
using UnityEngine;
using JSON;

// ギルド設定シーンの候補リスト（お気に入りのカード）
public class GuildManageChoiceFavoriteList : MonoBehaviour {

	// LWFパーツ
	public LWFParts lwfParts = null;
    public MCharactor charactor;

	// 初期化
	private void Awake() {
		if (lwfParts == null) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	// アイコンとボタンの名前設定
	public void setItem(MCharactor paramCharactor) {
		
		// 名前
		lwfParts.SetText("text_choiseFavoriteName", paramCharactor.Name);
		
		// アイコン
        lwfParts.SetTexture("0_cardThumbImg", paramCharactor.GetThumbnailPath(ImageSize.Small), null);

		charactor = paramCharactor;
	}
}

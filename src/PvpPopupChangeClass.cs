/*
 * Shows one PVP deck in the deck-change popup: the frame for its DeckIndex, its name, and nine
 * card slots, where each slot with a card shows a small thumbnail and each empty slot is hidden.
 */
using UnityEngine;

public class PvpPopupChangeClass : MonoBehaviour {
	const string cardMCName = "small_cardSetMC";
	private LWFParts lwfParts;

	void Awake()
	{
		if (lwfParts == null) {
			lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}

	public void SetDeck( int index, MUserDeck.MDeck deck )
	{
		LWF.Movie changeDeckMC = lwfParts.lwfSearchMovieInstance("deckChangeMC");
		changeDeckMC.GotoAndStop( deck.DeckIndex );

		lwfParts.SetText("text_deck", deck.Name);
		// Slots run 1 to 9, matching the deck indexer and the movie names small_cardSetMC1 through
		// small_cardSetMC9.
		for(var i=1;i<=9;i++){
			LWF.Movie cardMC = lwfParts.lwfSearchMovieInstance( cardMCName + i.ToString() );
			if( deck[i] != null ){
				cardMC.SetVisible(true);
				lwfParts.SetTexture("0_itemImg", deck[i].GetThumbnailPath(ImageSize.Small), cardMC);
			}else{
				cardMC.SetVisible(false);
			}
		}
	}
}

/*
 * Shows a deck of nine card slots (cardSetMC1 to cardSetMC9) on an LWF movie, plus a theme card.
 * SetThemeData fills the theme card's thumbnail and the school and element icon frames from a
 * character's master data. SetDeckData stores the deck, shows or hides each slot, sets its subject
 * up/down icon, thumbnail and level text, and then restarts the changeText coroutine. Every three
 * seconds changeText moves the shared printData to the next of level, vit, int and chr, and
 * rewrites the text of each filled slot. Awake caches the LWFParts of the same GameObject, and
 * both setters rely on it.
 */
using UnityEngine;
using System.Collections;

public class QuestDeck : MonoBehaviour
{
	private LWFParts lwfParts;
	private MUserDeck.MDeck nowDeck;
	private NowPrintData printData;
	private enum NowPrintData{
		CardLevel,
		CardVit,
		CardInt,
		CardChr,
	}
	
	
	void Awake()
	{
		// Looks up the component only when nothing has been assigned yet.
		if (lwfParts == null) {
			lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}

	public void SetThemeData(int chara_id)
	{
		MCharactor targetMCharctor = MCharactor.Get(chara_id);

		LWF.Movie themeCardSetMC = lwfParts.lwfSearchMovieInstance("themeCardSetMC");
		LWF.Movie cardImgMC = themeCardSetMC.SearchMovieInstance("cardImgMC", true);
		lwfParts.SetTexture("0_itemImg",targetMCharctor.GetThumbnailPath(ImageSize.Medium), cardImgMC);

		LWF.Movie schoolIconMC_s = themeCardSetMC.SearchMovieInstance("schoolIconMC_s", true);
		schoolIconMC_s.GotoAndStop( targetMCharctor.Data["group_id"].ToInt() );

		LWF.Movie gakunenMC_s = themeCardSetMC.SearchMovieInstance("gakunenMC_s", true);
		gakunenMC_s.GotoAndStop( targetMCharctor.Data["element_id"].ToInt() );

	}	
	
	public void SetDeckData(MUserDeck.MDeck deck, int subject_id)
	{
		nowDeck = deck;
		// Resets the rotation so a newly set deck starts on the level text, matching the text
		// written below.
		printData = NowPrintData.CardLevel;

		// Slots are numbered 1 to 9, and the deck is indexed with the same numbers.
		for( int i = 1; i <= 9; i++ ){
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance( "cardSetMC" + i );

			//player_cardが存在しているなら
			if(nowDeck[i] != null){
				mc.GotoAndStop("show");
				// Applies the frame change right away, before the child movies of the slot are
				// searched.
				lwfParts.lwfObject.lwf.ForceExec( null, null );

				//上下アイコン
				LWF.Movie up_down = mc.SearchMovieInstance( "upDownIconMC", true );
				// The good subject is checked first, so a character whose good and bad subject are
				// both the quest subject gets the "up" icon.
				if( nowDeck[i].Charactor.Data["good_subject_id"].ToInt() == subject_id ){
					up_down.SetVisible(true);
					up_down.GotoAndStop("up");
				}else if( nowDeck[i].Charactor.Data["bad_subject_id"].ToInt() == subject_id ){
					up_down.SetVisible(true);
					up_down.GotoAndStop("down");
				}else{
					up_down.SetVisible(false);
				}

				//サムネイル
				LWF.Movie thubmMC = mc.SearchMovieInstance("cardImgMC",true);
				lwfParts.SetTexture("0_itemImg",nowDeck[i].GetThumbnailPath(ImageSize.Medium), thubmMC);

				//文字情報
				lwfParts.SetText(mc,"text_lv","Lv." + nowDeck[i].Data["level"].ToString() );
			
			//player_cardが存在しないなら
			}else{
				mc.GotoAndStop( "hide" );
				lwfParts.lwfObject.lwf.ForceExec( null, null );
			}
		}

		// Stopping by name before starting ensures that repeated SetDeckData calls leave only one
		// rotation running.
		this.StopCoroutine("changeText");
		this.StartCoroutine("changeText");
	}

	IEnumerator changeText() {
		while(true){
			// The wait comes before the switch, so the level text written by SetDeckData stays for
			// the first three seconds.
			yield return new WaitForSeconds(3.0f);

			// Cycles Level to Vit to Int to Chr and back to Level.
			switch( printData ){
			case NowPrintData.CardLevel:
				printData = NowPrintData.CardVit;
				break;
			case NowPrintData.CardVit:
				printData = NowPrintData.CardInt;
				break;
			case NowPrintData.CardInt:
				printData = NowPrintData.CardChr;
				break;
			case NowPrintData.CardChr:
				printData = NowPrintData.CardLevel;
				break;
			}

			for( int i = 1; i <= 9; i++ ){
				LWF.Movie mc = lwfParts.lwfSearchMovieInstance( "cardSetMC" + i );

				//player_cardが存在しているなら
				if(nowDeck[i] != null){

					//文字情報
					string setString = string.Empty;


					switch( printData ){
					case NowPrintData.CardLevel:
						setString = "Lv." + nowDeck[i].Data["level"].ToString();
						break;
					case NowPrintData.CardVit:
						// Unity rich-text colour tags mark which stat is shown: red for vit, blue
						// for int, green for chr.
						setString = "<color=red>" + nowDeck[i].Data["p_vit"].ToString() + "</color>";
						break;
					case NowPrintData.CardInt:
						setString = "<color=blue>" + nowDeck[i].Data["p_int"].ToString() + "</color>";
						break;
					case NowPrintData.CardChr:
						setString = "<color=green>" + nowDeck[i].Data["p_chr"].ToString() + "</color>";
						break;
					}

					lwfParts.SetText(mc,"text_lv",setString);
				}
			}

		}
	}
}

/*
 * Fills one tactics panel's LWF texts, large image and possible/impossible icon from an
 * MPlayerTactics; Awake caches the LWFParts component, so setItem relies on Awake having run
 * first.
 */
using UnityEngine;

public class DeckPopup_TacticsBase : MonoBehaviour
{
    // デリケートキャッシュ
    private LWFParts lwfParts;

	void Awake()
	{
        if (lwfParts == null) {
            lwfParts = gameObject.GetComponent<LWFParts>();
        }
	}

	public void setItem( MPlayerTactics data, bool is_possible )
	{
		lwfParts.SetText( "text_tacticsName", data.Name );
		lwfParts.SetText( "text_tacticsCost", data.Tactics.Data["cost"].ToString() );
		lwfParts.SetText( "text_tacticsLv", data.Level );
		lwfParts.SetText( "text_tacticsRule", data.Tactics.Data["condition_text"].ToString() );
		lwfParts.SetText( "text_tacticsDetail", data.Tactics.Data["effect_text"].ToString() );

		// The per-level increase is added once for each level above 1, then integer division by
		// 100 truncates: base 3000, increase 500 and level 3 give (3000 + 1000) / 100 = 40, shown
		// as "40%".
		int rate = ( data.Tactics.Data["invoke_base_probability"].ToInt() + data.Tactics.Data["invoke_inc_probability"].ToInt() * ( data.Level - 1 ) ) / 100;
		lwfParts.SetText( "text_actionRate", rate.ToString() + "%" );
		lwfParts.SetTexture( "0_tacticsImageLarge", data.GetImagePath( ImageSize.Large ));

		if ( is_possible ) {
			lwfParts.lwfSearchMovieInstance( "tacticsPossibleIconMC" ).GotoAndStop( "possible" );
		} else {
			lwfParts.lwfSearchMovieInstance( "tacticsPossibleIconMC" ).GotoAndStop( "impossible" );
		}
	}
}

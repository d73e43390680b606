/*
 * Fills one guild entry in a guild application list from a JSON record. Names, level, member count
 * and comment go into text slots, the four policy icons stop on frames looked up in GuildConst's
 * dictionaries, and the master's leader card supplies a small thumbnail. Awake must run before
 * setItem, because it resolves the parts and the unit label dictionary.
 */
using UnityEngine;

public class FreeGuildApplyList : MonoBehaviour {

	public LWFParts lwfParts = null;
	
	/// <summary>
	/// The guild data.
	/// </summary>
	public JSON.JsonParse guild = null;
	
	private GetText _unitDict;  //  "名"
	
	// Use this for initialization
	void Awake () {
		if ( lwfParts == null ) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}

		_unitDict = new GetText( "label_unit" );
	}
	
	public void setItem(JSON.JsonParse data) {
		lwfParts.SetTextFit( "text_guildName", data[ "name" ].ToString() );
		lwfParts.SetTextFit( "text_guildMaster", data[ "master" ]["nickname"].ToString()  );
		lwfParts.SetText( "text_guildLevel", data[ "level" ].ToString() );
		// Shows the count over the limit, followed by the unit label: 12 and 30 give "12/30" plus
		// that label.
		lwfParts.SetTextFit( "text_guildMember", 
					data[ "member_count" ].ToString()+"/"+data[ "limit_member_count" ].ToString() + _unitDict["UNIT_HUMAN"].ToString() );
		
		lwfParts.SetText( "text_guildComment", data[ "comment" ].ToString() );
		// 活動方針
		lwfParts.lwfSearchMovieInstance( "iconTraditionMC" ).GotoAndStop(
			GuildConst.ACTIVITY_DICT[data["activities"].ToInt()]
		);
		// 初心者部屋
		lwfParts.lwfSearchMovieInstance( "iconTraditionBeginnerMC" ).GotoAndStop(
			GuildConst.BEGINNER_DICT[data["beginner"].ToBoolean()]
		);
		// ギルド対戦
		lwfParts.lwfSearchMovieInstance( "iconPlayGvgMC" ).GotoAndStop(
			GuildConst.GVG_ACTIVITY_DICT[data["gvg_activity"].ToInt()]
		);
		// 自動承認
		lwfParts.lwfSearchMovieInstance( "iconAutoAcceptMC" ).GotoAndStop( 
			GuildConst.AUTO_APPROVE_DICT[data["is_auto_approve"].ToBoolean()]
		);
		//------------------
		//--- 画像
		//------------------
		MPlayerCard current_view_lc = new MPlayerCard( data["master_leadercard"] );
		lwfParts.SetTexture( "0_guildImg" , current_view_lc.GetThumbnailPath( ImageSize.Small ) );
		// Stored only after every field is drawn. If a key is missing from a GuildConst
		// dictionary, the lookup above throws and this keeps the previous record.
		guild = data;
	}
}

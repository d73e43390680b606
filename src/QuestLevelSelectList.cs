/*
 * Fills one level-select list entry for a quest at one difficulty. It looks up the quest master
 * record, sets the time-zone and star icons to the difficulty frame, sets the localized name and
 * cost texts, then shows or hides score, combo and clear-count rank badges. The rank values come
 * from JSON columns chosen by difficulty, and the master record's reward group ID decides whether
 * the rank panel appears at all.
 */
using JSON;
using UnityEngine;
using Quest;

public class QuestLevelSelectList : MonoBehaviour
{
	public LWFParts		lwfParts;
	/// <summary>
	/// Kept from the last setItem call and used both as the label key and as the movie frame
	/// number.
	/// </summary>
	public int			m_difficulty;

	/// <summary>
	/// data must hold quest_type and quest_id, plus the three rank columns for the chosen
	/// difficulty.
	/// </summary>
	public void setItem( int difficulty, JSON.JsonParse data )
	{
		m_difficulty = difficulty;

		// ミッションマスタのデータを取得しておく
		QuestManager.QuestMasterData MissionData = QuestManager.instance.GetQuestMasterData( data[ "quest_type" ].ToInt(), data["quest_id"].ToInt() );

		LWF.Movie timeZone = lwfParts.lwfSearchMovieInstance( "timezoneIconMC" );
		LWF.Movie starIcon = lwfParts.lwfSearchMovieInstance( "starIconMC" );

		// The difficulty value is used directly as the frame number, so the difficulty enum values
		// must line up with the icon frames.
		timeZone.GotoAndStop( m_difficulty );
		starIcon.GotoAndStop( m_difficulty );

		GetText text = new GetText( "ui_quest_level" );
		// The text key is the difficulty number as a string, so difficulty 2 reads key "2".
		lwfParts.SetText( "text_name", text[ m_difficulty.ToString() ].ToString() );
		lwfParts.SetText( "text_costPoint", QuestManager.instance.GetQuestConsume( m_difficulty ) );

		{
			LWF.Movie rankIconMC = lwfParts.lwfSearchMovieInstance( "rankIconMC" );
			// Without a rank icon movie the whole rank section is skipped.
			if( rankIconMC != null )
			{
				// ミッション報酬グループIDを参照するキーとデータベースカラム名の取得
				int iRewardGroupID = 0;
				
				// 項目別ランクIDを参照するデータベースカラム名の取得
				string kScorerankRef	= "";
				string kComborankRef	= "";
				string kClearrankRef	= "";

				int iScorerankRef = 0;
				int iCombo_ceil = 0;
				int iClear_num = 0;

				// 対象の難易度から項目別ランクIDを参照するカラム名を取得する
				switch( m_difficulty )
				{
				case (int)STAGE_DIFFICULTY.MORNING:
					iRewardGroupID = MissionData.clear_reward_group_id_morning;

					kScorerankRef	= "score_rank_id";		// 1位～のスコア 
					kComborankRef	= "combo_rank_id";		// 1位～のコンボ数 
					kClearrankRef	= "clear_count_rank_id";	// 1位～のクリア数

					iScorerankRef = data[ kScorerankRef ].ToInt();	// 1位～のスコア 
					iCombo_ceil = data[ kComborankRef ].ToInt();		// 1位～のコンボ数  
					iClear_num = data[ kClearrankRef ].ToInt();	// 1位～のクリア数
					break;

				case (int)STAGE_DIFFICULTY.NOON:
					iRewardGroupID = MissionData.clear_reward_group_id_noon;

					kScorerankRef	= "score_rank_id_noon";		// 1位～のスコア 
					kComborankRef	= "combo_rank_id_noon";		// 1位～のコンボ数 
					kClearrankRef	= "clear_count_rank_id_noon";	// 1位～のクリア数

					iScorerankRef = data[ kScorerankRef ].ToInt();	// 1位～のスコア 
					iCombo_ceil = data[ kComborankRef ].ToInt();		// 1位～のコンボ数  
					iClear_num = data[ kClearrankRef ].ToInt();	// 1位～のクリア数
					break;

				case (int)STAGE_DIFFICULTY.EVENING:
					iRewardGroupID = MissionData.clear_reward_group_id_evening;

					kScorerankRef	= "score_rank_id_evening";		// 1位～のスコア 
					kComborankRef	= "combo_rank_id_evening";		// 1位～のコンボ数 
					kClearrankRef	= "clear_count_rank_id_evening";	// 1位～のクリア数

					iScorerankRef = data[ kScorerankRef ].ToInt();	// 1位～のスコア 
					iCombo_ceil = data[ kComborankRef ].ToInt();		// 1位～のコンボ数  
					iClear_num = data[ kClearrankRef ].ToInt();	// 1位～のクリア数
					break;
				// An unmatched difficulty leaves the reward group ID at 0, which hides the rank
				// panel below.
				default:
					break;
				}

				// A reward group ID of 0 hides the whole panel, whatever the rank columns hold.
				if( iRewardGroupID > 0 )
				{
					rankIconMC.SetVisible( true );

					// スコアランク
					if( iScorerankRef > 0 )
					{
						rankIconMC.SearchMovieInstance( "scoreRankIconMC", true ).SearchMovieInstance( "scoreRankMC", true ).SetVisible( true );
						// The rank ID is used as the frame, so score_rank_id 3 shows frame 3; a
						// value of 0 or less hides the badge instead.
						rankIconMC.SearchMovieInstance( "scoreRankIconMC", true ).SearchMovieInstance( "scoreRankMC", true ).GotoAndStop( iScorerankRef );
					}
					else
					{
						rankIconMC.SearchMovieInstance( "scoreRankIconMC", true ).SearchMovieInstance( "scoreRankMC", true ).SetVisible( false );
					}

					// コンボランク
					if( iCombo_ceil > 0 )
					{
						rankIconMC.SearchMovieInstance( "chainRankIconMC", true ).SearchMovieInstance( "chainRankMC", true ).SetVisible( true );
						rankIconMC.SearchMovieInstance( "chainRankIconMC", true ).SearchMovieInstance( "chainRankMC", true ).GotoAndStop( iCombo_ceil );
					}
					else
					{
						rankIconMC.SearchMovieInstance( "chainRankIconMC", true ).SearchMovieInstance( "chainRankMC", true ).SetVisible( false );
					}

					// クリアランク
					if( iClear_num > 0 )
					{
						rankIconMC.SearchMovieInstance( "clearNumIconMC", true ).SearchMovieInstance( "clearNumRankMC", true ).SetVisible( true );
						rankIconMC.SearchMovieInstance( "clearNumIconMC", true ).SearchMovieInstance( "clearNumRankMC", true ).GotoAndStop( iClear_num );
					}
					else
					{
						rankIconMC.SearchMovieInstance( "clearNumIconMC", true ).SearchMovieInstance( "clearNumRankMC", true ).SetVisible( false );
					}
				}
				else
				{
					rankIconMC.SetVisible( false );
				}
			}
		}
	}
}

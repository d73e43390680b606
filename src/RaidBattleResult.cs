/*
 * Plays a raid battle result screen as a series of pages, driven by a parsed JSON result.
 * StartAnim hides every part, sets the page to PAGE_START and starts the TouchEvent coroutine.
 * TouchEvent calls NextPage, which moves to the next page whose data key is present, slides the
 * previous page's parts off and the new ones in with iTween, and fills them from the JSON.
 * m_animActive is set while a page animates and is cleared by an iTween completion callback, by
 * ExpEvent or by the reward popup. Only after it clears does TouchEvent wait for a tap, or run the
 * end callback once PAGE_END is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidBattleResult : MonoBehaviour
{
	/// <summary>
	/// Duration in seconds of every iTween slide made by MovePartsIn and MovePartsOut.
	/// </summary>
	const float ANIM_TIME = 0.25f;
	
	///レイドバトルリザルトの表示ページ
	private enum PAGE
	{
		/// <summary>
		/// NextPage advances by adding one to the integer value, so the declaration order here is
		/// the display order; PAGE_START is only the state before the first advance.
		/// </summary>
		PAGE_START = 0,	/// 初期状態
		
		PAGE_EXP			,	/// 経験値
		PAGE_STATUSUP		,	/// 授業参観ステータスアップ
		PAGE_REWARD			,	/// 報酬獲得
		PAGE_EVENT			,	/// 開花結実
		PAGE_LOVE			,	/// 愛情度
		
		PAGE_END			,	/// 終了状態
		
		PAGE_MAX		,
	}
	/// <summary>
	/// Result JSON for the current run; set by StartAnim and read by NextPage and ExpEvent.
	/// </summary>
	private JSON.JsonParse m_resultData;
	
	/// <summary>
	/// Invoked by TouchEvent once the page reaches PAGE_END, before touch input is disabled.
	/// </summary>
	private Action m_endCB;
	
	public GameObject	m_backGroundObj;
	public TouchArea m_touchArea;
	
	public LWFParts	m_titleParts;
	public LWFParts	m_classLeaderParts;
	public LWFParts	m_event1Parts;
	public LWFParts	m_event2Parts;
	public LWFParts	m_expParts;
	public LWFParts	m_reward1Parts;
	public LWFParts	m_reward2Parts;
	public LWFParts	m_reward3Parts;
	public LWFParts	m_levelUpParts;
	
	public GameObject	m_loveUpObj;
	/// <summary>
	/// One slot per updated character on the love page; slots beyond the data count are hidden.
	/// </summary>
	public LWFParts[]	m_loveUpParts;
	
	/// <summary>
	/// Starts at PAGE_END so that StartAnim's guard accepts the first call.
	/// </summary>
	private PAGE	m_page = PAGE.PAGE_END;

	// リザルト画面表示時の各カットイン演出時の座標を保持する
	private Dictionary<int, Vector3> defaultPositions;
	
	///メッセージ格納Class
	private GetText	_textDict	=	null;
	
	
	/// <summary>
	/// Ignored while a run is in progress, that is until the page returns to PAGE_END through
	/// TouchEvent or EndAnim.
	/// </summary>
	public void StartAnim( JSON.JsonParse resultData, Action endCB)
	{
		if (m_page != PAGE.PAGE_END) 
		{
			return;
		}
		
		// 初回のみパーツ群座標を保存しておく
		if (defaultPositions == null) 
		{		
			// Positions are captured before any slide moves the parts, so getPosition always
			// returns the layout positions; later calls reuse this dictionary.
			defaultPositions = new Dictionary<int, Vector3>();
			registerPosition(m_titleParts.gameObject);
			registerPosition(m_classLeaderParts.gameObject);
			registerPosition(m_event1Parts.gameObject);
			registerPosition(m_event2Parts.gameObject);
			registerPosition(m_expParts.gameObject);
			registerPosition(m_reward1Parts.gameObject);
			registerPosition(m_reward2Parts.gameObject);
			registerPosition(m_reward3Parts.gameObject);
			registerPosition(m_levelUpParts.gameObject);
			registerPosition(m_loveUpObj);
		}
		if( _textDict == null)
		{
			_textDict	=	new GetText("ui_raid_result");
		}
		
		m_resultData = resultData;		
		m_endCB = endCB;
		LoadingBackGround back	=	m_backGroundObj.GetComponent<LoadingBackGround>();
		// Tints the loading background to half-transparent black behind the result parts.
		Color	patternColor	=	new Color(0, 0, 0, 0.5f);
		back.SetColor(patternColor);
		
		///パーツ全てを非表示に---------
		m_titleParts.gameObject.SetActive(false);
		m_classLeaderParts.gameObject.SetActive(false);
		m_event1Parts.gameObject.SetActive(false);
		m_event2Parts.gameObject.SetActive(false);
		m_expParts.gameObject.SetActive(false);
		m_reward1Parts.gameObject.SetActive(false);
		m_reward2Parts.gameObject.SetActive(false);
		m_reward3Parts.gameObject.SetActive(false);
		m_levelUpParts.gameObject.SetActive(false);
		m_loveUpObj.SetActive(false);
		///----------------------
		
		///最終初期化--------
		m_page = PAGE.PAGE_START;
		m_touchArea.gameObject.SetActive (false);
		
		///クリック音
		SoundManager.instance.playSE (LWFManager.instance.defaultButtonClickSE);
		
		// The coroutine immediately advances from PAGE_START to PAGE_EXP, which is never skipped.
		StartCoroutine (TouchEvent());
		
		
		//LWFの音設定
		m_levelUpParts.ClearSoundData ();
		// Sound data is cleared first so each run registers the level-up SE only once.
		m_levelUpParts.SetSE ("levelUp","evelup",13);
	}
	
	/// <summary>
	/// Returning to PAGE_END lets StartAnim be called again; the callback and result data are
	/// dropped without being invoked.
	/// </summary>
	public void EndAnim()
	{
		//クリック解除
		m_touchArea.removeListener ();
		m_touchArea.setEvent (null);
		m_touchArea.gameObject.SetActive (false);
		
		m_resultData = null;
		m_endCB = null;
		m_page = PAGE.PAGE_END;
		
	}
	
	///タッチ受付
	IEnumerator TouchEvent()
	{
		// Each run of this coroutine handles exactly one page; a tap starts a fresh instance for
		// the next page.
		NextPage ();
		
		//座標移動が終わるまで待機
		while (m_animActive == true){
			// Polls every 0.1 s until the page's animation, the EXP count-up or the reward popup
			// clears m_animActive.
			yield return new WaitForSeconds(0.1f);
		}
		
		//終了判定
		if (m_page == PAGE.PAGE_END) {
			//ここに来た後の処理をコールバックでセットしておく
			if(m_endCB != null){
				m_endCB();
			}
			
			//Clickで遷移アニメーションが終わるまではクリックさせたくないので、クリック無効化
			m_touchArea.setEvent(null);
			m_touchArea.removeListener ();
			m_touchArea.gameObject.SetActive (false);
		} else {
			m_touchArea.gameObject.SetActive (true);
			m_touchArea.setListener ();
			// The handler removes itself before restarting the coroutine, so a second tap cannot
			// advance two pages at once.
			m_touchArea.setEvent ((t) => {
				
				///クリック音
				SoundManager.instance.playSE (LWFManager.instance.defaultButtonClickSE);
				
				m_touchArea.setEvent(null);
				m_touchArea.removeListener ();
				m_touchArea.gameObject.SetActive (false);
				
				StartCoroutine (TouchEvent());
			});
		}
	}
	
	
	///次のページに行く
	private bool m_animActive = false;
	private void NextPage()
	{
		bool result = m_resultData["battle_data"]["result"].ToString() == "win" ? true : false;

		PAGE prev = m_page;
		bool skip = false;
		// Keeps advancing while the page's JSON key is missing. For example, with only
		// "reward_list" present, moving on from PAGE_EXP skips PAGE_STATUSUP and lands on
		// PAGE_REWARD; PAGE_EXP and PAGE_END are never skipped, so the loop ends.
		do
		{
			skip = false;
			m_page = (PAGE)((int)m_page + 1);
			switch (m_page) {
		        case PAGE.PAGE_STATUSUP:
					if( m_resultData.Contains( "favorite_charactor") == false)
					{
						skip = true;
					}
		        	break;
		        case PAGE.PAGE_REWARD:
					if( m_resultData.Contains( "reward_list") == false)
					{
						skip = true;
					}
		        	break;
		        case PAGE.PAGE_EVENT:
					if( m_resultData.Contains( "event_info") == false)
					{
						skip = true;
					}
		        	break;
		        case PAGE.PAGE_LOVE:
					if( m_resultData.Contains( "update_charactors") == false)
					{
						skip = true;
					}
		        	break;
				case PAGE.PAGE_END:
				{	//ここで処理をしなくていい
				}	break;
		        default: break;
			}
		}while( skip);

		// When the next page is PAGE_END, the last page's parts stay on screen.
		if( m_page != PAGE.PAGE_END)
		{
			//画面外へ移動するのを削るパターンを書く
			switch (prev) {
		        case PAGE.PAGE_EXP:
					MovePartsOut(m_expParts.gameObject);
		        	break;
		        case PAGE.PAGE_STATUSUP:
					MovePartsOut(m_classLeaderParts.gameObject);
		        	break;
		        case PAGE.PAGE_REWARD:
					MovePartsOut(m_reward1Parts.gameObject);
					MovePartsOut(m_reward2Parts.gameObject);
					MovePartsOut(m_reward3Parts.gameObject);
		        	break;
		        case PAGE.PAGE_EVENT:
					MovePartsOut(m_event1Parts.gameObject);
					MovePartsOut(m_event2Parts.gameObject);
		        	break;
		        // The love parts are not slid out.
		        case PAGE.PAGE_LOVE:
		        	break;
		        default: break;
			}
		}

		switch (m_page) {
	        case PAGE.PAGE_EXP:
			{
				// Cleared only when ExpEvent finishes, because the title's slide-in calls
				// AnimEndCBExp rather than AnimEndCBCommon.
				m_animActive = true;
				
				m_titleParts.gameObject.SetActive(true);
				m_expParts.gameObject.SetActive(true);
				
				{//アニメーション
					m_titleParts.lwfSearchMovieInstance("resultTitleMC").GotoAndStop("exp" );
					// Only one slide per page carries a completion callback, so m_animActive
					// clears once.
					MovePartsIn(m_titleParts.gameObject, "AnimEndCBExp");
					MovePartsIn(m_expParts.gameObject);
				}
				
				//テキスト
				m_expParts.SetTextFit("text_lv", "Lv." + m_resultData[ "raid_summary"]["before_level"].ToInt());
				m_expParts.SetTextFit("text_exp", "+" + m_resultData[ "raid_summary"]["add_experience"].ToInt());
				
				LWF.Movie m = m_expParts.lwfSearchMovieInstance( "fukidashi_expMC");
				m.GotoAndPlay( "in");
				// Shows the pre-battle progress on a 0 to 100 scale; ExpEvent then animates it
				// upward.
				m_expParts.SetBar( "lvGaugeMC", m_resultData[ "raid_summary"]["before_exp_progress"].ToInt(), 100);
	        	break;
			}
	        case PAGE.PAGE_STATUSUP:
			{
				m_animActive = true;
				
				m_classLeaderParts.gameObject.SetActive(true);
				
				{//アニメーション
					MovePartsIn(m_classLeaderParts.gameObject, "AnimEndCBCommon");
					m_titleParts.lwfSearchMovieInstance("resultTitleMC").GotoAndStop("classLeader" );
				}
				
				foreach(JSON.JsonParse p in m_resultData["favorite_charactor"].ToArray() )
				{
					// The movie instance is chosen by the entry's position, for example
					// "leaderSetMC1" for position 1.
					LWF.Movie leaderSetMC		=	m_classLeaderParts.lwfSearchMovieInstance( "leaderSetMC"+p["position"]);
					MCharactor ch = MCharactor.Get(p["charactor_id"].ToInt());
					m_classLeaderParts.SetTextFit( leaderSetMC, "text_charaName", ch.Name );
					// Shows the gain, not the total: popularity 120 with before_popularity 100
					// gives "+20".
					int pop = p["popularity"].ToInt() - p["before_popularity"].ToInt();
					m_classLeaderParts.SetText( leaderSetMC, "text_beforePopularity", string.Format("+{0}", pop.ToString() ));
					m_classLeaderParts.SetText( leaderSetMC, "text_afterPopularity", p["popularity"].ToString());
					m_classLeaderParts.SetTexture( "0_charaImg", ch.GetThumbnailPath( ImageSize.Medium), leaderSetMC);
					LWF.Movie statusUpTxtMC		=	leaderSetMC.SearchMovieInstance( "statusUpTxtMC", true);
					statusUpTxtMC.GotoAndPlay( "start");
					
					//リーダーかメンバーかの判別
					if ( p["position"].ToInt() == 1) {
						LWF.Movie leaderLabelMC		=	leaderSetMC.SearchMovieInstance( "leaderLabelMC", true);
						leaderLabelMC.GotoAndStop( "leader");
					} else {
						LWF.Movie leaderLabelMC		=	leaderSetMC.SearchMovieInstance( "leaderLabelMC", true);
						leaderLabelMC.GotoAndStop( "subLeader");
					}	
				}
	        	break;
			}
	        case PAGE.PAGE_REWARD:
			{
				m_animActive = true;
				
				m_reward1Parts.gameObject.SetActive(true);
				m_reward2Parts.gameObject.SetActive(true);
				m_reward3Parts.gameObject.SetActive(true);
				
				{//アニメーション
					MovePartsIn(m_reward1Parts.gameObject, "AnimEndCBCommon");
					MovePartsIn(m_reward2Parts.gameObject);
					MovePartsIn(m_reward3Parts.gameObject);
					
					m_titleParts.lwfSearchMovieInstance("resultTitleMC").GotoAndStop("clearReward" );
				}
					
				if( m_reward1Parts != null)
				{
					// Each of the three reward slots (encount, join, mvp) shows only the first
					// entry of its list; an empty list shows a transparent image and the no-reward
					// message.
					if (m_resultData["reward_list"]["encount"].Count  > 0 ) {
						var entity = m_resultData["reward_list"]["encount"][0];
						var E = MEntity.Get(entity["entity_type"].ToInt(), entity["entity_id"].ToInt());
						m_reward1Parts.SetTexture("0_itemImg", E.GetThumbnailPath(ImageSize.Medium), null);
	                    m_reward1Parts.SetText("text_name", E.GetNameWithQuantity(entity["quantity"].ToInt()));
	                } else {
	                    m_reward1Parts.SetTexture("0_itemImg", "Images/1x1transparent", null);
	                    m_reward1Parts.SetText("text_name", _textDict["MESSAGE_NONE_REWARD"].ToString());
	                }
	                m_reward1Parts.lwfSearchMovieInstance("rewardImgMC").GotoAndPlay("animStart");
				}
				if( m_reward2Parts != null)
				{
					if (m_resultData["reward_list"]["join"].Count  > 0 ) {
						var entity = m_resultData["reward_list"]["join"][0];
						var E = MEntity.Get(entity["entity_type"].ToInt(), entity["entity_id"].ToInt());
						m_reward2Parts.SetTexture("0_itemImg", E.GetThumbnailPath(ImageSize.Medium), null);
	                    m_reward2Parts.SetText("text_name", E.GetNameWithQuantity(entity["quantity"].ToInt()));
	                } else {
	                    m_reward2Parts.SetTexture("0_itemImg", "Images/1x1transparent", null);
	                    m_reward2Parts.SetText("text_name", _textDict["MESSAGE_NONE_REWARD"].ToString());
	                }
	                m_reward2Parts.lwfSearchMovieInstance("rewardImgMC").GotoAndPlay("animStart");
				}
				if( m_reward3Parts != null)
				{
					if (m_resultData["reward_list"]["mvp"].Count  > 0 ) {
						var entity = m_resultData["reward_list"]["mvp"][0];
						var E = MEntity.Get(entity["entity_type"].ToInt(), entity["entity_id"].ToInt());
						m_reward3Parts.SetTexture("0_itemImg", E.GetThumbnailPath(ImageSize.Medium), null);
	                    m_reward3Parts.SetText("text_name", E.GetNameWithQuantity(entity["quantity"].ToInt()));
	                } else {
	                    m_reward3Parts.SetTexture("0_itemImg", "Images/1x1transparent", null);
	                    m_reward3Parts.SetText("text_name", _textDict["MESSAGE_NONE_REWARD"].ToString());
	                }
	                m_reward3Parts.lwfSearchMovieInstance("rewardImgMC").GotoAndPlay("animStart");
				}
				
	        	break;
			}
	        case PAGE.PAGE_EVENT:
			{
				m_animActive = true;
				
				m_event1Parts.gameObject.SetActive(true);
				m_event2Parts.gameObject.SetActive(true);
				
				{//アニメーション
					MovePartsIn(m_event1Parts.gameObject, "AnimEndCBCommon");
					MovePartsIn(m_event2Parts.gameObject);
					
					m_titleParts.lwfSearchMovieInstance("resultTitleMC").GotoAndStop("event" );
				}
				
				// Event
				m_event1Parts.SetText("text_kaiketsuPt", m_resultData["event_info"]["event_score"].ToInt());
				// Shows the event score in the first part and the maximum event score in the
				// second.
				m_event2Parts.SetText("text_kaiketsuNum", m_resultData["event_info"]["event_score_max"].ToInt());	
	        	break;
			}
	        case PAGE.PAGE_LOVE:
			{
				m_animActive = true;
				
				m_loveUpObj.SetActive(true);
				
				{//アニメーション
					MovePartsIn(m_loveUpObj, "AnimEndCBCommon");

					m_titleParts.lwfSearchMovieInstance("resultTitleMC").GotoAndStop("love");

					int Maxparts = m_loveUpParts.Length;
					List<JSON.JsonParse> charactor = m_resultData["update_charactors"].ToList();
					int datacount = charactor.Count;
					// Iterates over the UI slots, not the data, so entries beyond
					// m_loveUpParts.Length are not shown.
					for( int i = 0; i < Maxparts; i++){
						if( i < datacount){
							//有効更新
							m_loveUpParts[i].gameObject.SetActive(true);

							MPlayerCard card = new MPlayerCard(charactor[i]);
							
							m_loveUpParts[i].SetTexture("0_itemImg",card.GetThumbnailPath(ImageSize.Small),null);

							int beforerank=card.Data["before_rank_id"].ToInt();
							int afterrank=card.Data["rank_id"].ToInt();
							m_loveUpParts[i].SetTextFit("text_rank", afterrank.ToString());
							
							//100超えた分から計算▼
							//前回はこれだってんだから、ゲージ状態で次のゲージがなんなのか引いといてやんなきゃいけない
							int beforerank_val = (card.Data["before_rank_experience"].ToInt() / 10) % 100 ;

							//前回がどこだったか分かるようにしなきゃいけない
							int beforegrade=( card.Data["before_rank_experience"].ToInt() / 10 ) / 100;
							//次が必要とする基準値
							int rank_constant_val=(card.Data["rank_experience_constant"].ToInt() / 10 ) % 100 ;
							//次がどこか分かるようにしなきゃいけない
							int rank_constant_grade=( card.Data["rank_experience_constant"].ToInt() / 10 ) / 100;

							//前回の情報
							if( rank_constant_grade == 4 ){		//最大
								// Grade 4 is treated as the maximum: the pink gauge is emptied and
								// the blue one filled.
								m_loveUpParts[i].SetBar("loveGaugeMC_pink",0,100);		//桃色ゲージはいらない
								m_loveUpParts[i].SetBar("loveGaugeMC_blue",100,100);	//満タン加算値
							} else {		//レベル経過時は通常処理
								m_loveUpParts[i].SetBar("loveGaugeMC_pink",rank_constant_val,100);

								//ランクが上がった瞬間なら
								if( beforegrade < rank_constant_grade){
									//XGRADE1で終わる時はGRADE0から始まる
									m_loveUpParts[i].SetBar("loveGaugeMC_blue",0,100);
								} else {
									//跨いでなきゃ,Gradeはかわんないでしょ
									m_loveUpParts[i].SetBar("loveGaugeMC_blue",beforerank_val,100);
								}
							}

							//加算値は今回と前回の差分
							float add_val = (float)( card.Data["rank_experience_constant"].ToInt() - card.Data["before_rank_experience"].ToInt()) / 10;
							
							LWF.Movie m = m_loveUpParts[i].lwfSearchMovieInstance("fukidashi_expMC_love");
							m_loveUpParts[i].SetText("text_exp", "+" + add_val.ToString() + "%");
							m.GotoAndPlay( "in");

							if( beforegrade < rank_constant_grade){
								{//レベルアップの処理
									LWF.Movie m2 = m_loveUpParts[i].lwfSearchMovieInstance("rankUpTxtMC");
									m2.GotoAndPlay( "start");
								}
							}
						} else {
							//無効化
							m_loveUpParts[i].gameObject.SetActive(false);
						}
					}
				}
	        	break;
			}
			case PAGE.PAGE_END:
			{
				// Without count rewards, m_animActive stays false and TouchEvent runs the end
				// callback at once; otherwise the popup's close handler clears it.
				if( m_resultData[ "subdue_count_rewards"].Count > 0){
					m_animActive = true;
				    Singleton<PopupManager>.instance.showGetRewardPopup( m_resultData[ "subdue_count_rewards"], _textDict[ "CLEAR_REWARD"].ToString(),
				                                                    ( string button_name, PopupParts popup ) =>{
				               Singleton<PopupManager>.instance.hideGetRewardPopup();	//閉じて
								this.m_animActive = false;								//ページ送りを可能にする
				        	},
							true
				        );

				}
			}	break;
			default: break;
		}
	}
	
	//座標移動を待つための無名コール
	private void AnimEndCBCommon()
	{
		m_animActive = false;
	}
	
	//EXP用座標移動
	private void AnimEndCBExp()
	{
		// Called by iTween by method name when the EXP title finishes sliding in.
		StartCoroutine (ExpEvent());
	}
	
	///EXPの動きにもうちょっとタッチストップ要素が必要なため
	IEnumerator ExpEvent(){
		
		//0.5止めないとレベルアップゲージがのぼってるときに止まっちゃう
		yield return new WaitForSeconds(0.5f);
		
		// Touch here only sets a flag that the count-up loop reads; it does not change pages.
		bool touch = false;
		m_touchArea.gameObject.SetActive (true);
		m_touchArea.setListener ();
		m_touchArea.setEvent ((t) => {
			touch = true;
		});
		
		JSON.JsonParse Summary = m_resultData[ "raid_summary"];
		
		int expBase = Summary["before_exp_progress"].ToInt();
		int maxlimit = Summary["exp_progress"].ToInt();
		
		//レベルアップしていたら
		if( Summary["before_level"].ToInt() != Summary["level"].ToInt()){
			//レベルカンストかどうか
			if( Summary["level"].ToInt()<500){
				// After a level-up the target runs past 100 into the next level. For example,
				// before 80 and after 30 give maxlimit 130, so the loop counts 80 to 130 and
				// passes 100 once. At level 500 or above the target stays at exp_progress.
				maxlimit += 100;
			}
		}
		
		// A bar already full with nothing to add is drawn once without looping.
		if( expBase == 100 && expBase == maxlimit){
			m_expParts.SetBar( "lvGaugeMC", expBase, 100);
		} else {
			for( int i= expBase; i <= maxlimit ; ++i){
				
				// The first tap jumps to 100 and clears the flag, so the level-up still waits for
				// its own tap; a tap after that jumps to the end.
				if( touch == true){
					if( i < 100 && maxlimit >= 100){
						i = 100;
						touch = false;
					}else {
						i = maxlimit;
					}
				}
				
				//レベルカンストの時は１００区切りで
				if( Summary["level"].ToInt()>=500 && i == 100){
					//100単位
					m_expParts.SetBar( "lvGaugeMC", i, 100);
				} else {
					//10単位
					m_expParts.SetBar( "lvGaugeMC", i % 100, 100);
				}
				
				//レベルアップ演出ここだけ特別▼
				if( i == 100 ){
					//レベル表示の更新▼
					m_expParts.SetTextFit("text_lv", "Lv." + Summary["level"].ToInt());
					
					//演出もするよ▼
					m_levelUpParts.gameObject.SetActive( true);
					
					LWF.Movie levelMC=m_levelUpParts.lwfSearchMovieInstance( "levelUp");
					levelMC.GotoAndPlay( "in");

					//はずれたら無くなっちゃう
					yield return new WaitForSeconds(1f);
					
					//演出のための止まりlength長くつくったら処理が長くなるよ
					while(true){
						if( touch == true){
							break;
						}
						yield return new WaitForSeconds(0.1f);
					}
					
					//音
					SoundManager.instance.playSE (LWFManager.instance.defaultButtonClickSE);
					
					// Reset so the tap that closed the level-up does not also skip the rest of the
					// count-up.
					touch = false;
					
					levelMC.GotoAndPlay( "out");
				} else {
					// Each 1% step takes 0.05 s, so 80 to 130 takes about 2.5 s plus the level-up
					// hold.
					yield return new WaitForSeconds(0.05f);
				}
			}
		}
		
		m_touchArea.setEvent (null);
		m_touchArea.removeListener ();
		m_touchArea.gameObject.SetActive (false);
		// Lets the waiting TouchEvent coroutine enable page turning.
		m_animActive = false;
	}

	// オブジェクトを画面外から移動する
	private void MovePartsIn(GameObject obj, string cb = null)
	{
		Vector3 pos = obj.transform.position;
		// Places the object one worldWidth to the left of its registered x, then slides it back
		// over ANIM_TIME; y and z are unchanged.
		pos.x = getPosition(obj).x - Seisyunhime.worldWidth;
		obj.transform.position = new Vector3(pos.x, pos.y, pos.z);
		// コールバック関数が指定されていたら移動完了後に呼び出される
		if (cb != null)
		{
			// cb is a method name that iTween calls on this component's GameObject when the move
			// completes.
			iTween.MoveTo(obj, iTween.Hash("x",  getPosition(obj).x, "time", ANIM_TIME, "oncomplete", cb, "oncompletetarget", this.gameObject));
		}
		else
		{
			iTween.MoveTo(obj, iTween.Hash("x",  getPosition(obj).x , "time", ANIM_TIME));
		}
	}
	// オブジェクトを画面外へ移動する
	private void MovePartsOut(GameObject obj, string cb = null)
	{
		// コールバック関数が指定されていたら移動完了後に呼び出される
		if (cb != null)
		{
			// Slides from the current position to one worldWidth left of the registered x, so the
			// next MovePartsIn starts from the same offscreen spot.
			iTween.MoveTo(obj, iTween.Hash("x",  getPosition(obj).x - Seisyunhime.worldWidth, "time", ANIM_TIME, "oncomplete", cb, "oncompletetarget", this.gameObject));
		}
		else
		{
			iTween.MoveTo(obj, iTween.Hash("x",  getPosition(obj).x - Seisyunhime.worldWidth, "time", ANIM_TIME));
		}
	}

	// 初期化時のオブジェクト座標を取得（X,Yオフセットを設定できる）
	private Vector3 getPosition(GameObject go, int offsetx = 0, int offsety = 0)
	{
		// Dictionary lookup by instance ID; an object not registered in StartAnim throws
		// KeyNotFoundException.
		Vector3 _defaultPos = defaultPositions[go.GetInstanceID()];
		_defaultPos.x += offsetx;
		_defaultPos.y += offsety;
		return _defaultPos;
	}

	// オブジェクト座標を保存
	private void registerPosition(GameObject go)
	{
		// Only the first recorded position is kept; registering the same object again is ignored.
		if (!defaultPositions.ContainsKey(go.GetInstanceID())) { 
			defaultPositions[go.GetInstanceID()] = go.transform.position;
		}
	}

	// オブジェクト座標を初期化
	private void resetPosition(GameObject go)
	{
		// Objects that were never registered are left where they are.
		if (defaultPositions.ContainsKey(go.GetInstanceID())) { 
			go.transform.position = defaultPositions[go.GetInstanceID()];
		}
	}
}

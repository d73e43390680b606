/*
 * Plays the small-character ("chibi") skill animations for one GvG battle history entry.
 * startChibiCharactorSkillAnimation picks a collaboration, specialty-skill or per-command path and
 * starts a named coroutine through StartCoroutineWrapper, passing its arguments packed in an
 * object[]. Each path moves the acting characters to the centre while the rest step back and
 * shrink, plays cut-ins, appeals and audience reactions, and then walks everyone back to
 * myChibiCharaDefaultPos and enemyChibiCharaDefaultPos. The shared backChibiChara stands in for
 * players who have no entry in _chibiCharaDict: it is re-skinned with SetCharactorID on each use
 * and hidden by the return animations. The three top-level coroutines finish by refreshing every
 * character's idle status and handing the same history entry to nextStartHistoryAnimation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class GvgBattle : SceneBase, UIReceiver{
	
	// チビキャラスキルアニメーション開始
	private void startChibiCharactorSkillAnimation( GvgBattleActiveHistoryData historyData ) {
		// Collaboration: the main player is read with the dictionary indexer, so PlayerId must be
		// present in _chibiCharaDict or a KeyNotFoundException is thrown; only the partner may be
		// absent.
		if( historyData.IsCollaboration ) {
			// コラボ演出
			GvgChibiCharaController chibiChara1 = _chibiCharaDict[historyData.PlayerId];
			GvgChibiCharaController chibiChara2 = null;
			// A partner without a dictionary entry is drawn by backChibiChara, placed at the back
			// right for the own guild or the back left for the enemy, and made visible so it can
			// run in from there.
			if( _chibiCharaDict.ContainsKey( historyData.CollaborationPlayerId ) ) {
				chibiChara2 = _chibiCharaDict[historyData.CollaborationPlayerId];
			} else {
				// getPlayerInfo must return an entry for the partner, because its leader card
				// character id is used to re-skin the shared back character.
				GvgPlayerInfo playerInfo = data.getPlayerInfo( historyData.CollaborationPlayerId );
				backChibiChara.SetCharactorID( playerInfo.LeaderCardCharaId );
				chibiChara2 = backChibiChara;
				if( historyData.IsMyGuidMemberHistory ) {
					chibiChara2.Move( basePosBackRight );
				} else {
					chibiChara2.Move( basePosBackLeft );
				}
				chibiChara2.SetVisible( true );
			}

			// chibiCharaCollaboAnim treats args[0] as the left character, so the pair is ordered
			// by world x. Example: chibiChara1 at x = -100 and chibiChara2 at x = 200 gives
			// (chibiChara1, chibiChara2); if the x values are equal, chibiChara2 goes first.
			if( chibiChara1.gameObject.transform.position.x < chibiChara2.gameObject.transform.position.x ) {
				// 左から右へ走る
				StartCoroutineWrapper( "chibiCharaCollaboAnim", new object[]{ chibiChara1, chibiChara2, historyData } );
			} else {
				// 右から左へ走る
				StartCoroutineWrapper( "chibiCharaCollaboAnim", new object[]{ chibiChara2, chibiChara1, historyData } );
			}
		} else if( historyData.IsSpesialtySkill ) {
			// 数値目玉
			GvgChibiCharaController chibiChara = null;
			// Specialty skill: unlike the collaboration path, the fallback back character is
			// neither positioned nor shown here, because chibiCharaMoveAnim places and shows it
			// whenever it is backChibiChara.
			if( _chibiCharaDict.ContainsKey( historyData.PlayerId ) ) {
				chibiChara = _chibiCharaDict[historyData.PlayerId];
			} else {
				GvgPlayerInfo info = data.getPlayerInfo( historyData.PlayerId );
				backChibiChara.SetCharactorID( info.LeaderCardCharaId );
				chibiChara = backChibiChara;
			}
			StartCoroutineWrapper( "chibiCharaSpSkillAnim", new object[]{ chibiChara, historyData } );
		} else {
			// その他演出
			bool isBackCharactors =
				historyData.CommandId == (int)CommandType.BackNormal ||
				historyData.CommandId == (int)CommandType.BackCheer ||
				historyData.CommandId == (int)CommandType.BackHeal;
			
			// Back-row commands always use backChibiChara, even for players that do have an entry
			// in _chibiCharaDict.
			GvgChibiCharaController chibiChara = null;
			if( isBackCharactors ) {
				// 後列は毎回チビキャラ違うので、その都度チビキャラを作る
				GvgPlayerInfo info = data.getPlayerInfo( historyData.PlayerId );
				backChibiChara.SetCharactorID( info.LeaderCardCharaId );
				chibiChara = backChibiChara;
			} else {
				// Front-row commands read the dictionary directly, so the acting player must have
				// an entry.
				chibiChara = _chibiCharaDict[historyData.PlayerId];
			}
			StartCoroutineWrapper( "chibiCharaSkillAnim", new object[]{ chibiChara, historyData } );
		}
	}
	
	// チビキャラ スキル演出
	private IEnumerator chibiCharaSkillAnim( params object[] args ) {
		// With the wrong argument count the coroutine ends at once, so neither the status refresh
		// nor nextStartHistoryAnimation at the end runs.
		if( args.Length != 2 ) {
			yield break;
		}
		
		// The "as" casts give null if the objects in args have other types.
		GvgChibiCharaController currentChibi = args[0] as GvgChibiCharaController;
		GvgBattleActiveHistoryData historyData = args[1] as GvgBattleActiveHistoryData;
		
		// Any CommandId that matches none of the cases skips straight to the final status refresh
		// and hand-off.
		switch( (CommandType)historyData.CommandId ) {
			case CommandType.FrontNormal:
			case CommandType.FrontAll: {
				// 前列 通常/全体
				if( historyData.AttributeType > 0 && historyData.SkillCardRarity >= RareAnimationCardRarity ) {
					// n属性レア
					yield return StartCoroutineWrapper( "chibiCharaRareAppealAnim", new object[]{ currentChibi, historyData } );
				}
				else {
					// 通常
					startSkillSlideIn( historyData );
					// The HP bar and player circle are hidden while the character is at the centre
					// and are restored after the return animation.
					currentChibi.SetHpBarVisible( false );
					currentChibi.SetPlayerCircleVisible( false );
					
					// Each yielded StartCoroutineWrapper call lets the next step start only after
					// this coroutine resumes, which keeps move, appeal, return, damage and effect
					// in sequence.
					yield return StartCoroutineWrapper( "chibiCharaMoveAnim", new object[]{ currentChibi, historyData } );
					chibiCharaSurpriseAnim( historyData );
					currentChibi.SpinAndJumpinng();
					// The support effect shows only when the entry lists at least one support
					// skill, and it is given UpDamage.
					if( historyData.SupportSkillList.Count > 0 ) {
						currentChibi.EffectSupport( historyData.UpDamage );
					}
					// Holds the spin and jump for 1 second before the appeal starts.
					yield return new WaitForSeconds( 1.0f );
					yield return StartCoroutineWrapper( "chibiCharaAppealAnim", new object[]{ currentChibi, historyData, true } );
					
					// The skill banner slides out and the crowd reacts before the characters walk
					// back.
					startSkillSlideOut( historyData.IsMyGuidMemberHistory );
					setAudienceSoundEffect( historyData.EffectSize );
					
					yield return StartCoroutineWrapper( "chibiCharaReturnAnim", new object[]{ currentChibi, historyData } );
					// Only the local player's own character gets its player circle back. Everyone
					// else's circle stays hidden.
					currentChibi.SetHpBarVisible( true );
					setAllChibiCharaStatus();
					if( historyData.PlayerId == data.PlayerInfo.PlayerId ) {
						currentChibi.SetPlayerCircleVisible( true );
					} else {
						currentChibi.SetPlayerCircleVisible( false );
					}
					// チビキャラダメージ
					yield return StartCoroutineWrapper( "chibiCharaDamageAnim", new object[]{ historyData, true } );
					// エフェクト演出
					yield return StartCoroutineWrapper( "chibiCharaEffectAnim", historyData );
				}
			}
			break;
			// Back-row normal follows the front-row sequence but does not toggle the HP bar or the
			// player circle.
			case CommandType.BackNormal: {
				// 後列 通常
				if( historyData.AttributeType > 0 && historyData.SkillCardRarity >= RareAnimationCardRarity ) {
					// n属性レア
					yield return StartCoroutineWrapper( "chibiCharaRareAppealAnim", new object[]{ currentChibi, historyData } );
				} else {
					startSkillSlideIn( historyData );
					yield return StartCoroutineWrapper( "chibiCharaMoveAnim", new object[]{ currentChibi, historyData } );
					chibiCharaSurpriseAnim( historyData );
					currentChibi.SpinAndJumpinng();
					if( historyData.SupportSkillList.Count > 0 ) {
						currentChibi.EffectSupport( historyData.UpDamage );
					}
					yield return new WaitForSeconds( 1.0f );
					yield return StartCoroutineWrapper( "chibiCharaAppealAnim", new object[]{ currentChibi, historyData, true } );
					
					startSkillSlideOut( historyData.IsMyGuidMemberHistory );
					setAudienceSoundEffect( historyData.EffectSize );
					
					yield return StartCoroutineWrapper( "chibiCharaReturnAnim", new object[]{ currentChibi, historyData } );
					setAllChibiCharaStatus();
					// チビキャラダメージ
					yield return StartCoroutineWrapper( "chibiCharaDamageAnim", new object[]{ historyData, true } );
					// エフェクト演出
					yield return StartCoroutineWrapper( "chibiCharaEffectAnim", historyData );
				}
			}
			break;
			// Back-row cheer: the character does not run in. It appears directly at posCenter
			// while everyone else steps back through chibiCharaCheerMoveAnim.
			case CommandType.BackCheer: {
				// 後列 応援
				if( historyData.AttributeType > 0 && historyData.SkillCardRarity >= RareAnimationCardRarity ) {
					// n属性レア
					yield return StartCoroutineWrapper( "chibiCharaRareCheerAnim", new object[]{ currentChibi, historyData } );
				} else {
					// 通常
					startSkillSlideIn( historyData );
					// chibiCharaCheerMoveAnim is a plain method: it only starts the walks and
					// returns without waiting for them.
					chibiCharaCheerMoveAnim();
					currentChibi.Move( posCenter );
					currentChibi.SetVisible( true );
					Singleton<SoundManager>.instance.playSE( "Sound/SE/cheer_appear", false );
					currentChibi.AppealCheerAppear();
					// Timings from appearance to hiding: 0.5 s, then 1.0 s, then 1.5 s of
					// cheering, then 0.7 s after the disappear animation, 3.7 s in all.
					yield return new WaitForSeconds( 0.5f );
					if( historyData.SupportSkillList.Count > 0 ) {
						currentChibi.EffectSupport( historyData.UpDamage );
					}
					yield return new WaitForSeconds( 1.0f );
					Singleton<SoundManager>.instance.playSE( "Sound/SE/cheer", false );
					currentChibi.AppealCheer();
					yield return new WaitForSeconds( 1.5f );
					currentChibi.AppealCheerDisappear();
					
					startSkillSlideOut( historyData.IsMyGuidMemberHistory );
					
					yield return new WaitForSeconds( 0.7f );
					
					// The cheering character is hidden before the others return, because it has no
					// default position to walk back to.
					currentChibi.SetVisible( false );
					
					setAudienceSoundEffect( historyData.EffectSize );
					
					// chibiCharaCheerReturnAnim takes no parameters, so null is passed as its
					// argument.
					yield return StartCoroutineWrapper( "chibiCharaCheerReturnAnim", null );
					setAllChibiCharaStatus();
					// チビキャラダメージ
					yield return StartCoroutineWrapper( "chibiCharaDamageAnim", new object[]{ historyData, true } );
					// エフェクト演出
					yield return StartCoroutineWrapper( "chibiCharaEffectAnim", historyData );
				}
			}
			break;
			// Front-row heal: there is no movement phase. chibiCharaYellAnim takes the history
			// entry first and the character second, the reverse of the other coroutines.
			case CommandType.FrontHeal: {
				// 前列 回復
				startSkillSlideIn( historyData );
				yield return StartCoroutineWrapper( "chibiCharaYellAnim", new object[]{ historyData, currentChibi } );
				
				startSkillSlideOut( historyData.IsMyGuidMemberHistory );
				
				yield return new WaitForSeconds( 0.5f );
				
				// エフェクト演出
				yield return StartCoroutineWrapper( "chibiCharaEffectAnim", historyData );
			}
			break;
			// Back-row heal shows only the banner and the effect. The selected character is not
			// used.
			case CommandType.BackHeal: {
				// 後列 回復
				startSkillSlideIn( historyData );
				yield return new WaitForSeconds( 1.0f );
				
				startSkillSlideOut( historyData.IsMyGuidMemberHistory );
				
				yield return new WaitForSeconds( 0.5f );
				// エフェクト演出
				yield return StartCoroutineWrapper( "chibiCharaEffectAnim", historyData );
			}
			break;
		}
		// Runs after every case, including unmatched commands and the rare branches, so idle
		// states and performance-down markers are reset before the next entry.
		setAllChibiCharaStatus();
		nextStartHistoryAnimation( historyData );
	}
	
	// オーディエンス効果音演出
	private void setAudienceSoundEffect( int effectSize ) {
		// The movie lookup runs on every call. An effectSize of 0 or less then plays nothing.
		LWFParts lwfParts = _audienceSoundEffectObject.GetComponent<LWFParts>();
		LWF.Movie mc = lwfParts.lwfSearchMovieInstance( "audience_soundEffect" );
		if( effectSize <= 0 ) {
		} else {
			string animName = string.Empty;
			// Both initial values are overwritten in every switch case.
			string soundPath = "Sound/SE/audience_01";
			// Sizes 1 to 3 map to their own sound and animation, and any larger size uses the
			// fourth. Example: effectSize 5 plays audience_04 with animStart4.
			switch( effectSize ) {
				case 1:
					soundPath = "Sound/SE/audience_01";
					animName = "animStart1";
					break;
				case 2:
					soundPath = "Sound/SE/audience_02";
					animName = "animStart2";
					break;
				case 3:
					soundPath = "Sound/SE/audience_03";
					animName = "animStart3";
					break;
				default:
					soundPath = "Sound/SE/audience_04";
					animName = "animStart4";
					break;
			}
			Singleton<SoundManager>.instance.playSE( soundPath, false );
			mc.GotoAndPlay( animName );
			
			// GetComponentsInChildren without includeInactive finds only active audience members,
			// and each one receives the raw effectSize, not the clamped one.
			GvgBattleAudience[] audienceArray = _audienceRoot.GetComponentsInChildren<GvgBattleAudience>();
			foreach( GvgBattleAudience gvgBattleAudience in audienceArray ) {
				gvgBattleAudience.StartActiveAnimation( effectSize );
			}
		}
	}
	
	// すべてのチビキャラのステータスを更新
	private void setAllChibiCharaStatus() {
		// For every character in the dictionary, the guild side and the HP-based status are
		// recomputed and applied as an idle pose.
		foreach( KeyValuePair<string, GvgChibiCharaController> kv in _chibiCharaDict ) {
			bool isMyPlayer = data.MyGuildInfo.PlayerDict.ContainsKey( kv.Key );
			
			// HPを使う
			int hp = kv.Value.CurrentHp;
			// The status comes from the character's current HP, not from stored player data.
			// getPlayerInfo must return an entry for every dictionary key.
			GvgPlayerInfo.Status status = data.getPlayerInfo( kv.Key ).getStatus( hp );
			
			kv.Value.Idle( isMyPlayer, convertStatus( status ) );
		
			// 能力ダウンを解除
			kv.Value.SetPerformanceDownVisible( false );
		}
		
	}
	
	// ステータス変換
	private GvgChibiCharaController.Status convertStatus( GvgPlayerInfo.Status status ) {
		// Fine, Tired and Dead map to their chibi counterparts. Any other value falls back to
		// Idle.
		switch( status ) {
			case GvgPlayerInfo.Status.Fine:
				return GvgChibiCharaController.Status.Idle;
			case GvgPlayerInfo.Status.Tired:
				return GvgChibiCharaController.Status.Tired;
			case GvgPlayerInfo.Status.Dead:
				return GvgChibiCharaController.Status.Dead;
		}
		return GvgChibiCharaController.Status.Idle;
	}
	
	// チビキャラ移動
	private IEnumerator chibiCharaMoveAnim( params object[] args ) {
		// Move-in phase: the actor runs to the centre in 0.8 s, while the others step back in 0.3
		// s and shrink to 0.8 scale.
		if( args.Length != 2 ) {
			yield break;
		}
		
		GvgChibiCharaController currentChibi = args[0] as GvgChibiCharaController;
		GvgBattleActiveHistoryData historyData = args[1] as GvgBattleActiveHistoryData;
		
		float duration = 0.3f;
		// 移動するチビキャラは移動時間を長くする
		float durationAttacker = 0.8f;
		float toScale = 0.8f;
		
		// backChibiChara is first placed at the back position for its side and shown. A dictionary
		// character keeps its x and y and only takes the centre depth.
		if( currentChibi.Equals( backChibiChara ) ) {
			// 後列からは画面奥からとびだしてくる
			if( historyData.IsMyGuidMemberHistory ) {
				currentChibi.Move( basePosBackRight );
			} else {
				currentChibi.Move( basePosBackLeft );
			}
			
			currentChibi.SetVisible( true );
		} else {
			currentChibi.SetZ( posCenter.z );
		}
		
		// 主役をセンターに走らせる
		if( historyData.IsMyGuidMemberHistory ) {
			currentChibi.RunLeft( posCenter, durationAttacker, true, GvgChibiCharaController.Status.Idle );
		} else {
			currentChibi.RunRight( posCenter, durationAttacker, false, GvgChibiCharaController.Status.Idle );
		}

		// 下がるチビキャラ
		foreach( GvgChibiCharaController chibiChara in myChibiCharaList ) {
			if( !currentChibi.Equals( chibiChara ) ) {
				// The list index selects the matching default position. Front slots 0 and 1 lift
				// further than the rest.
				int idx = myChibiCharaList.IndexOf(chibiChara);
				Vector3 toPos = myChibiCharaDefaultPos[idx];
				// Example: default (100, 50, 0) at index 0 becomes (130, 130, 0), and at index 3
				// it becomes (130, 70, 0). Vector3 is a struct, so the stored default is not
				// changed.
				toPos.x += 30;
				toPos.y += (idx < 2 ? 80 : 20);
				
				chibiChara.WalkLeft( toPos, duration, true, GvgChibiCharaController.Status.Idle );
				chibiChara.Scale( toScale, duration );
			}
		}
		foreach( GvgChibiCharaController chibiChara in enemyChibiCharaList ) {
			if( !currentChibi.Equals( chibiChara ) ) {
				int idx = enemyChibiCharaList.IndexOf( chibiChara );
				Vector3 toPos = enemyChibiCharaDefaultPos[idx];
				toPos.x -= 30;
				toPos.y += (idx < 2 ? 80 : 20);
				
				chibiChara.WalkRight( toPos, duration, false, GvgChibiCharaController.Status.Idle );
				chibiChara.Scale( toScale, duration );
			}
		}
		
		// Waits for the longer attacker duration, then yields one more frame.
		yield return new WaitForSeconds( durationAttacker );

		yield return 0;
	}
	
	// チビキャラ移動
	private IEnumerator chibiCharaReturnAnim( params object[] args ) {
		// Return phase: everyone goes back to default positions at scale 1.0 in 0.4 s. The actor
		// runs and the others walk.
		if( args.Length != 2 ) {
			yield break;
		}
		
		GvgChibiCharaController currentChibi = args[0] as GvgChibiCharaController;
		GvgBattleActiveHistoryData historyData = args[1] as GvgBattleActiveHistoryData;
		
		float duration = 0.4f;
		
		foreach( GvgChibiCharaController chibiChara in myChibiCharaList ) {
			int idx = myChibiCharaList.IndexOf(chibiChara);
			if( currentChibi.Equals( chibiChara ) ) {
				currentChibi.RunRight( myChibiCharaDefaultPos[idx], duration, true, GvgChibiCharaController.Status.Idle );
			} else {
				chibiChara.WalkLeft( myChibiCharaDefaultPos[idx], duration, true, GvgChibiCharaController.Status.Idle );
			}
			// Scale is reset for the actor too, which has no effect when it was never shrunk.
			chibiChara.Scale( 1.0f, duration );
		}
		foreach( GvgChibiCharaController chibiChara in enemyChibiCharaList ) {
			int idx = enemyChibiCharaList.IndexOf( chibiChara );
			if( currentChibi.Equals( chibiChara ) ) {
				currentChibi.RunLeft( enemyChibiCharaDefaultPos[idx], duration, false, GvgChibiCharaController.Status.Idle );
			} else {
				chibiChara.WalkRight( enemyChibiCharaDefaultPos[idx], duration, false, GvgChibiCharaController.Status.Idle );
			}
			chibiChara.Scale( 1.0f, duration );
		}
		// A back-character actor runs back to its side's back position instead of a default slot.
		if( currentChibi.Equals( backChibiChara ) ) {
			// 主役がバックチビキャラだったら移動して戻す
			if( historyData.IsMyGuidMemberHistory ) {
				backChibiChara.RunRight( basePosBackRight, duration, true, GvgChibiCharaController.Status.Idle );
			} else {
				backChibiChara.RunLeft( basePosBackLeft, duration, false, GvgChibiCharaController.Status.Idle );
			}
		}

		yield return new WaitForSeconds( duration );
		
		// backChibiChara is hidden after the return, whether or not it was the actor.
		backChibiChara.SetVisible( false );
		
		yield return 0;
	}
	
	// チビキャラ移動
	private void chibiCharaCheerMoveAnim( float duration = 0.3f ) {
		// Same step-back offsets as chibiCharaMoveAnim, but no character is excluded, because the
		// cheering character is placed separately.
		float toScale = 0.8f;
		
		foreach( GvgChibiCharaController chibiChara in myChibiCharaList ) {
			int idx = myChibiCharaList.IndexOf( chibiChara );
			Vector3 toPos = myChibiCharaDefaultPos[idx];
			toPos.x += 30;
			toPos.y += (idx < 2 ? 80 : 20);
			
			chibiChara.WalkLeft( toPos, duration, true, GvgChibiCharaController.Status.Idle );
			chibiChara.Scale( toScale, duration );
		}
		foreach( GvgChibiCharaController chibiChara in enemyChibiCharaList ) {
			int idx = enemyChibiCharaList.IndexOf( chibiChara );
			Vector3 toPos = enemyChibiCharaDefaultPos[idx];
			toPos.x -= 30;
			toPos.y += (idx < 2 ? 80 : 20);
			
			chibiChara.WalkRight( toPos, duration, false, GvgChibiCharaController.Status.Idle );
			chibiChara.Scale( toScale, duration );
		}
	}
	
	// チビキャラ移動
	private IEnumerator chibiCharaCheerReturnAnim() {
		// Walks every character back to its default slot at scale 1.0 over 0.3 s, then waits that
		// long plus one frame.
		float duration = 0.3f;
		
		foreach( GvgChibiCharaController chibiChara in myChibiCharaList ) {
			int idx = myChibiCharaList.IndexOf(chibiChara);
			chibiChara.WalkLeft( myChibiCharaDefaultPos[idx], duration, true, GvgChibiCharaController.Status.Idle );
			chibiChara.Scale( 1.0f, duration );
		}
		foreach( GvgChibiCharaController chibiChara in enemyChibiCharaList ) {
			int idx = enemyChibiCharaList.IndexOf( chibiChara );
			chibiChara.WalkRight( enemyChibiCharaDefaultPos[idx], duration, false, GvgChibiCharaController.Status.Idle );
			chibiChara.Scale( 1.0f, duration );
		}
		
		yield return new WaitForSeconds( duration );

		yield return 0;
	}

	// チビキャラ移動
	private IEnumerator chibiCharaCollaboAnim( params object[] args ) {
		// Needs exactly the left character, the right character and the history entry, in that
		// order.
		if( args.Length != 3 ) {
			yield break;
		}
		
		GvgChibiCharaController leftChibi = args[0] as GvgChibiCharaController;
		GvgChibiCharaController rightChibi = args[1] as GvgChibiCharaController;
		GvgBattleActiveHistoryData historyData = args[2] as GvgBattleActiveHistoryData;
		
		startSkillSlideIn( historyData );
		
		leftChibi.SetHpBarVisible( false );
		rightChibi.SetHpBarVisible( false );
		leftChibi.SetPlayerCircleVisible( false );
		rightChibi.SetPlayerCircleVisible( false );
		
		yield return StartCoroutineWrapper( "chibiCharaCollaboMoveAnim", new object[]{ leftChibi, rightChibi, historyData } );
		
		// コラボエフェクト追加
		showCollaboEffect();
		
		// チビキャラサポートスキル演出
		if( leftChibi.Equals( _chibiCharaDict[historyData.PlayerId] ) ) {
			chibiCharaSupportSkillAnim( leftChibi, historyData );
		}
		if( rightChibi.Equals( _chibiCharaDict[historyData.PlayerId] ) ) {
			chibiCharaSupportSkillAnim( rightChibi, historyData );
		}
		yield return new WaitForSeconds( 1.0f );
		// Both characters appeal together, with the third argument false for the left one and true
		// for the right one, for 2 seconds.
		chibiCharaAppealAnimBase( leftChibi, historyData, false );
		chibiCharaAppealAnimBase( rightChibi, historyData, true );
		yield return new WaitForSeconds( 2.0f );
		
		startSkillSlideOut( historyData.IsMyGuidMemberHistory );
		
		setAudienceSoundEffect( historyData.EffectSize );
		
		// コラボエフェクトを消す
		hideCollaboEffect();
		
		yield return StartCoroutineWrapper( "chibiCharaCollaboReturnAnim", new object[]{ leftChibi, rightChibi, historyData } );
		
		// backChibiChara never gets its HP bar back.
		if( !leftChibi.Equals( backChibiChara ) ) {
			leftChibi.SetHpBarVisible( true );
		}
		if( !rightChibi.Equals( backChibiChara ) ) {
			rightChibi.SetHpBarVisible( true );
		}
		// The local player may have no character in the dictionary, so the key is checked before
		// the circle is restored.
		if( _chibiCharaDict.ContainsKey( data.PlayerInfo.PlayerId ) ) {
			if( leftChibi.Equals( _chibiCharaDict[data.PlayerInfo.PlayerId] ) ) {
				leftChibi.SetPlayerCircleVisible( true );
			}
			if( rightChibi.Equals( _chibiCharaDict[data.PlayerInfo.PlayerId] ) ) {
				rightChibi.SetPlayerCircleVisible( true );
			}
		}
		setAllChibiCharaStatus();
		
		// チビキャラダメージ
		yield return StartCoroutineWrapper( "chibiCharaDamageAnim", new object[]{ historyData, true } );
		
		// エフェクト演出
		yield return StartCoroutineWrapper( "chibiCharaEffectAnim", historyData );
		
		// Status is refreshed a second time because the damage and effect coroutines ran after the
		// first refresh.
		setAllChibiCharaStatus();
		nextStartHistoryAnimation( historyData );
	}
	
	// コラボ演出開始
	private void showCollaboEffect() {
		// Shows the collaboration movie and plays it from its start label.
		LWF.Movie titleMovie = _collaboObject.lwfSearchMovieInstance( "collaboMC" );
		titleMovie.SetVisible( true );
		titleMovie.GotoAndPlay( "animStart" );
	}
	
	// コラボ演出終了
	private void hideCollaboEffect() {
		LWF.Movie titleMovie = _collaboObject.lwfSearchMovieInstance( "collaboMC" );
		titleMovie.SetVisible( false );
		// Rewinds the movie to frame 1 while it is hidden, so the next show starts from a known
		// state.
		titleMovie.GotoAndStop( 1 );
	}
	
	// チビキャラ移動
	private IEnumerator chibiCharaCollaboMoveAnim( params object[] args ) {
		// Collaboration move-in: both characters become visible, take the depth of their own
		// centre slot, and run in the same direction over 0.8 s.
		if( args.Length != 3 ) {
			yield break;
		}
		
		GvgChibiCharaController leftChibi = args[0] as GvgChibiCharaController;
		GvgChibiCharaController rightChibi = args[1] as GvgChibiCharaController;
		GvgBattleActiveHistoryData historyData = args[2] as GvgBattleActiveHistoryData;
		
		float duration = 0.3f;
		float durationAttacker = 0.8f;
		float toScale = 0.8f;
		
		leftChibi.SetVisible( true );
		rightChibi.SetVisible( true );
		
		leftChibi.SetZ( posCenterLeft.z );
		rightChibi.SetZ( posCenterRight.z );
		
		// 主役をセンターに走らせる
		if( historyData.IsMyGuidMemberHistory ) {
			leftChibi.RunLeft( posCenterLeft, durationAttacker, true, GvgChibiCharaController.Status.Idle );
			rightChibi.RunLeft( posCenterRight, durationAttacker, true, GvgChibiCharaController.Status.Idle );
		} else {
			leftChibi.RunRight( posCenterLeft, durationAttacker, false, GvgChibiCharaController.Status.Idle );
			rightChibi.RunRight( posCenterRight, durationAttacker, false, GvgChibiCharaController.Status.Idle );
		}

		// 下がるチビキャラ
		foreach( GvgChibiCharaController chibiChara in myChibiCharaList ) {
			// A character is left in place if it is either member of the pair. Everyone else steps
			// back with the usual offsets.
			if( !leftChibi.Equals( chibiChara ) && !rightChibi.Equals( chibiChara ) ) {
				int idx = myChibiCharaList.IndexOf(chibiChara);
				Vector3 toPos = myChibiCharaDefaultPos[idx];
				toPos.x += 30;
				toPos.y += (idx < 2 ? 80 : 20);
				
				chibiChara.WalkLeft( toPos, duration, true, GvgChibiCharaController.Status.Idle );
				chibiChara.Scale( toScale, duration );
			}
		}
		foreach( GvgChibiCharaController chibiChara in enemyChibiCharaList ) {
			if( !leftChibi.Equals( chibiChara ) && !rightChibi.Equals( chibiChara ) ) {
				int idx = enemyChibiCharaList.IndexOf( chibiChara );
				Vector3 toPos = enemyChibiCharaDefaultPos[idx];
				toPos.x -= 30;
				toPos.y += (idx < 2 ? 80 : 20);
				
				chibiChara.WalkRight( toPos, duration, false, GvgChibiCharaController.Status.Idle );
				chibiChara.Scale( toScale, duration );
			}
		}
		
		yield return new WaitForSeconds( durationAttacker );
		
		yield return 0;
	}
	
	// チビキャラ移動
	private IEnumerator chibiCharaCollaboReturnAnim( params object[] args ) {
		// Collaboration return: all movement takes 0.6 s. The pair was never shrunk, so only the
		// bystanders get their scale reset.
		if( args.Length != 3 ) {
			yield break;
		}
		
		GvgChibiCharaController leftChibi = args[0] as GvgChibiCharaController;
		GvgChibiCharaController rightChibi = args[1] as GvgChibiCharaController;
		GvgBattleActiveHistoryData historyData = args[2] as GvgBattleActiveHistoryData;
		
		float duration = 0.6f;
		float durationAttacker = 0.6f;
		
		foreach( GvgChibiCharaController chibiChara in myChibiCharaList ) {
			int idx = myChibiCharaList.IndexOf(chibiChara);
			if( leftChibi.Equals( chibiChara ) || rightChibi.Equals( chibiChara ) ) {
				chibiChara.RunRight( myChibiCharaDefaultPos[idx], durationAttacker, true, GvgChibiCharaController.Status.Idle );
			} else {
				chibiChara.WalkLeft( myChibiCharaDefaultPos[idx], duration, true, GvgChibiCharaController.Status.Idle );
				chibiChara.Scale( 1.0f, duration );
			}
		}
		foreach( GvgChibiCharaController chibiChara in enemyChibiCharaList ) {
			int idx = enemyChibiCharaList.IndexOf( chibiChara );
			if( leftChibi.Equals( chibiChara ) || rightChibi.Equals( chibiChara ) ) {
				chibiChara.RunLeft( enemyChibiCharaDefaultPos[idx], durationAttacker, false, GvgChibiCharaController.Status.Idle );
			} else {
				chibiChara.WalkRight( enemyChibiCharaDefaultPos[idx], duration, false, GvgChibiCharaController.Status.Idle );
				chibiChara.Scale( 1.0f, duration );
			}
		}
		// If either member is the back character, it runs back to its side's back position and is
		// hidden after the wait.
		if( leftChibi.Equals( backChibiChara ) || rightChibi.Equals( backChibiChara ) ) {
			// 主役がバックチビキャラだったら移動して戻す
			if( historyData.IsMyGuidMemberHistory ) {
				backChibiChara.RunRight( basePosBackRight, durationAttacker, true, GvgChibiCharaController.Status.Idle );
			} else {
				backChibiChara.RunLeft( basePosBackLeft, durationAttacker, false, GvgChibiCharaController.Status.Idle );
			}
		}

		yield return new WaitForSeconds( durationAttacker );
		
		backChibiChara.SetVisible( false );
		
		yield return 0;
	}

	// チビキャラ数値目玉スキル演出
	private IEnumerator chibiCharaSpSkillAnim( params object[] args ) {
		// Specialty skill: confetti, then a cut-in that is waited on, then the banner, spotlight
		// and teacher, and then the same move, appeal and return steps as a front-row skill.
		if( args.Length != 2 ) {
			yield break;
		}
		
		GvgChibiCharaController currentChibi = args[0] as GvgChibiCharaController;
		GvgBattleActiveHistoryData historyData = args[1] as GvgBattleActiveHistoryData;
		
		_kamifubukiObject.SetActive( true );
		yield return StartCoroutineWrapper( "spSkillCutInAnim", historyData );
		
		startSkillSlideIn( historyData );
		currentChibi.SetHpBarVisible( false );
		currentChibi.SetPlayerCircleVisible( false );
		_spotlightObject.SetActive( true );
		
		teacherAppear( historyData );

		yield return StartCoroutineWrapper( "chibiCharaMoveAnim", new object[]{ currentChibi, historyData } );
		chibiCharaSurpriseAnim( historyData );
		currentChibi.SpinAndJumpinng();
		if( historyData.SupportSkillList.Count > 0 ) {
			currentChibi.EffectSupport( historyData.UpDamage );
		}
		yield return new WaitForSeconds( 1.0f );
		// This call is not yielded, so the appeal runs alongside teacherAppeal during the
		// following 2-second wait.
		StartCoroutineWrapper( "chibiCharaAppealAnim", new object[]{ currentChibi, historyData, true } );
		
		teacherAppeal( historyData );

		yield return new WaitForSeconds( 2.0f );
		
		// The spotlight and confetti are switched off as the banner leaves.
		_spotlightObject.SetActive( false );
		_kamifubukiObject.SetActive( false );

		startSkillSlideOut( historyData.IsMyGuidMemberHistory );
		
		teacherDisappear( historyData );

		setAudienceSoundEffect( historyData.EffectSize );
		
		yield return StartCoroutineWrapper( "chibiCharaReturnAnim", new object[]{ currentChibi, historyData } );
		// HP bar and player circle are restored only for a dictionary character. For the local
		// player's own character the circle is shown, and for others it stays hidden.
		if( !currentChibi.Equals( backChibiChara ) ) {
			currentChibi.SetHpBarVisible( true );
			if( historyData.PlayerId == data.PlayerInfo.PlayerId ) {
				currentChibi.SetPlayerCircleVisible( true );
			} else {
				currentChibi.SetPlayerCircleVisible( false );
			}
		}
		setAllChibiCharaStatus();
		// チビキャラダメージ
		yield return StartCoroutineWrapper( "chibiCharaDamageAnim", new object[]{ historyData, true } );
		// エフェクト演出
		yield return StartCoroutineWrapper( "chibiCharaEffectAnim", historyData );
		
		// The teacher is hidden only after the damage and effect coroutines.
		chibiTeacher.Invisible();
		
		setAllChibiCharaStatus();
		nextStartHistoryAnimation( historyData );
	}
	
	// 数値型目玉スキル
	private IEnumerator spSkillCutInAnim( GvgBattleActiveHistoryData history ) {
		// Stops any voice, plays the leader's battle voice, and fills the cut-in with the leader
		// image and the skill name. The cut-in then plays its rainbow start for 2.5 s before the
		// object is deactivated.
		LWFParts parts = _cutInObject.GetComponent<LWFParts>();
		LWF.Movie mc = parts.lwfSearchMovieInstance( "cutInMC" );
		
		Singleton<SoundManager>.instance.stopVoice( -1 );
		Singleton<SoundManager>.instance.playVoice( history.LeaderBattleVoicePath, -1 );
		
		_cutInObject.SetActive( true );
		parts.SetTexture( "0_charaImg", history.LeaderNFImagePath );
		parts.SetTextFit( "text_playerName", history.SkillName );
		mc.GotoAndPlay( "animStart_rainbow" );
		Singleton<SoundManager>.instance.playSE( "Sound/SE/cutin", false );

		yield return new WaitForSeconds( 2.5f );
		
		_cutInObject.SetActive( false );
	}
	
	// 講師登場
	private void teacherAppear( GvgBattleActiveHistoryData historyData ) {
		// Attribute types 1, 2 and 3 select the Int, Vit and Chr teacher variants. Any other value
		// shows no teacher. teacherAppeal and teacherDisappear use the same mapping, so the three
		// must be changed together.
		switch( historyData.AttributeType ) {
			case 1:
				chibiTeacher.AppearInt();
				break;
			case 2:
				chibiTeacher.AppearVit();
				break;
			case 3:
				chibiTeacher.AppearChr();
				break;
			default:
				break;
		}
	}
	
	// 講師アピール
	private void teacherAppeal( GvgBattleActiveHistoryData historyData ) {
		switch( historyData.AttributeType ) {
			case 1:
				chibiTeacher.AppealInt();
				break;
			case 2:
				chibiTeacher.AppealVit();
				break;
			case 3:
				chibiTeacher.AppealChr();
				break;
			default:
				break;
		}
	}
	
	// 講師解除
	private void teacherDisappear( GvgBattleActiveHistoryData historyData ) {
		switch( historyData.AttributeType ) {
			case 1:
				chibiTeacher.DisappearInt();
				break;
			case 2:
				chibiTeacher.DisappearVit();
				break;
			case 3:
				chibiTeacher.DisappearChr();
				break;
			default:
				break;
		}
	}
	
	// チビキャラ n属性レア スキル演出
	private IEnumerator chibiCharaRareAppealAnim( params object[] args ) {
		// Rare skill: confetti and the skill-card cut-in, then one animation chosen by attribute.
		// Attribute types outside 1 to 3 end after the cut-in.
		if( args.Length != 2 ) {
			yield break;
		}
		
		GvgChibiCharaController currentChibi = args[0] as GvgChibiCharaController;
		GvgBattleActiveHistoryData historyData = args[1] as GvgBattleActiveHistoryData;
		
		_kamifubukiObject.SetActive( true );
		yield return StartCoroutineWrapper( "rareSkillCutInAnim", historyData );
		
		switch( historyData.AttributeType ) {
			case 1:
				yield return StartCoroutineWrapper( "chibiCharaGondolaAnim", new object[]{ currentChibi, historyData } );
				break;
			case 2:
				yield return StartCoroutineWrapper( "chibiCharaZoomSkillAnim", new object[]{ currentChibi, historyData } );
				break;
			case 3:
				yield return StartCoroutineWrapper( "chibiCharaWireActionAnim", new object[]{ currentChibi, historyData } );
				break;
		}
	}
	
	// レアスキル
	private IEnumerator rareSkillCutInAnim( GvgBattleActiveHistoryData history ) {
		// Same layout as spSkillCutInAnim, but it uses the skill card's voice and image and the
		// plain "animStart" label.
		LWFParts parts = _cutInObject.GetComponent<LWFParts>();
		LWF.Movie mc = parts.lwfSearchMovieInstance( "cutInMC" );
		
		Singleton<SoundManager>.instance.stopVoice( -1 );
		Singleton<SoundManager>.instance.playVoice( history.SkillCardBattleVoicePath, -1 );
		
		_cutInObject.SetActive( true );
		parts.SetTexture( "0_charaImg", history.SkillCardNFImagePath );
		parts.SetTextFit( "text_playerName", history.SkillName );
		mc.GotoAndPlay( "animStart" );		
		Singleton<SoundManager>.instance.playSE( "Sound/SE/cutin", false );
		
		yield return new WaitForSeconds( 2.5f );
		
		_cutInObject.SetActive( false );
	}
	
	// chibiCharaRootの移動
	private void moveChibiCharaRoot( Vector2 toPos, float duration, iTween.EaseType easeType ) {
		// With a positive duration, the object is snapped to the target (keeping its z) and
		// MoveFrom tweens it back from the old spot, so it moves old to new. Example: from (0, 0)
		// to (100, 50) over 0.5 s.
		GameObject tweenObject = TweenAnimationDetector.getTweenAnimationDetector( _chibiCharaRoot ).getTranslateObject();
		if( duration > 0 ) {
			Vector3 pos = tweenObject.transform.position;
			Vector3 setPos = new Vector3( toPos.x, toPos.y, tweenObject.transform.position.z );
			
			tweenObject.transform.position = setPos;
			iTween.MoveFrom( tweenObject, iTween.Hash( "x", pos.x, "y", pos.y, "time", duration, "EaseType", easeType ) );
		} else {
			// With zero or negative duration, running tweens are stopped and the position is set
			// at once.
			iTween.Stop( tweenObject );
			Vector3 setPos = new Vector3( toPos.x, toPos.y, tweenObject.transform.position.z );
			tweenObject.transform.position = setPos;
		}
	}
	// chibiCharaRootの大きさ
	private void scaleChibiCharaRoot( float scale, float duration, iTween.EaseType easeType ) {
		GameObject tweenObject = TweenAnimationDetector.getTweenAnimationDetector( _chibiCharaRoot ).getScaleObject();
		if( duration > 0 ) {
			// Tweens only the x and y scale. z keeps its current value.
			iTween.ScaleTo( tweenObject, iTween.Hash( "x", scale, "y", scale, "time", duration, "EaseType", iTween.EaseType.easeOutSine ) );
		} else {
			// With zero or negative duration, running tweens are stopped and x and y are set at
			// once, keeping the current z scale.
			iTween.Stop( tweenObject );
			Vector3 setScale = new Vector3( scale, scale, tweenObject.transform.localScale.z );
			tweenObject.transform.localScale = setScale;
		}
	}
}

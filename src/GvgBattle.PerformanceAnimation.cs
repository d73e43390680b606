/*
 * Plays the battle-screen animations for one battle history entry. Chibi characters step back and
 * return, appeal, cheer, take damage and show stat, heal and popularity effects. Skill and
 * performance banners slide in and out, an info strip shows messages, and scores and the gauge are
 * updated. Most coroutines take their inputs packed in an object[] and stop at once when the count
 * is wrong; several are started by name through StopCoroutineWrapper/StartCoroutineWrapper, so a
 * new run replaces a running one. Side is decided by IsMyGuidMemberHistory or by membership in
 * data.MyGuildInfo.PlayerDict (my guild on the left), chibis are found through _chibiCharaDict by
 * player id, and several steps end by calling nextStartHistoryAnimation to hand control to the
 * next history entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LWF;
using System;
using JSON;
using System.Linq;

public partial class GvgBattle : SceneBase, UIReceiver
{
	/// <summary>
	/// Expects args as [controller, history] and does nothing if the count is not 2. Every chibi on
	/// both sides walks back while shrinking to 0.8 scale over 0.3s. For example, my chibi at index
	/// 0 goes from its default (x, y) to (x+30, y+80), and index 2 goes to (x+30, y+20); enemy
	/// chibis move by x-30 instead.
	/// </summary>
	public System.Collections.IEnumerator chibiCharaRareCheerMoveAnim(object[] args)
	{
		if (args.Length != 2) {
			yield break;
		}
		
		GvgChibiCharaController appealChibi = args[0] as GvgChibiCharaController;
		GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;
		
		float duration = 0.3f;
		float durationAttacker = 0.6f;
		
		// 全員を左右にわかれて後ろに移動、表示状態は短いキャラに
		foreach (var chibi in myChibiCharaList) {
			// IndexOf links each chibi to its slot in the default-position list, so the chibi
			// lists and the position lists must keep the same order.
			int idx = myChibiCharaList.IndexOf(chibi);
			Vector3 toPos = myChibiCharaDefaultPos[idx];
			toPos.x += 30;
			// The first two slots are lifted 80 and the rest 20, so the rows separate vertically
			// while moving back.
			toPos.y += (idx < 2) ? 80 : 20;
			chibi.WalkLeft(toPos, duration, true, GvgChibiCharaController.Status.Idle, false);
			chibi.Scale(0.8f, duration);
		}
		
		foreach (var chibi in enemyChibiCharaList) {
			int idx = enemyChibiCharaList.IndexOf(chibi);
			Vector3 toPos = enemyChibiCharaDefaultPos[idx];
			toPos.x -= 30;
			toPos.y += (idx < 2) ? 80 : 20;
			chibi.WalkRight(toPos, duration, false, GvgChibiCharaController.Status.Idle, false);
			chibi.Scale(0.8f, duration);
		}
		
		// Waits 0.6s, twice the 0.3s walk, so the move has finished before the caller continues.
		yield return new WaitForSeconds(durationAttacker);
				
		yield return 0;
	}
	
	/// <summary>
	/// Reverses chibiCharaRareCheerMoveAnim, taking the same [controller, history] args. Every
	/// chibi walks back to its default position and returns to scale 1 over 0.3s, and the coroutine
	/// waits exactly that long.
	/// </summary>
	public System.Collections.IEnumerator chibiCharaRareCheerReturnAnim(object[] args)
	{
		if (args.Length != 2) {
			yield break;
		}
		
		GvgChibiCharaController appealChibi = args[0] as GvgChibiCharaController;
		GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;
		
		float duration = 0.3f;
		
		// 全員を元の位置と大きさに戻す
		foreach (var chibi in myChibiCharaList) {
			int idx = myChibiCharaList.IndexOf(chibi);
			chibi.WalkLeft(myChibiCharaDefaultPos[idx], duration, true, GvgChibiCharaController.Status.Idle, false);
			chibi.Scale(1f, duration);
		}
		
		foreach (var chibi in enemyChibiCharaList) {
			int idx = enemyChibiCharaList.IndexOf(chibi);
			chibi.WalkRight(enemyChibiCharaDefaultPos[idx], duration, false, GvgChibiCharaController.Status.Idle, false);
			chibi.Scale(1f, duration);
		}
		
		yield return new WaitForSeconds(duration);
				
		yield return 0;
	}
	
	/// <summary>
	/// Picks the appeal motion and sound from the history's AttributeType: Int, Vit and Chr get
	/// their own motion and SE, and any other value falls to the generic Appeal with the
	/// normal_attack SE. playSE=false mutes only the sound; the motion still plays.
	/// </summary>
	private void chibiCharaAppealAnimBase(GvgChibiCharaController appealChara, GvgBattleActiveHistoryData historyData, bool playSE = true)
	{
		switch(historyData.AttributeType)
		{
			case (int)GvgGuildMemberInfo.AttributeType.Int:
				if (playSE)
					Singleton<SoundManager>.instance.playSE("Sound/SE/pop");
				appealChara.AppealInt();
				break;
			
			case (int)GvgGuildMemberInfo.AttributeType.Vit:
				if (playSE)
					Singleton<SoundManager>.instance.playSE("Sound/SE/dance");
				appealChara.AppealVit();
				break;
			
			case (int)GvgGuildMemberInfo.AttributeType.Chr:
				if (playSE)
					Singleton<SoundManager>.instance.playSE("Sound/SE/rock");
				appealChara.AppealChr();
				break;
				
			default:
				if (playSE)
					Singleton<SoundManager>.instance.playSE("Sound/SE/normal_attack");
				appealChara.Appeal();
				break;
		}
	}
	
	/** 正面、アピールアクション */
	private System.Collections.IEnumerator chibiCharaAppealAnim(object[] args)
	{
		// Expects [controller, history, bool]. The third element is unboxed with a cast, so it
		// must be a boxed bool or the cast throws. The 2s wait is fixed and does not depend on the
		// motion that was played.
		if (args.Length != 3) {
			yield break;
		}
		
		GvgChibiCharaController appealChara = args[0] as GvgChibiCharaController;
		GvgBattleActiveHistoryData historyData = args[1] as GvgBattleActiveHistoryData;
		bool playSE = (bool)args[2];
		
		chibiCharaAppealAnimBase(appealChara, historyData, playSE);
		
		yield return new WaitForSeconds(2.0f);
	}
	
	/** 背後、声援、ベース */
	private System.Collections.IEnumerator chibiCharaYellAnim(object[] args)
	{
		// Unlike the other coroutines here, this one takes the history first and the controller
		// second.
		if (args.Length != 2) {
			yield break;
		}
		
		GvgBattleActiveHistoryData history = args[0] as GvgBattleActiveHistoryData;
		GvgChibiCharaController yellChibi = args[1] as GvgChibiCharaController;
		
		// 味方か相手かでどっちのウインクか決定
		if (history.IsMyGuidMemberHistory) {
			yellChibi.WinkLeft();
		} else {
			yellChibi.WinkRight();
		}
		
		// 回復エフェクト
		if (history.SupportSkillList.Count > 0) {
			// The support effect is shown only when the entry carries at least one support skill,
			// and it is given UpDamage as its value.
			yellChibi.EffectSupport(history.UpDamage);
		}
		
		yield return new WaitForSeconds(1);
		
		// 待機状態へ
		if (history.IsMyGuidMemberHistory) {
			// After the 1s cheer the chibi returns to idle facing its own side, using the acting
			// player's current status converted through convertStatus.
			yellChibi.Idle(true, convertStatus(data.getPlayerInfo(history.PlayerId).CurrentStatus));
		} else {
			yellChibi.Idle(false, convertStatus(data.getPlayerInfo(history.PlayerId).CurrentStatus));
		}
		
		yield return new WaitForSeconds(.5f);
	}
	
	/** エフェクトの前に回す処理、呪文はここで */
	private void chibiCharaSupportSkillAnim(GvgChibiCharaController appealChibi, GvgBattleActiveHistoryData history)
	{
		// 回転＆アピール
		appealChibi.SpinAndJumpinng();
		
		// 回復エフェクト
		if (history.SupportSkillList.Count > 0) {
			// Uses the same support-effect condition as chibiCharaYellAnim, but this is a plain
			// method with no wait, so the caller controls the timing.
			appealChibi.EffectSupport(history.UpDamage);
		}
	}
	
	/// <summary>
	/// Only the opposing side reacts. When the actor is from my guild every enemy chibi plays
	/// SurpriseRight; otherwise every one of my chibis plays SurpriseLeft.
	/// </summary>
	private void chibiCharaSurpriseAnim(GvgBattleActiveHistoryData historyData) {
		// 全員ビックリする
		if (historyData.IsMyGuidMemberHistory) {
			foreach (var chibi in enemyChibiCharaList) {
				chibi.SurpriseRight();
			}
		} else {
			foreach (var chibi in myChibiCharaList) {
				chibi.SurpriseLeft();
			}
		}
	}
			
	/// <summary>
	/// Expects [history, addScore]. It shows damage numbers, plays the score sound, and then either
	/// flies the numbers to the score area and adds points (addScore true) or hides the numbers
	/// without touching the scores (addScore false).
	/// </summary>
	private System.Collections.IEnumerator chibiCharaDamageAnim(object[] args)
	{
		if (args.Length != 2) {
			yield break;
		}
		
		var historyData = args[0] as GvgBattleActiveHistoryData;
		var addScore = (bool)args[1];
		
		var myTotalDamage = 0;
		var enemyTotalDamage = 0;
		
		var existsCritical = false;
		var existsDown = false;
		
		// ダメージ
		foreach (var pair in historyData.EffectDataNormal.Items) {
			// Only entries that have a chibi on screen and damage above 0 are counted; all other
			// entries are skipped and their HP is not changed.
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["damage"].ToInt() > 0) {
				var chibi = _chibiCharaDict[pair.Key];
				
				if (data.MyGuildInfo.PlayerDict.ContainsKey(pair.Key)) {
					// Damage taken by my guild's players builds myTotalDamage, which is later
					// credited to the enemy score. For example, damage 120 with down_bonus 30 adds
					// 150 to the total, while the HP bar drops by only 120.
					myTotalDamage += pair.Value["damage"].ToInt() + pair.Value["down_bonus"].ToInt();
					chibi.DamageLeft();
				} else {
					enemyTotalDamage += pair.Value["damage"].ToInt() + pair.Value["down_bonus"].ToInt();
					chibi.DamageRight();
				}
				
				if (pair.Value["is_critical"].ToBoolean()) {
					existsCritical = true;
				}
				
				if (pair.Value["down"].ToBoolean()) {
					existsDown = true;
				}
				
				chibi.ShowDamageNum(pair.Value["damage"].ToInt(), pair.Value["is_critical"].ToBoolean(), pair.Value["down"].ToBoolean(), pair.Value["down_bonus"].ToInt());
				// HP is lowered by the plain damage; the down bonus affects the score only.
				chibi.SetAdditionalHp(-pair.Value["damage"].ToInt());
			}
		}
		
		// スコア加算
		if (myTotalDamage > 0 || enemyTotalDamage > 0) {
			Singleton<SoundManager>.instance.playSE("Sound/SE/score");
			
			// The critical sound is layered on the score sound if any counted entry was critical
			// or knocked down.
			if (existsCritical || existsDown) {
				Singleton<SoundManager>.instance.playSE("Sound/SE/critical");
			}
			
			yield return new WaitForSeconds(.5f);
		}
		
		if (addScore) {
			
			// ダメージ加算
			foreach (var pair in historyData.EffectDataNormal.Items) {
				// Uses the same filter as the first loop, so exactly the chibis that showed a
				// number send it flying.
				if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["damage"].ToInt() > 0) {
					var chibi = _chibiCharaDict[pair.Key];
					var isMyGuild = data.MyGuildInfo.PlayerDict.ContainsKey(pair.Key);
					
					if (isMyGuild) {
						// The number flies to the opposing guild's point position, because damage
						// taken scores for the other side.
						chibi.EffectDamageNum(enemyGuildPointPos, 0.5f);
					} else {
						chibi.EffectDamageNum(myGuildPointPos, 0.5f);
					}
				}
			}
			
			// エフェクトが飛んでいって当たるまで
			if (myTotalDamage > 0 || enemyTotalDamage > 0) {
				yield return new WaitForSeconds(.5f);
			}
			
			// Damage taken by my side is credited to the enemy. For example, an enemy score of
			// 1000 with myTotalDamage 150 becomes 1150, and the header score movie is restarted at
			// "animStart".
			if (myTotalDamage > 0) {
				// 相手の取得ポイントはここで加算
				var mc = _headerArea.lwfSearchMovieInstance ("enemyScoreMC");
				mc.GotoAndPlay ("animStart");
				
				SetEnemyScore(_enemyScore + myTotalDamage);
			}
			
			if (enemyTotalDamage > 0) {
				// 自分の取得ポイントはここで加算
				var mc = _headerArea.lwfSearchMovieInstance ("playerScoreMC");
				mc.GotoAndPlay ("animStart");
				
				SetPlayerScore(_playerScore + enemyTotalDamage);
			}

			// Whenever either side scores, the performance gauge is set to 1.0 and the scoreup
			// sound plays, followed by a 1s wait.
			if (myTotalDamage > 0 || enemyTotalDamage > 0) {
				// パフォーマンスゲージ伸びる
				SetScoreGauge(1.0f);
	
				Singleton<SoundManager>.instance.playSE("Sound/SE/scoreup");
				
				yield return new WaitForSeconds(1);
			}
		}
		else
		{
			// ダメージ表示を消す
			yield return new WaitForSeconds(.5f);

			// Non-scoring path, used by performanceHpDownSkill: after a further 0.5s the numbers
			// are hidden on the same chibis that showed them.
			foreach (var pair in historyData.EffectDataNormal.Items) {
				if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["damage"].ToInt() > 0) {
					var chibi = _chibiCharaDict[pair.Key];
					
					chibi.SetDamageNumVisible(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs eight phases in order: vit, int and chr up; vit, int and chr down; heal; and
	/// popularity. Each phase plays its sound and waits 1s only if at least one chibi reacted.
	/// Within a phase EffectDataNormal is read before EffectDataDown, and effectPlayerIdList keeps
	/// a player listed in both from being animated twice. The list is cleared after each phase that
	/// used it.
	/// </summary>
	private System.Collections.IEnumerator chibiCharaEffectAnim(GvgBattleActiveHistoryData historyData) {
		var effectPlayerIdList = new List<string>();
		
		// vit上昇
		foreach (var pair in historyData.EffectDataNormal.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_up_vit"].ToInt() > 0) {
				effectPlayerIdList.Add(pair.Key);
				_chibiCharaDict[pair.Key].EffectUp(GvgChibiCharaController.ParamType.Vit);
				_chibiCharaDict[pair.Key].Jumping();
			}
		}
		
		// An entry in the down data is skipped if the same player was already handled from the
		// normal data in this phase.
		foreach (var pair in historyData.EffectDataDown.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_up_vit"].ToInt() > 0) {
				if (!effectPlayerIdList.Contains(pair.Key)) {
					effectPlayerIdList.Add(pair.Key);
					_chibiCharaDict[pair.Key].EffectUp(GvgChibiCharaController.ParamType.Vit);
					_chibiCharaDict[pair.Key].Jumping();
				}
			}
		}
		
		if (effectPlayerIdList.Count > 0) {
			Singleton<SoundManager>.instance.playSE("Sound/SE/up");
			
			yield return new WaitForSeconds(1);
			
			effectPlayerIdList.Clear();
		}
		
		// int上昇
		foreach (var pair in historyData.EffectDataNormal.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_up_int"].ToInt() > 0) {
				effectPlayerIdList.Add(pair.Key);
				_chibiCharaDict[pair.Key].EffectUp(GvgChibiCharaController.ParamType.Int);
				_chibiCharaDict[pair.Key].Jumping();
			}
		}
		
		foreach (var pair in historyData.EffectDataDown.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_up_int"].ToInt() > 0) {
				if (!effectPlayerIdList.Contains(pair.Key)) {
					effectPlayerIdList.Add(pair.Key);
					_chibiCharaDict[pair.Key].EffectUp(GvgChibiCharaController.ParamType.Int);
					_chibiCharaDict[pair.Key].Jumping();
				}
			}
		}
	
		if (effectPlayerIdList.Count > 0) {
			Singleton<SoundManager>.instance.playSE("Sound/SE/up");
			
			yield return new WaitForSeconds(1);
			
			effectPlayerIdList.Clear();
		}
		
		// chr上昇
		foreach (var pair in historyData.EffectDataNormal.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_up_chr"].ToInt() > 0) {
				effectPlayerIdList.Add(pair.Key);
				_chibiCharaDict[pair.Key].EffectUp(GvgChibiCharaController.ParamType.Chr);
				_chibiCharaDict[pair.Key].Jumping();
			}
		}
		
		foreach (var pair in historyData.EffectDataDown.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_up_chr"].ToInt() > 0) {
				if (!effectPlayerIdList.Contains(pair.Key)) {
					effectPlayerIdList.Add(pair.Key);
					_chibiCharaDict[pair.Key].EffectUp(GvgChibiCharaController.ParamType.Chr);
					_chibiCharaDict[pair.Key].Jumping();
				}
			}
		}
	
		if (effectPlayerIdList.Count > 0) {
			Singleton<SoundManager>.instance.playSE("Sound/SE/up");
			
			yield return new WaitForSeconds(1);
			
			effectPlayerIdList.Clear();
		}
		
		// 下降効果vit
		// 驚いた後のjumpはおかしいので、驚いた方に変更
		foreach (var pair in historyData.EffectDataNormal.Items) {
			// For the down phases the surprise direction follows the player's side: SurpriseLeft
			// for my guild's players and SurpriseRight for everyone else.
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_down_vit"].ToInt() > 0) {
				effectPlayerIdList.Add(pair.Key);
				_chibiCharaDict[pair.Key].EffectDown(GvgChibiCharaController.ParamType.Vit);
				
				if (data.MyGuildInfo.PlayerDict.ContainsKey(pair.Key)) {
					_chibiCharaDict[pair.Key].SurpriseLeft();
				} else {
					_chibiCharaDict[pair.Key].SurpriseRight();
				}
			}
		}
		
		foreach (var pair in historyData.EffectDataDown.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_down_vit"].ToInt() > 0) {
				if (!effectPlayerIdList.Contains(pair.Key)) {
					effectPlayerIdList.Add(pair.Key);
					_chibiCharaDict[pair.Key].EffectDown(GvgChibiCharaController.ParamType.Vit);
					
					if (data.MyGuildInfo.PlayerDict.ContainsKey(pair.Key)) {
						_chibiCharaDict[pair.Key].SurpriseLeft();
					} else {
						_chibiCharaDict[pair.Key].SurpriseRight();
					}
				}
			}
		}
		
		if (effectPlayerIdList.Count > 0) {
			Singleton<SoundManager>.instance.playSE("Sound/SE/down");
			
			yield return new WaitForSeconds(1);
			
			effectPlayerIdList.Clear();
		}
		
		// 下降効果int
		foreach (var pair in historyData.EffectDataNormal.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_down_int"].ToInt() > 0) {
				effectPlayerIdList.Add(pair.Key);
				_chibiCharaDict[pair.Key].EffectDown(GvgChibiCharaController.ParamType.Int);
				
				if (data.MyGuildInfo.PlayerDict.ContainsKey(pair.Key)) {
					_chibiCharaDict[pair.Key].SurpriseLeft();
				} else {
					_chibiCharaDict[pair.Key].SurpriseRight();
				}
			}
		}
		
		foreach (var pair in historyData.EffectDataDown.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_down_int"].ToInt() > 0) {
				if (!effectPlayerIdList.Contains(pair.Key)) {
					effectPlayerIdList.Add(pair.Key);
					_chibiCharaDict[pair.Key].EffectDown(GvgChibiCharaController.ParamType.Int);
					
					if (data.MyGuildInfo.PlayerDict.ContainsKey(pair.Key)) {
						_chibiCharaDict[pair.Key].SurpriseLeft();
					} else {
						_chibiCharaDict[pair.Key].SurpriseRight();
					}
				}
			}
		}
		
		if (effectPlayerIdList.Count > 0) {
			Singleton<SoundManager>.instance.playSE("Sound/SE/down");
			
			yield return new WaitForSeconds(1);
			
			effectPlayerIdList.Clear();
		}
		
		// 下降効果chr
		foreach (var pair in historyData.EffectDataNormal.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_down_chr"].ToInt() > 0) {
				effectPlayerIdList.Add(pair.Key);
				_chibiCharaDict[pair.Key].EffectDown(GvgChibiCharaController.ParamType.Chr);
				
				if (data.MyGuildInfo.PlayerDict.ContainsKey(pair.Key)) {
					_chibiCharaDict[pair.Key].SurpriseLeft();
				} else {
					_chibiCharaDict[pair.Key].SurpriseRight();
				}
			}
		}
		
		foreach (var pair in historyData.EffectDataDown.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["para_down_chr"].ToInt() > 0) {
				if (!effectPlayerIdList.Contains(pair.Key)) {
					effectPlayerIdList.Add(pair.Key);
					_chibiCharaDict[pair.Key].EffectDown(GvgChibiCharaController.ParamType.Chr);
					
					if (data.MyGuildInfo.PlayerDict.ContainsKey(pair.Key)) {
						_chibiCharaDict[pair.Key].SurpriseLeft();
					} else {
						_chibiCharaDict[pair.Key].SurpriseRight();
					}
				}
			}
		}
		
		if (effectPlayerIdList.Count > 0) {
			Singleton<SoundManager>.instance.playSE("Sound/SE/down");
			
			yield return new WaitForSeconds(1);
			
			effectPlayerIdList.Clear();
		}
		
		// 回復
		foreach (var pair in historyData.EffectDataNormal.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["heal"].ToInt() > 0) {
				effectPlayerIdList.Add(pair.Key);
				_chibiCharaDict[pair.Key].SetAdditionalHp(pair.Value["heal"].ToInt());
				_chibiCharaDict[pair.Key].EffectHeal();
			}
		}
				
		// Unlike the stat phases, HP is added for every entry here even when the same player was
		// already healed from the normal data; only the heal effect is deduplicated. For example,
		// heal 50 in normal and 30 in down adds 80 HP but shows one heal effect.
		foreach (var pair in historyData.EffectDataDown.Items) {
			if (_chibiCharaDict.ContainsKey(pair.Key) && pair.Value["heal"].ToInt() > 0) {
				_chibiCharaDict[pair.Key].SetAdditionalHp(pair.Value["heal"].ToInt());
				
				if (!effectPlayerIdList.Contains(pair.Key)) {
					effectPlayerIdList.Add(pair.Key);
					_chibiCharaDict[pair.Key].EffectHeal();
				}
			}
		}
		
		if (effectPlayerIdList.Count > 0) {
			Singleton<SoundManager>.instance.playSE("Sound/SE/heal");
			
			yield return new WaitForSeconds(1);
			
			effectPlayerIdList.Clear();
		}
		
		// 人気度
		if (_chibiCharaDict.ContainsKey(historyData.PlayerId) && historyData.AcquirePopularity > 0) {
			_chibiCharaDict[historyData.PlayerId].EffectPopularity(historyData.AcquirePopularity);
			yield return new WaitForSeconds(1);
		}
		
		yield return 0;
	}
	
	/// <summary>
	/// Stops any running tweens on both skill banners, then picks the player banner or the enemy
	/// banner by side. It sets the movie label from the command, fills in the name, skill name and
	/// thumbnail, and slides the banner to x=302 (player) or -302 (enemy) while keeping its current
	/// y and z.
	/// </summary>
	private void startSkillSlideIn(GvgBattleActiveHistoryData historyData)
	{
		iTween.Stop(_playerSkillArrowObject);
		iTween.Stop(_enemySkillArrowObject);
		
		var objName = "text_playerName";
		var skillName = "text_playerSkillName";
		
		var parts = _playerSkillArrowObject.GetComponent<LWFParts>();
		var lwfPlayerSkillStartMovie = parts.lwfSearchMovieInstance("playerSkillStartMC");
		var pos = _playerSkillArrowObject.transform.position;
		var startX = 302f;
		
		if (!historyData.IsMyGuidMemberHistory) {
			parts = _enemySkillArrowObject.GetComponent<LWFParts>();
			lwfPlayerSkillStartMovie = parts.lwfSearchMovieInstance("enemySkillStartMC");
			pos = _enemySkillArrowObject.transform.position;
			startX = -302f;
			objName = "text_enemyName";
			skillName = "text_enemySkillName";
		}
		
		var toLabel = "normal";

		// Command types not listed keep the "normal" label. The heal commands show "yell" when
		// IsHealSkill is set and "support" otherwise.
		switch ((CommandType)historyData.CommandId)
		{
			case CommandType.FrontNormal:
			case CommandType.BackNormal:
			case CommandType.SpecialtyNormal:
				toLabel = "normal";
				break;
			
			case CommandType.FrontAll:
			case CommandType.SpecialtyAll:
				toLabel = "all";
				break;
			
			case CommandType.BackCheer:
				toLabel = "assist";
				break;
			
			case CommandType.FrontHeal:
			case CommandType.BackHeal:
			case CommandType.SpecialtyHeal:
				if (historyData.IsHealSkill) {
					toLabel = "yell";
				} else {
					toLabel = "support";
				}
				break;
		}
		
		lwfPlayerSkillStartMovie.GotoAndStop(toLabel);
		
		parts.SetTextFit(objName, historyData.PlayerName);
		parts.SetTextFit(skillName, historyData.SkillName);
		parts.SetTexture("0_cardThumbImg", historyData.LeaderThumbnailImagePath);
		
		moveTo (parts.gameObject, new Vector3 (startX, pos.y, pos.z), true);
	}
	
	/// <summary>
	/// Slides the player or enemy skill banner back to the base position stored for it.
	/// </summary>
	private void startSkillSlideOut(bool isMyGuildMemberSkill)
	{
		var gameObj = _playerSkillArrowObject;
		var pos = _basePlayerSkillInfoPosition;
		
		if (!isMyGuildMemberSkill) {
			gameObj = _enemySkillArrowObject;
			pos = _baseEnemySkillInfoPosition;
		}
		
		moveTo(gameObj, pos, true);
	}
	
	/// <summary>
	/// Swaps the front and back members by re-keying the existing controller in _chibiCharaDict
	/// from the outgoing id to the incoming id, and updates the IsFront flags to match. The
	/// dictionary indexer throws if the old id is missing, and Add throws if the new id is already
	/// a key. The same controller object is reused and reskinned by chibiCharaChangeAnimation.
	/// </summary>
	private void startChibiCharaChangeAnimation(GvgBattleActiveHistoryData historyData)
	{
		GvgChibiCharaController target = null;
		string newPlayerId = string.Empty;
		if (historyData.IsFront) {
			target = _chibiCharaDict[historyData.PlayerId];
			_chibiCharaDict.Remove(historyData.PlayerId);
			newPlayerId = historyData.ToPlayerId;
			data.PlayerInfo.IsFront = false;
			data.MyGuildInfo.PlayerDict[historyData.ToPlayerId].IsFront = true;
		} else {
			target = _chibiCharaDict[historyData.ToPlayerId];
			_chibiCharaDict.Remove(historyData.ToPlayerId);
			newPlayerId = historyData.PlayerId;
			data.PlayerInfo.IsFront = true;
			data.MyGuildInfo.PlayerDict[historyData.ToPlayerId].IsFront = false;
		}
		
		_chibiCharaDict.Add(newPlayerId, target);
		
		// Stopping before starting ensures only one change animation runs at a time.
		StopCoroutineWrapper("chibiCharaChangeAnimation");
		StartCoroutineWrapper("chibiCharaChangeAnimation", new object[] { target, historyData, newPlayerId });
	}
	
	/// <summary>
	/// Expects [controller, history, newPlayerId]. The chibi disappears over 0.5s, is hidden for
	/// 0.1s, is reskinned with the new player's leader character, then reappears over 0.5s. The
	/// player circle is shown only when the new player is the local player.
	/// </summary>
	private System.Collections.IEnumerator chibiCharaChangeAnimation(object[] args)
	{
		if (args.Length != 3) {
			yield break;
		}
		
		var currentChibiCharaController = args[0] as GvgChibiCharaController;
		var historyData = args[1] as GvgBattleActiveHistoryData;
		var newPlayerId = args[2] as string;
		
		currentChibiCharaController.Disappear();
		
		yield return new WaitForSeconds(0.5f);
		
		currentChibiCharaController.SetVisible(false);
		currentChibiCharaController.SetPlayerCircleVisible(false);
		
		yield return new WaitForSeconds(0.1f);
		
		var playerInfo = data.getPlayerInfo(newPlayerId);
		var charaId = playerInfo.LeaderCardCharaId;
		
		currentChibiCharaController.SetCharactorID(charaId);
		currentChibiCharaController.setPlayerInfo(playerInfo);
		
		currentChibiCharaController.SetVisible(true);
		
		if (newPlayerId == this.data.PlayerInfo.PlayerId) {
			currentChibiCharaController.SetPlayerCircleVisible(true);
		} else {
			currentChibiCharaController.SetPlayerCircleVisible(false);
		}
		
		currentChibiCharaController.Appear();
		
		yield return new WaitForSeconds(0.5f);
		
		SetPosition();
		
		// Waits one frame after SetPosition before rebuilding the command buttons from _comboDict.
		yield return null;

		var commandBtnLwf = _commandGameObject.GetComponent<LWFParts>();
		InitCommandBtn(commandBtnLwf, _comboDict);
		
		currentChibiCharaController.Idle(true, convertStatus(data.getPlayerInfo(newPlayerId).CurrentStatus));
		
		// The next history entry starts only after the swap animation has finished.
		nextStartHistoryAnimation(historyData);
	}
	
	/// <summary>
	/// Restarts performanceHpDownSkill by name, so a run that is still going is cancelled first.
	/// </summary>
	private void startPerformanceHpDownSkill(GvgBattleActiveHistoryData historyData)
	{
		StopCoroutineWrapper("performanceHpDownSkill");
		StartCoroutineWrapper("performanceHpDownSkill", historyData);
	}

	private System.Collections.IEnumerator performanceHpDownSkill(GvgBattleActiveHistoryData historyData)
	{
		// Waits for the full damage animation with addScore false, so HP and the numbers change
		// but neither guild's score does.
		yield return StartCoroutineWrapper("chibiCharaDamageAnim", new object[] { historyData, false });
		
		setAllChibiCharaStatus();

		if (historyData.IsMyGuidMemberHistory) {
			// Clears the done flag for the acting side and slides its performance panel back to
			// the base position.
			_doneMyGuildPerformanceInfo = false;
			moveTo(_playerPerformanceInfoObject, _basePlayerPerformancePosition, true);
		} else {
			_doneEnemyGuildPerformanceInfo = false;
			moveTo(_enemyPerformanceInfoObject, _baseEnemyPerformancePosition, true);
		}
		
		nextStartHistoryAnimation(historyData);
	}

	/// <summary>
	/// Prepares the acting side's performance panel. While the performance skill has not booted, it
	/// shows the "before" text and the remaining boot time; for my side it also shows the attention
	/// movie at "preparation" and disables the performance button. The info strip and the slide-in
	/// run only in that case, and the next history animation is always started at the end.
	/// </summary>
	private void startPerformancePreAnimation(GvgBattleActiveHistoryData historyData)
	{
		LWFParts parts = null;
		string objName = string.Empty;
		float startX = 0f;

		bool isMyPerformanceSkill = historyData.IsBootPerformanceSkill;
		bool existenceAnnounceSkill = false;

		float performanceRestBootSec = 0f;
		GvgGuildInfo guildInfo = null;
		Vector3 targetPosition = Vector3.zero;
		
		if (historyData.IsMyGuidMemberHistory) {// 味方
			parts = _playerPerformanceInfoObject.GetComponent<LWFParts>();
			LWFParts commandParts = _commandGameObject.GetComponent<LWFParts>();
			
			LWF.Movie mc = commandParts.lwfSearchMovieInstance("attentionPerformanceMC");
			
			objName = "text_playerSkillName";
			startX = _MY_PERFORMANCE_X_POS;
			targetPosition = _playerPerformanceInfoObject.transform.position;
			
			LWF.Movie performanceInfoTxtMC = parts.lwfSearchMovieInstance("performanceInfoTxtMC");
			
			if (!isMyPerformanceSkill) {
				performanceInfoTxtMC.GotoAndStop("before");
				performanceRestBootSec = data.MyGuildInfo.PerformanceRestBootSec;
				
				mc.SetVisible(true);
				mc.GotoAndStop ("preparation");
				setPerformanceBtnEnable (false);
			}

			guildInfo = data.MyGuildInfo;
			
		} else {// 相手
			parts = _enemyPerformanceInfoObject.GetComponent<LWFParts>();
			objName = "text_enemySkillName";
			startX = _TARGET_PERFORMANCE_X_POS;
			targetPosition = _enemyPerformanceInfoObject.transform.position;
			
			LWF.Movie performanceInfoTxtMC = parts.lwfSearchMovieInstance("performanceInfoTxtMC");
			if (!historyData.IsBootPerformanceSkill) {
				performanceInfoTxtMC.GotoAndStop("before");
				performanceRestBootSec = data.TargetGuildInfo.PerformanceRestBootSec;
			}
			
			guildInfo = data.TargetGuildInfo;
		}
		
		string basePath = "Images/ParamType/Small/";
		// Chooses the attribute icon: "int" uses 1, "vit" uses 2, "chr" uses 3, and any other
		// value, such as "all", keeps 0.
		string attributeTypePath = basePath + "0";
		
		// attribute = int or vit or chr or all
		if (historyData.PerformanceAttribute.Equals("int")) {
			attributeTypePath = basePath + "1";
			
		} else if (historyData.PerformanceAttribute.Equals("vit")) {
			attributeTypePath = basePath + "2";
			
		} else if (historyData.PerformanceAttribute.Equals("chr")) {
			attributeTypePath = basePath + "3";
		}

		// Rounds to the nearest second, so 125.6 becomes 126. When the skill has already booted
		// the value stays 0.
		int leastTime = Mathf.RoundToInt(performanceRestBootSec);
		// Only x is replaced; y and z keep the panel's current position.
		targetPosition.x = startX;
		
		parts.SetTextFit(objName, historyData.PerformanceSkillName);
		parts.SetTexture("0_attributeImg", attributeTypePath);
		setPerformanceTimeText(historyData.IsMyGuidMemberHistory, leastTime);
		
		if (!isMyPerformanceSkill) {
			startPerformanceInfoAnimation(guildInfo, isMyPerformanceSkill, leastTime);
			moveTo(parts.gameObject, targetPosition, true);
		}
		
		nextStartHistoryAnimation(historyData);
	}

	/// <summary>
	/// Shorthand that passes a remaining time of 0, which is enough for the boot message because it
	/// does not show a time.
	/// </summary>
	private void startPerformanceInfoAnimation(GvgGuildInfo guildInfo, bool isPerformanceDone)
	{
		startPerformanceInfoAnimation(guildInfo, isPerformanceDone, 0);
	}

	private void startPerformanceInfoAnimation(GvgGuildInfo guildInfo, bool isPerformanceDone, int leastTime)
	{
		// Stopping by string name cancels only coroutines that were started by name, which is how
		// infoSlideAnimation is started below. Resetting the position makes each new message slide
		// in from the start.
		StopCoroutine("infoSlideAnimation");
		iTween.Stop(_infoGameObject);
		
		var parts = _infoGameObject.GetComponent<LWFParts>();
		var infomationText = string.Empty;
		
		if (isPerformanceDone) {
			infomationText = _textDict["PERFORMANCE_INFOMATION_BOOT"].Trans(new Hashtable() {
				{"skill", guildInfo.PerformanceSkillName},
				{"level", guildInfo.PerformanceSkillLevel},
			});
			
		} else {
			// Splits the seconds for the message. For example, 126 becomes minute 2 and second 6.
			var minute = leastTime / 60;
			var second = leastTime % 60;
			infomationText = _textDict["PERFORMANCE_INFOMATION_PRE_BOOT"].Trans(new Hashtable() {
				{"skill", guildInfo.PerformanceSkillName},
				{"level", guildInfo.PerformanceSkillLevel},
				{"minute", minute},
				{"second", second},
			});
		}
		
		_infoGameObject.transform.position = _baseInfoPosition;
		parts.SetTextFit("text_info", infomationText);

		StartCoroutine("infoSlideAnimation");
	}

	/// <summary>
	/// Slides the side's performance panel back to its base position and clears that side's done
	/// flag.
	/// </summary>
	private void startPerformanceEndAnimation(bool isMyGuildPerformance)
	{
		LWFParts parts = null;
		Vector3 pos = Vector3.zero;
		
		if (isMyGuildPerformance) {
			parts = _playerPerformanceInfoObject.GetComponent<LWFParts>();
			pos = _basePlayerPerformancePosition;
			_doneMyGuildPerformanceInfo = false;
		} else {
			parts = _enemyPerformanceInfoObject.GetComponent<LWFParts>();
			pos = _baseEnemyPerformancePosition;
			_doneEnemyGuildPerformanceInfo = false;
		}
		
		moveTo(parts.gameObject, pos, true);
	}
	
	/// <summary>
	/// Uses the same stop, reset and restart sequence as startPerformanceInfoAnimation to show the
	/// five-minutes-left notice, and also starts the matching BGM coroutine.
	/// </summary>
	private void startLeastFiveMinute()
	{
		StopCoroutine("infoSlideAnimation");
		iTween.Stop(_infoGameObject);
		
		var parts = _infoGameObject.GetComponent<LWFParts>();
		parts.SetTextFit("text_info", _textDict["INFO_LEAST_FIVE_MINUTES"].ToString());
		_infoGameObject.transform.position = _baseInfoPosition;
		
		StartCoroutine("infoSlideAnimation");
		
		StartCoroutine("startLeastFiveMinutesBGM"); // 残り5分
	}
}

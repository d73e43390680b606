/*
 * Plays the scripted technical-skill appeals of the battle scene: the formation zoom, the gondola,
 * the wire action and the rare cheer. Each top-level coroutine takes an object array of {acting
 * chibi, history}, hides the menu, and awaits a paired Move coroutine that pulls the acting side
 * forward or clears the stage. It then plays timed effects, often with the shared backChibiChara
 * at the centre, and awaits a Return coroutine that puts every character back. All four then
 * refresh every chibi's status and await the damage coroutine and then the additional-effect
 * coroutine. The helpers at the top tween the translate or scale object that
 * TweenAnimationDetector supplies, or snap it when the duration is zero or less.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;


    public partial class GvgBattle : SceneBase, UIReceiver 
    {
        #region BG，アピールキャラクタ共通関数

        //-----------------------------------
        // 背景移動
        //-----------------------------------
        private void moveBackground(Vector2 toPos, float duration, iTween.EaseType easeType)
        {
            // Position changes go to the translate object the detector supplies for _background;
            // scaleBackground uses the detector's scale object for the same background instead.
            GameObject toObj = TweenAnimationDetector.getTweenAnimationDetector(_background).getTranslateObject();

            // A positive duration animates; zero or a negative value skips tweening and snaps
            // straight to the target.
            if(duration > 0)
            {
                // The old world position is read before the snap below, because it becomes the
                // start point of the tween.
                Vector3 fromPos = toObj.transform.position;

                Vector3 toObjMove = new Vector3(toPos.x, toPos.y, toObj.transform.position.z);
                toObj.transform.position = toObjMove;

                // iTween.MoveFrom animates from the given x and y back to the position just
                // assigned, so the net effect is a tween from the old spot to toPos over duration;
                // z was copied from the current position and is not animated.
                iTween.MoveFrom(toObj, iTween.Hash("x" , fromPos.x,
                                                   "y" , fromPos.y,
                                                   "time" , duration,
                                                   "EaseType", easeType));
            }
            else
            {
                // Stopping any running tween first keeps an unfinished move from overwriting the
                // snapped position on later frames.
                iTween.Stop(toObj);

                Vector3 toObjMove = new Vector3(toPos.x, toPos.y, toObj.transform.position.z);
                toObj.transform.position = toObjMove;
            }
        }

        //-----------------------------------
        // 背景拡大縮小
        //-----------------------------------
        private void scaleBackground(float scale, float duration, iTween.EaseType easeType)
        {
            // Scales the detector's scale object for _background, separately from its translate
            // object.
            GameObject toObj = TweenAnimationDetector.getTweenAnimationDetector(_background).getScaleObject();

            if(duration > 0)
            {
                // ScaleTo starts from whatever the current scale is, so a call made during an
                // earlier scale tween continues from the in-between value; only x and y are given,
                // so z scale is untouched.
                iTween.ScaleTo(toObj, iTween.Hash("x" , scale,
                                               "y" , scale,
                                               "time" , duration,
                                               "EaseType", easeType));
            }
            else
            {
                // Any running scale tween is stopped first so it cannot overwrite the snapped
                // scale.
                iTween.Stop(toObj);

                // The snap keeps the current z scale and sets x and y to the same factor.
                Vector3 toObjMove = new Vector3(scale, scale, toObj.transform.localScale.z);
                toObj.transform.localScale = toObjMove;
            }
        }

        #endregion

        #region 観客キャラクタ共通関数

        //-----------------------------------
        // 観客キャラ移動
        //-----------------------------------
        private void moveAudience(Vector2 toPos, float duration, iTween.EaseType easeType)
        {
            // Same move logic as the background, applied to _audienceRoot; the wire appeal always
            // passes the same target and timing to both so the two layers pan together.
            GameObject toObj = TweenAnimationDetector.getTweenAnimationDetector(_audienceRoot).getTranslateObject();

            if(duration > 0)
            {
                // Captured before the snap so MoveFrom can start the tween from here.
                Vector3 fromPos = toObj.transform.position;

                Vector3 toObjMove = new Vector3(toPos.x, toPos.y, toObj.transform.position.z);
                toObj.transform.position = toObjMove;

                // Tweens from the captured old position to the toPos just assigned.
                iTween.MoveFrom(toObj, iTween.Hash("x" , fromPos.x,
                                                   "y" , fromPos.y,
                                                   "time" , duration,
                                                   "EaseType", easeType));
            }
            else
            {
                // Stops any running audience tween so it cannot undo the snap.
                iTween.Stop(toObj);

                Vector3 toObjMove = new Vector3(toPos.x, toPos.y, toObj.transform.position.z);
                toObj.transform.position = toObjMove;
            }
        }

        //-----------------------------------
        // 観客キャラ拡大縮小
        //-----------------------------------
        private void scaleAudience(float scale, float duration, iTween.EaseType easeType)
        {
            // Scales the audience layer's scale object; the appeals call this with the same factor
            // and timing as scaleBackground.
            GameObject toObj = TweenAnimationDetector.getTweenAnimationDetector(_audienceRoot).getScaleObject();

            if(duration > 0)
            {
                // Only x and y are tweened, starting from the current scale.
                iTween.ScaleTo(toObj, iTween.Hash("x" , scale,
                                               "y" , scale,
                                               "time" , duration,
                                               "EaseType", easeType));
            }
            else
            {
                // Stops any running scale tween before the instant set.
                iTween.Stop(toObj);

                Vector3 toObjMove = new Vector3(scale, scale, toObj.transform.localScale.z);
                toObj.transform.localScale = toObjMove;
            }
        }

        #endregion

        #region テクニカル
        //---------------------------------------------
        // スポットライト拡大縮小
        //---------------------------------------------
        private void scaleSpotlight(float scale, float duration, iTween.EaseType easeType)
        {
            // Scales the scale object of the spotlight; callers switch _spotlightObject on before
            // enlarging it and reset it to 1 around switching it off.
            GameObject toObj = TweenAnimationDetector.getTweenAnimationDetector(_spotlightObject).getScaleObject();

            if(duration > 0)
            {
                // With a positive duration the spotlight grows or shrinks from its current scale.
                iTween.ScaleTo(toObj, iTween.Hash("x" , scale,
                                               "y" , scale,
                                               "time" , duration,
                                               "EaseType", easeType));
            }
            else
            {
                // The zero-duration branch writes x and y scale directly and keeps z; it is used
                // both to open the spotlight at 1.5 instantly (rare cheer) and to reset it to 1.
                Vector3 toObjMove = new Vector3(scale, scale, toObj.transform.localScale.z);
                toObj.transform.localScale = toObjMove;
            }
        }

        //---------------------------------------------
        // アピールキャラ移動→フォーメーション攻撃アピール→戻る
        //---------------------------------------------
        private IEnumerator chibiCharaZoomSkillAnim(object[] args)
        {
            // Exactly two arguments are expected, the acting chibi and its history; any other
            // length ends the coroutine at once, so the caller's yield returns without any
            // animation.
            if(args.Length != 2) yield break;
            GvgChibiCharaController currentChibi = args[0] as GvgChibiCharaController;
            GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;

            List<GvgChibiCharaController> appealChibiList;
            // The side that owns the history is the appealing side; its list drives the HP-bar
            // hiding, the dance and the HP-bar restore below.
            if(history.IsMyGuidMemberHistory)
            {
                appealChibiList = myChibiCharaList;
            }
            else
            {
                appealChibiList = enemyChibiCharaList;
            }

            // HPバー消す
            foreach(GvgChibiCharaController chibi in appealChibiList)
            {
                // Bars are hidden only for the appealing side; the acting chibi's player circle is
                // hidden here too.
                chibi.SetHpBarVisible(false);
                currentChibi.SetPlayerCircleVisible(false);
            }

            // メニュー消す
            _menuRootObject.SetActive(false);
            // スポットライトON
            _spotlightObject.SetActive(true);
            // The spotlight, the skill-name slide and the background and audience zoom start in
            // the same frame without waiting; their 0.3-second tweens run alongside the 0.6-second
            // formation move awaited below.
            scaleSpotlight(1.5f, 0.3f, iTween.EaseType.easeOutSine);
            // スキル名スライドイン
            startSkillSlideIn(history);
            // Background and audience zoom to 1.5 with the same timing as the spotlight so the
            // layers grow together.
            scaleBackground(1.5f, 0.3f, iTween.EaseType.easeOutSine);
            scaleAudience(1.5f, 0.3f, iTween.EaseType.easeOutSine);
            // The Move coroutine is started by its name as a string, so renaming
            // chibiCharaZoomMoveAnim without updating this string is not caught at compile time;
            // it returns after 0.6 s plus one frame.
            yield return StartCoroutineWrapper("chibiCharaZoomMoveAnim", new object[]{currentChibi, history});

            // スキルエフェクト(サポート)
            chibiCharaSupportSkillAnim(currentChibi, history);
            // アピールキャラ
            yield return new WaitForSeconds(1.0f);

            // Plays after the support effect has had 1 second.
            Singleton<SoundManager>.instance.playSE("Sound/SE/dance_rare", false);
            // スキルエフェクト(Rare)
            chibiCharaSurpriseAnim(history);

            // アピール開始
            foreach(GvgChibiCharaController chibi in appealChibiList)
            {
                // Every member of the appealing side dances together in the formation built by the
                // Move coroutine.
                chibi.AllDance();
            }
            // The loop above only covers appealChibiList, so backChibiChara is danced separately
            // when it is the acting character.
            if(currentChibi.Equals(backChibiChara))
            {
                backChibiChara.AllDance(); 
            }
            // The dance holds for 2 seconds, so the appeal runs about 0.6 + 1 + 2 seconds before
            // the scene is restored.
            yield return new WaitForSeconds(2.0f);

            // メニュー出す
            _menuRootObject.SetActive(true);
            // Confetti is switched off together with the menu restore, as in the other appeals.
            _kamifubukiObject.SetActive(false);
            // スポットライトOFF
            scaleSpotlight(1f, 0f, iTween.EaseType.linear);
            // The spotlight scale was reset to 1 just above before hiding it, so the next zoom
            // appeal's 0.3-second ScaleTo grows from 1 to 1.5 rather than from a leftover value.
            _spotlightObject.SetActive(false);
            scaleBackground(1f, 0.3f, iTween.EaseType.easeOutSine);
            scaleAudience(1f, 0.3f, iTween.EaseType.easeOutSine);
            // スキル名スライドアウト
            startSkillSlideOut(history.IsMyGuidMemberHistory);
            // The audience sound is chosen from the history's EffectSize.
            setAudienceSoundEffect(history.EffectSize);

            // Returns after 0.3 s plus one frame with every chibi back at its default position and
            // scale 1.
            yield return StartCoroutineWrapper("chibiCharaZoomReturnAnim", new object[]{currentChibi, history});

            // HPバー出す
            foreach(GvgChibiCharaController chibi in appealChibiList)
            {
                // Bars come back only for the appealing side, matching the side hidden at the
                // start.
                chibi.SetHpBarVisible(true);
            }
            // The player circle is shown again only when the history belongs to the local player,
            // compared by PlayerId.
            if(history.PlayerId == data.PlayerInfo.PlayerId)
            {
                currentChibi.SetPlayerCircleVisible(true);
            }

            // HP等をセット
            this.setAllChibiCharaStatus();

            // ダメージ受ける
            yield return StartCoroutineWrapper("chibiCharaDamageAnim", new object[]{history, true});

            // 追加エフェクト
            yield return StartCoroutineWrapper("chibiCharaEffectAnim", history);
        }

        // チビキャラ移動&大きさ変更
        private IEnumerator chibiCharaZoomMoveAnim(object[] args)
        {
            // Same two-argument contract as the caller; a wrong length makes this a no-op.
            if(args.Length != 2) yield break;
            GvgChibiCharaController appealChibi = args[0] as GvgChibiCharaController;
            GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;

            // The side that is not appealing steps aside in 0.3 s; the appealing side runs into
            // formation in 0.6 s, and the final wait uses the longer value.
            float duration = 0.3f;
            float durationAttacker = 0.6f;

            // 教会用
            if(appealChibi.Equals(backChibiChara))
            {
                // When backChibiChara acts, it is shown, placed at the back base position on its
                // side and run into centre slot 0 while growing to 1.5 over 0.6 s.
                this.backChibiChara.SetVisible(true);

                if(history.IsMyGuidMemberHistory)
                {
                    // On the player's side it starts from basePosBackRight and runs left; the
                    // enemy branch mirrors this from basePosBackLeft.
                    this.backChibiChara.Move(basePosBackRight);
                    this.backChibiChara.RunLeft(posCenterList[0], durationAttacker, true);
                }
                else
                {
                    this.backChibiChara.Move(basePosBackLeft);
                    this.backChibiChara.RunRight(posCenterList[0], durationAttacker, false);
                }

                // The scale tween shares the run duration so growth and movement finish together.
                this.backChibiChara.Scale(1.5f, durationAttacker);
            }

            // Slot 0 of posCenterList is reserved for the acting character and the others take
            // slots 1, 2, 3… in list order. Example: with the acting chibi at list index 1 of
            // four, indices 0, 2 and 3 take slots 1, 2 and 3. When backChibiChara acts, every list
            // member takes a slot from 1 up, so posCenterList needs one entry more than the list.
            int listIndex = 1;

            foreach(GvgChibiCharaController chibi in myChibiCharaList)
            {
                if(history.IsMyGuidMemberHistory)
                {
                    // Every appealing member is set to posCenter's z before running, so the whole
                    // formation shares one depth.
                    chibi.SetZ(posCenter.z);

                    if(chibi.Equals(appealChibi))
                    {
                        chibi.RunLeft(posCenterList[0], durationAttacker, true);
                    }
                    else
                    {
                        // listIndex advances only for characters that are not the acting one, so
                        // slot numbers stay consecutive.
                        chibi.RunLeft(posCenterList[listIndex++], durationAttacker, true);
                    }
                    chibi.Scale(1.5f, durationAttacker);
                }
                else
                {
                    // myList
                    int idx = myChibiCharaList.IndexOf(chibi);
                    // The side that is not appealing steps from its stored default positions, not
                    // its current ones: x +30, y +80 for the first two list entries and +20 for
                    // the rest, then shrinks to 0.8. Example: default (-200, -100) at index 1 goes
                    // to (-170, -20).
                    Vector3 toPos = this.myChibiCharaDefaultPos[idx];
                    toPos.x += 30.0f;
                    // Indices 0 and 1 rise 80 units and later entries rise 20.
                    toPos.y += (idx < 2 ? 80.0f : 20.0f);
                    chibi.WalkLeft(toPos, duration, true);
                    chibi.Scale(0.8f, duration);
                }
            }
            // The counter restarts so that, when the enemy side appeals, its members also fill
            // slots from 1.
            listIndex = 1;
            foreach(GvgChibiCharaController chibi in enemyChibiCharaList)
            {
                if(history.IsMyGuidMemberHistory)
                {
                    // enemyList
                    int idx = enemyChibiCharaList.IndexOf(chibi);
                    // Mirror of the player's side, with x -30 instead of +30. Example: default
                    // (200, -100) at index 3 goes to (170, -80).
                    Vector3 toPos = this.enemyChibiCharaDefaultPos[idx];
                    toPos.x -= 30.0f;
                    toPos.y += (idx < 2 ? 80.0f : 20.0f);
                    // The walk takes 0.3 s with scale 0.8, so it finishes well inside the
                    // 0.6-second wait below.
                    chibi.WalkRight(toPos, duration, false);
                    chibi.Scale(0.8f, duration);
                }
                else
                {
                    chibi.SetZ(posCenter.z);

                    if(chibi.Equals(appealChibi))
                    {
                        chibi.RunRight(posCenterList[0], durationAttacker, false);
                    }
                    else
                    {
                        chibi.RunRight(posCenterList[listIndex++], durationAttacker, false);
                    }
                    chibi.Scale(1.5f, durationAttacker);
                }
            }

            // Waits for the 0.6-second run, then one more frame before control returns to the
            // caller.
            yield return new WaitForSeconds(durationAttacker);
            yield return 0;
        }

		//-----------------------------------
		// アピールキャラ移動
		//-----------------------------------
		private IEnumerator chibiCharaZoomReturnAnim(object[] args)
		{
			// Expects {acting chibi, history}; any other length returns at once.
			if(args.Length != 2) yield break;
			GvgChibiCharaController appealChibi = args[0] as GvgChibiCharaController;
            GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;

            // Every return move takes 0.3 s, including the appealing side that took 0.6 s to come
            // in.
            float duration = 0.3f;

            // 教会用
            if(appealChibi.Equals(backChibiChara))
            {
                // backChibiChara runs back to the base position it came from: right for the
                // player's side, left for the enemy's.
                if(history.IsMyGuidMemberHistory)
                {
                    this.backChibiChara.RunRight(basePosBackRight, duration, false);
                }
                else
                {
                    this.backChibiChara.RunLeft(basePosBackLeft, duration, true);
                }

                // Its 1.5 zoom is undone over the same 0.3 s.
                this.backChibiChara.Scale(1.0f, duration);
            }

            foreach(GvgChibiCharaController chibi in myChibiCharaList)
            {
                // Both sides return to their stored default positions by list index, so the
                // default-position arrays must stay parallel to the lists.
                int idx = myChibiCharaList.IndexOf(chibi);
                if(history.IsMyGuidMemberHistory)
                {
                    // The side that ran in runs back, and the side that only stepped aside walks
                    // back.
                    chibi.RunRight(myChibiCharaDefaultPos[idx], duration, true);
                }
                else
                {
                    chibi.WalkLeft(myChibiCharaDefaultPos[idx], duration, true);
                }
                // Scale returns to 1 from either 1.5 (appealing side) or 0.8 (other side).
                chibi.Scale(1.0f, duration);
            }
            foreach(GvgChibiCharaController chibi in enemyChibiCharaList)
            {
                // The enemy list uses its own default positions, indexed the same way.
                int idx = enemyChibiCharaList.IndexOf(chibi);
                if(history.IsMyGuidMemberHistory)
                {
                    chibi.WalkRight(enemyChibiCharaDefaultPos[idx], duration, false);
                }
                else
                {
                    chibi.RunLeft(enemyChibiCharaDefaultPos[idx], duration, false);
                }
                chibi.Scale(1.0f, duration);
            }

            // One 0.3-second wait covers all the return tweens, plus a frame.
            yield return new WaitForSeconds(duration);
            yield return 0;
		}
        #endregion

        #region 『アピールキャラのみ』動かすテクニカル


        //---------------------------------------------
        // ゴンドラアピール
        //---------------------------------------------
        private IEnumerator chibiCharaGondolaAnim(object[] args)
        {
            // Same two-argument contract as the other appeal coroutines.
            if(args.Length != 2) yield break;
            GvgChibiCharaController currentChibi = args[0] as GvgChibiCharaController;
            GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;

            // メニュー消す
            _menuRootObject.SetActive(false);

            // HPバー消す
            currentChibi.SetHpBarVisible(false);

            // The Move coroutine zooms the background and audience to 1.5 and sends the acting
            // chibi to the back; it returns after 0.5 s plus one frame.
            yield return StartCoroutineWrapper("chibiCharaGondolaMoveAnim", new object[]{currentChibi, history});
            
            // アピールキャラ
            this.backChibiChara.SetCharactorID(data.getPlayerInfo(history.PlayerId).LeaderCardCharaId);
            // backChibiChara performs the gondola in place of the acting chibi, using the leader
            // card character of the history's player, at posCenter and double scale.
            this.backChibiChara.Move(posCenter);
            this.backChibiChara.Scale(2.0f);
            this.backChibiChara.SetVisible(true);
            // The gondola descent starts here and is given 1.5 s before the appeal.
            this.backChibiChara.DownGondola();
            // 1.5 s is given to the descent.
            yield return new WaitForSeconds(1.5f);

            // The support effect plays only when the history lists at least one support skill, and
            // it receives UpDamage.
            if(history.SupportSkillList.Count > 0)
            {
                this.backChibiChara.EffectSupport(history.UpDamage);
            }
            // The rare sound and the gondola appeal start together, followed by another 1.5 s
            // hold.
            Singleton<SoundManager>.instance.playSE("Sound/SE/pop_rare", false);
            this.backChibiChara.AppealGondola();
            yield return new WaitForSeconds(1.5f);

            // 戻す
            this.backChibiChara.Scale(1.0f);
            // backChibiChara is returned to scale 1 and hidden before the cast walks back.
            this.backChibiChara.SetVisible(false);

            // メニュー出す
            _menuRootObject.SetActive(true);
            // Confetti is cleared along with the menu restore.
            _kamifubukiObject.SetActive(false);
            // The audience sound follows the history's EffectSize.
            setAudienceSoundEffect(history.EffectSize);

            // Reverses the Move coroutine and undoes the 1.5 zoom.
            yield return StartCoroutineWrapper("chibiCharaGondolaReturnAnim", new object[]{currentChibi, history});

            // When backChibiChara was itself the acting character, its bar, hidden at the start,
            // is left hidden.
            if(!currentChibi.Equals(backChibiChara))
            {
                // HPバー出す
                currentChibi.SetHpBarVisible(true);
            }

            // HP等をセット
            this.setAllChibiCharaStatus();

            // ダメージ受ける
            yield return StartCoroutineWrapper("chibiCharaDamageAnim", new object[]{history, true});

            // 追加エフェクト
            yield return StartCoroutineWrapper("chibiCharaEffectAnim", history);
        }

        // チビキャラ移動&大きさ変更
        private IEnumerator chibiCharaGondolaMoveAnim(object[] args)
        {
            // Any argument count other than two ends the coroutine immediately.
            if(args.Length != 2) yield break;
            GvgChibiCharaController appealChibi = args[0] as GvgChibiCharaController;
            GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;

            // The background and audience start their 0.3-second zoom to 1.5 without waiting.
            scaleBackground(1.5f, 0.3f, iTween.EaseType.easeOutSine);
            scaleAudience(1.5f, 0.3f, iTween.EaseType.easeOutSine);

            // 教会用
            if(!appealChibi.Equals(backChibiChara))
            {
                // Only a chibi other than backChibiChara is sent off; backChibiChara is placed at
                // the centre by the caller instead.
                GameObject transAppealChibi = TweenAnimationDetector.getTweenAnimationDetector(appealChibi.gameObject).getTranslateObject();
                Vector3 toPosAppealChibi = transAppealChibi.transform.localPosition;

                if(history.IsMyGuidMemberHistory)
                {
                    toPosAppealChibi.x += 400.0f;
                    // The acting chibi runs to the back base position on its own side in 0.5 s,
                    // clearing the centre for the gondola.
                    appealChibi.RunRight(basePosBackRight, 0.5f, false, GvgChibiCharaController.Status.Idle, true);
                }
                else
                {
                    toPosAppealChibi.x -= 400.0f;
                    appealChibi.RunLeft(basePosBackLeft, 0.5f, true, GvgChibiCharaController.Status.Idle, true);
                }
            }

            foreach(GvgChibiCharaController chibi in myChibiCharaList)
            {
                if(!chibi.Equals(appealChibi))
                {
                    // Every other chibi on both sides shifts from its current local position, not
                    // its default: x +30, y +180 for the first two list entries and +120 for the
                    // rest. Example: (-200, -100) at index 0 goes to (-170, 80). The Return
                    // coroutine subtracts the same amounts, so the two must stay mirrored.
                    int idx = myChibiCharaList.IndexOf(chibi);
                    GameObject transObj = TweenAnimationDetector.getTweenAnimationDetector(chibi.gameObject).getTranslateObject();
                    Vector3 toPos = transObj.transform.localPosition;
                    toPos.x += 30.0f;
                    // The offsets are larger than the zoom appeal's 80/20 so the characters rise
                    // farther.
                    toPos.y += (idx < 2 ? 180.0f : 120.0f);
                    chibi.WalkLeft(toPos, 0.3f, true, GvgChibiCharaController.Status.Idle, true);
                }
            }
            foreach(GvgChibiCharaController chibi in enemyChibiCharaList)
            {
                if(!chibi.Equals(appealChibi))
                {
                    // Enemy-side mirror, with x -30.
                    int idx = enemyChibiCharaList.IndexOf(chibi);
                    GameObject transObj = TweenAnimationDetector.getTweenAnimationDetector(chibi.gameObject).getTranslateObject();
                    Vector3 toPos = transObj.transform.localPosition;
                    toPos.x -= 30.0f;
                    toPos.y += (idx < 2 ? 180.0f : 120.0f);
                    chibi.WalkRight(toPos, 0.3f, false, GvgChibiCharaController.Status.Idle, true);
                }
            }

            // 0.5 s covers both the 0.3-second walks and the 0.5-second run of the acting chibi.
            yield return new WaitForSeconds(0.5f);
            yield return 0;
        }

        //-----------------------------------
        // アピールキャラ移動
        //-----------------------------------
        private IEnumerator chibiCharaGondolaReturnAnim(object[] args)
        {
            // Two arguments are required; anything else returns without moving anyone.
            if(args.Length != 2) yield break;
            GvgChibiCharaController appealChibi = args[0] as GvgChibiCharaController;
            GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;

            // Background and audience zoom back to 1 over 0.3 s, starting in the same frame as the
            // walks.
            scaleBackground(1.0f, 0.3f, iTween.EaseType.easeOutSine);
            scaleAudience(1.0f, 0.3f, iTween.EaseType.easeOutSine);

            // 教会用
            if(!appealChibi.Equals(backChibiChara))
            {
                if(history.IsMyGuidMemberHistory)
                {
                    // The acting chibi is snapped to the back base position first, then runs in
                    // 0.5 s to its default slot, found by its index in its side's list. This
                    // assumes it is in the list matching IsMyGuidMemberHistory; an index of -1
                    // would not address the position array.
                    appealChibi.Move(basePosBackRight);
                    // Snapped to the back base position, it runs back to its default slot.
                    appealChibi.RunLeft(myChibiCharaDefaultPos[myChibiCharaList.IndexOf(appealChibi)], 0.5f, true);
                }
                else
                {
                    appealChibi.Move(basePosBackLeft);
                    appealChibi.RunRight(enemyChibiCharaDefaultPos[enemyChibiCharaList.IndexOf(appealChibi)], 0.5f, false);
                }
            }

            foreach(GvgChibiCharaController chibi in myChibiCharaList)
            {
                if(!chibi.Equals(appealChibi))
                {
                    // Undoes the Move offsets from the current position, so a chibi returns to its
                    // old spot only if the move finished. Example: (-170, 80) at index 0 walks to
                    // (-200, -100).
                    int idx = myChibiCharaList.IndexOf(chibi);
                    GameObject transObj = TweenAnimationDetector.getTweenAnimationDetector(chibi.gameObject).getTranslateObject();
                    Vector3 toPos = transObj.transform.localPosition;
                    toPos.x -= 30.0f;
                    // Subtracts the same 180/120 that the Move coroutine added.
                    toPos.y -= (idx < 2 ? 180.0f : 120.0f);
                    chibi.WalkLeft(toPos, 0.3f, true, GvgChibiCharaController.Status.Idle, true);
                }
            }
            foreach(GvgChibiCharaController chibi in enemyChibiCharaList)
            {
                if(!chibi.Equals(appealChibi))
                {
                    int idx = enemyChibiCharaList.IndexOf(chibi);
                    GameObject transObj = TweenAnimationDetector.getTweenAnimationDetector(chibi.gameObject).getTranslateObject();
                    Vector3 toPos = transObj.transform.localPosition;
                    toPos.x += 30.0f;
                    toPos.y -= (idx < 2 ? 180.0f : 120.0f);
                    chibi.WalkRight(toPos, 0.3f, false, GvgChibiCharaController.Status.Idle, true);
                }
            }

            // Waits 0.5 s for the acting chibi's run and one more frame.
            yield return new WaitForSeconds(0.5f);
            yield return 0;
        }


        //---------------------------------------------
        // ワイヤーアピール
        //---------------------------------------------
        private IEnumerator chibiCharaWireActionAnim(object[] args)
        {
            // Same two-argument contract as the other appeals.
            if(args.Length != 2) yield break;
            GvgChibiCharaController currentChibi = args[0] as GvgChibiCharaController;
            GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;

            // メニュー消す
            _menuRootObject.SetActive(false);

            // HPバー消す
            currentChibi.SetHpBarVisible(false);

            // スキル名スライドイン
            startSkillSlideIn(history);

            // The Move coroutine zooms the chibi root, background and audience to 2x and pans them
            // all to wirePosLeft over 0.3 s; it returns after 0.5 s plus one frame.
            yield return StartCoroutineWrapper("chibiCharaWireActionMoveAnim", new object[]{currentChibi, history});
            Singleton<SoundManager>.instance.playSE("Sound/SE/rock_rare", false);

            // アピールキャラ出す
            this.backChibiChara.SetCharactorID(data.getPlayerInfo(history.PlayerId).LeaderCardCharaId);
            // backChibiChara takes the history player's leader card character and performs the
            // wire act at the centre at scale 1.5.
            this.backChibiChara.Move(posCenter);
            this.backChibiChara.Scale(1.5f);
            this.backChibiChara.SetVisible(true);
            // The wire act starts before the camera-like pan so the pan follows it after 0.1 s.
            this.backChibiChara.AppealWireAction();

            // ワイヤー始動
            yield return new WaitForSeconds(0.1f);
            // The chibi root, background and audience always receive the same target, duration and
            // easing in this appeal, so they stay aligned while panning: first to the origin over
            // 0.5 s, then to wirePosRight, then to wirePosLeft over 1 s.
            this.moveChibiCharaRoot(Vector2.zero, 0.5f, iTween.EaseType.easeInSine);
            this.moveBackground(Vector2.zero, 0.5f, iTween.EaseType.easeInSine);
            this.moveAudience(Vector2.zero, 0.5f, iTween.EaseType.easeInSine);
            // Holds for the 0.5-second pan.
            yield return new WaitForSeconds(0.5f);

            // ゆとぽん出る
            if(history.SupportSkillList.Count > 0)
            {
                // The support effect plays on backChibiChara only when at least one support skill
                // is listed.
                this.backChibiChara.EffectSupport(history.UpDamage);
            }

            yield return new WaitForSeconds(1.0f);

            // アピールキャラ戻す
            this.backChibiChara.ReturnWireAction();
            // All three layers pan to wirePosRight as the wire returns.
            this.moveChibiCharaRoot(wirePosRight, 0.5f, iTween.EaseType.easeOutSine);
            this.moveBackground(wirePosRight, 0.5f, iTween.EaseType.easeOutSine);
            this.moveAudience(wirePosRight, 0.5f, iTween.EaseType.easeOutSine);
            yield return new WaitForSeconds(0.5f);

            // ワイヤー移動
            yield return new WaitForSeconds(0.1f);
            // The slower 1-second pan ends at wirePosLeft, where the Move coroutine also placed
            // the layers; the Return coroutine starts from here. From the start of the wire act
            // the total is 0.1 + 0.5 + 1 + 0.5 + 0.1 + 1 = 3.2 s.
            this.moveChibiCharaRoot(wirePosLeft, 1.0f, iTween.EaseType.easeOutSine);
            this.moveBackground(wirePosLeft, 1.0f, iTween.EaseType.easeOutSine);
            this.moveAudience(wirePosLeft, 1.0f, iTween.EaseType.easeOutSine);
            yield return new WaitForSeconds(1.0f);

            // スキル名スライドアウト
            startSkillSlideOut(history.IsMyGuidMemberHistory);

            // 戻す
            this.backChibiChara.Scale(1.0f);
            // backChibiChara is reset to scale 1 and hidden before the Return coroutine.
            this.backChibiChara.SetVisible(false);

            // メニュー出す
            _menuRootObject.SetActive(true);
            _kamifubukiObject.SetActive(false);
            setAudienceSoundEffect(history.EffectSize);

            // The Return coroutine scales every layer back to 1 and pans it to the origin.
            yield return StartCoroutineWrapper("chibiCharaWireActionReturnAnim", new object[]{currentChibi, history});

            // If backChibiChara was the acting character, its HP bar stays hidden.
            if(!currentChibi.Equals(backChibiChara))
            {
                // HPバー出す
                currentChibi.SetHpBarVisible(true);
            }

            // HP等をセット
            this.setAllChibiCharaStatus();

            // ダメージ受ける
            yield return StartCoroutineWrapper("chibiCharaDamageAnim", new object[]{history, true});

            // 追加エフェクト
            yield return StartCoroutineWrapper("chibiCharaEffectAnim", history);
        }

        // チビキャラ移動&大きさ変更
        private IEnumerator chibiCharaWireActionMoveAnim(object[] args)
        {
            // Returns immediately unless exactly two arguments are given.
            if(args.Length != 2) yield break;
            GvgChibiCharaController appealChibi = args[0] as GvgChibiCharaController;
            GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;

            // All six layer calls start in the same frame and none is awaited, so the 2x zoom and
            // the pan to wirePosLeft run together for 0.3 s.
            scaleChibiCharaRoot(2.0f, 0.3f, iTween.EaseType.easeOutSine);
            moveChibiCharaRoot(wirePosLeft, 0.3f, iTween.EaseType.easeOutSine);
            scaleBackground(2.0f, 0.3f, iTween.EaseType.easeOutSine);
            moveBackground(wirePosLeft, 0.3f, iTween.EaseType.easeOutSine);
            scaleAudience(2.0f, 0.3f, iTween.EaseType.easeOutSine);
            moveAudience(wirePosLeft, 0.3f, iTween.EaseType.easeOutSine);

            // 教会用
            if(!appealChibi.Equals(backChibiChara))
            {
                GameObject transAppealChibi = TweenAnimationDetector.getTweenAnimationDetector(appealChibi.gameObject).getTranslateObject();
                Vector3 toPosAppealChibi = transAppealChibi.transform.localPosition;

                if(history.IsMyGuidMemberHistory)
                {
                    toPosAppealChibi.x += 400.0f;
                    // As in the gondola, the acting chibi runs to its side's back base position in
                    // 0.5 s.
                    appealChibi.RunRight(basePosBackRight, 0.5f, false, GvgChibiCharaController.Status.Idle, true);
                }
                else
                {
                    toPosAppealChibi.x -= 400.0f;
                    appealChibi.RunLeft(basePosBackLeft, 0.5f, true, GvgChibiCharaController.Status.Idle, true);
                }
            }

            foreach(GvgChibiCharaController chibi in myChibiCharaList)
            {
                if(!chibi.Equals(appealChibi))
                {
                    // Other chibis shift from their current local positions by x +30 and y +80 for
                    // the first two list entries, or +20 otherwise. Example: (-200, -100) at index
                    // 1 goes to (-170, -20). The Return coroutine subtracts the same values.
                    int idx = myChibiCharaList.IndexOf(chibi);
                    GameObject transObj = TweenAnimationDetector.getTweenAnimationDetector(chibi.gameObject).getTranslateObject();
                    Vector3 toPos = transObj.transform.localPosition;
                    toPos.x += 30.0f;
                    // These are the same 80/20 offsets used by the zoom appeal, smaller than the
                    // gondola's.
                    toPos.y += (idx < 2 ? 80.0f : 20.0f);
                    chibi.WalkLeft(toPos, 0.3f, true, GvgChibiCharaController.Status.Idle, true);
                }
            }
            foreach(GvgChibiCharaController chibi in enemyChibiCharaList)
            {
                if(!chibi.Equals(appealChibi))
                {
                    int idx = enemyChibiCharaList.IndexOf(chibi);
                    GameObject transObj = TweenAnimationDetector.getTweenAnimationDetector(chibi.gameObject).getTranslateObject();
                    Vector3 toPos = transObj.transform.localPosition;
                    toPos.x -= 30.0f;
                    toPos.y += (idx < 2 ? 80.0f : 20.0f);
                    chibi.WalkRight(toPos, 0.3f, false, GvgChibiCharaController.Status.Idle, true);
                }
            }

            // 0.5 s covers the 0.3-second layer tweens and the 0.5-second run.
            yield return new WaitForSeconds(0.5f);
            yield return 0;
        }

        //-----------------------------------
        // アピールキャラ移動
        //-----------------------------------
        private IEnumerator chibiCharaWireActionReturnAnim(object[] args)
        {
            // A wrong argument count skips the whole return.
            if(args.Length != 2) yield break;
            GvgChibiCharaController appealChibi = args[0] as GvgChibiCharaController;
            GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;

            // The root, background and audience scale back to 1 and pan to Vector2.zero together
            // over 0.3 s.
            scaleChibiCharaRoot(1.0f, 0.3f, iTween.EaseType.easeOutSine);
            moveChibiCharaRoot(Vector2.zero, 0.3f, iTween.EaseType.easeOutSine);
            scaleBackground(1.0f, 0.3f, iTween.EaseType.easeOutSine);
            moveBackground(Vector2.zero, 0.3f, iTween.EaseType.easeOutSine);
            scaleAudience(1.0f, 0.3f, iTween.EaseType.easeOutSine);
            moveAudience(Vector2.zero, 0.3f, iTween.EaseType.easeOutSine);

            // 教会用
            if(!appealChibi.Equals(backChibiChara))
            {
                if(history.IsMyGuidMemberHistory)
                {
                    // The acting chibi is snapped to its side's back base position, then runs to
                    // its default slot by list index.
                    appealChibi.Move(basePosBackRight);
                    appealChibi.RunLeft(myChibiCharaDefaultPos[myChibiCharaList.IndexOf(appealChibi)], 0.5f, true);
                }
                else
                {
                    appealChibi.Move(basePosBackLeft);
                    appealChibi.RunRight(enemyChibiCharaDefaultPos[enemyChibiCharaList.IndexOf(appealChibi)], 0.5f, false);
                }
            }

            foreach(GvgChibiCharaController chibi in myChibiCharaList)
            {
                if(!chibi.Equals(appealChibi))
                {
                    int idx = myChibiCharaList.IndexOf(chibi);
                    GameObject transObj = TweenAnimationDetector.getTweenAnimationDetector(chibi.gameObject).getTranslateObject();
                    Vector3 toPos = transObj.transform.localPosition;
                    // Reverses the Move offsets. Example: (-170, -20) at index 1 walks back to
                    // (-200, -100).
                    toPos.x -= 30.0f;
                    toPos.y -= (idx < 2 ? 80.0f : 20.0f);
                    chibi.WalkLeft(toPos, 0.3f, true, GvgChibiCharaController.Status.Idle, true);
                }
            }
            foreach(GvgChibiCharaController chibi in enemyChibiCharaList)
            {
                if(!chibi.Equals(appealChibi))
                {
                    int idx = enemyChibiCharaList.IndexOf(chibi);
                    GameObject transObj = TweenAnimationDetector.getTweenAnimationDetector(chibi.gameObject).getTranslateObject();
                    Vector3 toPos = transObj.transform.localPosition;
                    toPos.x += 30.0f;
                    toPos.y -= (idx < 2 ? 80.0f : 20.0f);
                    chibi.WalkRight(toPos, 0.3f, false, GvgChibiCharaController.Status.Idle, true);
                }
            }

            // Waits 0.5 s for the 0.5-second run and the walks, then one frame.
            yield return new WaitForSeconds(0.5f);
            yield return 0;
        }


        //---------------------------------------------
        // レア応援アピール
        //---------------------------------------------
        private IEnumerator chibiCharaRareCheerAnim(object[] args)
        {
            // Same two-argument contract; on mismatch nothing is shown.
            if(args.Length != 2) yield break;
            GvgChibiCharaController appealChibi = args[0] as GvgChibiCharaController;
            GvgBattleActiveHistoryData history = args[1] as GvgBattleActiveHistoryData;

            // 紙吹雪出す
            _kamifubukiObject.SetActive(true);

            // The cut-in is awaited before the skill-name slide-in and spotlight, so confetti is
            // already visible during it.
            yield return StartCoroutineWrapper("rareSkillCutInAnim", history);

            // スキル名スライドイン
            startSkillSlideIn(history);

            // メニュー消す
            _menuRootObject.SetActive(false);
            // スポットライトON
            _spotlightObject.SetActive(true);
            // A zero duration sets the spotlight to 1.5 at once, while the background and audience
            // zoom to 1.5 over 0.3 s.
            scaleSpotlight(1.5f, 0f, iTween.EaseType.linear);
            scaleBackground(1.5f, 0.3f, iTween.EaseType.easeOutSine);
            scaleAudience(1.5f, 0.3f, iTween.EaseType.easeOutSine);

            // The Move coroutine is awaited before backChibiChara appears at the centre.
            yield return StartCoroutineWrapper("chibiCharaRareCheerMoveAnim", new object[]{appealChibi, history});

            // アピールキャラ出す
            this.backChibiChara.Move(posCenter);
            // backChibiChara is shown at the centre at scale 1.5 for the cheer.
            this.backChibiChara.Scale(1.5f);
            this.backChibiChara.SetVisible(true);

            // レア応援アピール
            Singleton<SoundManager>.instance.playSE("Sound/SE/cheer_appear", false);
            // Appear sound and animation start together.
            this.backChibiChara.AppealCheerAppear();

            // 0.5 s into the appear animation, the support effect may play.
            yield return new WaitForSeconds(0.5f);

            // The support effect here plays on the acting chibi rather than on backChibiChara, and
            // only when at least one support skill is listed.
            if(history.SupportSkillList.Count > 0)
            {
                appealChibi.EffectSupport(history.UpDamage);
            }

            yield return new WaitForSeconds(1.0f);
            Singleton<SoundManager>.instance.playSE("Sound/SE/cheer_rare", false);
            // The rare cheer follows 1 s later, then the disappear animation after 1.5 s, for 0.5
            // + 1 + 1.5 + 0.5 = 3.5 s from appear to restore.
            this.backChibiChara.AppealCheerRare();

            yield return new WaitForSeconds(1.5f);
            this.backChibiChara.AppealCheerDisappear();

            // Gives the disappear animation 0.5 s before the scene is restored.
            yield return new WaitForSeconds(0.5f);

            // メニュー出す
            _menuRootObject.SetActive(true);
            // Confetti switched on at the start is cleared here.
            _kamifubukiObject.SetActive(false);
            // スポットライトOFF
            _spotlightObject.SetActive(false);
            // アピールキャラ戻す
            this.backChibiChara.Scale(1);
            // The spotlight scale is reset to 1 instantly after it has been deactivated.
            scaleSpotlight(1f, 0f, iTween.EaseType.linear);
            scaleBackground(1f, 0.3f, iTween.EaseType.easeOutSine);
            scaleAudience(1f, 0.3f, iTween.EaseType.easeOutSine);
            // スキル名スライドアウト
            startSkillSlideOut(history.IsMyGuidMemberHistory);
            // The audience sound depends on the history's EffectSize.
            setAudienceSoundEffect(history.EffectSize);

            // HP bars are neither hidden nor restored in this appeal, unlike the other three.
            yield return StartCoroutineWrapper("chibiCharaRareCheerReturnAnim", new object[]{appealChibi, history});

            // HP等をセット
            this.setAllChibiCharaStatus();

            // ダメージ受ける
            yield return StartCoroutineWrapper("chibiCharaDamageAnim", new object[]{history, true});

            // 追加エフェクト
            yield return StartCoroutineWrapper("chibiCharaEffectAnim", history);
        }

        #endregion
    }

/*
 * Runs a timing minigame where a heart grows and shrinks and the player taps to stop it. show
 * resets the buttons, text and heart, then starts animHeartGauge, which rescales the heart every
 * frame from calcScaleLinear. A tap grades the last scale with scaleToResult, stops the loop and
 * plays animEffect, which reports the result through callback with true and hides the gauge about
 * 1.5 seconds later. A cancel, or three full cycles without a tap, reports Normal with false and
 * hides at once. IsPlayFinishedHeatAnimation is false from show until hide runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LWF;

public class GvgPowerGauge : MonoBehaviour, UIReceiver {

	public enum GaugeResult
	{
		Normal,
		Good,
		Perfect,
	}

	/// <summary>
	/// Period in seconds of one grow-and-shrink cycle, shared by the scale curve and the
	/// three-cycle timeout.
	/// </summary>
	private static float cycleTime = 1.0f; // 昇華Gの周期

	public bool IsPlayFinishedHeatAnimation { get; private set; } // 昇華結果演出が終了したかどうか

	public LWFParts parts;
	public Action<GaugeResult, bool> callback;
	private float heartScale;
	private int _returnCount;

	/// <summary>
	/// 対象ユニットのチビキャラ画像IDを設定
	/// </summary>
	public void setCharactorID(int charactor_id)
	{
		MCharactor mCharactor = MCharactor.Get(charactor_id);
		// Puts the chibi image of the given master character onto the chibi_base_tex texture slot.
		parts.SetTexture("chibi_base_tex", mCharactor.GetChibiCharaLWFImagePath());
	}

	public void show() {
		IsPlayFinishedHeatAnimation = false; // 演出終了フラグを管理
		gameObject.SetActive(true);

		// ボタンを有効化
		parts.SetEnableButtonMC("touchBtnMC", true);
		parts.SetEnableButtonMC("cancelBtnMC", true);

		// テキスト
		LWF.Movie txtMC = parts.lwfSearchMovieInstance("txtMC");
		txtMC.GotoAndStop(1);

		// ハートの状態を初期化
		heartScale = 0;
		LWF.Movie heart = parts.lwfSearchMovieInstance("heart");
		heart.ScaleTo(heartScale, heartScale);

		_returnCount = 0;

		// Started by name because Unity's StopCoroutine(string) only stops coroutines started with
		// a string, which hide and the tap handler rely on.
		StartCoroutine("animHeartGauge");
	}

	public void hide() {
		IsPlayFinishedHeatAnimation = true; // 演出終了フラグを管理
		StopCoroutine("animHeartGauge");
		gameObject.SetActive(false);
	}

	// ハートゲージのアニメーション
	private IEnumerator animHeartGauge() {
		heartScale = 0;

		float t = 0.0f;

		var heart = parts.lwfSearchMovieInstance("heart");
		var chibi = parts.lwfSearchMovieInstance("chibiMC");
		chibi.GotoAndPlay("start1");

		while(true) {
			t += Time.deltaTime;
			// 現在の時間でのscale値を取得
			heartScale = calcScaleLinear(t);

			heart.ScaleTo(heartScale, heartScale);
			// The yield comes before the timeout check, so the last computed scale is drawn for a
			// frame before the gauge closes.
			yield return 0;

			// 一定時間経過で終了
			if(t > cycleTime * 3) {
				callback(GaugeResult.Normal, false);
				hide();
				break;
			}
		}
	}

	/// <summary>
	/// 停止時のエフェクトを再生
	/// </summary>
	private IEnumerator animEffect(GaugeResult result) {

		LWF.Movie effect = parts.lwfSearchMovieInstance("txtMC");
		LWF.Movie text = effect.SearchMovieInstance( "plusTxt", true );

		LWF.Movie chibi = parts.lwfSearchMovieInstance("chibiMC");
		switch(result) {
			case GaugeResult.Normal:
				// none
				break;
			case GaugeResult.Good:
				effect.GotoAndPlay("good");
				// Good keeps heartScale where the tap froze it; only Perfect below snaps the heart
				// to full size.
				text.GotoAndStop("per_5");
				chibi.GotoAndPlay("result1");
				break;
			case GaugeResult.Perfect:
				effect.GotoAndPlay("perfect");
				text.GotoAndStop("per_10");
				chibi.GotoAndPlay("result2");
				heartScale = 1;
				break;
		}

		var heart = parts.lwfSearchMovieInstance("heart");
		heart.ScaleTo(heartScale, heartScale);

		// The second argument is true on every tap path, including Normal, which plays no effect
		// but is still reported as a stopped gauge.
		if(callback != null) {
			callback(result, true);
		}

		yield return new WaitForSeconds(1);

		chibi.GotoAndPlay("start3");

		yield return new WaitForSeconds(0.5f);

		IsPlayFinishedHeatAnimation = true; // 演出終了フラグを管理
		hide();
	}

	/** イベント
	 *
	 ****************/
	void e_down_touchBT(UIEvent ev) {
		if (!ev.tapDownEventp()) return;

		if ( !gameObject || !gameObject.activeInHierarchy) return;

		Singleton<LWFManager>.instance.SetPushedButton();

		// Both buttons are disabled so a second tap or a cancel cannot run while the result effect
		// plays.
		parts.SetEnableButtonMC("touchBtnMC", false);
		parts.SetEnableButtonMC("cancelBtnMC", false);

		// Grades heartScale as last set by the coroutine, so the result matches the frame the
		// player saw.
		GaugeResult sr =  scaleToResult(heartScale);
		StopCoroutine("animHeartGauge");
		StartCoroutine(animEffect(sr));
	}

	void e_cancelBT(UIEvent ev) {
		if (!ev.touchEventp()) return;

		if ( !gameObject || !gameObject.activeInHierarchy) return;

		Singleton<LWFManager>.instance.SetCanceledButton();

		callback(GaugeResult.Normal, false);
		hide();
	}


	private GaugeResult scaleToResult(float scale) {
		GaugeResult result = GaugeResult.Normal;
		// Example: 0.85 is Perfect, 0.7 is Good, 0.59 is Normal; on the linear curve Perfect
		// covers the middle fifth of each cycle.
		if(scale >= 0.8f) {
			result = GaugeResult.Perfect;
		} else if(scale >= 0.6f) {
			result = GaugeResult.Good;
		}
		return result;
	}

	private float calcScaleLinear(float time) {
		// Triangle wave from 0 up to 1 and back each cycle; with cycleTime 1 and val 2, t 0.25
		// gives 0.5, t 0.5 gives 1, and t 0.75 gives -2 × (0.75 - 1) = 0.5.
		float t = time % cycleTime;
		float s = 0.0f;
		float val = 2.0f / cycleTime;
		if(t <= cycleTime / 2) {
			s = val * t;
		} else {
			s = -val * (t - cycleTime);
		}
		return s;
	}

	private float calcScaleQuad(float time) {
		float t = time % cycleTime;
		float s = 0.0f;
		if(t <= cycleTime / 2) {
			s = 4.0f / (cycleTime * cycleTime) * t*t;
		} else {
			s = 4.0f / (cycleTime * cycleTime) * (t - cycleTime)*(t - cycleTime);
		}
		return s;
	}

    public void UIReceiverReset() {
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }
}

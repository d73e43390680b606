/*
 * Shared root behaviour for scenes: Awake registers the scene's LWFParts and every PopupParts
 * below it, inactive ones too, before the virtual Init runs, and OnDestroy drops the scene from
 * SceneManager's cache. Subclasses override the transition hooks and read sceneData, which
 * SetSceneData fills from the response. UnloadTexture and ReloadTexture mirror each other: one
 * suspends RenderManager for this object and unloads every loaded LWFParts, the other resumes it
 * and reloads them. The many SetText, SetTexture and similar helpers hold no state and only
 * forward to the LWFManager singleton.
 */
using System;
using UnityEngine;

/// <summary>
/// 各シーンのルートに付く基底クラス。SceneManagerがSetSceneData、startTo/backToの順で呼ぶ。
/// LWFの操作はLWFManagerに登録したシーン内のLWFPartsへ渡す。
/// </summary>
public class SceneBase : MonoBehaviour
{
	/// <summary>
	/// シーンで使う背景の種類
	/// </summary>
	public SceneManager.BackgroundType backgroundType = SceneManager.BackgroundType.IMAGE;

	/// <summary>
	/// グローバルメニューのヘッダーを表示するか
	/// </summary>
	public bool isViewGlobalMenuHeaders = true;

	/// <summary>
	/// シーンを離れた時に破棄してよいか（SceneManagerが設定する）
	/// </summary>
	[HideInInspector]
	public bool is_enable_destroy = false;

	/// <summary>
	/// シーンのAPIレスポンスのdata
	/// </summary>
	[HideInInspector]
	public JSON.JsonParse sceneData;

	/// <summary>
	/// グローバルメニューの戻るボタンで呼ばれる処理（nullならbackScene）
	/// </summary>
	public Action<UIEvent> returnButtonCallback;

	/// <summary>
	/// Registration comes first so that an Init override can already reach this scene's LWFParts
	/// and popups through the managers.
	/// </summary>
	private void Awake()
	{
		attachScene();
		Init();
	}

	/// <summary>
	/// 破棄されたシーンをSceneManagerのキャッシュから外す（次に来た時に読み込み直す）
	/// </summary>
	private void OnDestroy()
	{
		// The isApplicationQuit check keeps destruction during quit from calling into
		// SceneManager.
		if (!Singleton<SceneManager>.isApplicationQuit) {
			Singleton<SceneManager>.instance.removeScene(gameObject);
		}
	}

	/// <summary>
	/// シーン内のLWFPartsとポップアップを各マネージャに登録する
	/// </summary>
	private void attachScene()
	{
		// Hands LWFManager this root object to collect parts from; ReloadTexture repeats the call
		// when the scene comes back.
		Singleton<LWFManager>.instance.makePartsArray(gameObject);
		// 非アクティブのポップアップはAwakeが走らないので、ここで登録する
		foreach (PopupParts popup in gameObject.GetComponentsInChildren<PopupParts>(true)) {
			Singleton<PopupManager>.instance.addPopup(popup);
		}
	}

	#region シーン遷移
	/// <summary>
	/// Empty hook that Awake runs once, after registration; overrides need not call base.
	/// </summary>
	public virtual void Init()
	{
	}

	public virtual void SetSceneData(HTTP.ResponseMessage response)
	{
		// Only the data part is kept. A subclass reads it in startTo or backTo, and StoryScene
		// sets it back to null once it has used it.
		sceneData = response.data;
	}

	/// <summary>
	/// Empty by default. args are whatever the scene change passed, so each subclass decides their
	/// meaning and must handle null itself.
	/// </summary>
	public virtual void startTo(object[] args)
	{
	}

	/// <summary>
	/// Runs when returning to a scene that was kept; the base does nothing, so calling it from an
	/// override changes nothing.
	/// </summary>
	public virtual void backTo(object[] args)
	{
	}

	/// <summary>
	/// シーンを離れてよいか。falseを返したシーンは後でcontinueFuncを呼ぶ
	/// </summary>
	public virtual bool onSceneChange(Action continueFunc)
	{
		// Returning true lets the change go ahead at once.
		return true;
	}

	public void SetReturenCallback()
	{
		GlobalMenuParts menu = Singleton<SceneManager>.instance.getGlobalMenuParts();
		if (menu == null) {
			return;
		}
		// A null returnButtonCallback clears the menu's handler rather than leaving one set by an
		// earlier call in place.
		if (returnButtonCallback != null) {
			menu.setReturnButtonCallback(returnButtonCallback);
		} else {
			menu.clearReturnButtonCallback();
		}
	}

	/// <summary>
	/// go以下のアクティブなUIReceiverの初期化を走らせる（activeになった時に自動で実行されないため）
	/// </summary>
	public void resetRecivers(GameObject go)
	{
		// Without the includeInactive flag only active objects are searched, and go itself counts.
		// Each component is tested against the UIReceiver interface, so one object with two
		// receivers gets two resets.
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>()) {
			UIReceiver receiver = mb as UIReceiver;
			if (receiver != null) {
				receiver.UIReceiverReset();
			}
		}
	}

	public void ScrollPartsChildClear()
	{
		// Inactive scrolls are included, and ScrollParts and ScrollParts_light are searched
		// separately, so both kinds get ClearChildren.
		foreach (ScrollParts scroll in gameObject.GetComponentsInChildren<ScrollParts>(true)) {
			scroll.ClearChildren();
		}
		foreach (ScrollParts_light scroll in gameObject.GetComponentsInChildren<ScrollParts_light>(true)) {
			scroll.ClearChildren();
		}
	}
	#endregion

	#region テクスチャ
	/// <summary>
	/// シーンに戻った時にテクスチャと描画レイヤーを取り直す。シーン内のLWFPartsもここで登録し直す
	/// </summary>
	public void ReloadTexture()
	{
		attachScene();
		// RenderManager is resumed before the LWF textures reload, the reverse of UnloadTexture,
		// which suspends first.
		Singleton<RenderManager>.instance.resume(gameObject);
		foreach (LWFParts parts in gameObject.GetComponentsInChildren<LWFParts>(true)) {
			// Inactive parts are included; parts whose lwfObject is null are skipped.
			if (parts.lwfObject != null) {
				parts.ReloadTexture();
			}
		}
	}

	/// <summary>
	/// シーンを離れる時（隠して残す）にテクスチャと描画レイヤーを返す
	/// </summary>
	public virtual void UnloadTexture()
	{
		// Virtual, unlike ReloadTexture. An override that skips base leaves RenderManager not
		// suspended and the LWF textures not unloaded.
		Singleton<RenderManager>.instance.suspend(gameObject);
		foreach (LWFParts parts in gameObject.GetComponentsInChildren<LWFParts>(true)) {
			if (parts.lwfObject != null) {
				parts.UnloadTexture();
			}
		}
	}
	#endregion

	#region LWFParts
	public LWFParts GetLWFParts(string lwfname)
	{
		// These helpers keep no state: each call goes to the LWFManager singleton, so results
		// depend on which parts are registered there, not on this object.
		return Singleton<LWFManager>.instance.GetLWFParts(lwfname);
	}

	/// <summary>
	/// A null lwfname is passed on as null; LWFManager decides how that is resolved.
	/// </summary>
	public LWF.Movie MC(string name, string lwfname = null)
	{
		return Singleton<LWFManager>.instance.MC(name, lwfname);
	}

	public void SetText(string name, string text)
	{
		Singleton<LWFManager>.instance.setText(name, text);
	}

	public void SetText(string name, object obj)
	{
		// obj is turned into text with ToString, so a null obj throws NullReferenceException here
		// before LWFManager is reached.
		Singleton<LWFManager>.instance.setText(name, obj.ToString());
	}

	public void SetText(string name, string format, params object[] args)
	{
		// The format and args go to LWFManager unformatted.
		Singleton<LWFManager>.instance.setText(name, format, args);
	}

	public void SetText(LWF.Movie movie, string name, string text)
	{
		Singleton<LWFManager>.instance.setText(movie, name, text);
	}

	public void SetText(LWF.Movie movie, string name, object obj)
	{
		Singleton<LWFManager>.instance.setText(movie, name, obj.ToString());
	}

	public void SetText(string lwfname, LWF.Movie movie, string name, string text)
	{
		Singleton<LWFManager>.instance.setText(lwfname, movie, name, text);
	}

	public void SetTextFit(string name, string text)
	{
		Singleton<LWFManager>.instance.setTextFit(name, text);
	}

	public void SetTextFit(string name, object obj)
	{
		Singleton<LWFManager>.instance.setTextFit(name, obj.ToString());
	}

	public void SetTextFit(LWF.Movie movie, string name, string text)
	{
		Singleton<LWFManager>.instance.setTextFit(movie, name, text);
	}

	public void SetTextFit(LWF.Movie movie, string name, object obj)
	{
		Singleton<LWFManager>.instance.setTextFit(movie, name, obj.ToString());
	}

	public void SetTextFitLineCount(string name, int line_count, string text)
	{
		Singleton<LWFManager>.instance.setTextFitLineCount(name, line_count, text);
	}

	public void SetTextFitLineCount(string name, int line_count, string format, params object[] args)
	{
		Singleton<LWFManager>.instance.setTextFitLineCount(name, line_count, format, args);
	}

	public void SetTexture(string name, string texture, string lwfname = null, LWF.Movie movie = null)
	{
		Singleton<LWFManager>.instance.setTexture(name, texture, lwfname, movie);
	}

	public void SetTexture(string name, Texture texture, string lwfname = null, LWF.Movie movie = null)
	{
		Singleton<LWFManager>.instance.setTexture(name, texture, lwfname, movie);
	}

	public void SetBar(string name, long val, long max, string lwfname = null)
	{
		Singleton<LWFManager>.instance.setBar(name, val, max, lwfname);
	}

	/// <summary>
	/// Both the int and long overloads forward unchanged; val is not checked against max here.
	/// </summary>
	public void SetBar(string name, int val, int max, string lwfname = null)
	{
		Singleton<LWFManager>.instance.setBar(name, val, max, lwfname);
	}

	/// <summary>
	/// 有効なら1フレーム目、無効なら"deactivate"ラベルで止める
	/// </summary>
	public void SetEnableButtonMC(string name, bool enable)
	{
		// Example: SetEnableButtonMC("okBT", true) resolves to the int overload with frame 1, and
		// false resolves to the string overload with the "deactivate" label.
		if (enable) {
			SetEnableButtonMC(name, true, 1);
		} else {
			SetEnableButtonMC(name, false, "deactivate");
		}
	}

	public void SetEnableButtonMC(string name, bool enable, string label)
	{
		Singleton<LWFManager>.instance.SetEnableButtonMC(name, enable, label);
	}

	public void SetEnableButtonMC(string name, bool enable, int frame)
	{
		Singleton<LWFManager>.instance.SetEnableButtonMC(name, enable, frame);
	}
	#endregion
}

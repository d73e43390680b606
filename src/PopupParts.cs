/*
 * Registers a popup root with PopupManager on awake, draws it on the upper render layer, and
 * routes taps and long presses on its LWF buttons to handlers keyed by button name. Without a
 * handler, closeBT hides the popup, while okBT and cancelBT hide it only when no other UIReceiver
 * below the root has a matching e_ method. Hiding goes through PopupManager; the position, texture
 * and text helpers act on the popup's LWF.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// ポップアップのルートに付く。GameObject名でPopupManagerに登録され、show/hideで出し入れされる。
/// LWFのボタンが押されると、setHandlerで登録したハンドラをボタン名で呼ぶ。
/// </summary>
public class PopupParts : UIParts, UIReceiver
{
	public delegate void PopupHandler(string name, PopupParts popup);

	/// <summary>
	/// ポップアップのLWF（未設定なら子から探す）
	/// </summary>
	public LWFParts lwfParts;

	/// <summary>
	/// One handler per button name: setHandler with the same name replaces the earlier one, and a
	/// stored null counts as no handler.
	/// </summary>
	private Dictionary<string, PopupHandler> handlerDict = new Dictionary<string, PopupHandler>();
	private GameObject delegateUIReceiver;
	private Vector3 defaultPosition;
	/// <summary>
	/// The flag tells an unset position apart from a set zero vector.
	/// </summary>
	private bool isDefaultPositionSet = false;

	#region UIPartsベース
	/// <summary>
	/// ポップアップ自身はタッチを受けない（LWFPartsが受ける）
	/// </summary>
	public override float getWidth()
	{
		return 0.0f;
	}

	public override float getHeight()
	{
		return 0.0f;
	}

	public override void awakeInit()
	{
		base.awakeInit();
		if (this.lwfParts == null) {
			// Inactive children are searched too, and the first LWFParts found is used.
			LWFParts[] list = gameObject.GetComponentsInChildren<LWFParts>(true);
			if (list.Length > 0) {
				this.lwfParts = list[0];
			}
		}
		if (this.lwfParts != null) {
			// A long press goes to the same onButton as a tap, so it fires the same handler.
			this.lwfParts.singleTapCallback += onButton;
			this.lwfParts.longPressCallback += onButton;
		}
		initRender();
		Singleton<PopupManager>.instance.addPopup(this);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// 同じ名前で後から登録されたポップアップは消さない
		if (!Singleton<PopupManager>.isApplicationQuit && Singleton<PopupManager>.instance.get(gameObject.name) == this) {
			Singleton<PopupManager>.instance.removePopup(this);
		}
	}
	#endregion

	#region UIReceiver
	public void UIReceiverReset()
	{
	}

	/// <summary>
	/// ボタンイベントを一緒に受け取るオブジェクト
	/// </summary>
	public GameObject getDelegateUIReceiver()
	{
		return this.delegateUIReceiver;
	}
	#endregion

	public void setDelegateUIReceiver(GameObject receiver = null)
	{
		this.delegateUIReceiver = receiver;
	}

	#region ハンドラ
	/// <summary>
	/// ボタン名(e_を除く)に押された時のハンドラを登録する
	/// </summary>
	public void setHandler(string buttonName, PopupHandler handler)
	{
		this.handlerDict[buttonName] = handler;
	}

	public void clearHandler()
	{
		this.handlerDict.Clear();
	}

	/// <summary>
	/// 無効なボタンは押せない（LWFPartsと同じ判定）
	/// </summary>
	private void onButton(Vector2 pos, LWF.Button button)
	{
		if (button == null || !this.lwfParts.isButtonEnable(button)) {
			return;
		}
		PopupHandler handler;
		// A registered handler takes the place of the built-in closing, so the popup stays open
		// unless the handler hides it. Because && binds tighter than ||, closeBT with no handler
		// closes even when a child script has e_closeBT.
		if (this.handlerDict.TryGetValue(button.name, out handler) && handler != null) {
			handler(button.name, this);
		} else if (button.name == "closeBT" || (button.name == "okBT" || button.name == "cancelBT") && !takenInside("e_" + button.name)) {
			// 閉じる・OK・キャンセルはハンドラが無ければ閉じる（ポップアップ自身のスクリプトが受けるOK・キャンセルはそのスクリプトが閉じる）
			hide();
		}
	}

	/// <summary>
	/// ポップアップ自身のスクリプト（お知らせ、回復、メンテナンス）がボタンのメッセージを受けるか
	/// </summary>
	private bool takenInside(string message)
	{
		// Inactive children count, this popup itself is skipped, and a method of any visibility
		// qualifies, such as Popup_notification's private e_okBT.
		foreach (UIReceiver receiver in gameObject.GetComponentsInChildren<UIReceiver>(true)) {
			if (receiver != (UIReceiver)this && receiver.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) {
				return true;
			}
		}
		return false;
	}
	#endregion

	public void hide()
	{
		Singleton<PopupManager>.instance.hide(this);
	}

	#region 位置
	/// <summary>
	/// 表示時の位置（移動用オブジェクトのローカル座標）。初回は今の位置
	/// </summary>
	public Vector3 getDefaultPosition()
	{
		if (!this.isDefaultPositionSet) {
			// The first read fixes the translate object's current local position; later moves
			// leave it unchanged until setDefaultPosition.
			setDefaultPosition(getTranslateObject().transform.localPosition);
		}
		return this.defaultPosition;
	}

	public void setDefaultPosition(Vector3 position)
	{
		this.defaultPosition = position;
		this.isDefaultPositionSet = true;
	}
	#endregion

	#region 描画
	/// <summary>
	/// シーンの上のレイヤーに描く
	/// </summary>
	public void initRender()
	{
		// The layer comes from the UpperRenderData the manager passes back and is applied to this
		// object.
		Singleton<RenderManager>.instance.createUpperRenderData(gameObject, (RenderData rd) =>
		{
			UpperRenderData urd = rd as UpperRenderData;
			setLayer(gameObject, urd.layer);
			return true;
		}, null);
	}

	/// <summary>
	/// ローディングより手前の"Top"レイヤーに描く
	/// </summary>
	public void initTopRender()
	{
		setLayer(gameObject, LayerMask.NameToLayer("Top"));
	}

	public void ReloadTexture()
	{
		foreach (LWFParts parts in gameObject.GetComponentsInChildren<LWFParts>(true)) {
			// Parts whose lwfObject is not loaded are skipped.
			if (parts.lwfObject != null) {
				parts.ReloadTexture();
			}
		}
	}

	public void UnloadTexture()
	{
		foreach (LWFParts parts in gameObject.GetComponentsInChildren<LWFParts>(true)) {
			if (parts.lwfObject != null) {
				parts.UnloadTexture();
			}
		}
	}
	#endregion

	#region LWF
	public void SetText(string name, object obj)
	{
		// These forward to lwfParts, so they need it set in the inspector or found by awakeInit.
		this.lwfParts.SetText(name, obj);
	}

	public void SetTextFit(string name, object obj)
	{
		this.lwfParts.SetTextFit(name, obj);
	}

	public void SetTexture(string name, string texture)
	{
		this.lwfParts.SetTexture(name, texture);
	}
	#endregion
}

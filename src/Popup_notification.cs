/*
 * Sets the notification popup's message, image, title and button set, and turns its OK, cancel and
 * close buttons into one-shot actions. Each e_ method reports the push to LWFManager and goes
 * through pushButton, which lets only the first press through until OnEnable, setNotify or clear
 * resets isPushed. A handler receives the enclosing PopupParts; without one,
 * PopupManager.hidePopup closes the popup. The error flag is only stored here for callers to read.
 */
using UnityEngine;

/// <summary>
/// PopupManagerの汎用通知ポップアップ（メッセージ、タイトル、画像、ボタン）。
/// LWFPartsと同じオブジェクトに付き、親のPopupPartsで出し入れされる。
/// </summary>
public class Popup_notification : MonoBehaviour, UIReceiver
{
	public enum POPUPNOTIFICATION_BUTTON
	{
		BTN_OK,		// OKのみ
		BTN_CLOSE,	// 閉じるのみ
		BTN_SELECT,	// OKとキャンセル
	}

	public LWFParts lwfParts;

	private PopupParts.PopupHandler okHandler;
	private PopupParts.PopupHandler cancelHandler;
	private bool isError = false;
	// 閉じるまでの二度押しを防ぐ
	private bool isPushed = false;

	private void Awake()
	{
		if (this.lwfParts == null) {
			this.lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	private void OnEnable()
	{
		// This reset runs on each activation, so a popup shown again accepts a press.
		this.isPushed = false;
	}

	#region 設定
	public void setNotify(string message, string image_path)
	{
		// 新しいメッセージはボタンを受け付け直す（前のOKの後に出るエラー表示も閉じられるように）
		this.isPushed = false;
		this.lwfParts.SetText("text_notify", message);
		// 画像が無ければ透明にする
		this.lwfParts.SetTexture("0_notifyImg", string.IsNullOrEmpty(image_path) ? "Images/1x1transparent" : image_path);
	}

	public void setTitle(string title)
	{
		this.lwfParts.SetText("text_title", title);
	}

	/// <summary>
	/// ボタンの種類。"buttonMC"をモード名のラベルで止める
	/// </summary>
	public void setButtonMode(POPUPNOTIFICATION_BUTTON mode)
	{
		LWF.Movie movie = this.lwfParts.lwfSearchMovieInstance("buttonMC");
		// Without buttonMC, the buttons stay as they were.
		if (movie == null) {
			return;
		}
		switch (mode) {
		case POPUPNOTIFICATION_BUTTON.BTN_CLOSE:
			movie.GotoAndStop("close");
			break;
		case POPUPNOTIFICATION_BUTTON.BTN_SELECT:
			movie.GotoAndStop("select");
			break;
		// BTN_OK, and any value not listed above, stops at "ok".
		default:
			movie.GotoAndStop("ok");
			break;
		}
	}

	public void setOKHandler(PopupParts.PopupHandler handler)
	{
		this.okHandler = handler;
	}

	public void setCancelHandler(PopupParts.PopupHandler handler)
	{
		this.cancelHandler = handler;
	}

	/// <summary>
	/// 前の表示で押された状態を消す
	/// </summary>
	public void clear()
	{
		this.isPushed = false;
	}

	/// <summary>
	/// エラー表示中か（エラー中はお知らせを開かない）
	/// </summary>
	public void setError(bool flag)
	{
		this.isError = flag;
	}

	public bool GetErrorFlag()
	{
		return this.isError;
	}
	#endregion

	#region UIReceiver
	public void UIReceiverReset()
	{
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
	#endregion

	#region ボタン
	private void e_okBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		pushButton("okBT", this.okHandler);
	}

	private void e_cancelBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetCanceledButton();
		pushButton("cancelBT", this.cancelHandler);
	}

	private void e_closeBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetCanceledButton();
		// Close never has a handler, so it always hides through PopupManager.
		pushButton("closeBT", null);
	}

	/// <summary>
	/// ハンドラがあれば呼ぶ（閉じるのはハンドラの仕事）。無ければ閉じる
	/// </summary>
	private void pushButton(string buttonName, PopupParts.PopupHandler handler)
	{
		if (this.isPushed) {
			return;
		}
		this.isPushed = true;
		if (handler != null) {
			// The handler gets the root PopupParts above this LWF, which is the object it can
			// hide.
			PopupParts popup = this.lwfParts.getRootUIParts(typeof(PopupParts)) as PopupParts;
			handler(buttonName, popup);
		} else {
			Singleton<PopupManager>.instance.hidePopup();
		}
	}
	#endregion
}

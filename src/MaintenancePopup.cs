/// <summary>
/// MaintenancePopup.
/// </summary>
using UnityEngine;

public class MaintenancePopup : MonoBehaviour, UIReceiver {

	/// <summary>
	/// メンテナンス表示.
	/// </summary>
	public Maintenance maintenance;

	/// <summary>
	/// テキストを設定
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetText (string text) {

		this.maintenance.SetItem (text);
	}

	/// <summary>
	/// Gets the delegate ui receiver.
	/// </summary>
	/// <returns>The delegate ui receiver.</returns>
	public GameObject getDelegateUIReceiver () {
		return null;
	}
	
	/// <summary>
	/// Uis the receiver reset.
	/// </summary>
	public void UIReceiverReset () {
		return;
	}
	
	/// <summary>
	/// e_okbtns this instance.
	/// </summary>
	private void e_okBT (UIEvent ev) {
		// The OK button on the maintenance popup quits the app rather than closing the popup.
		Application.Quit ();
	}
}

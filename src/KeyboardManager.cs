/*
 * Wraps the touch screen keyboard so that only one input session is open at a time and its text is
 * reported every frame. OpenKeyboard starts a session only when none is active and disables hard
 * keys through SceneManager. Update then passes the current text, trimmed to the limit, to the
 * callback with INPUT_NOW, INPUT_OK or INPUT_CANCEL. On completion it re-enables the keys and
 * clears the session.
 */
using UnityEngine;
using System.Runtime.InteropServices;	//DllImportに必要
using System.Collections;	//Enumeratorに必要

public class KeyboardManager : Singleton<KeyboardManager>
{
    private TouchScreenKeyboard keyboard;
    private System.Action<int, string> mTextSetCallback;
	
	private int limit;
	
	public static int INPUT_OK = 0;
	public static int INPUT_CANCEL = 1;
	public static int INPUT_NOW = 2;


	public override void init()
	{
		base.init();
		
		keyboard = null;
		this.mTextSetCallback = null;
	}

    public void OpenKeyboard(System.Action<int, string> testSetCallback, string text = "", TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = false, bool multilie = false, bool secure = false, bool alert = false, string textPlaceholder = "")
    {
		// A call while a session is open is ignored, along with its callback.
		if( this.mTextSetCallback == null && keyboard == null ) {
			keyboard = TouchScreenKeyboard.Open( text, type, autocorrection, multilie, secure, alert, textPlaceholder );
			mTextSetCallback = testSetCallback;
			
			// Each open resets the limit to 0, meaning no limit, so SetLimit must be called after
			// OpenKeyboard.
			limit = 0;
			
			// Close Key Event Stop
			Singleton<SceneManager>.instance.DisableHardKey();
		}
    }
	
	public void SetLimit(int textLimitCount)
	{
		limit = textLimitCount;
	}
	
	
	public bool IsOpenKeyboard()
	{
		bool isOpen = false;
		if( keyboard != null ) {
			isOpen = keyboard.active;
		}
		return isOpen;
	}
	
	public void CloseKeyboard()
	{
		if( keyboard != null ) {
			keyboard.active = false;
		}
	}
	
    void Update()
    {
		if(keyboard != null) {
			int result = INPUT_NOW;
			if( keyboard.done ) {
				// Close Key Event Restert
				Singleton<SceneManager>.instance.EnableHardKey();
				
				if( keyboard.wasCanceled ) {
					result = INPUT_CANCEL;
				} else {
					result = INPUT_OK;
				}
			}
        	if(keyboard.text != null) {
				if( limit > 0 ) {
					// With limit 5 and text abcdefg, the keyboard text is cut to abcde before the
					// callback sees it.
					if( limit < keyboard.text.Length ) {
						keyboard.text = keyboard.text.Substring(0, limit);
					}
				}
				mTextSetCallback(result, keyboard.text);
			}
			
			// The final OK or CANCEL callback is delivered before the session is cleared, so it
			// fires once per session.
			if( keyboard.done ) {
				keyboard = null;
				mTextSetCallback = null;
			}
		}
    }
}

/*
 * Shows one voice entry. An opened voice gets its title, its line of text and a playable button,
 * while a closed one shows ??? and a deactivated button. The new-notice appears only for an opened
 * voice of either intimacy-max type that has not been listened to.
 */
using UnityEngine;
using JSON;

public class BlogVoiceItem : MonoBehaviour {
	
	public LWFParts lwfParts;

	public VoiceData voiceData{ get; private set; }

#region Unity callback
	
	void Awake(){
		// LWFParts参照取得
		if (this.lwfParts == null) {
			this.lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}
#endregion


#region 公開メソッド
	/// <summary>
	/// ボイスリストアイテムの作成
	/// </summary>
	public void setItemBlogVoice(VoiceData item) {

		this.voiceData = item;

		if(item.is_opened){
			this.lwfParts.SetText("text_voiceName", item.title);
			this.lwfParts.SetText("text_serif", item.serif);
			this.lwfParts.lwfSearchMovieInstance("playVoiceBtnMC").GotoAndPlay(0);

			//デフォは聞いた事にしておいて
			if(item.voice_type != CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX_ACCOMPLISHMENT
				&& item.voice_type != CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX){
				setVoiceListened(true);
			}else{
				setVoiceListened(item.is_listened);
			}

		}else{
			this.lwfParts.SetText("text_voiceName", "???");
			this.lwfParts.SetText("text_serif", "???");
			this.lwfParts.lwfSearchMovieInstance("playVoiceBtnMC").GotoAndPlay("deactivate");
			setVoiceListened(true);
		}
	}

	public void setVoiceListened(bool flag){
		// The notice is the inverse of the flag: listened hides it, and not listened shows it.
		this.lwfParts.lwfSearchMovieInstance("main_noticeNewMC").SetVisible(!flag);
	}
#endregion
}

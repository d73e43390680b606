/*
 * Runs the options screen: voice, BGM and SE volume meters, a scrolling list of push-notification
 * switches, nickname editing and a transfer code built from the device id. Init builds the
 * notification rows and indexes them by send_type in notificationDict. startTo later sets their
 * checkboxes from sceneData, so Init must run first. Volume buttons change SoundManager's values
 * in 0.1 steps, save the config and redraw a meter label. The notification save button posts the
 * checkbox states and then copies some of them into local notification flags, while a rename stays
 * local in NickName until the OK button posts it.
 */
using UnityEngine;
using LWF;

using System;
using System.Collections.Generic;


public class OptionScene : SceneBase,UIReceiver
{
	private string NickName;
	private GetText textDict;
	public OptionTab optionTab;

	public ScrollParts notificationScroll;

	private AudioClip voiceClip;
	/// <summary>
	/// Keyed by send_type from master data. It is filled in InitNotificationTab and read both when
	/// applying the server settings and when posting them.
	/// </summary>
	private Dictionary<int, OptionNotificationItem> notificationDict;

	/// <summary> テスト用移行コード </summary>
	public string testReferralCode = string.Empty;

	public void UIReceiverReset() { }

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	private ConfigClass config { get { return GlobalObject.Config; } }

	/// <summary>
	/// Cuts Environ.VID into groups of four characters, with the last group holding what is left.
	/// It joins the groups with dashes and upper-cases the result, so a ten-character id abcdefghij
	/// becomes ABCD-EFGH-IJ.
	/// </summary>
	private string GetMigrateCode()
	{
		var list = new List<string>();
		var len = Environ.VID.Length;
		for (var i = 0; i < len; i += 4) {
			var rest = len - i;
			// Caps the last group so Substring never reads past the end of the string.
			if(rest > 4) { rest = 4; }
			list.Add(Environ.VID.Substring(i, rest));
		}
		return string.Join("-", list.ToArray()).ToUpper();
	}

	/// <summary>
	/// 設定一覧の取得用パケット
	/// </summary>
	public static HTTP.RequestMessage GetSendAPI(object[] args)
	{
		var request = HTTP.RequestManager.API.get("/api/device/setting/index/");
		return request;
	}

	// init method
	public override void Init()
	{
		base.Init();

		textDict = new GetText("ui_option");

		InitNotificationTab();

		GlobalObject.Disk.LoadAudioClip("Sound/Voice/143/teacher", (clip) =>
		{
			voiceClip = clip;
		}, ".mp3");
	}

	// start method
	public override void startTo(object[] args)
	{
		resetRecivers(gameObject);
		var sceneman = Singleton<SceneManager>.instance;
		sceneman.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		sceneman.enableBackground();
		// When given, the first argument is passed as a tab name, in the same way OptionTab's
		// handlers pass names such as volumeBtn.
		if (args != null && args.Length > 0)
		{
			var tabName = args[0].ToString();
			optionTab.SetTab(tabName);
		}

		SetVolumeSettings();
		SetNotificationSettings();

		// Holds the stored nickname in NickName. The rename keyboard starts from it, and e_okBT
		// compares it with the stored value to decide whether to post.
		NickName = new MUser().Data["nickname"].ToString();
		SetText("text_rename", NickName);
		SetText("text_nameComment", textDict["LABEL_RENAME"].ToString());
		SetText("text_shiftComment", textDict["LABEL_SHIFT"].ToString());
		SetText("text_shift", GetMigrateCode());
	}

	public override void backTo(object[] args)
	{
		var sceneman = Singleton<SceneManager>.instance;
		sceneman.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		sceneman.enableBackground();
	}
	

	private string volumeToSWFMotionLabel(float volume)
	{
		// Scales the 0..1 volume to a label number. For example, 0.6 gives 6 and the label vol6,
		// and a drifted 0.70000005 gives 7.0000005, which rounds to vol7, so small float drift
		// still hits the intended label.
		int motionNo = (int)System.Math.Round(volume * 10);
		return "vol" + motionNo;
	}

	private void setVolumeMC(string mc, float volume)
	{
		MC(mc).GotoAndStop(volumeToSWFMotionLabel(volume));
	}

	public void SetVolumeSettings()
	{
		SoundManager.SoundVolume volume = Singleton<SoundManager>.instance.getVolume();
		setVolumeMC("voiceVolMC", volume.voiceVolume);
		setVolumeMC("bgmVolMC", volume.bgmVolume);
		setVolumeMC("seVolMC", volume.seVolume);
	}

	#region event
	public void e_voiceVolDownBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();

		SoundManager.SoundVolume volume = Singleton<SoundManager>.instance.getVolume();

		float v = volume.voiceVolume;
		// Steps are 0.1 in float, so after many steps v can sit slightly above 0 or below 1 and
		// the check allows one more step, which is clamped to the range; the display label is still rounded.
		if (v > 0)
		{
			volume.voiceVolume = v = Mathf.Max(0f, v - 0.1f);
			config.Save();
			// Only the voice handlers play the teacher clip after a change; the BGM and SE
			// handlers do not.
			Singleton<SoundManager>.instance.playVoice(voiceClip, 1);
		}

		// Redraws even when the value was already 0 and nothing changed, so the meter is refreshed
		// on every accepted press.
		setVolumeMC("voiceVolMC", v);
	}

	public void e_voiceVolUpBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		
		SoundManager.SoundVolume volume = Singleton<SoundManager>.instance.getVolume();

		float v = volume.voiceVolume;
		if (v < 1f)
		{
			// Mirrors the down step: Mathf.Min turns a drifted 0.95 plus 0.1 into exactly 1
			// instead of 1.05.
			volume.voiceVolume = v = Mathf.Min(1f, v + 0.1f);
			config.Save();
			Singleton<SoundManager>.instance.playVoice(voiceClip, 1);
		}
		setVolumeMC("voiceVolMC", v);
	}

	public void e_bgmVolDownBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		
		SoundManager.SoundVolume volume = Singleton<SoundManager>.instance.getVolume();

		float v = volume.bgmVolume;
		if (v > 0)
		{
			volume.bgmVolume = v = Mathf.Max(0f, v - 0.1f);
			config.Save();
		}
		setVolumeMC("bgmVolMC", v);
	}

	public void e_bgmVolUpBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		
		SoundManager.SoundVolume volume = Singleton<SoundManager>.instance.getVolume();

		float v = volume.bgmVolume;
		if (v < 1f)
		{
			volume.bgmVolume = v = Mathf.Min(1f, v + 0.1f);
			config.Save();
		}
		setVolumeMC("bgmVolMC", v);
	}

	public void e_seVolDownBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		
		SoundManager.SoundVolume volume = Singleton<SoundManager>.instance.getVolume();

		float v = volume.seVolume;
		if (v > 0)
		{
			volume.seVolume = v = Mathf.Max(0f, v - 0.1f);
			config.Save();
		}
		setVolumeMC("seVolMC", v);
	}

	public void e_seVolUpBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
	
		SoundManager.SoundVolume volume = Singleton<SoundManager>.instance.getVolume();
		
		float v = volume.seVolume;
		if (v < 1f)
		{
			volume.seVolume = v = Mathf.Min(1f, v + 0.1f);
			config.Save();
		}
		setVolumeMC("seVolMC", v);
	}

	public void e_defaultBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();

		SoundManager.SoundVolume volume = Singleton<SoundManager>.instance.getVolume();
		// Resets to 0.5 BGM, 0.6 voice and 0.5 SE, which SetVolumeSettings then redraws as the
		// labels vol5, vol6 and vol5.
		volume.bgmVolume = 0.5f;
		volume.voiceVolume = 0.6f;
		volume.seVolume = 0.5f;
		config.Save();
		SetVolumeSettings();
	}

	//設定の初期化
	private void InitNotificationTab()
	{
		notificationDict = new Dictionary<int, OptionNotificationItem>();

		var settings = MasterData.GetAll("device.pushnotificationsetting");

		var list = new List<KeyValuePair<string, JSON.JsonParse>>(settings.Items);
		// Orders rows by master-data key with string.Compare, a text comparison, so the keys 1, 10
		// and 2 come out as 1, 10, 2.
		list.Sort((x, y) => string.Compare(x.Key, y.Key));

		ScrollParts.setScroll<KeyValuePair<string, JSON.JsonParse>>(notificationScroll.gameObject, list, (list1, parts) =>
		{
			var item = parts.GetComponent<OptionNotificationItem>();
			// A row built without an OptionNotificationItem is skipped and never enters
			// notificationDict, so it is neither set from the server nor posted.
			if (item == null) { return; }

			item.setItem(list1);
			// A later row with the same send_type replaces the earlier one in the dictionary.
			// setItem checks the box, so rows start enabled until SetNotificationSettings runs.
			notificationDict[list1.Value["send_type"].ToInt()] = item;
		});
	}

	private void SetNotificationSettings()
	{
		foreach (var item in sceneData["setting_list"].ToList())
		{
			// Each send_type in setting_list needs a row built by InitNotificationTab, because the
			// Dictionary indexer throws KeyNotFoundException for any other key.
			OptionNotificationItem itemParts = notificationDict[item["send_type"].ToInt()];
			itemParts.setCheckBox(item["is_enable"].ToBoolean());
		}
	}

	private void e_checkBoxBT(UIEvent ev)
	{
		// Accepts touch events, whereas the volume and rename buttons filter for taps and long
		// presses.
		if (!ev.touchEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		// Toggles only the row that raised the event. Nothing is sent until the save button is
		// pressed.
		var item = ev.parts.GetComponent<OptionNotificationItem>();
		item.switchCheckBox();
	}

	//変更を保存ボタンのイベント登録
	private void e_pushSettingOkBT(UIEvent ev)
	{
		//イベントを取得
		if (!ev.touchEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();

		//ローカル用の辞書を用意
		var dict = new Dictionary<int, bool>();
		// Copies the states into a local dictionary before sending, so the response handler
		// applies exactly what was posted even if boxes change meanwhile.
		foreach (var item in notificationDict)
		{
			dict[item.Key] = item.Value.isChecked;
		}

		//送信
		var request = HTTP.RequestManager.API.post("/api/device/setting/set/push_notification/");
		request.SetData("setting_dict", dict);
		request.Send((response) =>
		{
			//ローカル通知フラグをオプションから変更したので、ここでフラグをストアに保存する必要がある
			foreach (var item in dict)
			{
				// Only send types 2, 3 and 4 have local notification flags. Any other key is
				// posted to the server and otherwise ignored here.
				switch (item.Key)
				{
					case 2:
						MobileLocalNotification.Instance.enable_push_apmax = item.Value;
						break;
					case 3:
						MobileLocalNotification.Instance.enable_push_bpmax = item.Value;
						break;
					case 4:
						MobileLocalNotification.Instance.enable_push_fesstart = item.Value;
						break;
				}

			}
		});
	}

	public void e_renameAreaBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();
		//open keyboard
		Singleton<KeyboardManager>.instance.OpenKeyboard((arg1, arg2) =>
		{
			// A null or empty result keeps the previous name, so neither the text nor NickName
			// changes.
			if (!string.IsNullOrEmpty(arg2))
			{
				SetText("text_rename", arg2);
				NickName = arg2;
			}
		}, NickName);
		Singleton<KeyboardManager>.instance.SetLimit(20);
	}

	public void e_okBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();

		var change = new MUser().Data["nickname"].ToString();
		// An unchanged name sends no request and shows no popup.
		if (NickName.Equals(change)) { return; }

		var request = HTTP.RequestManager.API.post("/api/user/update");
		request.SetData("nickname", NickName);
		request.Send((response) =>
		{
			// The local user record is updated only inside the response callback, after the post
			// returns.
			new MUser().Data.Set("nickname", NickName);
			Singleton<PopupManager>.instance.showPopup(textDict["MESSAGE_CHANGED_NAME"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK);
		});
	}

	public void e_mailMeBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) { return; }
		Singleton<LWFManager>.instance.SetPushedButton();

		// Copies the same dashed code that startTo shows in text_shift.
		Pasteboard.setPasteboard(GetMigrateCode());
		Singleton<PopupManager>.instance.showPopup(textDict["MESSAGE_COPY"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK);
	}
	#endregion
}

/*
 * Shows the user's level, AP, BP, card and friend counts, balances and experience, and rewrites
 * them whenever the user data reports a change. Each change also restarts per-second recovery
 * countdowns for AP and BP. These countdowns write their labels and pass the remaining seconds to
 * the local notification timers. A level button switches between the normal and experience windows
 * and switches back after five seconds.
 */
using System.Collections;
using UnityEngine;

public class UserHomeStatusBar : MonoBehaviour, UIReceiver
{
	public enum WindowMode : int
	{
		Normal = 1,
		Experience = 2,
	}

	public LWFParts			statusBar;
	
	private LWF.Movie		statusMC;
	
	private GetText			textDict;
	
	/// <summary>
	/// Captured when the component is created; Update polls its IsModified every frame.
	/// </summary>
	private MUser			User = MUser.Get();

	private WindowMode currentWindowMode = WindowMode.Normal;
	
	/// <summary>
	/// statusMC and textDict are set here, and toggleWindow and the countdowns rely on them.
	/// </summary>
	private void Start()
	{
		statusMC = statusBar.lwfSearchMovieInstance("statusMC");
		textDict = new GetText("ui_userHome");
	}
	
	private void Update()
	{
		if( User.IsModified() )
		{
			setLevel( User.Data["level"].ToInt() );
			setAp( User.Data["activity_point"].ToInt(), User.Data["max_activity_point"].ToInt() );
			setBp( User.Data["battle_point"].ToInt(), User.Data["max_battle_point"].ToInt() );
			setCardNum( User.Data["card_count"].ToInt(), User.Data["max_card"].ToInt() );
			setFriendNum( User.Data["friend_count"].ToInt(), User.Data["friend_max"].ToInt() );
			setPrica( User.Data["wallet"]["balance"].ToInt() );
			setMoney( User.Data["money"].ToInt() );
			setNextExp( User.Data["next_experience"].ToInt(), User.Data["exp_progress"].ToInt() );

			// APとBPの、残りゲージ量に応じて回復時間を計算する				
			StopCoroutine("RecoveryTimeCountDown");
			// Stopping by name ends every running RecoveryTimeCountDown, so AP and BP both restart
			// with fresh values. Seconds to full = missing points × seconds per point. Example:
			// max 100, current 90 and 180 s per point gives 1800 s.
			StartCoroutine("RecoveryTimeCountDown", new object[]{ "text_apTime", (User.Data["max_activity_point"].ToDouble() - User.Data["activity_point"].ToDouble()) * User.Data["activity_point_per_seconds"].ToDouble()});
			StartCoroutine("RecoveryTimeCountDown", new object[]{ "text_bpTime", (User.Data["max_battle_point"].ToDouble() - User.Data["battle_point"].ToDouble()) * User.Data["battle_point_per_seconds"].ToDouble()});
		}
	}
	
	/// <summary>
	/// 回復時間のカウントダウン（120709）
	/// </summary>
	/// <param name="args">カウントダウン計算するラベル名、最大値に回復するまでの秒数</param>
	private System.Collections.IEnumerator RecoveryTimeCountDown(object[] args)
	{
		string label = (string)args[0];
		// Rounds up so a partial second still counts. Zero or less stops at once and clears the
		// label.
		int restTimeSeconds = (int)System.Math.Ceiling( (double)args[1] );
		while(true)
		{
			if(restTimeSeconds <= 0)
			{
				// もう既に最大値
				break;
			}

			// Hours wrap at 24. Example: 3725 s gives 1 h and minutes "02" in the hour format.
			// Example: 125 s gives no hours, so the minute format shows 2 and "05".
			int hour_ = restTimeSeconds / 3600 % 24;
			int minutes_ = restTimeSeconds / 60 % 60;
			int seconds_ = restTimeSeconds % 60;
			if(hour_ > 0)
			{
				statusBar.SetTextFit(label, textDict["LABEL_RECOVERY_HOUR"].Trans(new System.Collections.Hashtable(){{"hour", hour_}, {"min", string.Format("{0:D2}", minutes_)}}));
			}
			else
			{
				statusBar.SetTextFit(label, textDict["LABEL_RECOVERY_MIN"].Trans(new System.Collections.Hashtable(){{"min", minutes_}, {"sec",string.Format("{0:D2}", seconds_)}}));
			}
			// Decremented before the notification timers are set, so they receive the time left
			// after this tick.
			restTimeSeconds--;
			
			// ローカルノーティフィケーション(AP-BPあと○時間で回復)処理
			if (label == "text_apTime")
			{
				MobileLocalNotification.Instance.TimeToStartAP = restTimeSeconds;
			}
			
			if (label == "text_bpTime")
			{
				MobileLocalNotification.Instance.TimeToStartBP = restTimeSeconds;
			}
			
			yield return new WaitForSeconds(1f);
		}
		// Reached only when the count runs out. A countdown stopped from Update ends without
		// clearing its label.
		statusBar.SetText(label, string.Empty);
		yield break;
	}

	public void setLevel(long level)
	{
		statusBar.SetText("text_level", string.Empty + level );
	}
	
	public void setAp(long ap, long maxAp)
	{
		statusBar.SetText("text_ap", ap + "/" + maxAp );
		statusBar.SetBar("apGauge", ap, maxAp);
	}
	
	public void setBp(long bp, long maxBp)
	{
		statusBar.SetText("text_bp", bp + "/" + maxBp );
		statusBar.SetBar("bpGauge", bp, maxBp);
	}
	
	public void setCardNum(long cn, long cnMax)
	{
		statusBar.SetText("text_cardNum", cn + "/" + cnMax );
	}
	
	public void setFriendNum(long fn, long fnMax)
	{
		statusBar.SetText("text_friendNum", fn + "/" + fnMax );
	}
	
	public void setPrica(long p)
	{
		statusBar.SetText("text_prica", string.Empty + p );
	}
	
	public void setMoney(long m)
	{
		statusBar.SetText("text_money", string.Empty + m );
	}
	
	public void setNextExp(int nextExperience, int expProgress)
	{
		statusBar.SetText("text_exp", textDict["NEXT_EXPERIENCE"].Trans(new Hashtable(){{"value",nextExperience}}));
		// expProgress is drawn as a fraction of 100.
		statusBar.SetBar("lvGauge", expProgress, 100);
	}

	public void UIReceiverReset () {}

	public GameObject getDelegateUIReceiver () { return null;	}

	private void e_goShopBT( UIEvent e )
	{
		LWFManager.instance.SetPushedButton();
		
		// A positive wallet balance opens the recovery popup instead of the shop.
		if(User.Data["wallet"]["balance"].ToInt() > 0) {
			// 000 追加 AppStoreのアイテム返品ポップアップ
			PopupManager.instance.showRecoveryBothPopup();
		} else {
			SceneManager.instance.changeScene("shop");
		}
	}

	private void e_lvWindowBT( UIEvent e )
	{
		LWFManager.instance.SetPushedButton();

		toggleWindow();
	}
	
	private void e_menuBT( UIEvent e )
	{
		LWFManager.instance.SetPushedButton();
		
		GlobalMenuParts menu = SceneManager.instance.getGlobalMenuParts();
		if(menu != null)
		{
			menu.menuButtonPush();
		}
	}
	
	/// <summary>
	/// Flips between Normal and Experience, using the enum value (1 or 2) as the frame number. Any
	/// pending reset is cancelled, and entering Experience starts a new five-second reset, so
	/// repeated taps restart the timer.
	/// </summary>
	private void toggleWindow()
	{
		WindowMode winMode = WindowMode.Normal;
		if(currentWindowMode == WindowMode.Normal)
		{
			winMode = WindowMode.Experience;
		}
		
		currentWindowMode = winMode;
		
		statusMC.GotoAndStop((int)winMode);
		
		StopCoroutine("delayWndowReset");
		if(winMode == WindowMode.Experience)
		{
			StartCoroutine("delayWndowReset");
		}
	}
	
	private IEnumerator delayWndowReset()
	{
		yield return new WaitForSeconds(5f);
		toggleWindow();
	}

}

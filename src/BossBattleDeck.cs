/*
 * Drives one party member's slot in a boss battle: it shows the name, thumbnail, HP and SP bars,
 * status icon and skill or damage effects, and plays the chibi character's tweened animations.
 * SetItem must run once after Awake; an id of 0 or less marks the slot empty, and most methods
 * then return at once. Animations set isAnimetion to true and rely on iTween "oncomplete"
 * callbacks, sent by method name to this GameObject, to clear it again. HP, SP and status values
 * come from the CharactorParam built in SetItem, and the display methods only mirror them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 主にバトル時に使用するキャラクラスになります。
/// </summary>
public class BossBattleDeck : MonoBehaviour
{
	public enum SkillEffectType
	{
		SKILLEFF_UPARROW = 0,		//ステータスを上げるスキルをした場合
		SKILLEFF_DOWNARROW,			//ステータスを下げるスキルを受けた場合
		SKILLEFF_RECOVERY,			//HPを回復する効果
		SKILLEFF_REBIRTH,			//蘇生効果
		SKILLEFF_DEFFENSEUP,		//防御UP
		SKILLEFF_OFFENSEUP,			//攻撃UP
		SKILLEFF_HEALTH,			//バッドステータス回復
		SKILLEFF_CHAINUP,			//チェインUP
		SKILLEFF_SKILLUP,			//スキルUP
		SKILLEFF_MAX				//無効
	}
	
	/// <summary>
	/// Looked up by (int)SkillEffectType, so its order must match the enum; SKILLEFF_MAX has no
	/// label.
	/// </summary>
	private static string[] skillEffect_labelName = {	"upArrow",		
														"downArrow",	
														"recovery",		
														"rebirth",		
														"deffenseUp",	
														"offenseUp",	
														"health",		
														"chainUp",		
														"skillUp" };		
	/// <summary>
	/// ダメージアニメーションタイプ
	/// </summary>
	public enum DamageAnimeType
	{
		DamageAnime_DamageAnime = 0,
		DamageAnime_RecoveryAnime,
		DamageAnime_Max
	}
	
	/// <summary>
	/// Indexed by (int)DamageAnimeType, so its order must match the enum.
	/// </summary>
	private static string[] damageAnime_labelName = {	"damageAnim",		
														"recoveryAnim" };
	
	/// <summary>
	/// デッキのタイプ
	/// </summary>
	public enum DeckEnableType
	{
		DeckEnable_Normal = 0,
		DeckEnable_NotMaxHP,
		DeckEnable_Dead,
		DeckEnable_StatusDebuff,
	}
	
	//具体的なMCの名前
	private const string skillEffect_MCName = "eff_upDownMC";
	private const string selectArrow_MCName = "noticeArrowMC";
	private const string damageAnime_MCName = "numberMC";
	private const string damageNumber_MCName = "numberMCinMC";
	private const string damageEffect_MCName = "damageEffectMC";
	private const string chibicharaBG_MCName = "deckChibiBackMC";

	/// <summary>
	/// Centre x of the attack lineup; AttackDeckOutCompleteHandler spreads slots either side of it.
	/// </summary>
	private const float base_x = -107.0f;
	private LWFParts lwfParts;

	/// <summary>
	/// Set only by SetItem when id is 0 or less; most methods check it and do nothing for an empty
	/// slot.
	/// </summary>
	private bool isEmpty = false;

	//取り出したパーツ
	private LWF.Movie skillEffectMC;
	private LWF.Movie selectArrowMC;
	private LWF.Movie damageAnimeMC;
	private LWF.Movie damageNumberMC;
	private LWF.Movie damageEffectMC;
	private LWF.Movie chibicharaBGMC;
	
	//キャラパラメータ
	public CharactorParam parameter{ get; private set; }
	
	//選択アロー表示
	private bool isActive = true;
	
	//ちびキャラ
	private GameObject chibiChara;
	private ChibiCharaController chibiCharaController;
	
	//アニメ中かどうか
	public bool isAnimetion{ get; private set; }

	private int myID;
	/// <summary>
	/// Slot index from SetItem; AttackDeckOutCompleteHandler uses it to derive the chibi's depth.
	/// </summary>
	public int myIndex;
	
	public void Awake()
	{
		// The LWFParts must be on the same GameObject; awakeInit runs here so that SetItem's
		// startInit finds it ready.
		lwfParts = base.gameObject.GetComponent<LWFParts>();
		lwfParts.awakeInit();
	}

	/// <summary>
	/// バトルデッキにアイテムをセットします。
	/// </summary>
	public void SetItem(int index, int id, GameObject chibichara_prefab)
	{
		// Empty slot: no parameter, movie parts or chibi are created, so every later call must be
		// guarded by isEmpty.
		if(id <= 0)
		{
			isEmpty = true;
			return;
		}
		
		myID = id;
		myIndex = index;

		Debug.Log (myID);
		parameter = new CharactorParam(myID);
		
		// startInit must run before the movie lookups and SetText/SetTexture calls that follow.
		lwfParts.startInit();

		MCard mCard = MCard.Get(myID);
		lwfParts.SetText("text_charaName", mCard.Charactor.Name);
		lwfParts.SetTexture("thumbImg", mCard.GetThumbnailPath(ImageSize.Medium), null);

		skillEffectMC = lwfParts.lwfSearchMovieInstance(skillEffect_MCName);
		selectArrowMC = lwfParts.lwfSearchMovieInstance(selectArrow_MCName);
		damageAnimeMC = lwfParts.lwfSearchMovieInstance(damageAnime_MCName);
		// The number movie sits inside the damage animation movie, so it is searched from
		// damageAnimeMC rather than from the root.
		damageNumberMC = damageAnimeMC.SearchMovieInstance(damageNumber_MCName, true);
		damageEffectMC = lwfParts.lwfSearchMovieInstance(damageEffect_MCName);
		chibicharaBGMC = lwfParts.lwfSearchMovieInstance(chibicharaBG_MCName);

		//ちびキャラ取得
		chibiChara = Instantiate(chibichara_prefab, Vector3.zero, Quaternion.identity) as GameObject;
		// Parenting makes the chibi move and get destroyed with this slot.
		chibiChara.transform.parent = this.gameObject.transform;

		//必要な情報を代入
		GameObject chibi_TranslateObject = TweenAnimationDetector.getTweenAnimationDetector(chibiChara).getTranslateObject();
		// The chibi is placed at a fixed local offset and half scale; PushedAnimetion restores
		// these same values.
		chibi_TranslateObject.transform.localPosition = new Vector3(-85.0f, 0, -10.0f);
		chibi_TranslateObject.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		
		chibiCharaController = chibiChara.GetComponent<ChibiCharaController>();
		chibiCharaController.SetItem(mCard.Data["charactor_id"].ToInt());

		// Draws the starting HP and SP from the fresh parameter so the gauges match before the
		// first turn.
		SetHP(parameter.currentHP,parameter.maxHP);
		SetSP(parameter.currentSP,parameter.maxSP);
		
		// Hides the skill effect; the MAX type is safe here because a hidden effect never reads a
		// label.
		SetSkillEffect(false, SkillEffectType.SKILLEFF_MAX);
		SetSelectArrowVisible(false);
		
		// The chibi and its backdrop start hidden; HideChibiCharaBG also refreshes the status
		// icon.
		HideChibiChara();
		HideChibiCharaBG();
	}
	
	/// <summary>
	/// デッキのオン・オフ設定
	/// </summary>
	public void SetDeckActive(bool active,DeckEnableType type)
	{
		if(isEmpty)
			return;
        // Each mode enables the button only when active and its own target rule holds; otherwise a
        // slot with HP 0 or less shows "dead" and any other shows "deactivate".
        switch (type)
        {
            case BossBattleDeck.DeckEnableType.DeckEnable_Normal:
                // Normal mode: usable only when alive and not in the Doze status, the same rule as
                // isEnablePush.
                if (active && (parameter.currentHP > 0) && parameter.statusID != BossBattleUtils.CharactorStatus.CharactorStatus_Doze)
                    lwfParts.SetEnableButtonMC("deckMC", true, "activate");
                else if (parameter.currentHP <= 0)
                    lwfParts.SetEnableButtonMC("deckMC", false, "dead");
                else
                    lwfParts.SetEnableButtonMC("deckMC", false, "deactivate");

                break;
            case BossBattleDeck.DeckEnableType.DeckEnable_Dead:
                // Dead mode is the only one that enables a slot whose HP is 0 or less.
                if (active && (parameter.currentHP <= 0))
                    lwfParts.SetEnableButtonMC("deckMC", true, "dead");
                else if (parameter.currentHP <= 0)
                    lwfParts.SetEnableButtonMC("deckMC", false, "dead");
                else
                    lwfParts.SetEnableButtonMC("deckMC", false, "deactivate");

                break;
            case BossBattleDeck.DeckEnableType.DeckEnable_NotMaxHP:
                // NotMaxHP mode: alive and damaged, e.g. 80/100 is enabled while 100/100 is not.
                if (active && (parameter.currentHP > 0) && parameter.currentHP != parameter.maxHP)
                    lwfParts.SetEnableButtonMC("deckMC", true, "activate");
                else if (parameter.currentHP <= 0)
                    lwfParts.SetEnableButtonMC("deckMC", false, "dead");
                else
                    lwfParts.SetEnableButtonMC("deckMC", false, "deactivate");

                break;
            case BossBattleDeck.DeckEnableType.DeckEnable_StatusDebuff:
                // StatusDebuff mode: alive and parameter.isDebuff() reports a debuff.
                if (active && (parameter.currentHP > 0) && parameter.isDebuff())
                    lwfParts.SetEnableButtonMC("deckMC", true, "activate");
                else if (parameter.currentHP <= 0)
                    lwfParts.SetEnableButtonMC("deckMC", false, "dead");
                else
                    lwfParts.SetEnableButtonMC("deckMC", false, "deactivate");

                break;
        }
		
		//アクティブかどうかだけ保存
		isActive = active;
	}
	
	/// <summary>
	/// HPの設定
	/// </summary>
	public void SetHP(int val, int max)
	{
		if(isEmpty)
			return;
		// The same val and max drive both the bar and the "val/max" text, e.g. 35 and 120 give
		// "35/120".
		lwfParts.SetBar("gaugeHpMC", val, max);
		
		lwfParts.SetText("text_hp", val.ToString() + "/" + max.ToString());
	}
	
	/// <summary>
	/// SPの設定
	/// </summary>
	public void SetSP(int val, int max)
	{
		if(isEmpty)
			return;
		lwfParts.SetBar("gaugeSkillMC", val, max);
		
		// The card blink shows only when SP is exactly full, e.g. 10/10 shows it and 9/10 hides
		// it.
		if(val == max)
		{
			lwfParts.lwfSearchMovieInstance("cardBlinkMC").SetVisible(true);
		}
		else
		{
			lwfParts.lwfSearchMovieInstance("cardBlinkMC").SetVisible(false);
		}
	}
	
	/// <summary>
	/// 生存しているかどうか判定
	/// 0以上だったらtrue
	/// </summary>
	public bool isAlive()
	{
		if(isEmpty)
			return false;
		return parameter.currentHP > 0;
	}
	
	/// <summary>
	/// 押せる状態かどうか判定
	/// </summary>
	public bool isEnablePush()
	{
		if(isEmpty)
			return false;
		// Same rule as the enabled state of DeckEnable_Normal in SetDeckActive.
		return ((parameter.currentHP > 0) && !(parameter.statusID == BossBattleUtils.CharactorStatus.CharactorStatus_Doze)); 
	}
	
	/// <summary>
	/// SPスキルエフェクトの表示オン・オフ
	/// </summary>
	public void SetSkillEffect(bool isVisible, SkillEffectType type)
	{
		if(isEmpty)
			return;
		if(isVisible == false)
		{
			// Rewinds to frame 1 before hiding, so the next show starts the effect from the top.
			skillEffectMC.GotoAndPlay(1);
			skillEffectMC.SetVisible(false);
		}
		else
		{
			skillEffectMC.SetVisible(true);
			// Shows the movie first, then jumps to the label for this effect type.
			skillEffectMC.GotoAndPlay(skillEffect_labelName[(int)type]);
		}
	}
	
	/// <summary>
	/// 選択アロー表示オン・オフ
	/// </summary>
	public void SetSelectArrowVisible(bool isVisible)
	{
		if(isEmpty)
			return;
		selectArrowMC.SetVisible(isVisible);
	}
	
	/// <summary>
	/// ステータスのアイコンを設定します。
	/// </summary>
	void SetStatusIcon()
	{
		if(isEmpty)
			return;
		// The icon is hidden for a dead slot or when there is no status; otherwise the healthMC
		// frame is chosen by (int)statusID.
		if( (!isAlive()) ||
			(parameter.statusID == BossBattleUtils.CharactorStatus.CharactorStatus_None) )
		{
			lwfParts.lwfSearchMovieInstance("healthMCanim").SetVisible(false);
		}
		else
		{
			lwfParts.lwfSearchMovieInstance("healthMCanim").SetVisible(true);
			lwfParts.lwfSearchMovieInstance("healthMC").GotoAndStop((int)parameter.statusID);
		}
	}
	
	/// <summary>
	/// ダメージアニメーションの表示オン・オフ
	/// </summary>
	public void SetDamageAnime(BossBattleDeck.DamageAnimeType type, int val)
	{
		if(isEmpty)
			return;
		// Damage uses red digits and recovery blue digits in the same number movie; any other type
		// just hides it.
		if(type == DamageAnimeType.DamageAnime_DamageAnime)
		{
			damageAnimeMC.SetVisible(true);
			damageAnimeMC.GotoAndPlay(damageAnime_labelName[(int)type]);
			BossBattleUtils.SetNumbers(lwfParts, damageNumberMC, "numRed", val);
		}
		else if(type == DamageAnimeType.DamageAnime_RecoveryAnime)
		{
			damageAnimeMC.SetVisible(true);
			damageAnimeMC.GotoAndPlay(damageAnime_labelName[(int)type]);
			BossBattleUtils.SetNumbers(lwfParts, damageNumberMC, "numBlue", val);
		}
		else
		{
			damageAnimeMC.SetVisible(false);
		}
	}
	
	/// <summary>
	/// ダメージエフェクトの表示オン・オフ
	/// </summary>
	public void DamageEffectVisible(bool isVisible)
	{
		if(isEmpty)
			return;
		damageEffectMC.SetVisible(isVisible);
		if(isVisible)
		{
			// Playing starts at frame 2 each time the effect is shown; hiding leaves the frame
			// untouched.
			damageEffectMC.GotoAndPlay(2);
		}
	}
	
	
	//ちびキャラ関連
	/// <summary>
	/// ちびキャラ-表示
	/// </summary>
	public void ShowChibiChara()
	{
		if(isEmpty)
			return;
		// Showing the chibi hides the status icon; HideChibiCharaBG brings it back through
		// SetStatusIcon.
		chibicharaBGMC.SetVisible(true);
		chibiChara.SetActive(true);
		lwfParts.lwfSearchMovieInstance("healthMCanim").SetVisible(false);
	}
	
	/// <summary>
	/// ちびキャラ-非表示
	/// </summary>
	public void HideChibiChara()
	{
		if(isEmpty)
			return;
		chibiChara.SetActive(false);
	}
	
	/// <summary>
	/// Hides the chibi backdrop and redraws the status icon that ShowChibiChara hid.
	/// </summary>
	public void HideChibiCharaBG()
	{
		if(isEmpty)
			return;
		chibicharaBGMC.SetVisible(false);
		SetStatusIcon();
	}
	
	//アニメーション系
	public void PushedAnimetion()
	{
		// Empty slots clear isAnimetion at once so a caller waiting on it is not blocked.
		if(isEmpty)
		{
			isAnimetion = false;
			return;
		}
		
		isAnimetion = true;

		// Resets the chibi to its resting offset, scale and front pose before the hop.
		GameObject chibi_TranslateObject = TweenAnimationDetector.getTweenAnimationDetector(chibiChara).getTranslateObject();
		chibi_TranslateObject.transform.localPosition = new Vector3(-85.0f, 0, -10.0f);
		chibi_TranslateObject.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		chibiCharaController.setAnimeation(ChibiCharaController.AnimeType.ANIMETYPE_FRONT_NORMAL);
		
		//アニメーション設定
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y + 10,
						           "time", (0.1f * 0.66f),
						           "EaseType", iTween.EaseType.easeOutQuad));
		
		// Its target y is read now, before the first tween moves anything, so it returns to the
		// start height; it starts after the first tween's 0.066 s.
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y,
								  "time", 0.1f,
								  "delay", (0.1f * 0.66f),
								  "EaseType", iTween.EaseType.easeInQuad,
								  "oncomplete", "PushedAnimetionCompleateHandeler",
								  "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// Called by name through iTween "oncomplete"; renaming it stops isAnimetion from clearing.
	/// </summary>
	private void PushedAnimetionCompleateHandeler()
	{
		isAnimetion = false;
	}
	
	/// <summary>
	/// Hops the chibi up, then calls AttackDeckOutCompleteHandler with pos and pos_max, which place
	/// it in the attack lineup.
	/// </summary>
	public void AttackAnimetion(int pos, int pos_max)
	{
		if(isEmpty)
		{
			isAnimetion = false;
			return;
		}
		
		isAnimetion = true;
		chibiCharaController.setAnimeation(ChibiCharaController.AnimeType.ANIMETYPE_FRONT_BANZAI);
		
		GameObject chibi_TranslateObject = TweenAnimationDetector.getTweenAnimationDetector(chibiChara).getTranslateObject();
		
		// iTween hands one object to the completion method, so both positions travel in one list.
		List<int> args = new List<int>();
		args.Add(pos);
		args.Add(pos_max);

		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y + 12,
						          "time", 0.1f,
						          "EaseType", iTween.EaseType.easeOutQuad));
		
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y + 10,
								  "time", 0.033f,
								  "delay", 0.1f,
								  "EaseType", iTween.EaseType.easeOutQuad,
								  "oncomplete", "AttackDeckOutCompleteHandler",
								  "oncompletetarget", this.gameObject,
								  "oncompleteparams", args));
	}
	/// <summary>
	/// Places the chibi in the attack lineup: pos_max slots spaced one chibi width apart and
	/// centred on base_x, then slides each in with a stagger.
	/// </summary>
	private void AttackDeckOutCompleteHandler(List<int> args)
	{
		//引数取得
		int pos = args[0];
		int pos_max = args[1];
		//位置を計算
		float width = chibiCharaController.width;
		float x = 0;
		
		switch(pos_max)
		{
		case 1://中央のみ
		// A pos_max of 1 or any value outside 1 to 6 uses the centre.
		default:
			x = base_x;
			break;
		case 2:
			if(pos == 0)
			{
				x = base_x - (width / 2.0f);
			}
			else if(pos == 1)
			{
				x = base_x + (width / 2.0f);
			}
			break;
		case 3:
			if(pos == 0)
			{
				x = base_x - (width * 1.0f);
			}
			else if(pos == 1)
			{
				x = base_x;
			}
			else if(pos == 2)
			{
				x = base_x + (width * 1.0f);
			}
			break;
		case 4:
			if(pos == 0)
			{
				// For 4 slots the offsets are -1.5, -0.5, +0.5 and +1.5 widths; with width 60, pos
				// 0 gives -107 - 90 = -197.
				x = base_x - (width * 3.0f / 2.0f);
			}
			else if(pos == 1)
			{
				x = base_x - (width * 1.0f / 2.0f);
			}
			else if(pos == 2)
			{
				x = base_x + (width * 1.0f / 2.0f);
			}
			else if(pos == 3)
			{
				x = base_x + (width * 3.0f / 2.0f);
			}
			break;
		case 5:
			if(pos == 0)
			{
				x = base_x - (width * 2.0f);
			}
			else if(pos == 1)
			{
				x = base_x - (width * 1.0f);
			}
			else if(pos == 2)
			{
				x = base_x;
			}
			else if(pos == 3)
			{
				x = base_x + (width * 1.0f);
			}
			else if(pos == 4)
			{
				x = base_x + (width * 2.0f);
			}
			break;
		case 6://全部
			if(pos == 0)
			{
				x = base_x - (width * 5.0f / 2.0f);
			}
			else if(pos == 1)
			{
				x = base_x - (width * 3.0f / 2.0f);
			}
			else if(pos == 2)
			{
				x = base_x - (width * 1.0f / 2.0f);
			}
			else if(pos == 3)
			{
				x = base_x + (width * 1.0f / 2.0f);
			}
			else if(pos == 4)
			{
				x = base_x + (width * 3.0f / 2.0f);
			}
			else if(pos == 5)
			{
				x = base_x + (width * 5.0f / 2.0f);
			}
			break;
		}
		
		GameObject chibi_TranslateObject = TweenAnimationDetector.getTweenAnimationDetector(chibiChara).getTranslateObject();
		// Depth rises by 40 for each group of three slot indices (integer division), e.g. myIndex
		// 4 gives 40 * (1 + 1) = 80 above the parent's z.
		chibi_TranslateObject.transform.position = new Vector3(x, -154, 40 * (myIndex / 3 + 1) + chibi_TranslateObject.transform.parent.position.z);
		// Full scale for the attack pose, replacing the half scale used in the deck.
		chibi_TranslateObject.transform.localScale =  new Vector3(1, 1, 1);
		
		//アニメーション設定
		//引数を計算
		float in_delay = (0.1f * pos);
		// Rises 204 over 0.3 s, dips to 192, then settles at 194 and calls
		// AttackInCompleteHandler; PlayInSE fires when the rise starts.
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y + 204,
									"time", 0.3f,
									"delay", in_delay,
									"EaseType", iTween.EaseType.easeOutQuad,
									"onstart", "PlayInSE",
									"onstarttarget", gameObject));
		
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y + 192,
									"time", 0.1f,
									"delay", 0.3f + in_delay,
									"EaseType", iTween.EaseType.easeInQuad));
		
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y + 194,
								  "time", 0.033f,
								  "delay", 0.4f + in_delay,
								  "EaseType", iTween.EaseType.easeOutQuad,
								  "oncomplete", "AttackInCompleteHandler",
								  "oncompletetarget", this.gameObject));
	}
	private void PlayInSE()
	{
		SoundManager.instance.playSE("Sound/SE/alert_40");
	}
	/// <summary>
	/// Called at the end of the lineup settle; it returns the chibi to the front pose and clears
	/// the flag.
	/// </summary>
	private void AttackInCompleteHandler()
	{
		chibiCharaController.setAnimeation(ChibiCharaController.AnimeType.ANIMETYPE_FRONT_NORMAL);
		isAnimetion = false;
	}
	
	public void ComboAnimetion(bool isLeft, int combo)
	{
		if(isEmpty)
		{
			isAnimetion = false;
			return;
		}
		
		isAnimetion = true;
		// Faces the chibi left or right, shows the high-touch pose and shows the combo effect for
		// parameter.GetComboCount().
		chibiCharaController.setDir(isLeft);
		chibiCharaController.setAnimeation(ChibiCharaController.AnimeType.ANIMETYPE_DIAGONALLY_HIGHTOUCH);
		chibiCharaController.ShowComboEffect(parameter.GetComboCount());

		GameObject chibi_TranslateObject = TweenAnimationDetector.getTweenAnimationDetector(chibiChara).getTranslateObject();

		//アニメーション設定
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y + 30,
						          "time", 0.22f,
						          "EaseType", iTween.EaseType.easeOutQuad));

		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y,
								  "time", 0.18f,
								  "delay", 0.22f,
								  "EaseType", iTween.EaseType.easeInQuad,
								  "oncomplete", "ComboCompleteHandler",
								  "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// Hides the combo effect shown by ComboAnimetion before returning to the front pose.
	/// </summary>
	private void ComboCompleteHandler()
	{
		chibiCharaController.HideEffect();
		chibiCharaController.setAnimeation(ChibiCharaController.AnimeType.ANIMETYPE_FRONT_NORMAL);
		isAnimetion = false;
	}
	
	public void WriteAnimetion()
	{
		if(isEmpty)
		{
			isAnimetion = false;
			return;
		}
		
		isAnimetion = true;
		// Back-facing pose with the write effect and sound; the tweens below make three small
		// bobs.
		SoundManager.instance.playSE("Sound/SE/bansyo");
		chibiCharaController.setAnimeation(ChibiCharaController.AnimeType.ANIMETYPE_BACK_NORMAL);		
		chibiCharaController.ShowWriteEffect();
		
		GameObject chibi_TranslateObject = TweenAnimationDetector.getTweenAnimationDetector(chibiChara).getTranslateObject();
		
		// The bobs run in 0.1 s steps: up 2 at 0 s, 0.2 s and 0.4 s, and back down at 0.1 s, 0.3 s
		// and 0.5 s.
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y + 2,
						          "time", 0.1f,
						          "EaseType", iTween.EaseType.easeOutQuad));
		
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y,
									"time", 0.1f,
									"delay", 0.1f,
									"EaseType", iTween.EaseType.easeInQuad));
		
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y + 2,
								  "time", 0.1f,
								  "delay", 0.2f,
								  "EaseType", iTween.EaseType.easeOutQuad));
		
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y,
									"time", 0.1f,
									"delay", 0.3f,
									"EaseType", iTween.EaseType.easeInQuad));

		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y + 2,
								  "time", 0.1f,
								  "delay", 0.4f,
								  "EaseType", iTween.EaseType.easeOutQuad));
		
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y,
								  "time", 0.1f,
								  "delay", 0.5f,
								  "EaseType", iTween.EaseType.easeInQuad));

		// Does not move; it holds from 0.6 s to 0.8 s and then fires WriteCompleteHandler.
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y,
								  "time", 0.2f,
								  "delay", 0.6f,
									"EaseType", iTween.EaseType.easeInQuad,
								"oncomplete", "WriteCompleteHandler",
								"oncompletetarget", this.gameObject));
	}
	
	private void WriteCompleteHandler()
	{
		chibiCharaController.setAnimeation(ChibiCharaController.AnimeType.ANIMETYPE_FRONT_NORMAL);
		isAnimetion = false;
	}
	
	public void FrameOutAnimetion()
	{
		if(isEmpty)
		{
			isAnimetion = false;
			return;
		}
		
		isAnimetion = true;
		
		GameObject chibi_TranslateObject = TweenAnimationDetector.getTweenAnimationDetector(chibiChara).getTranslateObject();
		
		// Drops the chibi 480 below its current y over 0.22 s, then clears isAnimetion.
		iTween.MoveTo(chibi_TranslateObject,
					  iTween.Hash("y", chibi_TranslateObject.transform.position.y - 480,
						          "time", 0.22f,
						          "EaseType", iTween.EaseType.easeInQuad,
						          "oncomplete", "FrameOutCompleteHandler",
						          "oncompletetarget", this.gameObject));
	}
	
	private void FrameOutCompleteHandler()
	{
		isAnimetion = false;
	}
	
	public void WinAnimetion()
	{
	}
	
	/// <summary>
	/// チャージ計算が終わってのダメージ計算
	/// </summary>
	public void AddDamage(BossBattleUtils.SubjectID subject, BossSkillParam attackInfo)
	{
		if(isEmpty)
			return;
		
		//該当する回復かダメージ処理
		int val = parameter.AddDamage(subject, attackInfo);
		
		//回避だったら動作なし
		if(parameter.isDodge == true)
			return;
		
		isAnimetion = true;
		
		// The shake moves this slot's own translate object, not the chibi.
		GameObject translateMC = TweenAnimationDetector.getTweenAnimationDetector(this.gameObject).getTranslateObject();
		
		//ダメージエフェクトの再生
		lwfParts.lwfSearchMovieInstance(damageEffect_MCName).GotoAndPlay(2);
		
		// Shake: +2/+5 for 0.1 s, then -2/-5 of the start position from 0.1 s, then back to the
		// start from 0.2 s; all targets are read from the start position.
		iTween.MoveTo(translateMC,
					   iTween.Hash("x", translateMC.transform.position.x + 2.0f,
									"y", translateMC.transform.position.y + 5.0f,
									"time", 0.1f,
									"EaseType", iTween.EaseType.easeOutBounce));
	
	
		iTween.MoveTo(translateMC,
						iTween.Hash("x", translateMC.transform.position.x - 2.0f,
						            "y", translateMC.transform.position.y - 5.0f,
						            "time", 0.1f,
						            "delay", 0.1f,
						            "EaseType", iTween.EaseType.easeOutBounce));
	
		iTween.MoveTo(translateMC,
						iTween.Hash("x", translateMC.transform.position.x,
						            "y", translateMC.transform.position.y,
						            "time", 0.1f,
						            "delay", 0.2f,
						            "EaseType", iTween.EaseType.easeOutBounce,
						            "oncomplete", "AddDamageCompleteHandler",
						            "oncompletetarget", this.gameObject));
		
		// The number and HP gauge update straight away while the shake plays.
		SetDamageAnime(DamageAnimeType.DamageAnime_DamageAnime, val);
		SetHP(parameter.currentHP,parameter.maxHP);
	}
	
	private void AddDamageCompleteHandler()
	{
		isAnimetion = false;
		
		// Completion order: a dead slot is switched to its dead look; otherwise a newly applied
		// status plays a down arrow first.
		if(parameter.currentHP <= 0)
		{
			//戦闘終了
			SetDeckActive(false, DeckEnableType.DeckEnable_Normal);
		}
		else if((int)(parameter.change_statusID) != 0 && (int)(parameter.change_statusID) < 7)
		{
			//バットステータスが付与された(消去)
			isAnimetion = true;
			SetSkillEffect(true, SkillEffectType.SKILLEFF_DOWNARROW);
			GameObject translateMC = TweenAnimationDetector.getTweenAnimationDetector(this.gameObject).getTranslateObject();
			// A zero-distance tween used as a 0.66 s timer (0.033 * 20) before the status icon
			// refresh.
			iTween.MoveTo(translateMC,
							iTween.Hash("y", translateMC.transform.position.y,
									"time", (0.033f * 20),
									"oncomplete", "DownArrowAnimeCompeleteHandler",
									"oncompletetarget", this.gameObject));
		}
	}
	
	/// <summary>
	/// Redraws the status icon once the down arrow has had time to play.
	/// </summary>
	private void DownArrowAnimeCompeleteHandler()
	{
		isAnimetion = false;
		SetStatusIcon();
	}
	
	public void EndTurnStatusAnime()
	{
		int val = 0;
		// EndTurnStatusAnime reads parameter without checking isEmpty, so it expects SetItem to
		// have built a parameter; val receives the amount to show.
		BossBattleUtils.CharactorStatus result = parameter.EndTurnStatusEffect(out val);
		
		// Cleared first, so a result that is neither Buff nor Debuff leaves no animation pending.
		isAnimetion = false;
		
		//死亡時は処理はしない
		if(parameter.currentHP <= 0)
			return;
		
		// Buff: recovery effect with blue numbers, timed by a 0.66 s zero-distance tween.
		if(result == BossBattleUtils.CharactorStatus.CharactorStatus_Buff)
		{
			isAnimetion = true;
			GameObject translateMC = TweenAnimationDetector.getTweenAnimationDetector(this.gameObject).getTranslateObject();
			
			iTween.MoveTo(translateMC,
							iTween.Hash("y", translateMC.transform.position.y,
									"time", (0.033f * 20),
									"oncomplete", "EndTurnStatusAnimeCompleteHandler",
									"oncompletetarget", this.gameObject));
			
			SetSkillEffect(true, SkillEffectType.SKILLEFF_RECOVERY);
			SetDamageAnime(DamageAnimeType.DamageAnime_RecoveryAnime, val);
			SetHP(parameter.currentHP,parameter.maxHP);
		}
		else if(result == BossBattleUtils.CharactorStatus.CharactorStatus_Debuff)
		{
			isAnimetion = true;
			GameObject translateMC = TweenAnimationDetector.getTweenAnimationDetector(this.gameObject).getTranslateObject();
			
			//ダメージエフェクトの再生
			lwfParts.lwfSearchMovieInstance(damageEffect_MCName).GotoAndPlay(2);
			
			iTween.MoveTo(translateMC,
						 iTween.Hash("x", translateMC.transform.position.x + 2.0f,
										"y", translateMC.transform.position.y + 5.0f,
										"time", 0.1f,
										"EaseType", iTween.EaseType.easeOutBounce));
			
			
			iTween.MoveTo(translateMC,
							iTween.Hash("x", translateMC.transform.position.x - 2.0f,
							            "y", translateMC.transform.position.y - 5.0f,
							            "time", 0.1f,
							            "delay", 0.1f,
							            "EaseType", iTween.EaseType.easeOutBounce));
			
			iTween.MoveTo(translateMC,
							iTween.Hash("x", translateMC.transform.position.x,
							            "y", translateMC.transform.position.y,
							            "time", 0.1f,
							            "delay", 0.2f,
							            "EaseType", iTween.EaseType.easeOutBounce,
							            "oncomplete", "EndTurnStatusAnimeCompleteHandler",
							            "oncompletetarget", this.gameObject));
			
			SetDamageAnime(DamageAnimeType.DamageAnime_DamageAnime, val);
			SetHP(parameter.currentHP,parameter.maxHP);
			
			// The deck is switched off right away, and again in the completion handler, when HP
			// reaches 0.
			if(parameter.currentHP <= 0)
			{
				//戦闘終了
				SetDeckActive(false, DeckEnableType.DeckEnable_Normal);
			}
		}
	}
	
	/// <summary>
	/// Shared by both end-of-turn branches; it rechecks HP because a debuff tick can be fatal.
	/// </summary>
	private void EndTurnStatusAnimeCompleteHandler()
	{
		isAnimetion = false;
		
		if(parameter.currentHP <= 0)
		{
			//戦闘終了
			SetDeckActive(false, DeckEnableType.DeckEnable_Normal);
		}
		
	}
	
	public void TurnEnd()
	{
		if(isEmpty)
			return;
		// Lets parameter end the turn first, then redraws SP and the status icon from its new
		// values.
		parameter.TurnEnd();
		SetSP(parameter.currentSP, parameter.maxSP);
		SetStatusIcon();
	}
}

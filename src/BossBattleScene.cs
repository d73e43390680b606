/*
 * Runs a turn-based boss fight. startTo loads the boss from the "boss" text resource, builds six
 * decks and a theme character under the Game object, and Update then works as a state machine.
 * Taps on decks (e_deckBT) are grouped into batches in pushedIndexList. Update plays each closed
 * batch in order through AttackAnime, which damages the boss, and once every alive member has
 * tapped it runs EnemyAttackAnime, which ends the turn through InitParam. While a coroutine runs,
 * is_done is false, so Update starts nothing new. A clear or a wiped team plays the end movie and
 * then returns to the userHome scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using JSON;

public class BossBattleScene : SceneBase , UIReceiver
{
	/// <summary>
	/// Sizes deckList, deckPositions and pushedIndexList; startTo also reads dummyData by the same
	/// index.
	/// </summary>
	private const int DeckMaxCount = 6;
	/// <summary>
	/// Seconds after the first tap of a batch before Update closes it, so taps within this window
	/// attack together.
	/// </summary>
	private const float TimeUpTime = 0.3f;

	// ゲームオブジェクト
	[SerializeField]
	private GameObject endAnimetionObject;
	[SerializeField]
	private GameObject startAnimetionObject;
	[SerializeField]
	private GameObject mainObject;

	[SerializeField]
	public GameObject deckPrefab;
	[SerializeField]
	public GameObject chibiCharaPrefab;
	[SerializeField]
	public Vector3[] deckPositions = new Vector3[DeckMaxCount];


	/// <summary>
	/// TimeCounter is shared by the batch timer and the delay after the end movie; they never
	/// overlap because Update returns early while endWait is set.
	/// </summary>
	private bool isTimeCount = false;
	private float TimeCounter = 0f;
	private int themeCharaID = 143;
	private ChibiCharaController themeChibiChara;
	public Vector3 themeChibiCharaPosition = new Vector3(-450f, 40f, -5f);

	/// <summary>
	/// listIndex is both the number of closed batches and the slot being filled,
	/// currentAnimeListIndex is the next batch to play and never passes listIndex, and pushedCount
	/// counts taps this turn.
	/// </summary>
	private int listIndex = 0;
	private int currentAnimeListIndex = 0;
	private int pushedCount = 0;

	private BossParam boss;
	BossBattleDeck[] deckList = new BossBattleDeck[DeckMaxCount];

	/// <summary>
	/// One list per possible batch, since each batch holds at least one of the six decks.
	/// </summary>
	List<int>[] pushedIndexList = new List<int>[]{
		new List<int>(),
		new List<int>(),
		new List<int>(),
		new List<int>(),
		new List<int>(),
		new List<int>()
	};
	private bool isStart = false;
	private bool isEnd = false;
	private bool endWait = false;
	/// <summary>
	/// True while no attack or enemy coroutine runs; Update only advances the battle when it is
	/// true.
	/// </summary>
	private bool is_done = true;
	private bool isInit = false;

	/// <summary>
	/// Last percent drawn by SetLevelOfAchievement, so each 20% milestone plays only when it is
	/// crossed upward.
	/// </summary>
	private float prev_percent = 0f;

	/// <summary>
	/// Finds the End, Start and Game objects by path; this has to run before startTo, which uses
	/// all three.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		endAnimetionObject = GameObject.Find ("BossBattle/End");
		startAnimetionObject = GameObject.Find ("BossBattle/Start");
		mainObject = GameObject.Find ("BossBattle/Game");
	}

	/// <summary>
	/// Re-enables every created deck, clears the batch lists up to listIndex and zeroes the
	/// counters, ready for a new turn. On the first startTo call no decks exist yet, so the deck
	/// loop skips them all.
	/// </summary>
	private void InitParam()
	{
		for (int i = 0; i < DeckMaxCount; i++) {
			if (deckList [i] != null) {
				deckList [i].SetDeckActive (true, BossBattleDeck.DeckEnableType.DeckEnable_Normal);
			}
		}

		currentAnimeListIndex = 0;

		for (int i = 0; i < listIndex; i++) {
			pushedIndexList [i].Clear ();
		}
		listIndex = 0;
		pushedCount = 0;
	}

	public override void startTo (object[] args)
	{
		// isStart makes Update wait for the start movie before anything else.
		isStart = true;
		isEnd = false;

		base.startTo (args);

		TextAsset bossfile = Resources.Load("boss") as TextAsset;
		// The boss must be loaded here, before its name, level and points are drawn below.
		this.boss = new BossParam(new JsonParse(bossfile.text));

		InitParam ();

		// 背景設定
		Singleton<SceneManager>.instance.setBackground ("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);

		endAnimetionObject.GetComponentInChildren<LWFParts> ().startInit ();
		endAnimetionObject.SetActive (false);
		startAnimetionObject.SetActive (true);

		mainObject.SetActive (true);

		this.SetTexture ("subjectImg", "LWF/BossBattle/skillIcon/skillIcon2", "BossBattleBoss");
		this.SetText ("text_subjectName", boss.name + "Lv." + boss.level);

		// currentPoint starts at 0, so the gauge shows 0% and no milestone fires.
		SetLevelOfAchievement (boss.currentPoint, boss.clearPoint);

		HideLineWindow ();

		// Each deck is placed at deckPositions[i], offset by the Game object's position, and
		// receives slot i and the id dummyData[i].
		for (int i = 0; i < DeckMaxCount; i++) {
			GameObject deckItem = Instantiate (deckPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			deckItem.transform.parent = mainObject.transform;
			deckItem.transform.position = deckPositions [i] + mainObject.transform.position;

			deckList [i] = deckItem.GetComponent<BossBattleDeck> ();
			deckList [i].SetItem (i, dummyData[i], chibiCharaPrefab);
		}

		GameObject chibichara = Instantiate (chibiCharaPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		chibichara.transform.parent = mainObject.transform;
		chibichara.transform.position = themeChibiCharaPosition + mainObject.transform.position;
		themeChibiChara = chibichara.GetComponent<ChibiCharaController> ();
		themeChibiChara.SetItem (themeCharaID);
		themeChibiChara.setDir (false);
		themeChibiChara.setAnimeation (ChibiCharaController.AnimeType.ANIMETYPE_DIAGONALLY_TROUBLE, false);
		MCharactor  mChara = MCharactor.Get (themeCharaID);
		// The theme character's large image and name go on both the start and the end movie.
		SetTexture ("themeCharaImg", mChara.GetImagePath (ImageSize.Large),"BossBattleStart");
		SetTexture ("themeCharaImg", mChara.GetImagePath (ImageSize.Large),"BossBattleEnd");
		SetText ("BossBattleStart", null, "text_nameStart", mChara.Name);
		SetText ("BossBattleEnd", null, "text_nameStart", mChara.Name);

		// Update does nothing until this is set.
		isInit = true;
	}

	public override void backTo (object[] args)
	{
		base.backTo (args);
	}

	private void OnDisable ()
	{
		// Only when is_enable_destroy is set does disabling also destroy the scene and free cached
		// textures and unused assets.
		if (is_enable_destroy == true) {
			GameObject.Destroy (this.gameObject);
			GlobalObject.Disk.TextureCacheClear ();
			Resources.UnloadUnusedAssets ();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (!isInit) {
			return;
		}

		// After the end movie, waits until TimeCounter (set to one second) runs out, then changes
		// to userHome. The return keeps the battle logic below from running.
		if (endWait) {
			TimeCounter -= Time.deltaTime;
			if (TimeCounter < 0f) {
				Singleton<SceneManager>.instance.changeScene ("userHome", null, false, false, false);
			}
			return;
		}

		if (isStart) {
			LWF.Movie mc = this.MC ("startMC");
			if (!mc.playing) {
				isStart = false;
				startAnimetionObject.SetActive (false);
			}
			return;
		}

		// When the end movie stops, switches to the one-second wait before the scene change.
		if (isEnd) {
			LWF.Movie mc = this.MC ("gameEndMC");
			if (!mc.playing) {
				isEnd = false;
				endWait = true;
				TimeCounter = 1f;
			}
			return;
		}

		// When the batch timer expires, listIndex++ closes the batch and makes it visible to the
		// play step below.
		if (isTimeCount) {
			TimeCounter -= Time.deltaTime;
			if (TimeCounter <= 0f) {
				isTimeCount = false;
				listIndex++;
			}
		}

		if (is_done) {
			// Win is checked before loss, so clearing the boss wins even if no member is alive.
			if (this.boss.isClear) {
				endAnimetionObject.SetActive (true);
				endAnimetionObject.GetComponentInChildren<LWFParts> ().lwfSearchMovieInstance ("gameEndMC").GotoAndPlay ("win");
				isEnd = true;
				endWait = false;
				return;
			}
			if (!isAliveMember ()) {
				endAnimetionObject.SetActive (true);
				endAnimetionObject.GetComponentInChildren<LWFParts> ().lwfSearchMovieInstance ("gameEndMC").GotoAndPlay ("lose");
				isEnd = true;
				endWait = false;
				return;
			}

			// Damage is added to the boss before the batch animates, so a clear shows up on the
			// next frame where is_done is true. StartCoroutine runs AttackAnime up to its first
			// yield at once, which clears is_done before the next frame.
			if (currentAnimeListIndex < listIndex) {
				this.boss.AddDamage (CalcEnemyDamage (pushedIndexList [currentAnimeListIndex]));
				StartCoroutine ("AttackAnime", pushedIndexList [currentAnimeListIndex]);
				currentAnimeListIndex++;
			} else if (pushedCount >= AliveMemberCount ()) {
				if (currentAnimeListIndex >= listIndex) {
					if (currentAnimeListIndex == listIndex) {
						if (is_done) {
							for (int i = 0; i < DeckMaxCount; i++) {
								if (deckList [i] != null) {
									deckList [i].HideChibiCharaBG ();
								}
							}

							if (!this.boss.isClear) {
								StartCoroutine ("EnemyAttackAnime");
							}
						}
					}
				}
			}
		}

	}

	// ダメージ算出
	private int CalcEnemyDamage(List<int> list)
	{
		// Collects the parameters of the batch's decks, passes the whole list to CheckCombo before
		// any CalcDamage call, then sums each member's damage against the boss. An empty batch
		// gives 0.
		List<CharactorParam> paramList = new List<CharactorParam> ();

		for (int i = 0; i < list.Count; i++) {
			paramList.Add (deckList [list [i]].parameter);
		}

		CharactorParam.CheckCombo (paramList);

		int val = 0;
		for (int i = 0; i < list.Count; i++) {
			val += deckList [list [i]].parameter.CalcDamage (this.boss);
		}
		return val;
	}


	/// <summary>
	/// False when no deck exists or none is alive.
	/// </summary>
	private bool isAliveMember()
	{
		bool isAlive = false;
		for (int i = 0; i < DeckMaxCount; i++) {
			if (deckList [i] != null) {
				isAlive |= deckList [i].isAlive ();
			}
		}
		return isAlive;
	}

	private int AliveMemberCount()
	{
		int aliveCount = 0;
		for (int i = 0; i < DeckMaxCount; i++) {
			if (deckList [i] != null) {
				if (deckList [i].isAlive ()) {
					aliveCount++;
				}
			}
		}
		return aliveCount;
	}

	private int EnablePushMember()
	{
		int val = 0;
		for (int i = 0; i < DeckMaxCount; i++) {
			if (deckList [i] != null) {
				if (deckList [i].isEnablePush ()) {
					val++;
				}
			}
		}
		return val;
	}

	/// <summary>
	/// Clamps current to max and works out an integer percent, which is 0 when max is 0 or less.
	/// For example, 37 of 120 gives 3700 / 120 = 30: the hundreds digit is blank, then 3, then 0.
	/// Leading digits use the transparent texture. Each 20% step crossed since the previous call
	/// plays the sound and its circle, so a jump from 10 to 65 fires 20, 40 and 60 together, and a
	/// milestone can fire again after healing lowers the percent.
	/// </summary>
	private void SetLevelOfAchievement(int current, int max)
	{
		int percent = 0;

		if (current > max) {
			current = max;
		}
		if (max > 0) {
			percent = (current * 100) / max;
		}
		SetBar ("gaugeMC", current, max, "BossBattleBoss");

		string baseTexture = "LWF/BossBattle/tegakiNum/tegakiNum";
		string emtyTexture = "Images/1x1transparent";

		string tex0 = (percent >= 100) ? baseTexture + (percent / 100).ToString () : emtyTexture;
		string tex1 = (percent >= 10 ) ? baseTexture + ((percent / 10) % 10).ToString () : emtyTexture;
		string tex2 = baseTexture + (percent % 10).ToString ();

		this.SetTexture ("bossProgressNumberImg0", tex0, "BossBattleBoss", MC ("progressMCinMC"));
		this.SetTexture ("bossProgressNumberImg1", tex1, "BossBattleBoss", MC ("progressMCinMC"));
		this.SetTexture ("bossProgressNumberImg2", tex2, "BossBattleBoss", MC ("progressMCinMC"));

		if (current > 0) {
			MC ("bossProgressMC").GotoAndPlay ("animStart");
		}

		if (percent >= 20 && prev_percent < 20) {
			Singleton<SoundManager>.instance.playSE ("Sound/SE/g_bingo", false);
			MC ("maruMC1").GotoAndPlay (2);
		}
		if (percent >= 40 && prev_percent < 40) {
			Singleton<SoundManager>.instance.playSE ("Sound/SE/g_bingo", false);
			MC ("maruMC2").GotoAndPlay (2);
		}
		if (percent >= 60 && prev_percent < 60) {
			Singleton<SoundManager>.instance.playSE ("Sound/SE/g_bingo", false);
			MC ("maruMC3").GotoAndPlay (2);
		}
		if (percent >= 80 && prev_percent < 80) {
			Singleton<SoundManager>.instance.playSE ("Sound/SE/g_bingo", false);
			MC ("maruMC4").GotoAndPlay (2);
		}
		if (percent >= 100 && prev_percent < 100) {
			Singleton<SoundManager>.instance.playSE ("Sound/SE/g_bingo", false);
			MC ("maruMC5").GotoAndPlay (2);
		}

		prev_percent = (float)percent;
	}

	/// <summary>
	/// Jumps the lineWindow movie to the frame labelled by color and sets its text.
	/// </summary>
	private	void ShowLineWindow(string color, string text)
	{
		LWF.Movie lineMc = this.MC ("lineWindow");
		lineMc.SetVisible (true);
		lineMc.GotoAndStop (color);
		this.SetText (lineMc, "text_lineWindowRed", text);
	}
	private	void HideLineWindow()
	{
		this.MC ("lineWindow").SetVisible (false);
	}

	/// <summary>
	/// Shows the speech balloon and sets its text.
	/// </summary>
	private	void ShowChibiCharaSerif(string text)
	{
		LWF.Movie lineMc = this.MC ("serifBalloonChibiMC").SetVisible (true);
		this.SetText (lineMc, "text_name", text);
	}
	private	void HideChibiCharaSerif()
	{
		this.MC ("serifBalloonChibiMC").SetVisible (false);
	}

#region UIReciever change

	public void UIReceiverReset ()
	{
	}
	/// <summary>
	/// Returns null: there is no delegate receiver.
	/// </summary>
	public GameObject getDelegateUIReceiver ()
	{
		return null;
	}
	/// <summary>
	/// Handles a single tap or long press on a deck. The deck is disabled so it cannot join a
	/// second batch.
	/// </summary>
	private void e_deckBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp())
			return;

		BossBattleDeck deck = ev.parts.gameObject.GetComponent<BossBattleDeck> ();
		if (deck != null) {
			// The first tap of a turn hides the speech balloon.
			if (pushedCount == 0) {
				HideChibiCharaSerif ();
			}
			pushedCount++;

			deck.ShowChibiChara();
			deck.SetDeckActive (false, BossBattleDeck.DeckEnableType.DeckEnable_Normal);
			deck.PushedAnimetion ();

			// Only the first tap of a batch starts the timer; later taps inside the window join
			// the same batch.
			if (!isTimeCount) {
				isTimeCount = true;
				TimeCounter = TimeUpTime;
			}

			pushedIndexList [listIndex].Add (deck.myIndex);

			// Once pushedCount reaches EnablePushMember, the batch closes at once instead of
			// waiting for the timer.
			if (pushedCount >= EnablePushMember ()) {
				listIndex++;
				isTimeCount = false;
				TimeCounter = 0f;
			}
		}
	}
#endregion

	/// <summary>
	/// One character id per deck slot, passed to SetItem in startTo.
	/// </summary>
	public static int[] dummyData = new int[]{
		1060001,
		1130001,
		1150001,
		1410001,
		1540001,
		1470001
	};

	/// <summary>
	/// Plays one batch in phases: attack, combo, score writing, gauge update, frame-out, hide. Each
	/// phase polls every 0.033 s until the listed decks stop animating; the do-while always waits
	/// at least one poll. is_done stays false throughout.
	/// </summary>
	IEnumerator AttackAnime(List<int> list)
	{
		is_done = false;

		for (int i = 0; i < list.Count; i++) {
			int index = list[i];
			if (deckList[index] != null) {
				deckList [index].AttackAnimetion (i, list.Count);
			}
		}

		do {
			yield return new WaitForSeconds (0.033f);
		} while( isAnimetion(list) );

		// コンボチェック
		if (list.Count > 1) {
			// Walks adjacent pairs in tap order. When the earlier deck has a combo count above 0,
			// both decks play the combo with pair number i. The wait ends as soon as either deck
			// stops animating.
			for (int i = 1; i < list.Count; i++) {
				int r_index = list [i - 1];
				int l_index = list [i];
				if (deckList [r_index] != null && deckList [l_index] != null) {
					if (deckList [r_index].parameter.GetComboCount () > 0) {

						deckList [r_index].ComboAnimetion (false, i);
						deckList [l_index].ComboAnimetion (true, i);
						Singleton<SoundManager>.instance.playSE ("Sound/SE/battle_combo", false);
						while (deckList [r_index].isAnimetion && deckList [l_index].isAnimetion) {
							yield return new WaitForSeconds (0.033f);
						}
					}
				}
			}
		}
		yield return new WaitForSeconds (0.33f);

		// スコアを書く
		for (int i = 0; i < list.Count; i++) {
			int index = list[i];
			if (deckList[index] != null) {
				deckList [index].WriteAnimetion ();
			}
		}
		do {
			yield return new WaitForSeconds (0.033f);
		} while( isAnimetion(list) );

		yield return new WaitForSeconds (0.33f);

		// 目標スコアゲージ
		SetLevelOfAchievement(boss.currentPoint, boss.clearPoint);

		// フレームアウト
		for (int i = 0; i < list.Count; i++) {
			int index = list[i];
			if (deckList[index] != null) {
				deckList [index].FrameOutAnimetion ();
			}
		}
		do {
			yield return new WaitForSeconds (0.033f);
		} while( isAnimetion(list) );

		for (int i = 0; i < list.Count; i++) {
			int index = list[i];
			if (deckList[index] != null) {
				deckList [index].HideChibiChara ();
			}
		}

		yield return new WaitForSeconds (0.33f);

		is_done = true;

		StopCoroutine ("AttackAnime");
	}

	// 相手のターン
	IEnumerator EnemyAttackAnime()
	{
		is_done = false;

		BossSkillParam skill = this.boss.BossAttack ();
		MC ("bossMC").GotoAndPlay (skill.attack_frame);

		Singleton<SoundManager>.instance.playSE ("Sound/SE/g_quize", false);
		yield return new WaitForSeconds (1f);

		ShowLineWindow ("red", skill.disp_text);

		if (skill.effect_id == BossBattleUtils.BossAttackType.BossAttackType_Healing) {
			this.boss.BossHealing (skill);
			SetLevelOfAchievement (boss.currentPoint, boss.clearPoint);

		} else {
			for (int i = 0; i < DeckMaxCount; i++) {
				if (deckList [i] != null) {
					deckList [i].AddDamage (this.boss.subject, skill);
				}
			}
			Singleton<SoundManager>.instance.playSE ("Sound/SE/battle_down", false);
		}

		// A null list waits on all decks, not only one batch.
		do {
			yield return new WaitForSeconds (0.033f);
		} while( isAnimetion(null) );

		yield return new WaitForSeconds (0.77f);
		HideLineWindow ();

		MC ("bossMC").GotoAndPlay (1);

		for (int i = 0; i < DeckMaxCount; i++) {
			if (deckList [i] != null) {
				deckList [i].EndTurnStatusAnime ();
			}
		}
		do {
			yield return new WaitForSeconds (0.033f);
		} while( isAnimetion(null) );

		yield return new WaitForSeconds (0.33f);

		for (int i = 0; i < DeckMaxCount; i++) {
			if (deckList [i] != null) {
				deckList [i].TurnEnd (); 
			}
		}

		// Resets decks, batches and counters so the next turn can be tapped. is_done is set last,
		// so Update sees the reset state.
		InitParam ();

		ShowChibiCharaSerif ("aaaa");

		StopCoroutine ("EnemyAttackAnime");

		is_done = true;
	}

	/// <summary>
	/// Holds is_done false for one second, so Update starts nothing during it.
	/// </summary>
	IEnumerator SkillAnime(int pos, int skillID)
	{
		is_done = false;

		yield return new WaitForSeconds (1f);

		is_done = true;
	}

	IEnumerator WinAnime()
	{
		is_done = false;

		yield return new WaitForSeconds (1f);

		is_done = true;
	}

	IEnumerator LoseAnime()
	{
		is_done = false;

		yield return new WaitForSeconds (1f);

		is_done = true;
	}

	/// <summary>
	/// With a null list it checks every created deck, otherwise only the listed ones. It is true if
	/// any of them is animating.
	/// </summary>
	private bool isAnimetion(List<int> list)
	{
		bool isAnimetion = false;
		if (list == null) {
			for (int i = 0; i < DeckMaxCount; i++) {
				if (deckList [i] != null) {
					isAnimetion |= deckList [i].isAnimetion;
				}
			}
		} else {
			for (int i = 0; i < list.Count; i++) {
				int index = list[i];
				if (deckList[index] != null) {
					isAnimetion |= deckList[index].isAnimetion;
				}
			}
		}
		return isAnimetion;
	}

}

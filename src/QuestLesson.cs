/*
 * Runs each lesson of a quest as a beat-timed tapping game and carries scores and chains from one
 * lesson to the next. startTo picks the lesson index from the static s_nextQuestIndex, then
 * StartLesson resets per-lesson state and parses the score string. It then plays the title, whose
 * end callback starts the PlayQuest coroutine. PlayQuest spawns deck chibis beat by beat, and
 * their TouchCallback adds taps into now_point, term_score and the chain. Every judgment_count
 * beats JudgeTerm turns the average into a subject result. After the last beat the lesson either
 * leaves for rest time, goes straight to the next lesson, or sends the quest end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JSON;
using Quest;

/// <summary>
/// 授業（レッスンクエスト）。questSelect の /api/quest/enter/ の後に入り、授業の楽譜に合わせて
/// デッキのちびキャラを走らせ、タップでエールを送る。授業が終わるごとに休み時間（questRestTime）へ
/// 行き、戻ってきたら次の授業。最後の授業が終わったら QuestManager で /api/quest/endsignal/ を送り、
/// questResult へ進む。
/// </summary>
public class QuestLesson : SceneBase, UIReceiver
{
	/// <summary>
	/// 楽譜の1拍。data は楽譜の値そのもの（0 なら誰も出ない）、move は出発位置ごとの動き
	/// （下位3ビットが目標位置、その上2ビットが速さ、0 は出ない）。
	/// </summary>
	public class TimingData
	{
		/// <summary>
		/// Only whether this is zero is read; a zero beat skips the move array entirely.
		/// </summary>
		public int data;
		public int[] move;

		/// <summary>
		/// Splits the value into six 5-bit fields, lowest first. For 619 (11 + 19×32), move[0] = 11
		/// (target 3, speed 1) and move[1] = 19 (target 3, speed 2). Bits 30 and up are never read.
		/// </summary>
		public TimingData(int value)
		{
			data = value;
			move = new int[START_POSITION_COUNT];
			for (int pos = 0; pos < START_POSITION_COUNT; pos++) {
				move[pos] = (value >> (5 * pos)) & 31;
			}
		}
	}

	// ちびキャラの出発位置の数
	protected const int START_POSITION_COUNT = 6;
	// デッキの人数
	protected const int DECK_MEMBER_COUNT = 9;
	// 目標位置の表示を待つ時間（速さごと）
	private static readonly float[] TARGET_WAIT_TIME = { 0, 0.6f, 0.4f, 0.2f };

	// 授業の進み（シーンを出て休み時間から戻っても続きから）
	private static int s_nextQuestIndex = 0;

	// シーンの部品
	public LWFParts background;
	/// <summary>
	/// The theme character shown during the lesson; it may be null, and every use checks for that.
	/// </summary>
	public QuestChibiCharaController chibicharaController;
	/// <summary>
	/// Element i belongs to deck position i + 1; GetController returns null for positions past the
	/// array.
	/// </summary>
	public QuestChibiCharaController[] myClass_chibicharaController;
	/// <summary>
	/// Indexed by target position; DispTargetPosCallback ignores positions outside the array.
	/// </summary>
	public LWFParts[] targetPositionLWFPars;
	public List<UIParts> myClass_UIParts;
	public GameObject[] goList;

	protected GetText textDict;
	protected JsonParse data;

	// 授業の番号（0始まり）と教科
	protected int quest_index = 0;
	protected int current_subject_id = 0;
	// 授業の実行回数
	protected int execute_count = 0;

	// 楽譜
	protected string m_tempoStr = string.Empty;
	/// <summary>
	/// Seconds per beat: WaitBeat sums unpaused Time.deltaTime until it reaches this.
	/// </summary>
	protected float tempo_time = 1.0f;
	protected List<TimingData> TimingMap = new List<TimingData>();
	protected int all_timing_count = 0;
	/// <summary>
	/// Beats finished in the current lesson; compared against all_timing_count to close the last
	/// term.
	/// </summary>
	protected int now_count = 0;

	// 判定
	protected int now_point = 0;
	/// <summary>
	/// now_point and now_judgment_count hold one term's tap total and pass count; JudgeTerm zeroes
	/// both.
	/// </summary>
	protected int now_judgment_count = 0;
	/// <summary>
	/// Beats per judgment term, recomputed in PlayQuest with a minimum of 1 so the modulo there
	/// never divides by zero.
	/// </summary>
	protected int judgment_count = 1;
	/// <summary>
	/// Chibis spawned per term; the Action_ arrays count taps and summed tap grades per term.
	/// </summary>
	protected int[] TermTouchCount;
	protected int[] Action_TermTouchCount;
	protected int[] Action_TermScore;
	/// <summary>
	/// Points per lesson, indexed by quest_index; it is kept when returning from rest time and
	/// cleared only when a new quest starts.
	/// </summary>
	protected int[] term_score;
	/// <summary>
	/// Nine subject values taken from the theme character, then raised or lowered by each term
	/// result.
	/// </summary>
	protected float[] subject_result = new float[DECK_MEMBER_COUNT];

	// つながり（チェイン）ときずなブースト
	protected int m_nowChain = 0;
	/// <summary>
	/// Best chain over the whole quest; QuestLessonInit never resets it, and startTo does so only
	/// for a new quest.
	/// </summary>
	protected int m_maxChain = 0;
	protected bool is_kizuna_boost = false;
	/// <summary>
	/// Allows at most one kizuna boost per quest: KizunaBoostStart clears it and only a new quest
	/// sets it again.
	/// </summary>
	protected bool is_kizuna_boost_enable = true;
	/// <summary>
	/// True while the boost cut-in plays; PlayKizunaBoost spawns nothing until its end callback
	/// clears it.
	/// </summary>
	protected bool is_kizuna_boost_start_wait = false;
	/// <summary>
	/// Number of boost beats; each beat spawns up to three members.
	/// </summary>
	protected int kizun_boost_count = 0;
	protected List<int> kizuna_boost_target_pos = new List<int>();

	// 一時停止
	protected bool is_pause = false;
	/// <summary>
	/// True only while PlayQuest is stepping through beats.
	/// </summary>
	protected bool is_enable_stop = false;

	// 休み時間の質問
	protected int selectIndex = -1;
	protected JsonParse questionDataLeft;
	protected JsonParse questionDataRight;
	protected JsonParse questionDataCenter;
	protected int questionDataLeft_ID = 0;
	protected int questionDataRight_ID = 0;
	protected int questionDataCenter_ID = 0;

	// エリアボスに出会ったか
	protected bool is_firstEncount = false;

	/// <summary>
	/// UIReceiver members: nothing to reset and no delegate object.
	/// </summary>
	public void UIReceiverReset() {}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init()
	{
		// Runs before startTo; the null arrays are replaced with empty ones so later loops over
		// them need no null checks.
		base.Init();
		goList = new GameObject[3];
		goList[0] = GameObject.Find("questLesson/header");
		goList[1] = GameObject.Find("questLesson/footer");
		goList[2] = GameObject.Find("questLesson/sideMenuL");
		textDict = new GetText("ui_quest_lesson");
		if (myClass_chibicharaController == null) {
			myClass_chibicharaController = new QuestChibiCharaController[0];
		}
		if (targetPositionLWFPars == null) {
			targetPositionLWFPars = new LWFParts[0];
		}
		if (myClass_UIParts == null) {
			myClass_UIParts = new List<UIParts>();
		}
		QuestManager.instance.QuestDataInit();
	}

	/// <summary>
	/// 開始。args がなければクエストに入ったところ（授業0から）、あれば休み時間から戻ったところ。
	/// </summary>
	public override void startTo(object[] args)
	{
		// Hardware keys stay disabled for the whole lesson; the shown code enables them again only
		// just before the rest-time scene change and in both send callbacks.
		QuestManager manager = QuestManager.instance;
		Singleton<SceneManager>.instance.DisableHardKey();
		Singleton<SceneManager>.instance.setBackground("LWF/quest/Quest/class0" + manager.GetDifficulty(), SceneManager.BackgroundType.IMAGE);

		// Empty args means a fresh quest, so quest-wide state (chains, the boost allowance, lesson
		// scores) is reset; with args these carry over.
		if (args == null || args.Length == 0) {
			// 新しく始めたクエスト
			s_nextQuestIndex = manager.GetCurrentQuestIndex();
			manager.SendParameterClear();
			manager.SetCurrentRankData();
			m_nowChain = 0;
			m_maxChain = 0;
			is_kizuna_boost_enable = true;
			term_score = null;
		}
		quest_index = s_nextQuestIndex;
		StartLesson();
	}

	// 授業の数（クエストの教科リストの長さ）
	protected int LessonCount()
	{
		// Never returns 0: a null quest or an empty subject list counts as one lesson, so loops
		// and the last-lesson check still run once.
		JsonParse questData = QuestManager.instance.questData;
		int count = (questData != null) ? questData["subject_list"].Count : 0;
		return (count > 0) ? count : 1;
	}

	// 今の quest_index の授業を始める
	private void StartLesson()
	{
		// Order matters: per-lesson state is reset before the tempo and score of this quest_index
		// are read, and ReadTempoData sets current_subject_id before the title animation uses it.
		QuestManager manager = QuestManager.instance;
		QuestLessonInit();
		tempo_time = manager.GetCurrentTempo(quest_index);
		m_tempoStr = manager.GetCurrentMusic(quest_index);
		ReadTempoData();

		LWFParts lessonBoard = GetLWFParts("LessonBoard");
		if (lessonBoard != null) {
			// Shows a 1-based lesson number, so quest_index 0 displays as 1.
			lessonBoard.SetText("text_lessonNum", textDict["PERIODOFTIME"].Trans(new Hashtable { { "count", quest_index + 1 } }));
		}
		PlayStartTitleAnime();
	}

	/// <summary>
	/// 授業ごとの初期化：キャラクターの割り当てと状態のリセット
	/// </summary>
	protected void QuestLessonInit()
	{
		// Called at the start of every lesson, including the first after returning from rest time.
		QuestManager manager = QuestManager.instance;
		is_pause = false;
		is_enable_stop = false;
		is_kizuna_boost = false;
		is_kizuna_boost_start_wait = false;
		is_firstEncount = false;
		kizuna_boost_target_pos = new List<int>();
		selectIndex = -1;
		// Created once per quest with at least ten slots; for 3 lessons it still holds 10.
		if (term_score == null) {
			// 授業ごとの得点（授業の数より多めに取っておく）
			term_score = new int[Mathf.Max(LessonCount(), 10)];
		}

		// テーマキャラクターの教科の値
		for (int i = 0; i < subject_result.Length; i++) {
			// Reads keys subject_01 to subject_09; without a theme character every value starts at
			// 0.
			subject_result[i] = (manager.ThemeCharactor != null) ? manager.ThemeCharactor.Data["subject_0" + (i + 1)].ToFloat() : 0;
		}

		MUserDeck.MDeck deck = manager.GetCurrentDeck();
		// Callbacks are attached again each lesson and every chibi is hidden until FrameIn shows
		// it. An empty deck slot leaves that controller's character ID unchanged.
		for (int i = 0; i < myClass_chibicharaController.Length; i++) {
			QuestChibiCharaController controller = myClass_chibicharaController[i];
			controller.SetTouchCallback(TouchCallback);
			controller.SetDispTargetPosCallback(DispTargetPosCallback);
			controller.SetDeckIndex(i + 1);
			MPlayerCard card = deck[i + 1];
			if (card != null) {
				controller.SetCharactorID(card.Charactor.pk);
			}
			controller.gameObject.SetActive(false);
		}
		if (chibicharaController != null && manager.ThemeCharactor != null) {
			chibicharaController.SetCharactorID(manager.ThemeCharactor.Charactor.pk);
		}
		foreach (LWFParts target in targetPositionLWFPars) {
			target.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 楽譜（カンマ区切りの数値、1つが1拍）を TimingMap に読み込み、授業の教科を決める
	/// </summary>
	protected void ReadTempoData()
	{
		// Every comma-separated item must parse as an integer, or int.Parse throws; "619, 0, 11"
		// gives three beats, the middle one empty.
		TimingMap = new List<TimingData>();
		if (!string.IsNullOrEmpty(m_tempoStr)) {
			foreach (string value in m_tempoStr.Split(',')) {
				TimingMap.Add(new TimingData(int.Parse(value.Trim())));
			}
		}
		all_timing_count = TimingMap.Count;
		current_subject_id = QuestManager.instance.GetQuestSubjectListID(quest_index);
	}

	#region タイトル
	// 授業開始のタイトル（start）の後、タイトルを下げながら授業の準備をする
	private void PlayStartTitleAnime()
	{
		// The start label shows the "start" message. When it ends, the "end" label is queued and
		// the screen is set up behind it, and the end callback of that label starts the lesson.
		LWFParts title = GetLWFParts("TitleMC");
		title.ClearChain();
		title.gameObject.SetActive(true);
		ChainData start = new ChainData(title.lwfSearchMovieInstance("titleMC"), "start");
		start.m_StartCallback = TitleMCStart;
		start.m_StartCallbackArgs = new object[] { "start" };
		start.m_EndCallback = (LWF.Movie target, string playLabel, object[] args) => {
			ChainData end = new ChainData(title.lwfSearchMovieInstance("titleMC"), "end");
			end.m_EndCallback = StartTitleAnimeEnd;
			title.AddChain(new ChainData[] { end });
			startAnimeSet();
		};
		title.AddChain(new ChainData[] { start });
		SoundManager.instance.playSE("Sound/SE/s_chime");
	}

	/// <summary>
	/// タイトルの文言（start / end）を出す
	/// </summary>
	protected void TitleMCStart(LWF.Movie target, string playLabel, object[] args)
	{
		LWF.Movie message = target.SearchMovieInstance("message", true);
		if (message != null && args != null && args.Length > 0) {
			message.GotoAndStop((string)args[0]);
		}
	}

	/// <summary>
	/// 開始タイトルが消えたら授業を始める
	/// </summary>
	protected void StartTitleAnimeEnd(LWF.Movie target, string playLabel, object[] args)
	{
		GetLWFParts("TitleMC").gameObject.SetActive(false);
		// The title has fully cleared here, so beats start only after the title animation.
		SetQuestAnime(QuestManager.instance.questData);
	}

	/// <summary>
	/// 授業の画面を用意する
	/// </summary>
	protected void startAnimeSet()
	{
		// The chain display shows the value carried over from earlier lessons, and the progress
		// bar starts empty.
		if (background != null) {
			background.gameObject.SetActive(true);
		}
		if (chibicharaController != null) {
			chibicharaController.gameObject.SetActive(true);
			chibicharaController.SetSubjectIdle(current_subject_id);
		}
		SetChain(m_nowChain);
		SetProgressBar(0, all_timing_count, false);
	}

	/// <summary>
	/// 終了タイトルを出してから、休み時間を挟まずに次の授業へ
	/// </summary>
	protected void PlayEndTitleAnime_GoNextLesson()
	{
		// Reached when no rest-time question was chosen; quest_index has already been advanced by
		// PlayQuest.
		LWFParts title = GetLWFParts("TitleMC");
		title.gameObject.SetActive(true);
		ChainData chain = new ChainData(title.lwfSearchMovieInstance("titleMC"), "start");
		chain.m_StartCallback = TitleMCStart;
		chain.m_StartCallbackArgs = new object[] { "end" };
		chain.m_EndCallback = (LWF.Movie target, string playLabel, object[] args) => {
			s_nextQuestIndex = quest_index;
			// 連鎖の終了コールバックの中では連鎖を組み直せないので、次のフレームで始める
			StartCoroutine(StartLessonNextFrame());
		};
		title.AddChain(new ChainData[] { chain });
	}

	private IEnumerator StartLessonNextFrame()
	{
		// Waits one frame so the title chain that called this has finished before StartLesson
		// builds a new one.
		yield return null;
		StartLesson();
	}
	#endregion

	/// <summary>
	/// 授業の進行を始める
	/// </summary>
	protected virtual void SetQuestAnime(JsonParse json)
	{
		// Every parameter movie is reset to frame 1 and each value is shown to one decimal, for
		// example 12.345 as "12.3".
		data = json;
		for (int i = 1; i <= subject_result.Length; i++) {
			LWF.Movie point_MC = MC("paramUpDownMC" + i);
			if (point_MC != null) {
				point_MC.GotoAndStop(1);
			}
			SetText("text_subjectNum" + i, string.Format("{0:f1}", subject_result[i - 1]));
		}
		// Started by name so that StopCoroutine by name can stop an earlier run before the new one
		// begins.
		StopCoroutine("PlayQuest");
		StartCoroutine("PlayQuest");
	}

	/// <summary>
	/// 授業の進行：楽譜の拍ごとにちびキャラを出し、判定区間ごとに教科の結果を出す
	/// </summary>
	private IEnumerator PlayQuest()
	{
		QuestManager manager = QuestManager.instance;
		MUserDeck.MDeck deck = manager.GetCurrentDeck();
		// Never below 1, which keeps the term arrays non-empty and the term clamps below at 0 or
		// above.
		int determination_count = Mathf.Max(1, manager.GetNumberOfDeterminations());
		TermTouchCount = new int[determination_count];
		Action_TermTouchCount = new int[determination_count];
		Action_TermScore = new int[determination_count];
		// Ceiling division: 20 beats over 3 terms gives 7, so terms close after beats 7, 14 and
		// 20.
		judgment_count = Mathf.Max(1, (all_timing_count + determination_count - 1) / determination_count);
		now_count = 0;
		now_point = 0;
		now_judgment_count = 0;
		is_enable_stop = true;

		// The rotation persists across beats, so successive spawns go to the next deck member even
		// when a slot is empty.
		int deck_index = 1;
		int term = 0;
		foreach (TimingData timing_data in TimingMap) {
			// A boost triggered by a tap runs in full before the next beat's spawns and uses the
			// current term.
			if (is_kizuna_boost) {
				yield return StartCoroutine(PlayKizunaBoost(term));
			}
			if (timing_data.data != 0) {
				for (int pos = 0; pos < timing_data.move.Length; pos++) {
					if (timing_data.move[pos] <= 0) {
						continue;
					}
					QuestChibiCharaController controller = GetController(deck_index);
					if (deck[deck_index] != null && controller != null) {
						// The clamp keeps a term past the last judgment within the array.
						TermTouchCount[Mathf.Min(term, determination_count - 1)]++;
						controller.gameObject.SetActive(true);
						controller.SetKizunaBoost(false);
						// The low three bits give the target position and the next two bits give
						// the speed, for example 19 gives target 3 and speed 2.
						controller.FrameIn(pos, timing_data.move[pos] & 7, (timing_data.move[pos] >> 3) & 3, term);
					}
					// Wraps positions 1 to 9: 9 becomes 1, and 3 becomes 4.
					deck_index = (deck_index % DECK_MEMBER_COUNT) + 1;
				}
			}
			yield return StartCoroutine(WaitBeat());
			now_count++;
			// The final beat always closes a term, even a short one, such as beat 20 with 7 beats
			// per term.
			if (now_count % judgment_count == 0 || now_count == all_timing_count) {
				JudgeTerm(term);
				term++;
			}
			SetProgressBar(now_count, all_timing_count, true);
		}
		is_enable_stop = false;
		// Waits until every chibi has left, so all taps for this lesson are counted before its
		// score is stored.
		while (AnyCharactorActive(false)) {
			yield return null;
		}
		// A lesson with no beats still judges once, so a result is shown.
		if (all_timing_count == 0) {
			JudgeTerm(0);
		}

		// The manager gets a 1-based lesson number.
		manager.SetTermScore(quest_index + 1, term_score[quest_index]);
		manager.IncExecuteCount();
		execute_count++;
		quest_index++;
		// Kept in the static field so the next lesson continues from here after the scene is left
		// for rest time.
		s_nextQuestIndex = quest_index;
		if (quest_index < LessonCount()) {
			PlayRestTimeSelect();
		} else {
			SendQuestEnd();
		}
	}

	// 1拍待つ（一時停止中は数えない）
	private IEnumerator WaitBeat()
	{
		// Paused frames add no time, and a pause still active once the beat time is reached holds
		// the beat until resumed.
		float wait_time = 0.0f;
		while (tempo_time > wait_time) {
			yield return null;
			if (!is_pause) {
				wait_time += Time.deltaTime;
			}
		}
		while (is_pause) {
			yield return null;
		}
	}

	// デッキの位置（1〜9）のちびキャラ
	private QuestChibiCharaController GetController(int deck_index)
	{
		int index = deck_index - 1;
		// Deck positions are 1-based, so position 1 maps to element 0; any position past the array
		// gives null.
		return (index < myClass_chibicharaController.Length) ? myClass_chibicharaController[index] : null;
	}

	// 画面に出ているちびキャラがいるか
	private bool AnyCharactorActive(bool onlyKizunaBoost)
	{
		foreach (QuestChibiCharaController controller in myClass_chibicharaController) {
			// With onlyKizunaBoost set, only chibis spawned by the boost count.
			if (controller.gameObject.activeSelf && (!onlyKizunaBoost || controller.GetKizunaBoost())) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 判定区間の結果：タップの平均から成功の種類を抽選し、テーマキャラクターの教科アクションを出す
	/// </summary>
	private void JudgeTerm(int term)
	{
		QuestManager manager = QuestManager.instance;
		// Average grade over every pass in the term; misses count but add nothing, so taps of 4
		// and 3 plus one miss give 7/3 ≈ 2.33.
		float point = (now_judgment_count > 0) ? (float)now_point / (float)now_judgment_count : 0.0f;
		int result_action = manager.GetActionResult(point);
		// current_subject_id is 1-based and clamped into the array, and the value is truncated, so
		// 12.7 is passed as 12.
		int result_index = manager.GetThemeCharactorSubjectResult(current_subject_id, result_action, (int)subject_result[Mathf.Clamp(current_subject_id - 1, 0, subject_result.Length - 1)]);
		manager.SetLessonResult(result_index);
		if (chibicharaController != null) {
			chibicharaController.SetSubjectAction(current_subject_id, result_action, null, null, SubjectResultAnimeStartCallback, null, new object[] { result_index });
		} else {
			// Without a theme chibi the values are updated at once instead of from the animation
			// callback.
			SubjectResultAnimeStartCallback(null, string.Empty, new object[] { result_index });
		}
		now_point = 0;
		now_judgment_count = 0;
	}

	/// <summary>
	/// 教科の結果を表示に反映する
	/// </summary>
	protected void SubjectResultAnimeStartCallback(LWF.Movie target, string playLabel, object[] args)
	{
		int result_index = (int)args[0];
		// A result index of 0 or below leaves every value unchanged.
		if (result_index <= 0) {
			return;
		}
		JsonParse result = QuestManager.instance.GetThemeCharactorSubjectResultData(current_subject_id, result_index);
		for (int i = 1; i <= subject_result.Length; i++) {
			float up = result["subject_" + i].ToFloat();
			if (up == 0) {
				continue;
			}
			// Each nonzero delta updates the value and plays up or down, for example +0.5 turns
			// 12.3 into 12.8.
			subject_result[i - 1] += up;
			LWF.Movie point_MC = MC("paramUpDownMC" + i);
			if (point_MC != null) {
				point_MC.GotoAndPlay(up > 0 ? "up" : "down");
			}
			SetText("text_subjectNum" + i, string.Format("{0:f1}", subject_result[i - 1]));
		}
	}

	#region タップ
	/// <summary>
	/// ちびキャラがタップされた（is_touch）か、タップされずに走り抜けた
	/// </summary>
	protected void TouchCallback(QuestChibiCharaController controller, int pos, float dist, bool is_touch)
	{
		// Uses the term the chibi was spawned in, not the current one, so a late tap still counts
		// toward its own term.
		int term = Mathf.Min(controller.GetCurrentTerm(), Action_TermTouchCount.Length - 1);
		// Counted for taps and misses alike, which lowers the term average when chibis are missed.
		now_judgment_count++;
		if (!is_touch) {
			// 取りこぼし：つながりが切れる
			m_nowChain = 0;
			SetChain(m_nowChain);
			return;
		}

		// 目標位置に近いほど良い（1 bad 〜 4 excellent）
		int result = 1;
		// Closer is better: a distance of 45 falls below 60 and grades 3.
		if (dist < 20.0f) {
			result = 4;
		} else if (dist < 60.0f) {
			result = 3;
		} else if (dist < 120.0f) {
			result = 2;
		}
		SoundManager.instance.playSE("Sound/SE/yell");
		controller.SetYellSuccessAction(result);
		QuestManager.instance.SetYellResult(controller.GetCharactorID());

		now_point += result;
		Action_TermTouchCount[term]++;
		Action_TermScore[term] += result;
		// Boost chibis score double, so a grade 4 tap is worth 800 instead of 400.
		term_score[quest_index] += result * (controller.GetKizunaBoost() ? 200 : 100);

		m_nowChain++;
		m_maxChain = Mathf.Max(m_maxChain, m_nowChain);
		SetChain(m_nowChain);

		int kizuna_chain = QuestManager.instance.GetKizunaChainCount();
		// With a threshold of 10, the tenth tap in a row starts the boost, and only if none has
		// run yet this quest; PlayQuest plays it before the next beat.
		if (is_kizuna_boost_enable && !is_kizuna_boost && kizuna_chain > 0 && m_nowChain >= kizuna_chain) {
			is_kizuna_boost = true;
			kizun_boost_count = QuestManager.instance.GetKizunaBoostCount();
			QuestManager.instance.SetKizunaUp(controller.GetCharactorID());
		}
	}

	/// <summary>
	/// 目標位置の表示。表示したら速さに応じて待ってから callback（フレームアウト）を呼ぶ。
	/// </summary>
	protected virtual void DispTargetPosCallback(int pos, bool disp, int speed, System.Action callback)
	{
		// An out-of-range position shows nothing, but the frame-out callback still waits and runs.
		if (pos >= 0 && pos < targetPositionLWFPars.Length) {
			LWFParts target = targetPositionLWFPars[pos];
			target.gameObject.SetActive(disp);
			if (disp) {
				target.lwfSearchMovieInstance("circleMC").GotoAndPlay(1);
			}
		}
		if (disp && callback != null) {
			// The speed is clamped to the table, so speed 2 waits 0.4 s and any speed above 3
			// waits as speed 3.
			StartCoroutine(WaitTargetPos(TARGET_WAIT_TIME[Mathf.Clamp(speed, 0, TARGET_WAIT_TIME.Length - 1)], callback));
		}
	}

	private IEnumerator WaitTargetPos(float time, System.Action callback)
	{
		float wait_time = 0.0f;
		// Keeps waiting while paused even after the time has run out.
		while (wait_time < time || is_pause) {
			yield return null;
			if (!is_pause) {
				wait_time += Time.deltaTime;
			}
		}
		callback();
	}

	/// <summary>
	/// つながりの表示
	/// </summary>
	protected void SetChain(int chain)
	{
		SetText("text_chainNum", chain.ToString());
		int kizuna_chain = QuestManager.instance.GetKizunaChainCount();
		if (kizuna_chain > 0) {
			// The gauge stays full past the threshold, so a chain of 15 against 10 fills it.
			SetBar("gaugeMC", Mathf.Min(chain, kizuna_chain), kizuna_chain, "KizunaGauge");
		}
	}

	/// <summary>
	/// 授業の進み具合の表示
	/// </summary>
	protected void SetProgressBar(int now, int all, bool anime)
	{
		// A total of at least 1 keeps a lesson with no beats from dividing by zero in the bar.
		SetBar("progressGaugeMC", now, Mathf.Max(all, 1), "ProgressBar");
	}
	#endregion

	#region きずなブースト
	// ブーストの間はデッキのキャラを決まった回数だけ空いている場所へ出す
	private IEnumerator PlayKizunaBoost(int term)
	{
		// Waits for the screen to clear, plays the cut-in, then spawns up to three members per
		// boost beat while the gauge drains, for example to 4/5 after the first of five beats.
		QuestManager manager = QuestManager.instance;
		MUserDeck.MDeck deck = manager.GetCurrentDeck();
		while (AnyCharactorActive(false)) {
			yield return null;
		}
		KizunaBoostStart();
		while (is_kizuna_boost_start_wait) {
			yield return null;
		}
		int deck_index = 1;
		for (int cnt = 0; cnt < kizun_boost_count; cnt++) {
			// Shuffling the six starts and taking the first three gives each boost chibi its own
			// start position.
			List<int> start_list = new List<int> { 0, 1, 2, 3, 4, 5 };
			Shuffle(start_list);
			for (int i = 0; i < 3; i++) {
				QuestChibiCharaController controller = GetController(deck_index);
				if (deck[deck_index] != null && controller != null) {
					int start_pos = start_list[i];
					// The integer Random.Range excludes its upper bound, so targets are 1 to 5 and
					// speeds 1 or 2.
					int target_pos = Random.Range(1, 6);
					controller.gameObject.SetActive(true);
					controller.SetKizunaBoost(true);
					controller.FrameIn(start_pos, target_pos, Random.Range(1, 3), term);
					kizuna_boost_target_pos.Add(controller.GetDispTargetPosition());
				}
				deck_index = (deck_index % DECK_MEMBER_COUNT) + 1;
			}
			yield return StartCoroutine(WaitBeat());
			SetBar("gaugeMC", kizun_boost_count - cnt - 1, kizun_boost_count, "KizunaGauge");
		}
		// Only boost chibis are awaited before the boost is cleared.
		while (AnyCharactorActive(true)) {
			yield return null;
		}
		KizunaBoostEnd();
		is_kizuna_boost = false;
	}

	/// <summary>
	/// きずなブースト開始：カットインを出し、終わったらブーストの表示にする
	/// </summary>
	protected virtual void KizunaBoostStart()
	{
		// The allowance is spent here, so the boost cannot trigger again this quest.
		is_kizuna_boost_start_wait = true;
		is_kizuna_boost_enable = false;
		LWFParts cutIn = GetLWFParts("CutIn");
		PlayerCharactor theme = QuestManager.instance.ThemeCharactor;
		cutIn.gameObject.SetActive(true);
		if (theme != null) {
			cutIn.SetTexture("0_cutInImg", theme.Charactor.GetImagePath(ImageSize.Medium));
		}
		ChainData chain = new ChainData(cutIn.lwfSearchMovieInstance("cutInMC"), "start");
		// Releases PlayKizunaBoost's wait only after the cut-in finishes.
		chain.m_EndCallback = (LWF.Movie target, string playLabel, object[] args) => {
			cutIn.gameObject.SetActive(false);
			GetLWFParts("KizunaBoostBG").gameObject.SetActive(true);
			GetLWFParts("KizunaBoostLine").gameObject.SetActive(true);
			SoundManager.instance.playBGMWithCrossFade("BGM/battle01");
			is_kizuna_boost_start_wait = false;
		};
		cutIn.AddChain(new ChainData[] { chain });
	}

	/// <summary>
	/// きずなブースト終了
	/// </summary>
	protected void KizunaBoostEnd()
	{
		GetLWFParts("KizunaBoostBG").gameObject.SetActive(false);
		GetLWFParts("KizunaBoostLine").gameObject.SetActive(false);
		foreach (QuestChibiCharaController controller in myClass_chibicharaController) {
			controller.SetKizunaBoost(false);
		}
		kizuna_boost_target_pos.Clear();
		// The chain restarts at zero after a boost.
		m_nowChain = 0;
		SetChain(m_nowChain);
		SoundManager.instance.playBGMWithCrossFade(Seisyunhime.SceneBGMList["questLesson"]);
	}

	/// <summary>
	/// リストの並びをばらばらにする
	/// </summary>
	protected void Shuffle(List<int> list)
	{
		// Fisher–Yates swap from the end, so every ordering is equally likely.
		for (int i = list.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			int tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
	#endregion

	#region 一時停止
	protected void Pause()
	{
		// WaitBeat and WaitTargetPos stop counting time while this flag is set.
		is_pause = true;
		foreach (QuestChibiCharaController controller in myClass_chibicharaController) {
			controller.Pause();
		}
	}

	protected void Resume()
	{
		is_pause = false;
		foreach (QuestChibiCharaController controller in myClass_chibicharaController) {
			controller.Resume();
		}
	}
	#endregion

	#region 休み時間
	/// <summary>
	/// デッキの位置（1〜9）のカードの、教科の種類に合ったパラメータ
	/// </summary>
	protected int GetParam(int subject_id, int deck_index)
	{
		// A card's Vit counts for category 1, Chr for 3 and Int for all else; an empty slot adds
		// 0.
		MPlayerCard card = QuestManager.instance.GetCurrentDeck()[deck_index];
		if (card == null) {
			return 0;
		}
		switch (GetSubjectCategory(subject_id)) {
		case 1:
			return card.Vit;
		case 3:
			return card.Chr;
		default:
			return card.Int;
		}
	}

	/// <summary>
	/// 教科の種類：1 運動（体育、家庭科）、2 知識（国語、数学、英語、理科、社会）、3 感性（美術、音楽）
	/// </summary>
	protected int GetSubjectCategory(int subject_id)
	{
		if (subject_id == 6 || subject_id == 7) {
			return 1;
		}
		if (subject_id == 8 || subject_id == 9) {
			return 3;
		}
		return 2;
	}

	// デッキのキャラから休み時間の質問を選ぶ。質問がなければそのまま次の授業へ。
	private void PlayRestTimeSelect()
	{
		QuestManager manager = QuestManager.instance;
		int param_total = 0;
		// The total covers all nine deck positions for the subject just finished.
		for (int deck_index = 1; deck_index <= DECK_MEMBER_COUNT; deck_index++) {
			param_total += GetParam(current_subject_id, deck_index);
		}
		questionDataLeft = null;
		questionDataRight = null;
		questionDataCenter = null;
		questionDataLeft_ID = manager.ChoiceQuestion(manager.GetCurrentDeckCharacorIDList(), GetSubjectCategory(current_subject_id), param_total);
		// An ID of 0 or below means no question, so the rest scene is skipped and the next lesson
		// starts here.
		if (questionDataLeft_ID <= 0) {
			PlayEndTitleAnime_GoNextLesson();
			return;
		}
		questionDataLeft = manager.GetQuestionData(questionDataLeft_ID);
		selectIndex = questionDataLeft_ID;

		LWFParts title = GetLWFParts("TitleMC");
		title.gameObject.SetActive(true);
		ChainData chain = new ChainData(title.lwfSearchMovieInstance("titleMC"), "start");
		chain.m_StartCallback = TitleMCStart;
		chain.m_StartCallbackArgs = new object[] { "end" };
		chain.m_EndCallback = (LWF.Movie target, string playLabel, object[] args) => {
			Singleton<SceneManager>.instance.EnableHardKey();
			// Passing a non-empty args array means startTo on return treats it as a continuing
			// quest.
			Singleton<SceneManager>.instance.changeScene("questRestTime", new object[] { selectIndex }, true, true, false);
		};
		title.AddChain(new ChainData[] { chain });
	}
	#endregion

	// 最後の授業の後：結果を送り、QuestManager が questResult へ進める
	private void SendQuestEnd()
	{
		QuestManager manager = QuestManager.instance;
		int total_score = 0;
		List<int> result_list = new List<int>();
		// Only the first LessonCount slots of term_score count toward the total.
		for (int i = 0; i < LessonCount(); i++) {
			total_score += term_score[i];
			result_list.Add(term_score[i]);
		}
		manager.SetTotalScore(total_score, m_maxChain);
		// Here quest_index equals the number of lessons played.
		manager.SetSendQuestData(quest_index, m_nowChain, m_maxChain, result_list,
			(HTTP.ResponseMessage response) => {
				Singleton<SceneManager>.instance.EnableHardKey();
			},
			(HTTP.ResponseMessage response) => {
				Singleton<SceneManager>.instance.EnableHardKey();
			});
		manager.SendQuestData();
	}
}

/*
 * Keeps one quest session's data in a single shared manager: master tables read from MasterData,
 * the player's decks and current deck index, the JSON for the running quest, and the results
 * gathered during play that are posted to the server when the quest ends. Master tables fill
 * lazily. QuestDataLoader (spread over frames) or QuestDataInit (blocking) builds each table only
 * while it is null, several getters build their own table on demand, and DataClear nulls tables so
 * the next load rereads them. SetDecks and SetQuestData must run before the deck and quest
 * getters, because those read the state these two cache. Play code records results through the Set
 * methods, SetSendQuestData builds the end-of-quest request, and SendQuestData sends it. On
 * success the accumulated results are cleared and the scene changes; on failure a popup offers to
 * resend the same request. Every random choice goes through Lottery, a weighted draw over an
 * id-to-weight dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HTTP;
using JSON;

namespace Quest {
	/// <summary>
	/// State falls into four groups: cached master tables (null until loaded), deck and relation
	/// data set from server responses, the current quest JSON with its cached master row, and
	/// per-quest result accumulators that SendParameterClear and SendSuccess reset.
	/// </summary>
	public class QuestManager : Singleton<QuestManager> {
		/************************************************
		 * フィールド
		 ***********************************************/
		// 演出
		private MovieChainer mm = null;

		// 難易度
		private int currentDifficulty = 0;

		// クエストのmodelChainを保持したリスト
		private Dictionary<int, string> QuestModelMap = new Dictionary<int, string>
		{
			{ 1, "quest.charactorquest" },
		};

		// デック系
			// メインの12枚のデッキ
				private MUserDeck.MDeck[] QuestDeckList;
				/// <summary>
				/// JSON keyed by deck type; GetReaderSkill indexes it with the current deck's Type,
				/// so it needs both SetReaderSkill and SetDecks first.
				/// </summary>
				private JsonParse readerSkill;				// Readerのスキル
				// チェインスキル情報
				private List<QuestChainData> DeckChainSkillList;
				// なかよし度一覧
				private List<QuestRelationData> DeckRelationList;
				// 現在使っているデッキインデックス
				private int currentDeckIdx = 0;
			// プレイヤー
			public JsonParse questData;
			// プレイヤーキャラクター
			public PlayerCharactor[] DeckCharactorList;
			/// <summary>
			/// GetDeckRelationGrade and GetThemeCharaFriend dereference this without a null check,
			/// so it must be assigned before either is called.
			/// </summary>
			public PlayerCharactor ThemeCharactor;
			// ストーリー閲覧状態
			public JsonParse archive_list;			// ストーリー閲覧状態

		// マスタ系
			// クエスト基本情報
			private QuestMasterData questMasterData;
			// 休み時間報酬情報
			private Dictionary<int, List<RestTimeRewardData>> restTimeReward_Dict;
			// クエスト系マスタデータ
			private Dictionary<string, Dictionary<int, QuestMasterData>> QuestMasterData_Dict;
			// 楽譜データ
			private Dictionary<int, QuestMusicalScore> questMusicalScoreTable;
			// ランダム値
			private List<QuestSuccessProbabilityData> questSuccessProbabilityTable;
			// キャラクター別演目結果
			private Dictionary<int, Dictionary<int, ThemeCharactorSubjectResultData>> themeCharactorSubjectResultTable;
			// 出題可能な質問
			private List<QuestUnlockCondition> questUnlockConditionData;
			// 問題文
			private Dictionary<int, Question> questionTable;
			// 回答文
			private Dictionary<int, List<Answer>> questAnswerTable;

		// ピックアップ対象キャラクターリスト
		// ドリームクエスト用
		private List<int> pickup_charactor_list;

		// ランク情報系
			private Dictionary<int,int> currentQuestRankToConditions;
			// カードのランクアップ必要経験値情報
			private List<RankExpData> rankExperience;

		// 送信系データ
			private List<Dictionary<string, int>> question_result_list = new List<Dictionary<string, int>>();		// 質問結果
			/// <summary>
			/// Ids appended by SetLessonResult and sent as "lesson_result"; SendDataExested needs
			/// at least one entry here.
			/// </summary>
			private List<int> lesson_result = new List<int>();														// レッスン結果
			/// <summary>
			/// Set by SetTotalScore and sent as "total_score".
			/// </summary>
			private int total_score;																				// 全体のスコア
			/// <summary>
			/// Set together with total_score by SetTotalScore and sent as "total_chain_count".
			/// </summary>
			private int total_chaincount;																			// 全体でのつながったか？？
			/// <summary>
			/// Filled by SetTermScore, where the first score written for an index is kept and later
			/// writes for that index are ignored.
			/// </summary>
			private Dictionary<int, int> term_score = new Dictionary<int, int>();									// 比ごとのスコア 0:index 1:score
			/// <summary>
			/// Character ids appended once per SetYellResult call, so one character can appear
			/// several times; sent as "yell_result".
			/// </summary>
			private List<int> yell_result = new List<int>();														// エール確認用
			/// <summary>
			/// Incremented by IncExecuteCount; SendDataExested reports data as ready only while
			/// this is above zero.
			/// </summary>
			private int execute_count = 0;																			// 次の日に移行した数
			/// <summary>
			/// Maps character id to the number of SetKizunaUp calls for it; sent as "kizuna_up".
			/// </summary>
			private Dictionary<int, int> kizunaUpCounter = new Dictionary<int, int>();								// 絆ポイント変動値
			/// <summary>
			/// Raised by SetRaidBossEncount and lowered again by SendParameterClear and
			/// SendSuccess.
			/// </summary>
			private bool is_raid_encount = false;																	// レイドバトルに合った

			// サーバへリクエストするRequestMessage
			private HTTP.RequestMessage request = null;
			// サーバから返却されてレスポンスを受け取るcallback
			private	System.Action<HTTP.ResponseMessage>	m_callback = null;
			/// <summary>
			/// Called from the failure popup's second button, just before the scene returns to
			/// questSelect; m_callback is called on success instead.
			/// </summary>
			private	System.Action<HTTP.ResponseMessage>	m_fail_callback = null;

		// リクエスト失敗時のリトライ用
		private List<int> tmpResultList = null;

		// カードのランク表示パラメーター一時保存
		public Dictionary<string,CardRankTempData> cardRankTempoDatas;

		/*======================================================================*/

		private enum RANK_BOOST_TYPE {
			/// <summary>
			/// Values are compared with the boost_type column of card.rankexperienceboostmaster;
			/// AddRankExperience picks from 5 to 10 by result grade and the rare flag.
			/// </summary>
			CardBuildup = 1,
			CharactorBuildup = 2,
			RareMission = 3,
			Battle = 4,
			Question_A = 5,
			Question_B = 6,
			Question_C = 7,
			RareQuestion_A = 8,
			RareQuestion_B = 9,
			RareQuestion_C = 10,
			BattleLevel = 11,
		};

		/// <summary>
		/// One row of quest.resttimereward; id is the row key, and rows are grouped by question_id
		/// in restTimeReward_Dict. The three probability fields are lottery weights for result
		/// grades A, B and C.
		/// </summary>
		public struct RestTimeRewardData {
			public int id;
			public int question_id;
			public int entity_id;
			public int quantity;
			/// <summary>
			/// The weights pass through UInt16 casts, so a master value above 65535 wraps and a
			/// negative one turns into a large positive weight.
			/// </summary>
			public UInt16 probability_A;
			public UInt16 probability_B;
			public UInt16 probability_C;
			public UInt16 entity_type;

			public RestTimeRewardData( int _id, JsonParse _data) {
				id = _id;
				question_id = _data["question_id"].ToInt();
				probability_A = (UInt16)_data["probability_A"].ToInt();
				probability_B = (UInt16)_data["probability_B"].ToInt();
				probability_C = (UInt16)_data["probability_C"].ToInt();
				entity_id = _data["entity_id"].ToInt();
				entity_type = (UInt16)_data["entity_type"].ToInt();
				// quantity is an int field but is cast through UInt16, so it is limited to
				// 0..65535 like the weights.
				quantity = (UInt16)_data["quantity"].ToInt();
			}

			/// <summary>
			/// Returns the weight for a grade letter. Any other string gives 0, and
			/// ChoiceRestTimeReward leaves rows with weight 0 out of the draw.
			/// </summary>
			public int GetProbability(string grade) {
				switch (grade) {
				case "A":
					return (int)probability_A;
				case "B":
					return (int)probability_B;
				case "C":
					return (int)probability_C;
				default:
					return 0;
				}
			}

			/// <summary>
			/// Builds JSON by string concatenation for GetRestTImeRewardData; id is not written,
			/// and the numbers use their default ToString form.
			/// </summary>
			public string GetJsonString() {
				return "{" +
					"\"question_id\":" + question_id + "," +
					"\"probability_A\":" + probability_A + "," +
					"\"probability_B\":" + probability_B + "," +
					"\"probability_C\":" + probability_C + "," +
					"\"entity_id\":" + entity_id + "," +
					"\"entity_type\":" + entity_type + "," +
					"\"quantity\":" + quantity + "}";
			}
		}

		/// <summary>
		/// One row of a quest model table. Most values come in morning, noon and evening variants,
		/// which the getters pick by difficulty 1, 2 and 3. The constructor narrows ints to Byte
		/// and UInt16, so out-of-range master values wrap.
		/// </summary>
		public struct QuestMasterData {
			public String name;
			public int card_id;
			public Byte subject_id;
			public UInt16 charactor_id;
			public Byte consume_morning;
			public Byte consume_noon;
			public Byte consume_evening;
			public UInt16 experience_morning;
			public UInt16 experience_noon;
			public UInt16 experience_evening;
			public UInt16 money_morning;
			public UInt16 money_noon;
			public UInt16 money_evening;
			public UInt16 musicalscore_morning;
			public UInt16 musicalscore_noon;
			public UInt16 musicalscore_evening;
			public UInt16 clear_reward_group_id_morning;
			public UInt16 clear_reward_group_id_noon;
			public UInt16 clear_reward_group_id_evening;

			public QuestMasterData( JsonParse _data ) {
				name = _data["name"].ToString();
				card_id = _data["card_id"].ToInt();
				charactor_id = (UInt16)_data["charactor_id"].ToInt();
				subject_id = (Byte)_data["subject_id"].ToInt();
				consume_morning = (Byte)_data["consume_morning"].ToInt();
				consume_noon = (Byte)_data["consume_noon"].ToInt();
				consume_evening = (Byte)_data["consume_evening"].ToInt();
				experience_morning = (UInt16)_data["experience_morning"].ToInt();
				experience_noon = (UInt16)_data["experience_noon"].ToInt();
				experience_evening = (UInt16)_data["experience_evening"].ToInt();
				money_morning = (UInt16)_data["money_morning"].ToInt();
				money_noon = (UInt16)_data["money_noon"].ToInt();
				money_evening = (UInt16)_data["money_evening"].ToInt();
				// The master keys carry an "_id" that the field names drop:
				// musicalscore_id_morning fills musicalscore_morning, and so on.
				musicalscore_morning = (UInt16)_data["musicalscore_id_morning"].ToInt();
				musicalscore_noon = (UInt16)_data["musicalscore_id_noon"].ToInt();
				musicalscore_evening = (UInt16)_data["musicalscore_id_evening"].ToInt();
				clear_reward_group_id_morning = (UInt16)_data["clear_reward_group_id_morning"].ToInt();
				clear_reward_group_id_noon = (UInt16)_data["clear_reward_group_id_noon"].ToInt();
				clear_reward_group_id_evening = (UInt16)_data["clear_reward_group_id_evening"].ToInt();
			}
		}

		/// <summary>
		/// One row of quest.musicalscore keyed by score id. It holds three music and tempo pairs,
		/// with tempos stored as hundredths (GetCurrentTempo turns 120 into 1.2f), plus the
		/// thresholds read by GetNumberOfDeterminations, GetKizunaChainCount and
		/// GetKizunaBoostCount.
		/// </summary>
		public struct QuestMusicalScore {
			public String music_1;
			public String music_2;
			public String music_3;
			public UInt16 tempo_1;
			public UInt16 tempo_2;
			public UInt16 tempo_3;
			public UInt16 number_of_determinations;
			public UInt16 kizuna_chain_count;
			public UInt16 kizuna_boost_count;

			public QuestMusicalScore(JsonParse _data) {
				tempo_1 = (UInt16)_data["tempo_1"].ToInt();
				music_1 = _data["music_1"].ToString();
				tempo_2 = (UInt16)_data["tempo_2"].ToInt();
				music_2 = _data["music_2"].ToString();
				tempo_3 = (UInt16)_data["tempo_3"].ToInt();
				music_3 = _data["music_3"].ToString();
				number_of_determinations = (UInt16)_data["number_of_determinations"].ToInt();
				kizuna_chain_count = (UInt16)_data["kizuna_chain_count"].ToInt();
				kizuna_boost_count = (UInt16)_data["kizuna_boost_count"].ToInt();
			}
		}

		/// <summary>
		/// One row of the success lottery table. A row applies when result lies in [min_result,
		/// max_result), where 0 on either side leaves that side open. Its probability is added to
		/// the weight of its result_type.
		/// </summary>
		public struct QuestSuccessProbabilityData {
			public int result_type;
			public int max_result;
			public int min_result;
			public UInt16 probability;

			public QuestSuccessProbabilityData(JsonParse _data) {
				max_result = _data["max_result"].ToInt();
				min_result = _data["min_result"].ToInt();
				result_type = _data["result_type"].ToInt();
				probability = (UInt16)_data["probability"].ToInt();
			}
		}

		/// <summary>
		/// One row of quest.themecharactorsubjectresulttable, grouped by subject_id and then by row
		/// key. The bounds work like QuestSuccessProbabilityData but are tested against an int
		/// subject result, probability is the lottery weight, and GetJsonString exports only
		/// subject_1 to subject_9.
		/// </summary>
		public struct ThemeCharactorSubjectResultData {
			public int subject_id;
			public int result_type;
			public int min_subject_result;
			public int max_subject_result;
			public int probability;
			public float subject_1;
			public float subject_2;
			public float subject_3;
			public float subject_4;
			public float subject_5;
			public float subject_6;
			public float subject_7;
			public float subject_8;
			public float subject_9;

			public ThemeCharactorSubjectResultData(JsonParse _data) {
				subject_id = _data["subject_id"].ToInt();
				result_type = _data["result_type"].ToInt();
				min_subject_result = _data["min_subject_result"].ToInt();
				max_subject_result = _data["max_subject_result"].ToInt();
				probability = _data["probability"].ToInt();
				subject_1 = _data["subject_1"].ToFloat();
				subject_2 = _data["subject_2"].ToFloat();
				subject_3 = _data["subject_3"].ToFloat();
				subject_4 = _data["subject_4"].ToFloat();
				subject_5 = _data["subject_5"].ToFloat();
				subject_6 = _data["subject_6"].ToFloat();
				subject_7 = _data["subject_7"].ToFloat();
				subject_8 = _data["subject_8"].ToFloat();
				subject_9 = _data["subject_9"].ToFloat();
			}

			public string GetJsonString() {
				return "{" +
					"\"subject_1\":" + subject_1 + "," +
					"\"subject_2\":" + subject_2 + "," +
					"\"subject_3\":" + subject_3 + "," +
					"\"subject_4\":" + subject_4 + "," +
					"\"subject_5\":" + subject_5 + "," +
					"\"subject_6\":" + subject_6 + "," +
					"\"subject_7\":" + subject_7 + "," +
					"\"subject_8\":" + subject_8 + "," +
					"\"subject_9\":" + subject_9 +
					"}";
			}
		}

		/// <summary>
		/// One row of quest.question keyed by question id. ChoiceQuestion filters rows by
		/// charactor_id, category and threshold, and probability is the weight in the draw.
		/// </summary>
		public struct Question {
			public int charactor_id;
			public int probability;
			public int category;
			public int threshold;
			public bool is_rare;
			public string text;

			public Question(JsonParse _data) {
				charactor_id = _data["charactor_id"].ToInt();
				probability = _data["probability"].ToInt();
				category = _data["category"].ToInt();
				is_rare = _data["is_rare"].ToBoolean();
				threshold = _data["threshold"].ToInt();
				text = _data["text"].ToString();
			}

			/// <summary>
			/// Only charactor_id, is_rare and text go into the JSON that GetQuestionData returns;
			/// text is placed between quotes as it stands.
			/// </summary>
			public string GetJsonString() {
				return "{" +
					"\"charactor_id\":" + charactor_id + "," +
					"\"is_rare\":" + (is_rare ? "true" : "false") + "," +
					"\"text\":\"" + text + "\"" +
					"}";
			}
		}

		/// <summary>
		/// One row of quest.answer; id is the row key, and rows are grouped by question_id so
		/// GetAnswerData can return every answer for one question.
		/// </summary>
		public struct Answer {
			public int id;
			public int question_id;
			public string text;
			public string reaction;
			public string result_grade;

			public Answer(int _id, JsonParse _data) {
				id = _id;
				question_id = _data["question_id"].ToInt();
				text = _data["text"].ToString();
				reaction = _data["reaction"].ToString();
				result_grade = _data["result_grade"].ToString();
			}

			public string GetJsonString() {
				return "{" +
					"\"question_id\":" + question_id + "," +
					"\"reaction\":\"" + reaction + "\"," +
					"\"text\":\"" + text + "\"," +
					"\"result_grade\":\"" + result_grade + "\"" +
					"}";
			}
		}

		/// <summary>
		/// One row of quest.questunlockcondition. GetConditionText and GetSubjectDisplayOrder match
		/// rows on quest_type and group_id and use condition_param as a subject.subject id.
		/// </summary>
		public struct QuestUnlockCondition {
			public int quest_type;
			public int group_id;
			public int condition_type;
			public int condition_param;

			/// <summary>
			/// Initializes a new instance of the <see cref="QuestManager.QuestUnlockCondition"/> struct.
			/// </summary>
			/// <param name="data">Data.</param>
			public QuestUnlockCondition(JsonParse data) {
				quest_type = data["quest_type"].ToInt();
				group_id = data["group_id"].ToInt();
				condition_type = data["condition_type"].ToInt();
				condition_param = data["condition_param"].ToInt();
			}
		}

		/// <summary>
		/// Pairs a chain skill name with the character ids it targets. Each target id is reduced
		/// modulo 100, so the list holds bare character ids that can be compared with character
		/// pks.
		/// </summary>
		public struct QuestChainData {
			public string chain_name;
			public List<int> target_list;

			/// <summary>
			/// Initializes a new instance of the <see cref="QuestManager.QuestChainData"/> struct.
			/// </summary>
			/// <param name="data">キャラクターIDが"target"ID部分の末尾2桁にあるデータの配列</param>
			public QuestChainData(JsonParse data) {
				chain_name = data["name"].ToString();
				target_list = new List<int>();
				// Worked example: targets [1203, 2203, 105] give target_list [3, 3, 5]; two
				// targets that differ only above the last two digits become the same entry.
				foreach ( JsonParse target in data["target"] ) {
					int charactor_id = target.ToInt();
					target_list.Add(charactor_id % 100); // 100でアイドルランク分
				}
			}
		}

		/// <summary>
		/// One pair of characters that share a friendship grade. GetDeckRelationGrade matches a
		/// character against either side of the pair.
		/// </summary>
		public struct QuestRelationData {
			// "なかよし度"グレード
			public string grade;

			// なかよし度を持つキャラクターのID
			public int charactor_A;
			public int charactor_B;

			public QuestRelationData(JsonParse data) {
				grade = data["grade"].ToString();
				charactor_A = data["chara_A"].ToInt();
				charactor_B = data["chara_B"].ToInt();
			}
		}

		// カードランク情報
		private struct RankExpData {
			// ランク
			public int level;

			// このランクに上がるのに必要な累計経験値
			public int total_experience;

			// このランクに上がるのに必要な必要経験値
			public int require_experience;

			/// <summary>
			/// level comes from the row key. The loaders sort rows by level, and GetRank and
			/// GetRankExpParcent assume total_experience grows with level in that order.
			/// </summary>
			public RankExpData( int key, JsonParse data ) {
				level = key;
				total_experience = data["total_experience"].ToInt();
				require_experience = data["require_experience"].ToInt();
			}
		}

		// カードのランク情報
		public struct CardRankTempData {
			/// <summary>
			/// A struct held in cardRankTempoDatas, so reading an entry gives a copy;
			/// ChangeRankData has to store the edited copy back.
			/// </summary>
			public int rank_id;
			public int rank_experience;

			public CardRankTempData(int _rank_id, int _rank_experience) {
				rank_id = _rank_id;
				rank_experience = _rank_experience;
			}
		}

		/// <summary>
		/// Builds the instance through the base constructor; there is no further setup here.
		/// </summary>
		public QuestManager() : base() {}

		/// <summary>
		/// Runs only the base initialisation; master tables stay null until a loader or lazy getter
		/// fills them.
		/// </summary>
		public override void init () {
			base.init ();
		}

		/// <summary>
		/// クエストで使用するデータをマスタから取得する
		/// </summary>
		/// <returns>The data loader.</returns>
		public IEnumerator QuestDataLoader() {

			// Coroutine form of QuestDataInit: the table steps match, with yield return null
			// between GC calls so the loading cost is spread over frames, and it runs only when
			// driven, for example by StartCoroutine. Each block fills its table only if it is
			// null, so calling it again after a partial load or after DataClear reloads just the
			// missing tables. Keys go through int.Parse, so a non-numeric row key throws
			// FormatException and stops the coroutine partway.
			System.GC.Collect();
			yield return null;
			System.GC.WaitForPendingFinalizers();
			yield return null;
			// 休み時間報酬情報
			if (this.restTimeReward_Dict == null) {
				// Rows are grouped by their question_id column, while each struct keeps the row
				// key as its id; ChoiceRestTimeReward later draws among one group.
				JsonParse master_data = MasterData.GetAll("quest.resttimereward");
				restTimeReward_Dict = new Dictionary<int, List<RestTimeRewardData>>();
				foreach (KeyValuePair<string, JsonParse> data in master_data.Items) {
					int data_question_id = data.Value["question_id"].ToInt();
					if( !restTimeReward_Dict.ContainsKey( data_question_id ) ) {
						restTimeReward_Dict.Add(data_question_id, new List<RestTimeRewardData>());
					}
					restTimeReward_Dict[data_question_id].Add(new RestTimeRewardData(int.Parse(data.Key), data.Value));
				}
				// MasterData.Clear runs only after every row has been copied into structs, so
				// nothing below reads this model's raw JSON again.
				MasterData.Clear("quest.resttimereward");
				System.GC.Collect();
				yield return null;
				System.GC.WaitForPendingFinalizers();
				yield return null;
			}

			// クエステーブル系の初期化
			if (this.QuestMasterData_Dict == null) {
				// Builds one inner dictionary per model in QuestModelMap, keyed by model name. The
				// map has one entry here, so the type that GetQuestMasterData receives has to be
				// 1.
				QuestMasterData_Dict = new Dictionary<string, Dictionary<int, QuestMasterData>>();
				foreach( string model_name in QuestModelMap.Values ) {
					QuestMasterData_Dict.Add(model_name, new Dictionary<int, QuestMasterData>());
					JsonParse masterData = MasterData.GetAll( model_name );

					foreach (KeyValuePair<string, JsonParse> data in masterData.Items)
					{
						QuestMasterData_Dict[model_name].Add(int.Parse(data.Key), new QuestMasterData(data.Value));
					}
					MasterData.Clear(model_name);
					System.GC.Collect();
					yield return null;
					System.GC.WaitForPendingFinalizers();
					yield return null;
				}
			}

			// 楽譜データ
			if (this.questMusicalScoreTable == null) {
				JsonParse master = MasterData.GetAll("quest.musicalscore");
				questMusicalScoreTable = new Dictionary<int, QuestMusicalScore>();
				foreach (KeyValuePair<string, JsonParse> data in master.Items) {
					questMusicalScoreTable.Add(int.Parse(data.Key), new QuestMusicalScore(data.Value));
				}
				MasterData.Clear("quest.musicalscore");
				System.GC.Collect();
				yield return null;
				System.GC.WaitForPendingFinalizers();
				yield return null;
			}

			// 結果抽選マスタデータ
			if (this.questSuccessProbabilityTable == null) {
				JsonParse master = MasterData.GetAll("quest.questsuccessprobabilitytable");
				questSuccessProbabilityTable = new List<QuestSuccessProbabilityData>();
				foreach (KeyValuePair<string, JsonParse> data in master.Items) {
					questSuccessProbabilityTable.Add(new QuestSuccessProbabilityData(data.Value));
				}
				MasterData.Clear("quest.questsuccessprobabilitytable");
				System.GC.Collect();
				yield return null;
				System.GC.WaitForPendingFinalizers();
				yield return null;
			}

			// 演目判定マスタデータ
			if (this.themeCharactorSubjectResultTable == null) {
				JsonParse master = MasterData.GetAll("quest.themecharactorsubjectresulttable");
				themeCharactorSubjectResultTable = new Dictionary<int, Dictionary<int, ThemeCharactorSubjectResultData>>();
				foreach (KeyValuePair<string, JsonParse> data in master.Items) {
					// Grouped first by the row's subject_id and then by row key, which
					// GetThemeCharactorSubjectResult and GetThemeCharactorSubjectResultData use as
					// a two-level lookup.
					int s_id = data.Value["subject_id"].ToInt();
					if (!themeCharactorSubjectResultTable.ContainsKey(s_id)) {
						themeCharactorSubjectResultTable.Add(s_id, new Dictionary<int, ThemeCharactorSubjectResultData>());
					}
					themeCharactorSubjectResultTable[s_id].Add(int.Parse(data.Key), new ThemeCharactorSubjectResultData(data.Value));
				}
				MasterData.Clear("quest.themecharactorsubjectresulttable");
				System.GC.Collect();
				yield return null;
				System.GC.WaitForPendingFinalizers();
				yield return null;
			}

			// 質問文
			if (this.questionTable == null) {
				JsonParse question_data = MasterData.GetAll("quest.question");
				questionTable = new Dictionary<int, Question>();
				foreach (KeyValuePair<string, JsonParse> data in question_data.Items) {
					questionTable.Add(int.Parse(data.Key), new Question(data.Value));
				}
				MasterData.Clear("quest.question");
				System.GC.Collect();
				yield return null;
				System.GC.WaitForPendingFinalizers();
				yield return null;
			}

			// 回答文
			if (this.questAnswerTable == null) {
				JsonParse all_answer = MasterData.GetAll("quest.answer");
				questAnswerTable = new Dictionary<int, List<Answer>>();
				foreach (KeyValuePair<string, JsonParse> data in all_answer.Items) {
					// Rows are grouped by question_id so GetAnswerData can return one list per
					// question; the order inside a list is the order in which the master rows are
					// enumerated.
					int q_id = data.Value["question_id"].ToInt();
					if (!questAnswerTable.ContainsKey(q_id)) {
						questAnswerTable.Add(q_id, new List<Answer>());
					}
					questAnswerTable[q_id].Add(new Answer(int.Parse(data.Key), data.Value));
				}
				MasterData.Clear("quest.answer");
				System.GC.Collect();
				yield return null;
				System.GC.WaitForPendingFinalizers();
				yield return null;
			}

			// カードのランク情報
			if (this.rankExperience == null) {
				rankExperience = new List<RankExpData>();
				JsonParse master_data = MasterData.GetAll("card.rankexperience");
				foreach (KeyValuePair<string, JsonParse> rank_exp_data in master_data.Items) {
					rankExperience.Add(new RankExpData(int.Parse(rank_exp_data.Key), rank_exp_data.Value));
				}
				// 渡されたから経験値を昇順でソート
				rankExperience.Sort((x, y) => (x.level - y.level));
				MasterData.Clear("card.rankexperience");
				System.GC.Collect();
				yield return null;
				System.GC.WaitForPendingFinalizers();
				yield return null;
			}

			// Unlock Condition
			if (this.questUnlockConditionData == null) {
				questUnlockConditionData = new List<QuestUnlockCondition>();
				JsonParse master_data = MasterData.GetAll("quest.questunlockcondition");
				foreach (KeyValuePair<string, JsonParse> unlock_condition_data in master_data.Items) {
					questUnlockConditionData.Add(new QuestUnlockCondition(unlock_condition_data.Value));
				}
				MasterData.Clear("quest.questunlockcondition");
				System.GC.Collect();
				yield return null;
				System.GC.WaitForPendingFinalizers();
				yield return null;
			}
		} // QuestDataLoader()

		/// <summary>
		/// Nulls most cached master tables so the next QuestDataLoader or QuestDataInit call
		/// rereads them; questMusicalScoreTable is not reset here and stays loaded.
		/// </summary>
		public void DataClear() {
			restTimeReward_Dict = null;
			QuestMasterData_Dict = null;
			questSuccessProbabilityTable = null;
			themeCharactorSubjectResultTable = null;
			questionTable = null;
			questAnswerTable = null;
			rankExperience = null;
			questUnlockConditionData = null;
		}

		/// <summary>
		/// Blocking form of QuestDataLoader, with the same tables, grouping and null checks but no
		/// yields, so the whole load happens inside one frame. A change to how a table is built
		/// needs to be made in both methods and in the matching lazy getter.
		/// </summary>
		public void QuestDataInit() {
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			// 休み時間報酬情報
			if (this.restTimeReward_Dict == null) {
				JsonParse master_data = MasterData.GetAll("quest.resttimereward");
				restTimeReward_Dict = new Dictionary<int, List<RestTimeRewardData>>();
				foreach (KeyValuePair<string, JsonParse> data in master_data.Items) {
					int data_question_id = data.Value["question_id"].ToInt();
					if( !restTimeReward_Dict.ContainsKey( data_question_id ) ) {
						restTimeReward_Dict.Add(data_question_id, new List<RestTimeRewardData>());
					}
					restTimeReward_Dict[data_question_id].Add(new RestTimeRewardData(int.Parse(data.Key), data.Value));
				}
				MasterData.Clear("quest.resttimereward");
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}

			// クエステーブル系の初期化
			if (this.QuestMasterData_Dict == null) {
				QuestMasterData_Dict = new Dictionary<string, Dictionary<int, QuestMasterData>>();
				foreach( string model_name in QuestModelMap.Values ) {
					QuestMasterData_Dict.Add(model_name, new Dictionary<int, QuestMasterData>());
					JsonParse masterData = MasterData.GetAll( model_name );

					foreach (KeyValuePair<string, JsonParse> data in masterData.Items)
					{
						QuestMasterData_Dict[model_name].Add(int.Parse(data.Key), new QuestMasterData(data.Value));
					}
					MasterData.Clear(model_name);
					System.GC.Collect();
					System.GC.WaitForPendingFinalizers();
				}
			}

			// 楽譜データ
			if (this.questMusicalScoreTable == null) {
				JsonParse master = MasterData.GetAll("quest.musicalscore");
				questMusicalScoreTable = new Dictionary<int, QuestMusicalScore>();
				foreach (KeyValuePair<string, JsonParse> data in master.Items) {
					questMusicalScoreTable.Add(int.Parse(data.Key), new QuestMusicalScore(data.Value));
				}
				MasterData.Clear("quest.musicalscore");
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}

			// 結果抽選マスタデータ
			if (this.questSuccessProbabilityTable == null) {
				JsonParse master = MasterData.GetAll("quest.questsuccessprobabilitytable");
				questSuccessProbabilityTable = new List<QuestSuccessProbabilityData>();
				foreach (KeyValuePair<string, JsonParse> data in master.Items) {
					questSuccessProbabilityTable.Add(new QuestSuccessProbabilityData(data.Value));
				}
				MasterData.Clear("quest.questsuccessprobabilitytable");
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}

			// 演目判定マスタデータ
			if (this.themeCharactorSubjectResultTable == null) {
				JsonParse master = MasterData.GetAll("quest.themecharactorsubjectresulttable");
				themeCharactorSubjectResultTable = new Dictionary<int, Dictionary<int, ThemeCharactorSubjectResultData>>();
				foreach (KeyValuePair<string, JsonParse> data in master.Items) {
					int s_id = data.Value["subject_id"].ToInt();
					if (!themeCharactorSubjectResultTable.ContainsKey(s_id)) {
						themeCharactorSubjectResultTable.Add(s_id, new Dictionary<int, ThemeCharactorSubjectResultData>());
					}
					themeCharactorSubjectResultTable[s_id].Add(int.Parse(data.Key), new ThemeCharactorSubjectResultData(data.Value));
				}
				MasterData.Clear("quest.themecharactorsubjectresulttable");
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}

			// 質問文
			if (this.questionTable == null) {
				JsonParse question_data = MasterData.GetAll("quest.question");
				questionTable = new Dictionary<int, Question>();
				foreach (KeyValuePair<string, JsonParse> data in question_data.Items) {
					questionTable.Add(int.Parse(data.Key), new Question(data.Value));
				}
				MasterData.Clear("quest.question");
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}

			// 回答文
			if (this.questAnswerTable == null) {
				JsonParse all_answer = MasterData.GetAll("quest.answer");
				questAnswerTable = new Dictionary<int, List<Answer>>();
				foreach (KeyValuePair<string, JsonParse> data in all_answer.Items) {
					int q_id = data.Value["question_id"].ToInt();
					if (!questAnswerTable.ContainsKey(q_id)) {
						questAnswerTable.Add(q_id, new List<Answer>());
					}
					questAnswerTable[q_id].Add(new Answer(int.Parse(data.Key), data.Value));
				}
				MasterData.Clear("quest.answer");
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}

			// カードのランク情報
			if (this.rankExperience == null) {
				rankExperience = new List<RankExpData>();
				JsonParse master_data = MasterData.GetAll("card.rankexperience");
				foreach (KeyValuePair<string, JsonParse> rank_exp_data in master_data.Items) {
					rankExperience.Add(new RankExpData(int.Parse(rank_exp_data.Key), rank_exp_data.Value));
				}
				// 渡されたから経験値を昇順でソート
				rankExperience.Sort((x, y) => (x.level - y.level));
				MasterData.Clear("card.rankexperience");
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}

			// Unlock Condition
			if (this.questUnlockConditionData == null) {
				questUnlockConditionData = new List<QuestUnlockCondition>();
				JsonParse master_data = MasterData.GetAll("quest.questunlockcondition");
				foreach (KeyValuePair<string, JsonParse> unlock_condition_data in master_data.Items) {
					questUnlockConditionData.Add(new QuestUnlockCondition(unlock_condition_data.Value));
				}
				MasterData.Clear("quest.questunlockcondition");
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}
		} // QuestDataInit()

		/// <summary>
		/// クエストマスターデータを取得
		/// </summary>
		/// <returns>クエスト種別に対応したマスターデータ</returns>
		/// <param name="type">クエストタイプ</param>
		/// <param name="id">ID</param>
		public QuestMasterData GetQuestMasterData(int type, int id) {
			// When the cache is null, only the model for type is loaded, not every model in
			// QuestModelMap; a cache already built by a loader is used as is. A type missing from
			// QuestModelMap, or an id missing from the model, throws KeyNotFoundException.
			if (this.QuestMasterData_Dict == null) {
				QuestMasterData_Dict = new Dictionary<string, Dictionary<int, QuestMasterData>>();
				if( !QuestMasterData_Dict.ContainsKey( QuestModelMap[type] ) ) {
					QuestMasterData_Dict.Add(QuestModelMap[type], new Dictionary<int, QuestMasterData>());
					JsonParse masterData = MasterData.GetAll(QuestModelMap[type]);

					foreach (KeyValuePair<string, JsonParse> data in masterData.Items)
					{
						QuestMasterData_Dict[QuestModelMap[type]].Add(int.Parse(data.Key), new QuestMasterData(data.Value));
					}
					MasterData.Clear(QuestModelMap[type]);
				}
			}
			return QuestMasterData_Dict[QuestModelMap[type]][id];
		}

		/// <summary>
		/// プレイヤーの持つデックをセット
		/// </summary>
		public void SetDecks() {
			// Must run before any deck getter. currentDeckIdx is not reset, so an index left from
			// an earlier, longer deck array can point past the end of a new one.
			QuestDeckList = Singleton<MUserCore>.instance.CardDeck.PvpDeck;
		}

		/// <summary>
		/// 現デッキに含まれるキャラクターIDのリストを取得（重複なし）
		/// </summary>
		/// <returns>キャラクター番号のリスト</returns>
		public List<int> GetCurrentDeckCharacorIDList() {
			// Collects character pks from the current deck in card order, keeping one entry per
			// character; two cards of the same character add that pk once.
			List<int> ret_list = new List<int>();

			foreach (MPlayerCard card in GetCurrentDeck().CardList) {
				if (!ret_list.Contains(card.Charactor.pk)) {
					ret_list.Add(card.Charactor.pk);
				}
			}

			return ret_list;
		}

		/// <summary>
		/// 現在のデッキを取得
		/// </summary>
		/// <returns>現在のデッキ</returns>
		public MUserDeck.MDeck GetCurrentDeck() {
			// The index is not range-checked: SetCurrentDeckIndex stores any value, and
			// QuestDeckList must have been set by SetDecks.
			return QuestDeckList[currentDeckIdx];
		}

		/// <summary>
		/// QuestDeckListを取得
		/// </summary>
		/// <returns>デッキリスト</returns>
		public MUserDeck.MDeck[] GetDeckList() {
			return QuestDeckList;
		}

		/// <summary>
		/// 次のデッキを取得
		/// </summary>
		/// <returns>次のデッキ</returns>
		public MUserDeck.MDeck GetNextDeck() {
			// Moves forward and wraps: with 3 decks, index 2 becomes 3, which wraps to 0.
			this.currentDeckIdx++;
			if (currentDeckIdx >= QuestDeckList.Length) {
				currentDeckIdx = 0;
			}
			return GetCurrentDeck();
		}

		/// <summary>
		/// 前のデッキを取得
		/// </summary>
		/// <returns>前のデッキ</returns>
		public MUserDeck.MDeck GetPrevDeck() {
			// Moves back and wraps: with 3 decks, index 0 becomes -1, which becomes 2.
			this.currentDeckIdx--;
			if (currentDeckIdx < 0) {
				currentDeckIdx = (QuestDeckList.Length - 1);
			}
			return GetCurrentDeck();
		}

		/// <summary>
		/// QuestDeckListデック一覧をインデックス指定
		/// </summary>
		/// <param name="index">Index.</param>
		public void SetCurrentDeckIndex(int index) {
			this.currentDeckIdx = index;
		}

		/// <summary>
		/// Readerのレベルからスキル情報を取得し整形してセットする
		/// </summary>
		public void SetReaderSkill( JsonParse reader_skill ) {
			readerSkill = reader_skill;
		}

		/// <summary>
		/// Readerスキルを取得する
		/// 呼ぶ前にデッキのセットが必要。
		/// </summary>
		/// <returns>スキル情報</returns>
		public JsonParse GetReaderSkill() {
			if (readerSkill != null) {
				// Looks up the skill for the current deck's Type, so SetDecks must have run;
				// without SetReaderSkill the result is null.
				return readerSkill[GetCurrentDeck().Type];
			} else {
				return null;
			}
		}

		/// <summary>
		/// チェインスキルに必要な情報をJSONからセットする
		/// </summary>
		/// <param name="chain_list">レスポンスに含まれるチェインスキル情報</param>
		public void SetDeckChainSkillList( JsonParse chain_list ) {
			// Replaces the whole list on each call, so earlier chain data is dropped;
			// GetCurrentDeckChainSkillList returns null until this has been called once.
			DeckChainSkillList = new List<QuestChainData>();
			foreach( JsonParse item in chain_list ) {
				DeckChainSkillList.Add( new QuestChainData( item ) );
			}
		}

		/// <summary>
		/// 現在のデッキから発動したチェインスキル情報一覧を取得する。
		/// </summary>
		/// <returns>チェインスキル情報一覧</returns>
		public List<QuestChainData> GetCurrentDeckChainSkillList() {
			return DeckChainSkillList;
		}
		
		/// <summary>
		/// なかよし度 一覧情報を第一引数の情報で置き換える
		/// </summary>
		/// <param name="relation_list">なかよし度情報(JSON)</param>
		public void SetDeckRelationList( JsonParse relation_list ) {
			// Replaces the list with one entry per element of relation_list; GetDeckRelationGrade
			// walks it without a null check.
			DeckRelationList = new List<QuestRelationData>();
			foreach( JsonParse item in relation_list.ToList() ) {
				DeckRelationList.Add( new QuestRelationData ( item ) );
			}
		}
		
		/// <summary>
		/// 指定キャラクターのなかよし度グレードを取得する
		/// テーマキャラクターの場合、またはなかよし度情報にキャラクターが存在しない場合は null
		/// </summary>
		/// <returns>なかよし度グレード</returns>
		public string GetDeckRelationGrade( int charactor_id ) {
			// The theme character always gets null. For anyone else, the first pair listing the id
			// on either side supplies the grade, and null comes back when no pair lists it.
			if (ThemeCharactor.Charactor.pk != charactor_id) {
				foreach( QuestRelationData relation in DeckRelationList ) {
					if( relation.charactor_A == charactor_id ||
					    relation.charactor_B == charactor_id ) {
						return relation.grade;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// テーマキャラがキャラクターと仲が良い親友・普通・ライバルかを判定する
		/// </summary>
		/// <returns>1:親友 2:普通 3:ライバル</returns>
		/// <param name="charactor_id">Charactor identifier.</param>
		public int GetThemeCharaFriend( int charactor_id ) {
			// The checks run in the order best friend, rival, friend, so an id listed in more than
			// one group gets the first group's code (1, then 3, then 2). Slots holding 0 are
			// skipped, so id 0 never matches; 0 is returned when nothing matches.
			if( (ThemeCharactor.Charactor.Data["best_friend_1_id"].ToInt() != 0 && ThemeCharactor.Charactor.Data["best_friend_1_id"].ToInt() == charactor_id ) ||
				(ThemeCharactor.Charactor.Data["best_friend_2_id"].ToInt() != 0 && ThemeCharactor.Charactor.Data["best_friend_2_id"].ToInt() == charactor_id ) ||
				(ThemeCharactor.Charactor.Data["best_friend_3_id"].ToInt() != 0 && ThemeCharactor.Charactor.Data["best_friend_3_id"].ToInt() == charactor_id ) )
			{
				return 1;
			}
			
			if( (ThemeCharactor.Charactor.Data["rival_friend_1_id"].ToInt() != 0 && ThemeCharactor.Charactor.Data["rival_friend_1_id"].ToInt() == charactor_id ) ||
			    (ThemeCharactor.Charactor.Data["rival_friend_2_id"].ToInt() != 0 && ThemeCharactor.Charactor.Data["rival_friend_2_id"].ToInt() == charactor_id ) ||
			    (ThemeCharactor.Charactor.Data["rival_friend_3_id"].ToInt() != 0 && ThemeCharactor.Charactor.Data["rival_friend_3_id"].ToInt() == charactor_id ) )
			{
				return 3;
			}
			if( (ThemeCharactor.Charactor.Data["friend_1_id"].ToInt() != 0 && ThemeCharactor.Charactor.Data["friend_1_id"].ToInt() == charactor_id ) ||
			    (ThemeCharactor.Charactor.Data["friend_2_id"].ToInt() != 0 && ThemeCharactor.Charactor.Data["friend_2_id"].ToInt() == charactor_id ) ||
			    (ThemeCharactor.Charactor.Data["friend_3_id"].ToInt() != 0 && ThemeCharactor.Charactor.Data["friend_3_id"].ToInt() == charactor_id ) )
			{
				return 2;
			}
			return 0;
		}

		/// <summary>
		/// ドリームクエスト時のピックアップメンバー情報をセット
		/// </summary>
		/// <param name="list">List.</param>
		public void SetPickUpList(JsonParse list) {
			// Replaces the pickup list with the ints in list, in the given order.
			pickup_charactor_list = new List<int>();
			foreach (JsonParse pickup_data in list.ToList() ) {
				pickup_charactor_list.Add(pickup_data.ToInt());
			}
		}

		/// <summary>
		/// 渡されたキャラクターがドリームクエストでピックアップ中のメンバーかを判定
		/// </summary>
		/// <returns><c>true</c> ピックアップメンバー<c>false</c> ピックアップでない.</returns>
		/// <param name="charactor_id">Charactor identifier.</param>
		public bool isPickUpCharactor(int charactor_id) {
			// Until SetPickUpList has run the list is null, and every character counts as not
			// picked up.
			if (pickup_charactor_list != null) {
				return pickup_charactor_list.Contains(charactor_id);
			} else {
				return false;
			}
		}

		/// <summary>
		/// ランクと奨学点比率のデータをセット
		/// </summary>
		/// <param name="data">ランクと奨学点比率のデータ</param>
		public void SetCurrentQuestRankToConditions(JsonParse data) {
			// Turns the JSON object into rank key to threshold value. If a key appears more than
			// once, the larger value is kept, because a smaller or equal later value is skipped.
			currentQuestRankToConditions = new Dictionary<int, int>();
			foreach ( KeyValuePair<string, JsonParse> rank in data.Items ) {
				int key =  int.Parse(rank.Key);
				int value = rank.Value.ToInt();

				if( currentQuestRankToConditions.ContainsKey( key ) && currentQuestRankToConditions[key] >= value ) {
					continue;
				}
				currentQuestRankToConditions[key] = value;
			}
		}

		/// <summary>
		/// 現在のランク比率データを取得する
		/// </summary>
		/// <returns>ランク比率データ</returns>
		public Dictionary<int,int> GetCurrentQuestRankToConditions() {
			return this.currentQuestRankToConditions;
		}

		/// <summary>
		/// 指定された奨学点比率が何ランクか情報を返却
		/// </summary>
		/// <returns>該当があればKey、無ければ0</returns>
		/// <param name="value">奨学点比率</param>
		public int GetCurrentQuestRank(int value) {
			// Returns the highest rank key whose threshold is strictly below value. With {1:10,
			// 2:50, 3:80}, value 60 gives 2, value 50 gives 1, and value 5 gives 0.
			// SetCurrentQuestRankToConditions must have run first, since a null map throws here.
			int result = 0;
			
			foreach ( KeyValuePair<int, int> queRankToCondition in currentQuestRankToConditions ) {
				if( value > queRankToCondition.Value ) {
					if( result < queRankToCondition.Key ) {
						result = queRankToCondition.Key;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// TouchAreaを作成してTouchAreaを返却する
		/// </summary>
		/// <returns>作成したTouchArea</returns>
		public TouchArea CreateTouchArea() {
			// Creates a TouchArea sized to the world width and height at the current scene's x and
			// y with a fixed z of -410. It is parented to the scene object, so it goes away with
			// the scene.
			GameObject scene = Singleton<SceneManager>.instance.GetCurrentScene();
			GameObject object_TouchArea	= new GameObject("TouchArea");
			TouchArea comp_TouchArea	= object_TouchArea.AddComponent<TouchArea>();
			comp_TouchArea.width					= Seisyunhime.worldWidth;
			comp_TouchArea.height					= Seisyunhime.worldHeight;
			object_TouchArea.transform.position	= new Vector3(scene.transform.position.x, scene.transform.position.y, -410f);
			object_TouchArea.transform.parent		= scene.transform;

			return comp_TouchArea;
		}

		/// <summary>
		/// クエスト情報の取得結果を保持するJsonパラメータ
		/// この情報はゲーム開始時に呼ぶ
		/// になる
		/// </summary>
		/// <param name="data">データ</param>
		public void SetQuestData(JsonParse data) {
			// A null argument clears questData and returns early, leaving currentDifficulty and
			// questMasterData from the last quest; the getters below check questData first and
			// return defaults. Otherwise difficulty and the master row are cached here, and the
			// master lookup throws for an unknown quest_type or quest_id.
			this.questData = data;
			if (questData == null) { return; }
			this.currentDifficulty = questData["difficulty"].ToInt();
			this.questMasterData = this.GetQuestMasterData(questData["quest_type"].ToInt(), questData["quest_id"].ToInt() );
		}

		/// <summary>
		/// レッスン開始時に難易度をセットする
		/// </summary>
		/// <param name="difficulty">難易度</param>
		public void SetDifficulty(int difficulty) {
			// Overrides the difficulty read from the quest JSON, which changes the values every
			// difficulty-based getter below returns.
			this.currentDifficulty = difficulty;
		}

		/// <summary>
		/// レッスン開始時の難易度を取得する
		/// </summary>
		/// <returns>難易度</returns>
		public int GetDifficulty() {
			return this.currentDifficulty;
		}
		
		/// <summary>
		/// 現在のクエスト名を取得する
		/// </summary>
		/// <returns>The quest name.</returns>
		public string GetQuestName() {
			// This and the getters that follow return a default (empty string or 0) when no quest
			// is set; otherwise they read the master row cached by SetQuestData.
			if (this.questData == null) {
				return string.Empty;
			}
			return this.questMasterData.name;
		}

		/// <summary>
		/// 現在のクエストで設定されているビルドアップアイテムIDを取得する
		/// </summary>
		/// <returns>The quest card identifier.</returns>
		public int GetQuestCardID() {
			if (this.questData == null) {
				return 0;
			}
			return this.questMasterData.card_id;
		}

		/// <summary>
		/// 現在のクエストで設定されているキャラクターターゲットIDを取得する
		/// </summary>
		/// <returns>The quest charactor identifier.</returns>
		public int GetQuestCharactorID() {
			if (this.questData == null) {
				return 0;
			}
			return this.questMasterData.charactor_id;
		}

		/// <summary>
		/// 現在のクエストで設定されているキャラクターIDを取得する
		/// </summary>
		/// <returns>The quest subject I.</returns>
		public int GetQuestSubjectID() {
			if (this.questData == null) {
				return 0;
			}
			return this.questMasterData.subject_id;
		}

		/// <summary>
		/// 現在のクエスト消費体力を取得する
		/// </summary>
		/// <returns>
		/// クエストの消費体力
		/// クエストデータがない場合には0を返す
		/// 
		/// 開始時にセットした量に応じて実行データを返却
		/// </returns>
		public int GetQuestConsume() {
			if (this.questData == null) {
				return 0;
			}

			// Difficulty 1, 2 and 3 select the morning, noon and evening values. Any other value,
			// such as 0, falls back to morning; the experience, money and score getters below map
			// difficulty the same way.
			switch (this.currentDifficulty) {
			case 1:
				return this.questMasterData.consume_morning;
			case 2:
				return this.questMasterData.consume_noon;
			case 3:
				return this.questMasterData.consume_evening;
			default:
				return this.questMasterData.consume_morning;
			}
		}

		/// <summary>
		/// 現在のクエスト消費体力取得する
		/// 引数で渡された値に基づいた消費体力を取得する
		/// </summary>
		/// <returns>
		/// クエストの消費体力
		/// クエストデータがない場合には0を返す
		/// 
		/// 開始時にセットした量に応じて実行データを返却
		/// </returns>
		public int GetQuestConsume(int difficulty) {
			// Same mapping as the overload above, but for the difficulty passed in rather than the
			// stored one, so costs can be shown for a difficulty not yet chosen.
			if (this.questData == null) {
				return 0;
			}

			switch ( difficulty ) {
			case 1:
				return this.questMasterData.consume_morning;
			case 2:
				return this.questMasterData.consume_noon;
			case 3:
				return this.questMasterData.consume_evening;
			default:
				return this.questMasterData.consume_morning;
			}
		}

		/// <summary>
		/// 現在のクエスト獲得経験値を取得する
		/// </summary>
		/// <returns>
		/// クエストの獲得経験値
		/// クエストデータがない場合には0を返す
		/// </returns>
		public int GetQuestExperience() {
			if (this.questData == null) {
				return 0;
			}

			switch (this.currentDifficulty) {
			case 1:
				return this.questMasterData.experience_morning;
			case 2:
				return this.questMasterData.experience_noon;
			case 3:
				return this.questMasterData.experience_evening;
			default:
				return this.questMasterData.experience_morning;
			}
		}
		
		/// <summary>
		/// 現在のクエスト獲得折り紙を取得する
		/// </summary>
		/// <returns>
		/// クエストの獲得折り紙
		/// クエストデータがない場合には0を返す
		/// </returns>
		public int GetQuestMoney() {
			if (this.questData == null) {
				return 0;
			}

			switch (this.currentDifficulty) {
			case 1:
				return this.questMasterData.money_morning;
			case 2:
				return this.questMasterData.money_noon;
			case 3:
				return this.questMasterData.money_evening;
			default:
				return this.questMasterData.money_morning;
			}
		}

		/// <summary>
		/// 現在の楽譜IDを取得
		/// </summary>
		/// <returns>楽譜ID</returns>
		public int GetMusicalScoreID() {
			if (this.questData == null) {
				return 0;
			}

			// The id picked here is the key for questMusicalScoreTable in the score-based getters
			// below; that table is not loaded lazily, so a loader must have run first.
			switch (this.currentDifficulty) {
			case 1:
				return this.questMasterData.musicalscore_morning;
			case 2:
				return this.questMasterData.musicalscore_noon;
			case 3:
				return this.questMasterData.musicalscore_evening;
			default:
				return this.questMasterData.musicalscore_morning;
			}
		}

		/// <summary>
		/// ジャッジ開始条件を取得する
		/// </summary>
		/// <returns>ジャッジ開始条件</returns>
		public int GetNumberOfDeterminations() {

			// Writes number_of_determinations to the Unity log on every call before returning it;
			// an unknown score id throws KeyNotFoundException.
			if (this.questData == null) {
				return 0;
			}
			var musicscore_id = this.GetMusicalScoreID();
			Debug.Log(questMusicalScoreTable[musicscore_id].number_of_determinations);
			return questMusicalScoreTable[musicscore_id].number_of_determinations;
		}

		/// <summary>
		/// 絆フィーバー条件を取得する
		/// </summary>
		/// <returns>絆フィーバー条件</returns>
		public int GetKizunaChainCount() {

			if (this.questData == null) {
				return 0;
			}
			var musicscore_id = this.GetMusicalScoreID();
			return questMusicalScoreTable[musicscore_id].kizuna_chain_count;
		}

		/// <summary>
		/// 絆ブーストフィーバー
		/// </summary>
		/// <returns>絆ブーストフィーバー条件</returns>
		public int GetKizunaBoostCount() {

			if (this.questData == null) {
				return 0;
			}
			var musicscore_id = this.GetMusicalScoreID();
			return questMusicalScoreTable[musicscore_id].kizuna_boost_count;
		}
		
		/// <summary>
		/// 現在のクエストテンポを取得する
		/// </summary>
		/// <returns>The current tempo.</returns>
		/// <param name="index">Index.</param>
		public float GetCurrentTempo(int index) {
			// Indices 0 to 8 cycle through the three tempos by index mod 3 (0, 3 and 6 use
			// tempo_1). The stored hundredths are divided as a float, so 95 gives 0.95f. Any other
			// index gives 1.0f.
			if (this.questData == null) {
				return 0.0f;
			}
			var musicscoreID = this.GetMusicalScoreID();
			switch (index) {
			case 0:
			case 3:
			case 6:
				return this.questMusicalScoreTable[musicscoreID].tempo_1 / 100.0f;
			case 1:
			case 4:
			case 7:
				return this.questMusicalScoreTable[musicscoreID].tempo_2 / 100.0f;
			case 2:
			case 5:
			case 8:
				return this.questMusicalScoreTable[musicscoreID].tempo_3 / 100.0f;
				default:
				return 1.0f;
			}
		}
	
		/// <summary>
		/// 現在のクエストで使用する曲を取得する
		/// </summary>
		/// <returns>The current music.</returns>
		/// <param name="index">Index.</param>
		public string GetCurrentMusic(int index) {
			// Uses the same index grouping as GetCurrentTempo; an index outside 0 to 8 gives an
			// empty string.
			if (this.questData == null) {
				return string.Empty;
			}
			var musicscoreID = this.GetMusicalScoreID();
			switch (index) {
			case 0:
			case 3:
			case 6:
				return this.questMusicalScoreTable[musicscoreID].music_1;
			case 1:
			case 4:
			case 7:
				return this.questMusicalScoreTable[musicscoreID].music_2;
			case 2:
			case 5:
			case 8:
				return this.questMusicalScoreTable[musicscoreID].music_3;
			default:
				return string.Empty;
			}
		}

		/// <summary>
		/// クエストタイプを取得する
		/// </summary>
		/// <returns>クエストタイプ</returns>
		public int GetQuestType() {
			if (this.questData == null) {
				return 0;
			}
			// This and the following getters read straight from the quest JSON rather than from
			// the cached master row, and return 0 when no quest is set.
			return this.questData["quest_type"].ToInt();
		}

		/// <summary>
		/// クエストIDを取得する
		/// </summary>
		/// <returns>クエストID ドリームクエストは0が返る</returns>
		public int GetQuestID() {
			if (this.questData == null) {
				return 0;
			}
			return this.questData["quest_id"].ToInt();
		}

		/// <summary>
		/// 現在のクエストインデックスを取得する
		/// </summary>
		/// <returns>クエストインデックス</returns>
		public int GetCurrentQuestIndex() {
			if (this.questData == null) {
				return 0;
			}
			return this.questData["index"].ToInt();
		}

		/// <summary>
		/// 現在のクエスト指定 subjectid を取得する
		/// </summary>
		/// <returns>現在のクエスト指定 subjectid </returns>
		public int GetCurrentQuestSubjectID() {
			if (this.questData == null) {
				return 0;
			}
			// subject_list is indexed by the quest's own "index" value, so this gives the subject
			// for the step the quest is currently on.
			return this.questData["subject_list"][GetCurrentQuestIndex()].ToInt();
		}

		public int GetQuestSubjectListID(int index) {
			if (this.questData == null) {
				return 0;
			}
			// Same lookup as GetCurrentQuestSubjectID, but for any index the caller names.
			return this.questData["subject_list"][index].ToInt();
		}
		
		/// <summary>
		/// 現在のクエスト指定 実行回数を取得する
		/// </summary>
		/// <returns>現在のクエスト指定 実行回数</returns>
		public int GetCurrentQuestExecuteCount() {
			if (this.questData == null) {
				return 0;
			}
			return this.questData["current_execute_count"].ToInt();
		}

		/// <summary>
		/// 総合スコアを取得
		/// </summary>
		/// <returns>総合スコア</returns>
		public int GetCurrentQuestScore() {
			if (this.questData == null) {
				return 0;
			}
			return this.questData["score"].ToInt();
		}

		/// <summary>
		/// 連結評価を取得
		/// </summary>
		/// <returns>連結評価</returns>
		public int GetCurrentQuestChain() {
			if (this.questData == null) {
				return 0;
			}
			return this.questData["chain"].ToInt();
		}

		/// <summary>
		/// レイドボス遭遇回数を取得
		/// </summary>
		/// <returns>レイドボス遭遇回数</returns>
		public int GetRaidEncountCount() {
			if ( questData == null) {
				return 0;
			}
			return questData["current_raidboss_encount_count"].ToInt();
		}

		/// <summary>
		/// クエスト時前半のスコアを取得
		/// </summary>
		/// <returns>クエスト実行時前半のスコア</returns>
		/// <param name="index">Index.</param>
		public int GetCurrentQuestTermScore(int index) {
			if (this.questData == null) {
				return 0;
			}
			// The key is built from the index: index 1 reads "term1_score" and index 2 reads
			// "term2_score".
			return this.questData["term" + index + "_score"].ToInt();
		}

		/// <summary>
		/// 成功パターンの抽選を行う
		/// </summary>
		/// <returns>成功タイプ</returns>
		/// <param name="result">当て嵌めるパラメータ</param>
		public int GetActionResult(float result) {

			// Loads the table if needed, then adds up the weights per result_type over the rows
			// whose [min_result, max_result) range contains result, with 0 leaving a side open.
			// Example: rows (type 1, 0 to 50, weight 30), (type 2, 50 to open, weight 70) and
			// (type 1, 40 to 60, weight 10) with result 45 give {1:40}, so type 1 is returned. No
			// matching row gives 0.
			if (this.questSuccessProbabilityTable == null) {
				JsonParse master = MasterData.GetAll("quest.questsuccessprobabilitytable");
				questSuccessProbabilityTable = new List<QuestSuccessProbabilityData>();
				foreach (KeyValuePair<string, JsonParse> data in master.Items) {
					questSuccessProbabilityTable.Add(new QuestSuccessProbabilityData(data.Value));
				}
				MasterData.Clear("quest.questsuccessprobabilitytable");
			}

			Dictionary<int, int> lotteryTable = new Dictionary<int, int>();
			foreach (QuestSuccessProbabilityData data in questSuccessProbabilityTable) {
				if ((data.min_result == 0 || data.min_result <= result) &&
				   (data.max_result == 0 || data.max_result > result)) {
					if (!lotteryTable.ContainsKey(data.result_type)) {
						lotteryTable.Add(data.result_type, 0);
					}
					lotteryTable[data.result_type] += data.probability;
				}
			}
			return this.Lottery(lotteryTable);
		}

		/// <summary>
		/// キャラクター毎の成功パターンの抽選を行う
		/// </summary>
		/// <returns>成功タイプ</returns>
		/// <param name="subject_id">SubjectId</param>
		/// <param name="result_type">Result type.</param>
		/// <param name="subject_result">Subject result.</param>
		public int GetThemeCharactorSubjectResult(int subject_id, int result_type, int subject_result) {

			// Loads the table if needed. For the subject, it keeps the rows with the given
			// result_type whose [min, max) range holds subject_result, keyed by row id. The
			// returned id can be passed to GetThemeCharactorSubjectResultData. An unknown
			// subject_id throws KeyNotFoundException, and no match returns 0.
			if (this.themeCharactorSubjectResultTable == null) {
				JsonParse master = MasterData.GetAll("quest.themecharactorsubjectresulttable");
				themeCharactorSubjectResultTable = new Dictionary<int, Dictionary<int, ThemeCharactorSubjectResultData>>();
				foreach (KeyValuePair<string, JsonParse> data in master.Items) {
					int s_id = data.Value["subject_id"].ToInt();
					if (!themeCharactorSubjectResultTable.ContainsKey(s_id)) {
						themeCharactorSubjectResultTable.Add(s_id, new Dictionary<int, ThemeCharactorSubjectResultData>());
					}
					themeCharactorSubjectResultTable[s_id].Add(int.Parse(data.Key), new ThemeCharactorSubjectResultData(data.Value));
				}
				MasterData.Clear("quest.themecharactorsubjectresulttable");
			}
			Dictionary<int, int> lotteryTable = new Dictionary<int, int>();

			foreach ( KeyValuePair<int, ThemeCharactorSubjectResultData> d_data in themeCharactorSubjectResultTable[subject_id]) {
				ThemeCharactorSubjectResultData data = d_data.Value;
				if (result_type == data.result_type) {
					if ((data.min_subject_result == 0 || data.min_subject_result <= subject_result) &&
					    (data.max_subject_result == 0 || data.max_subject_result > subject_result)) {
						lotteryTable.Add(d_data.Key, data.probability);
					}
				}
			}
			return this.Lottery(lotteryTable);
		}

		/// <summary>
		/// 対象のテーマキャラクター演目判定データを取得する
		/// </summary>
		/// <returns>演目判定データ</returns>
		/// <param name="subject_id">Subject id.</param>
		/// <param name="id">Identifier.</param>
		public JsonParse GetThemeCharactorSubjectResultData(int subject_id, int id) {

			// Does not load lazily, so the table must already be built, for example by
			// GetThemeCharactorSubjectResult or a loader; an unknown subject or id throws.
			return new JsonParse(themeCharactorSubjectResultTable[subject_id][id].GetJsonString());
		}

		// 初期化はそれなりの負荷なので、そのときしか使わないようにする
		private void InitQuestionData() {
			// 質問文
			if (this.questionTable == null) {
				// Same build as the question block in the loaders, without the GC calls, so it can
				// run in the middle of a quest.
				JsonParse question_data = MasterData.GetAll("quest.question");
				questionTable = new Dictionary<int, Question>();
				foreach (KeyValuePair<string, JsonParse> data in question_data.Items) {
					questionTable.Add(int.Parse(data.Key), new Question(data.Value));
				}
				MasterData.Clear("quest.question");
			}
		}

		/// <summary>
		/// 質問を選択する
		/// </summary>
		/// <returns>質問ID</returns>
		/// <param name="charactor_id_list">アイドルデッキに含まれるキャラIDリスト</param>
		/// <param name="category">カテゴリー：全休みターンで問われる質問の種類 0:全 1:Vo 2:Gd 3:Vi</param>
		/// <param name="paramaeter">評価対象のパラメータ</param>
		public int ChoiceQuestion(List<int> charactor_id_list, int category, int paramaeter) {

			// Picks a random character from the caller's list and removes it from that same list,
			// so repeated calls with one list draw different characters until it runs out. An
			// empty list throws, because Random.Range(0, 0) returns 0 and index 0 does not exist.
			InitQuestionData();
			int charactor_id = charactor_id_list[UnityEngine.Random.Range(0, charactor_id_list.Count)];
			// Remove takes out only the first matching entry, so a character listed twice can
			// still be drawn again.
			charactor_id_list.Remove(charactor_id);

			Dictionary<int, int> lotteryTable = new Dictionary<int, int>();

			// A question qualifies when it belongs to the chosen character, its category matches
			// or is 4 (which matches any category), and paramaeter reaches its threshold. No
			// qualifying question makes Lottery return 0.
			foreach (KeyValuePair<int, Question> data in questionTable) {
				if (charactor_id == data.Value.charactor_id) {
					if ((category != data.Value.category) && (data.Value.category != 4)) {
						continue;
					}
					if (paramaeter >= data.Value.threshold) {
						lotteryTable.Add(data.Key, data.Value.probability);
					}
				}
			}

			return this.Lottery(lotteryTable);
		}

		// 初期化はそれなりの負荷なので、そのときしか使わないようにする
		public JsonParse GetQuestionData(int id) {
			// Loads the question table if needed; an unknown id throws KeyNotFoundException.
			InitQuestionData();
			return new JsonParse(questionTable[id].GetJsonString());
		}

		/// <summary>
		/// 休み時間報酬を抽選する
		/// </summary>
		/// <returns>休み時間報酬ID</returns>
		/// <param name="question_id">質問ID</param>
		/// <param name="result_grade">結果</param>
		public int ChoiceRestTimeReward(int question_id, string result_grade) {
			// restTimeReward_Dict is not loaded lazily here, so a loader must have run, and an
			// unknown question_id throws. Rows with weight 0 for the grade are dropped; for grade
			// B with weights 0, 20 and 60, only the last two are drawn, over 0..79.
			Dictionary<int, int> lotteryTable = new Dictionary<int, int>();

			foreach (RestTimeRewardData data in restTimeReward_Dict[question_id]) {
				int probability = data.GetProbability(result_grade);
				if (probability > 0) {
					lotteryTable.Add(data.id, probability);
				}
			}
			return this.Lottery(lotteryTable);
		}

		/// <summary>
		/// Scans the rewards for the question linearly; when no id matches, it returns a JsonParse
		/// built from a null string rather than null.
		/// </summary>
		public JsonParse GetRestTImeRewardData(int question_id, int id) {
			foreach (RestTimeRewardData data in restTimeReward_Dict[question_id]) {
				if (id == data.id) {
					return new JsonParse(data.GetJsonString());
				}
			}
			return new JsonParse((string)null);
		}

		/// <summary>
		/// グループ内全クリア報酬を取得
		/// </summary>
		/// <returns>The group clear reward data.</returns>
		/// <param name="quest_type">Quest type.</param>
		/// <param name="group_id">Group identifier.</param>
		public JsonParse GetGroupClearRewardData(int quest_type, int group_id) {

			// Reads quest.questgroupclearreward on every call without caching it, and returns the
			// first row matching both quest_type and group_id, or null when none does.
			JsonParse master = MasterData.GetAll("quest.questgroupclearreward");

			foreach (KeyValuePair<string, JsonParse> pair in master.Items) {
				if (pair.Value["quest_type"].ToInt() == quest_type &&
					pair.Value["group_id"].ToInt() == group_id) {
					return pair.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// 回答文のリストを取得する
		/// </summary>
		/// <returns>回答文のリスト</returns>
		/// <param name="question_id">質問ID</param>
		public List<Answer> GetAnswerData(int question_id) {

			// Loads the answer table if needed; a question with no answer rows throws
			// KeyNotFoundException instead of returning an empty list.
			if (this.questAnswerTable == null) {
				JsonParse all_answer = MasterData.GetAll("quest.answer");
				questAnswerTable = new Dictionary<int, List<Answer>>();
				foreach (KeyValuePair<string, JsonParse> data in all_answer.Items) {
					int q_id = data.Value["question_id"].ToInt();
					if (!questAnswerTable.ContainsKey(q_id)) {
						questAnswerTable.Add(q_id, new List<Answer>());
					}
					questAnswerTable[q_id].Add(new Answer(int.Parse(data.Key), data.Value));
				}
				MasterData.Clear("quest.answer");
			}

			return questAnswerTable[question_id];
		}

		/// <summary>
		/// クエスト表示文言取得
		/// </summary>
		/// <returns>The condition text.</returns>
		/// <param name="quest_type">Quest type.</param>
		/// <param name="group_id">Group identifier.</param>
		public string GetConditionText(int quest_type, int group_id) {

			// questUnlockConditionData is not loaded lazily here. No matching condition gives the
			// NONE text, and exactly one fills CONDITION_TEXT with that subject's cond_text; two
			// or more leave the empty string.
			List<QuestUnlockCondition> conditions = new List<QuestUnlockCondition>();
			foreach( QuestUnlockCondition data in questUnlockConditionData ) {
				if( data.quest_type == quest_type && data.group_id == group_id ) {
					conditions.Add(data);
				}
			}
			GetText text = new GetText("ui_quest_unlock_condition");

			string ret = string.Empty;
			if (conditions.Count == 0) {
				ret = text["NONE"].ToString();
			} else if (conditions.Count == 1) {
				JsonParse subject = MasterData.Get("subject.subject",conditions[0].condition_param);
				ret = text.Trans("CONDITION_TEXT", new Hashtable() {{"cond_text",subject["cond_text"].ToString()}});
			}
			return ret;
		}

		/// <summary>
		/// Uses the same matching as GetConditionText. Only the single-condition case reads the
		/// subject's display_order; zero or several matches give 0.
		/// </summary>
		public int GetSubjectDisplayOrder(int quest_type, int group_id) {
			
			List<QuestUnlockCondition> conditions = new List<QuestUnlockCondition>();
			foreach( QuestUnlockCondition data in questUnlockConditionData ) {
				if( data.quest_type == quest_type && data.group_id == group_id ) {
					conditions.Add(data);
				}
			}
			GetText text = new GetText("ui_quest_unlock_condition");
			
			if (conditions.Count == 0) {
				return 0;
			} else if (conditions.Count == 1) {
				JsonParse subject = MasterData.Get("subject.subject",conditions[0].condition_param);
				return subject["display_order"].ToInt();
			}
			return 0;
		}

		/// <summary>
		/// クエスト終了場面であげる物のリストを取得する
		/// </summary>
		/// <returns>あげる物のリスト</returns>
		public List<IEntityModel> GetRestTimeRewardList() {
			// Turns each recorded answer that has a reward_id into an entity, using the reward
			// row's entity_type and entity_id through MEntity.Get, in the order the answers were
			// recorded.
			List<IEntityModel> ret = new List<IEntityModel>();
			foreach (Dictionary<string, int> d in question_result_list) {
				if (d.ContainsKey("reward_id")) {
					JsonParse reward = GetRestTImeRewardData(d["question_id"], d["reward_id"]);
					IEntityModel entity = MEntity.Get(reward["entity_type"].ToInt(), reward["entity_id"].ToInt());
					ret.Add(entity);
				}
			}
			return ret;
		}

		/// <summary>
		/// ランクアップの経験値を表示する
		/// </summary>
		/// <returns>ランクアップ経験値</returns>
		/// <param name="card">カード情報</param>
		/// <param name="is_rare">レアキャラにあたっているか</param>
		/// <param name="result_grade">通しの結果判定 A, B, C</param>
		public int AddRankExperience(MPlayerCard card, bool is_rare, string result_grade) {
			// Returns an amount and does not change the card. Grade and rare flag choose a boost
			// type, for example grade B with is_rare gives RareQuestion_B (9). Any other grade
			// leaves boost_type at 0. The first master row with the same boost type and the card's
			// rarity supplies boost_experience; no match gives 0.
			int boost_type = 0;
			switch (result_grade) {
			case "A":
				if (is_rare) {
					boost_type = (int)RANK_BOOST_TYPE.RareQuestion_A;
				} else {
					boost_type = (int)RANK_BOOST_TYPE.Question_A;
				}
				break;
			case "B":
				if (is_rare) {
					boost_type = (int)RANK_BOOST_TYPE.RareQuestion_B;
				} else {
					boost_type = (int)RANK_BOOST_TYPE.Question_B;
				}
				break;
			case "C":
				if (is_rare) {
					boost_type = (int)RANK_BOOST_TYPE.RareQuestion_C;
				} else {
					boost_type = (int)RANK_BOOST_TYPE.Question_C;
				}
				break;
			}
			
			// This table is read on each call and not cleared afterwards, unlike the tables the
			// loaders cache.
			JsonParse master_data = MasterData.GetAll("card.rankexperienceboostmaster");
			foreach (KeyValuePair<string, JsonParse> rank_exp_masterdata in master_data.Items) {
				int data_boost_type = rank_exp_masterdata.Value["boost_type"].ToInt();
				if (data_boost_type == boost_type) {
					int data_rarity = rank_exp_masterdata.Value["base_rarity"].ToInt();
					if (card.Card.Rarity.pk == data_rarity) {
						return rank_exp_masterdata.Value["boost_experience"].ToInt();
					}
				}
			}

			return 0; // 経験値なし
		
		}

		/// <summary>
		/// 与えられたものからランダムに割り振りを行い返却する
		/// </summary>
		/// <returns>The lottery.</returns>
		public int Lottery(Dictionary<int, int> lotteryTable) {
			// Draws one key with chance in proportion to its weight, so callers can treat the
			// result as an id. Empty tables give 0, which looks the same as a real key 0.
			if (lotteryTable.Count <= 0) {
				return 0;
			}

			int max = 0;
			List<int> keys = new List<int>();
			foreach (KeyValuePair<int, int> pair in lotteryTable) {
				max += pair.Value;
				keys.Add(pair.Key);
			}
			// 入ってる内容から抽選を行う
			int lottery = UnityEngine.Random.Range(0, max);
			max = 0;
			foreach (KeyValuePair<int, int> pair in lotteryTable) {
				max += pair.Value;
				if (lottery < max) {
					return pair.Key;
				}
			}
			// 万が一抽選に外れていた場合
			return keys[0];
		}

		/// <summary>
		/// ランク演出を可能かチェックする
		/// </summary>
		/// <returns>ストーリー演出id</returns>
		/// <param name="card">カードのインスタンス</param>
		/// <param name="before_rank_exp">変動前の経験値</param>
		/// <param name="after_rank_exp">変動後の経験値</param>
		public List<string> CreateRunkupData(MPlayerCard card, int before_rank_exp, int after_rank_exp) {
			// Runs only for cards that have a story and whose rank rises. It collects each rank
			// from the old rank up to, but not including, the new one that archive_list marks as
			// not yet seen. Going from rank 2 to 4 checks "2" and "3". It returns null when
			// nothing is collected, and archive_list must hold the card's pk.
			if (card.Card.Data["has_story"].ToBoolean() && GetRank(before_rank_exp) < GetRank(after_rank_exp)) {
				JsonParse story_list = archive_list[card.Card.pk.ToString()]["story_list"];
				List<string> ret = new List<string>();
				for (int i = GetRank(before_rank_exp); i < GetRank(after_rank_exp); ++i) {
					if (!story_list[i.ToString()].ToBoolean()) {
						ret.Add(i.ToString());
					}
				}
				if (ret.Count > 0) {
					return ret;
				}
			}
			return null;
		}

		/// <summary>
		/// Same build as the rank block in the loaders; GetRank and GetRankExpParcent call it so
		/// they work even before any loader has run.
		/// </summary>
		private void LoadRankExp() {
			if (rankExperience == null) {
				// マスタからrank表のデータを取得
				rankExperience = new List<RankExpData>();
				JsonParse master = MasterData.GetAll("card.rankexperience");
				foreach (KeyValuePair<string, JsonParse> data in master.Items) {
					rankExperience.Add(new RankExpData(int.Parse(data.Key), data.Value));
				}
				// 渡されたから経験値を昇順でソート
				rankExperience.Sort((x, y) => (x.level - y.level));
				MasterData.Clear("card.rankexperience");
			}
		}

		/// <summary>
		/// ランクを計算して取得する
		/// </summary>
		/// <returns>ランク</returns>
		/// <param name="rank_exp">現在の経験値</param>
		public int GetRank(int rank_exp) {
			// Walks the sorted levels and stops at the first total_experience above rank_exp. With
			// totals 0, 100 and 300 for levels 1 to 3, exp 250 gives 2 and exp 300 gives 3; exp
			// below the first total gives 0.
			if (rankExperience == null) {
				LoadRankExp();
			}

			int ret = 0;
			// 総量より多くなるまで現れるランクを計算する
			foreach (RankExpData data in rankExperience) {
				if (data.total_experience > rank_exp) {
					break;
				}
				ret = data.level;
			}
			return ret;
		}

		/// <summary>
		/// ランクから%を計算して取得する
		/// </summary>
		/// <returns>現在のランク内での経験値の%</returns>
		/// <param name="rank_exp">経験値</param>
		public float GetRankExpParcent(int rank_exp) {
			// Subtracts require_experience for every level already reached, then divides what is
			// left by the next level's requirement. This holds up when each total equals the sum
			// of requirements so far. With (L1 0/0, L2 100/100, L3 300/200), exp 250 gives
			// 150*100/200 = 75. Past the last level it returns 0, and a requirement of 0 on the
			// stopping row divides a float by zero.
			if (rankExperience == null) {
				LoadRankExp();
			}

			float expInRank = rank_exp;
			// 総量より多くなるまで現れるランクを計算する
			foreach (RankExpData data in rankExperience) {
				if (data.total_experience > rank_exp) {
					return expInRank * 100 / data.require_experience;
				}
				expInRank -= data.require_experience;
			}
			return 0;
		}

		/// <summary>
		/// レッスン送信系のクリア
		/// </summary>
		public void SendParameterClear() {
			// Resets every result accumulator and drops the MovieChainer reference without
			// destroying its object (ClearMovieChainer does that). The built request and the
			// stored callbacks are kept.
			this.mm = null;
			question_result_list.Clear();
			lesson_result.Clear();
			term_score.Clear();
			yell_result.Clear();
			kizunaUpCounter.Clear();
			execute_count = 0;
			is_raid_encount = false;
			total_score = 0;
			total_chaincount = 0;
		}

		/// <summary>
		/// ドキドキ演出リザルト記録用
		/// </summary>
		/// <param name="result_id">ドキドキ呼出不可のための、抽選済みID</param>
		public void SetLessonResult(int result_id) {
			// Appends in call order, so lesson_result lists results in the order they were drawn.
			lesson_result.Add(result_id);
		}

		/// <summary>
		/// 質問結果を記録
		/// </summary>
		/// <param name="question_id">Question identifier.</param>
		/// <param name="answer_id">Answer identifier.</param>
		/// <param name="reward_id">Reward identifier.</param>
		public void SetQuestionResult(int question_id, int answer_id, int reward_id) {
			// Stores one dictionary per answered question with its three ids.
			// GetRestTimeRewardList reads reward_id and question_id from these entries, and the
			// whole list is sent as "question_result".
			Dictionary<string, int> dic = new Dictionary<string, int>();
			dic.Add("question_id", question_id);
			dic.Add("answer_id", answer_id);
			dic.Add("reward_id", reward_id);
			question_result_list.Add(dic);
		}

		/// <summary>
		/// 応援された結果を登録
		/// </summary>
		/// <param name="charactor_id">Charactor identifier.</param>
		public void SetYellResult(int charactor_id) {
			yell_result.Add(charactor_id);
		}

		/// <summary>
		/// 該当期間のスコアをセット
		/// </summary>
		/// <param name="index">演目</param>
		/// <param name="score">スコア</param>
		public void SetTermScore(int index, int score) {
			// The first score recorded for an index wins: SetTermScore(0, 100) followed by
			// SetTermScore(0, 200) keeps 100.
			if (!term_score.ContainsKey(index)) {
				term_score.Add(index, score);
			}
		}

		/// <summary>
		/// 最終結果セット
		/// </summary>
		/// <param name="score">合計スコア</param>
		/// <param name="chain_count">合計連鎖数</param>
		public void SetTotalScore(int score, int chain_count) {
			this.total_score = score;
			this.total_chaincount = chain_count;
		}

		/// <summary>
		/// 絆変動結果を取得
		/// </summary>
		/// <param name="charactor_id">Charactor identifier.</param>
		public void SetKizunaUp(int charactor_id) {
			// Counts calls per character: three calls for character 5 leave {5:3}.
			if (!kizunaUpCounter.ContainsKey(charactor_id)) {
				kizunaUpCounter[charactor_id] = 0;
			}
			kizunaUpCounter[charactor_id]++;
		}

		/// <summary>
		/// レイドバトルに合う
		/// </summary>
		public void SetRaidBossEncount() {
			is_raid_encount = true;
		}

		/// <summary>
		/// クエスト実行回数を増やし
		/// </summary>
		public void IncExecuteCount() {
			// Counted once per call; SendDataExested needs this above zero.
			execute_count++;
		}

		/// <summary>
		/// クエスト終了に伴うリクエストの作成
		/// </summary>
		/// <param name="quest_index">Quest index.</param>
		/// <param name="combo_count">Combo count.</param>
		/// <param name="max_combo_count">Max combo count.</param>
		/// <param name="result_list">Result list.</param>
		public void SetSendQuestData(int quest_index, int combo_count, int max_combo_count, List<int> result_list, System.Action<HTTP.ResponseMessage> callback, System.Action<HTTP.ResponseMessage> fail_callback) {
			// Builds the end-of-quest POST without sending it and stores the callbacks and
			// result_list for the send. The accumulated results are attached as they stand, so
			// they should be complete before this runs. GetCurrentDeck requires SetDecks. consume
			// is always sent as 0.
			m_callback = callback;
			m_fail_callback = fail_callback;

			tmpResultList = result_list;

			request = RequestManager.API.post("/api/quest/endsignal/");
			request.SetData("quest_id",GetQuestID());
			request.SetData("quest_type",GetQuestType());
			request.SetData("deck_name",GetCurrentDeck().Type);
			request.SetData("total_score",total_score);
			request.SetData("total_chain_count",total_chaincount);
			request.SetData("quest_index",quest_index);
			request.SetData("lesson_result",lesson_result);
			request.SetData("question_result",question_result_list);
			request.SetData("yell_result", yell_result);
			request.SetData("combo",combo_count);
			request.SetData("max_combo",max_combo_count);
			request.SetData("consume",0);
			request.SetData("kizuna_up", kizunaUpCounter);
			request.SetData("result_list", result_list);

			// 発生したカットイン
			request.CutinReceiver((name, movie) => {
				if (this.mm == null) {
					mm = MovieManager.NewChain();
				}
				mm.Add(movie);
			});
		}
		
		/// <summary>
		/// クエスト終了に伴うリクエストを送る
		/// </summary>
		public void SendQuestData() {
			// Does nothing when no request has been built or when the last one already succeeded,
			// because SendSuccess sets request to null.
			if (request != null) {
				request.Send(SendSuccess, SendFailed);
			}
		}

		private void SendSuccess(HTTP.ResponseMessage response) {
			// The caller's callback runs before the accumulators are cleared, so it can still read
			// them. The MovieChainer is left as is, so cut-ins collected during the send are still
			// available once the scene changes.
			this.m_callback(response);
			// Clear
			question_result_list.Clear();
			lesson_result.Clear();
			term_score.Clear();
			yell_result.Clear();
			kizunaUpCounter.Clear();
			execute_count = 0;
			is_raid_encount = false;
			total_score = 0;
			total_chaincount = 0;
			// Dropping the request makes later SendQuestData calls do nothing until
			// SetSendQuestData builds a new one.
			request = null;
			// popup hide
			Singleton<PopupManager>.instance.hidePopup();
			// change scene

			Singleton<SceneManager>.instance.changeScene("questResult", new object[]{response.data}, true, true, false);
		}

		/// <summary>
		/// 送信失敗時のコールバック
		/// </summary>
		/// <param name="response">サーバからレスポンス.</param>
		private void SendFailed(HTTP.ResponseMessage response) {

			// Shows a two-button popup. Retry resends the same request with the same handlers, so
			// a repeated failure brings the popup back. The other button runs m_fail_callback and
			// returns to questSelect. The accumulators are not cleared on this path.
			GetText text = new GetText("ui_quest_send_error");
			Singleton<PopupManager>.instance.showPopup(text["MESSAGE"].ToString(), text["TITLE"].ToString(),
			                                           Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, string.Empty,
			(name,popup) =>{
				// retry
				request.Send(SendSuccess, SendFailed);
				popup.hide();
			},
			(name,popup) =>{
				// back to quest select scene
				this.m_fail_callback(response);
				Singleton<SceneManager>.instance.changeScene("questSelect",null,true,false,false);
				popup.hide();
			});
		}

		/// <summary>
		/// 送信するデータがそろっているかを確認する
		/// </summary>
		/// <returns>結果</returns>
		public bool SendDataExested() {
			// True only when at least one lesson result is recorded and the execute count has been
			// incremented at least once.
			return (lesson_result.Count > 0 && execute_count > 0);
		}

		/// <summary>
		/// メインホーム以外で演出を再生する用のMovieChainerを取得する
		/// </summary>
		/// <returns>クエスト用メインホームで使用するMovieChainer</returns>
		public MovieChainer getMovieChainer()
		{
			// Null until a cut-in arrives during a send, and again after SendParameterClear or
			// ClearMovieChainer.
			return mm;
		}

		/// <summary>
		/// メインホーム以外での演出終了時に使う
		/// </summary>
		public void ClearMovieChainer()
		{
			// mm must be non-null: its GameObject is destroyed before the reference is dropped.
			Destroy(mm.gameObject);
			mm = null;
		}

		/// <summary>
		/// カードのランク差分表示用フィールドを初期化する
		/// </summary>
		public void SetCurrentRankData() {
			// Records each current-deck card's rank and experience, keyed by the card's id string,
			// as the before values for rank difference display. A duplicate card id makes Add
			// throw ArgumentException.
			cardRankTempoDatas = new Dictionary<string,CardRankTempData>();
			foreach (MPlayerCard card in GetCurrentDeck().CardList) {
				cardRankTempoDatas.Add(card.Data["id"].ToString(), new CardRankTempData(card.Data["rank_id"].ToInt(), card.Data["rank_experience"].ToInt()));
			}
		}

		/// <summary>
		/// カードのランク差分を表示するために対象データを抽出する
		/// </summary>
		/// <returns>差分表示用パラメーター</returns>
		/// <param name="pk">抽出キー</param>
		public CardRankTempData GetCurrentRankData(string pk) {
			// A pk that was not recorded, or the state before SetCurrentRankData, gives a (0, 0)
			// entry; calling this before SetCurrentRankData throws, since the dictionary is still
			// null.
			if (cardRankTempoDatas.ContainsKey(pk)) {
				return cardRankTempoDatas[pk];
			} else {
				return new CardRankTempData(0,0);
			}
		}

		/// <summary>
		/// カードのランク差分を表示するためのデータを更新
		/// </summary>
		/// <param name="pk"> 更新を行うパラメーターのキー </param>
		/// <param name="rank_id"> レベル </param>
		/// <param name="rank_experience"> 経験値 </param>
		public void ChangeRankData(string pk, int rank_id, int rank_experience) {
			// Unknown keys are ignored. The struct is copied out, edited and written back, because
			// changing the copy alone would leave the stored entry as it was.
			if (cardRankTempoDatas.ContainsKey(pk)) {
				CardRankTempData data = cardRankTempoDatas[pk];
				data.rank_id = rank_id;
				data.rank_experience = rank_experience;
				cardRankTempoDatas[pk] = data;
			}
		}
	}
}

/*
 * Lists the stories of one category and sends the player to storyPlayer for a chosen rank. startTo
 * and backTo rebuild m_storyList from sceneData, which LoadStoryList consumes and nulls; ShowList
 * then fills whichever scroll fits the category. PlayStory remembers the story and rank before
 * leaving, and backTo uses them to mark the rank read when the player reports finishing it.
 */
using System.Collections.Generic;
using UnityEngine;
using JSON;
using HTTP;

/// <summary>
/// ストーリー一覧。ホームのストーリーメニューから種類（1 メイン、2 サブ、3 スペシャル、4 導入）を
/// 受け取り、その種類のストーリーを並べる。行のボタンで storyPlayer へ進む。
/// {0, card_id} で開いたときは、そのカードのストーリーの種類を表示して未読のランクを再生する。
/// </summary>
public class StoryScene : SceneBase, UIReceiver
{
	// メイン、サブ、スペシャルの一覧（行は StoryItem）
	public VScrollParts storyScroll;
	// 導入の一覧（行は IntroStoryItem）
	public VScrollParts introScroll;

	// 表示中の種類
	private STORY_CATEGORY m_category = STORY_CATEGORY.CATEGORY_MAIN;

	// 全ストーリー
	private List<StoryData> m_storyList = new List<StoryData>();

	// 再生に行ったストーリーとランク（戻ったときに既読にする）
	private StoryData m_readStory = null;
	private int m_readRankID = 0;

	public void UIReceiverReset() {}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	/// <summary>
	/// ストーリー一覧を取るリクエストはコードに残っていないので、同じデータを読む BlogScene と
	/// 同じ /api/story/list とする。story_list と introduction_story_list を BlogScene と同じ形で読む。
	/// 戻ってきたとき（args は既読フラグ）も同じリクエストで読み直す。
	/// </summary>
	public static RequestMessage GetSendAPI(object[] args)
	{
		// args are not read, so the same full list is requested on first entry and on every
		// return.
		return RequestManager.API.get("/api/story/list");
	}

	public override void startTo(object[] args)
	{
		resetRecivers(gameObject);
		SceneManager sm = Singleton<SceneManager>.instance;
		sm.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		sm.enableBackground();

		LoadStoryList();

		// With no args the main category is shown. Otherwise the first arg, as text, is parsed as
		// a number, so a non-numeric value throws FormatException.
		int mode = (args != null && args.Length > 0) ? int.Parse(args[0].ToString()) : (int)STORY_CATEGORY.CATEGORY_MAIN;
		StoryData playTarget = null;
		if (mode == 0 && args.Length > 1) {
			// カードを指定されたとき：そのカードのストーリーの種類を表示して、未読を再生する
			int card_id = int.Parse(args[1].ToString());
			// Find takes the first entry for that card, whatever its category. If none matches,
			// the main category is shown and nothing plays.
			playTarget = m_storyList.Find(d => d.Card.pk == card_id);
			mode = (playTarget != null) ? (int)playTarget.category : (int)STORY_CATEGORY.CATEGORY_MAIN;
		}
		m_category = (STORY_CATEGORY)mode;
		ShowList();

		if (playTarget != null) {
			// List.Find returns 0 when every rank is read, hence the rank > 0 test. For rankList
			// [1,2,3] and readRankList [1], rank 2 plays.
			int rank = playTarget.rankList.Find(r => !playTarget.readRankList.Contains(r));
			if (rank > 0) {
				PlayStory(playTarget, rank);
			}
		}
	}

	/// <summary>
	/// storyPlayer から戻ったとき。args[0] が true なら読み終えたので既読にする。
	/// </summary>
	public override void backTo(object[] args)
	{
		base.backTo(args);
		resetRecivers(gameObject);
		// sceneData is null unless new data has arrived since the last load; without it, the old
		// list and its read flags stay.
		if (sceneData != null) {
			LoadStoryList();
		}
		if (m_readStory != null && args != null && args.Length > 0 && (bool)args[0]) {
			// The entry is matched by card and category rather than by reference, because a reload
			// replaces every StoryData and m_readStory may no longer be in the list.
			StoryData read = m_storyList.Find(d => d.Card.pk == m_readStory.Card.pk && d.category == m_readStory.category);
			if (read != null && !read.readRankList.Contains(m_readRankID)) {
				read.readRankList.Add(m_readRankID);
			}
		}
		// Cleared whether or not the story was finished, so a later return with no new PlayStory
		// marks nothing.
		m_readStory = null;
		ShowList();
	}

	// sceneData からストーリー一覧を作る（導入は見られるランクがあるものだけ）
	private void LoadStoryList()
	{
		m_storyList.Clear();
		foreach (JsonParse story in sceneData["story_list"].ToArray()) {
			m_storyList.Add(StoryData.Create(story));
		}
		foreach (JsonParse story in sceneData["introduction_story_list"].ToArray()) {
			// Introduction entries with an empty story_list are left out; entries from story_list
			// are kept even with no ranks.
			if (story["story_list"].Count > 0) {
				m_storyList.Add(StoryData.Create(story));
			}
		}
		// Nulling marks the response as used, so backTo reloads only after SetSceneData has given
		// new data.
		sceneData = null;
	}

	// 表示中の種類のストーリーを並べる
	private void ShowList()
	{
		List<StoryData> list = m_storyList.FindAll(d => d.category == m_category);
		bool isIntro = m_category == STORY_CATEGORY.CATEGORY_INTRO;
		storyScroll.gameObject.SetActive(!isIntro);
		introScroll.gameObject.SetActive(isIntro);

		if (isIntro) {
			ScrollParts.setScroll(introScroll.gameObject, list, (StoryData data, UIParts parts) => {
				IntroStoryItem item = parts.gameObject.GetComponent<IntroStoryItem>();
				if (item != null) {
					item.setItem(data);
				}
			});
		} else {
			ScrollParts.setScroll(storyScroll.gameObject, list, (StoryData data, UIParts parts) => {
				StoryItem item = parts.gameObject.GetComponent<StoryItem>();
				if (item != null) {
					item.setItem(data);
				}
			});
		}
	}

	// BlogScene と同じく、カードID、ランク、既読かを渡して storyPlayer へ
	private void PlayStory(StoryData data, int rank)
	{
		m_readStory = data;
		m_readRankID = rank;
		Singleton<SceneManager>.instance.disableBackground();
		Singleton<SceneManager>.instance.changeScene("storyPlayer", new object[] { data.Card.pk, rank, data.readRankList.Contains(rank) }, false, true, false);
	}

	// 行のランクボタン
	private void PlayFromItem(UIEvent ev, int rank)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		StoryItem item = ev.parts.gameObject.GetComponent<StoryItem>();
		// A row with no StoryItem, or a rank the row does not offer, plays nothing.
		if (item == null || !item.storyData.rankList.Contains(rank)) {
			return;
		}
		PlayStory(item.storyData, rank);
	}

	private void e_story1BT(UIEvent ev) { PlayFromItem(ev, 1); }
	private void e_story2BT(UIEvent ev) { PlayFromItem(ev, 2); }
	private void e_story3BT(UIEvent ev) { PlayFromItem(ev, 3); }
	private void e_story4BT(UIEvent ev) { PlayFromItem(ev, 4); }
	private void e_story5BT(UIEvent ev) { PlayFromItem(ev, 5); }
	// 導入ストーリーの再生
	private void e_play_squareBT(UIEvent ev) { PlayFromItem(ev, 1); }
}

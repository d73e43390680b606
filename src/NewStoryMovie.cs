/*
 * Shows a story-unlock screen for one card at a given rank: the card's illustration for that rank,
 * a caption that differs when the story is newly created, and a text block listing the unlocked
 * story numbers. Three constructors take their data from server JSON, from a player card, or from
 * plain ids. Only the JSON constructor sets is_newStory, so the other two always use the ordinary
 * caption frame. Init builds the text from the story master data and the ui_story strings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewStoryMovie : AbstractMovie
{
	private GetText m_storyText;

	private int rank_id;
	private MCard card;
	private IList<string> rankList = new List<string>();
	private bool is_newStory;//新規取得したストーリーかどうか。
	public NewStoryMovie(JSON.JsonParse data)
	{
		lwfDir = "newStory";
		lwfFile = "NewStory";
		
		//rank_listはストーリーが解放されている一覧。
		foreach(JSON.JsonParse rank in data["rank_list"].ToList())
		{
			rankList.Add(rank.ToString());
		}
		rank_id = data["rank_id"].ToInt();
		card = MCard.Get(data["card_id"].ToInt());
		is_newStory = data["is_created"].ToBoolean();
	}
	
	public NewStoryMovie(MPlayerCard _card ,IList<string> _rankList)
	{
		lwfDir = "newStory";
		lwfFile = "NewStory";
		
		rank_id = _card.Data["rank_id"].ToInt();
		card = _card.Card;
		rankList = _rankList;
	}
	
	public NewStoryMovie(int _card_id ,int _rank_id ,IList<string> _rankList)
	{
		lwfDir = "newStory";
		lwfFile = "NewStory";
		
		rank_id = _rank_id;
		card = MCard.Get(_card_id);
		rankList = _rankList;
	}

	// ムービーが初期化された直後に呼び出される
	public override void Init( MovieLWFParts lwfParts )
	{
        // The text table is created once and reused if Init runs again.
        m_storyText = m_storyText ?? new GetText("ui_story");
		lwfParts.ClearSoundData();
		lwfParts.SetSE("","received",48,false);//ガチャ用カードゲット音声
		GetText text = new GetText(
			"ui_combine"							//TextDBのキー
		);

		SetEvent( "endBT", delegate(UIEvent ev, MovieLWFParts l)
					{	
						lwfParts.GotoNextMovie();	// シェアページまたは共通ライトボックスに、終了ボタンで戻る
					}
		);
		
		SetEvent( "skipBT", delegate(UIEvent ev, MovieLWFParts l)
					{	
						lwfParts.lwfObject.lwf.rootMovie.GotoAndPlay("skip");
					}
		);

		lwfParts.SetTexture("chara_img" ,card.GetImagePathNF(ImageSize.Medium,rank_id));

		LWF.Movie txt1MC = lwfParts.lwfSearchMovieInstance ("txtMC1");
		LWF.Movie txt2MC = lwfParts.lwfSearchMovieInstance ("txtMC2");
		//newStoryと通常ストーリー開放時でテキストが異なる。
		if(is_newStory)
		{
			txt1MC.GotoAndStop(2);
			txt2MC.GotoAndStop(2);
		}
		else
		{
			txt1MC.GotoAndStop(1);
			txt2MC.GotoAndStop(1);
		}
		
		
		JSON.JsonParse allJson = MasterData.GetAll("story.story");
		Dictionary<int,JSON.JsonParse> storyDictionary = new Dictionary<int, JSON.JsonParse>();
		
		// Keyed by card_id, so the title lookup below throws KeyNotFoundException when the card
		// has no story entry. A later entry for the same card replaces an earlier one.
		foreach(JSON.JsonParse json in allJson.Values)
		{
			storyDictionary[json["card_id"].ToInt()] = json;
		}

		string listText = "";//ストーリー開放リスト部分をstringにする。
		//ストーリータイトル取得
		string title = storyDictionary[card.pk]["title"].ToString();
		string introText = "";

		//base_cardかどうか
		if(false == card.Data["is_base_nomal_card"].ToBoolean()){
			// Example: rankList "1", "2", "3" gives a STORY_NUMBER text for each number, joined by
			// DELIMITER with none after the last, then MESSAGE_ADD_STORY, all under the title
			// line.
			for(int i = 0;i < rankList.Count;i++){
				introText += m_storyText["STORY_NUMBER"].Trans(new Hashtable(){
						{"number",rankList[i]},
					});
				if(i != rankList.Count -1){
					introText +=m_storyText["DELIMITER"].ToString();
				}
			}
			//右上部分のストーリー開放メッセージ
			introText +=m_storyText["MESSAGE_ADD_STORY"].ToString();
			//テキスト内容を組み合わせる
			listText =  title + "\n" + introText;
			
		}else{//base card系の場合
			//右上部分のストーリー開放メッセージ
			introText +=card.Charactor.Name + m_storyText["INTRODUCTION_STORY"].ToString() + m_storyText["MESSAGE_ADD_STORY"].ToString();
			listText = introText;
		}
		
		lwfParts.SetText("story_title",listText);
	}
	

	// ムービーが再生された時に呼び出される
	public override void Play( MovieLWFParts lwfParts )
	{
		lwfParts.lwfObject.lwf.rootMovie.Play();
	}

	public override void Stop( MovieLWFParts lwfParts )
	{ }
	
	public MCard getCard()
	{
		return card;
	}
}

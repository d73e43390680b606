/*
 * Shows a looped introduction for a list of new cards, one card per pass: event image, speech
 * text, name, the card's three top parameters as digit images, and its skills. The constructor
 * turns each JSON entry into a MoviePlayData, and Init shows the first entry and registers
 * handlers for the timeline events. After the story image stops, a voice plays and the movie
 * continues when the voice ends. The story and status ends each wait two seconds, and the status
 * end advances nowDispIndex and either loops or leaves. The element-change event redraws from the
 * current index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewCardIntroMovie : AbstractMovie
{
	private const string TransImagePath = "Images/1x1transparent";

	/// <summary>
	/// 再生するムービーデータ。
	/// </summary>
	private struct MoviePlayData
	{
		public MCard	baseCard;
		public string	sampleText;
		public string	sampleEventImg;				//参照する画像の名前
		public string	sampleEventVoice;			//参照する音声の名前
		public string	sampleStoryTitleImg;		//ストーリータイトルに付与する「掛け軸」文字
		public string	sampleIntroTitleImg;		//導入アニメの右上に表示される文字
		public string	sampleCharaNameImg;			//どのキャラが喜んだかを表すストーリータイトル
		public int		max_vit;					//最も素質が高いパラメータ
		public int		max_int;					//最も知力が高いパラメータ
		public int		max_chr;					//最も人脈が高いパラメータ

		/// <summary>
		/// Asset paths are built from the entry id. Example: id 3 gives
		/// "Images/NewCardIntro/EventImg3" and "Sound/Voice/NewCardIntro/Voice3".
		/// </summary>
		public MoviePlayData( JSON.JsonParse data )
		{
			int id = data["id"].ToInt();
			baseCard = MCard.Get( data["card_id"].ToInt() );
			sampleText = data["sample_text"].ToString();
			sampleEventImg = "Images/NewCardIntro/EventImg"+id;
			sampleStoryTitleImg = "Images/NewCardIntro/EventTitle"+id;
			sampleCharaNameImg = "Images/NewCardIntro/EventCharaName"+id;
			sampleIntroTitleImg = "Images/NewCardIntro/IntroTxt"+id;
			sampleEventVoice = "Sound/Voice/NewCardIntro/Voice"+id;
			max_vit				= data["max_vit"].ToInt(); 
			max_int				= data["max_int"].ToInt(); 
			max_chr				= data["max_chr"].ToInt(); 
		}

	}

	/// <summary>
	/// 再生するムービーデータのリスト。
	/// </summary>
	private List<MoviePlayData> playDataList = new List<MoviePlayData>();

	/// <summary>
	/// Index into playDataList of the card being shown. All the event handlers share it, and only
	/// waitStatusEnd advances it.
	/// </summary>
	private int nowDispIndex;

	private MovieLWFParts movieLWFParts;

	public NewCardIntroMovie( List<JSON.JsonParse> data_list)
	{
		lwfDir = "newCardIntro";
		lwfFile = "newCardIntro";

		//データを変換する。
		playDataList.Clear();
		foreach( JSON.JsonParse data in data_list )
		{
			playDataList.Add(new MoviePlayData(data));
		}

	}

	public override void Init(MovieLWFParts lwfParts)
	{
		movieLWFParts = lwfParts;
		nowDispIndex = 0;
		// data_list must hold at least one entry, since index 0 is read here.
		SetDispData( playDataList[nowDispIndex] );
		SetEvent("dummy", delegate {});
		
		//画像が切り替わるときに音声を流す
		movieLWFParts.lwfObject.SetEventHandler(
			"e_storyImgStop", 
			delegate(LWF.Movie movie, LWF.Button button)
			{
				// The channel returned by playVoice is passed on so the coroutine watches that
				// channel until it finishes.
				var voice_channel = Singleton<SoundManager>.instance.playVoice( playDataList[nowDispIndex].sampleEventVoice );
				movieLWFParts.StartCoroutine( waitVoiceEnd( movie, voice_channel ) );
			}
		);
		
		movieLWFParts.lwfObject.SetEventHandler(
			"e_chara_storyEnd", 
			delegate(LWF.Movie movie, LWF.Button button)
			{
				movieLWFParts.StartCoroutine( waitStoryEnd( movie ) );
				
			}
		);

		movieLWFParts.lwfObject.SetEventHandler(
			"e_chara_statusEnd", 
			delegate(LWF.Movie movie, LWF.Button button)
			{
				movieLWFParts.StartCoroutine( waitStatusEnd( movie ) );
			}
		);
		
		//エレメントの切り替えイベント。
		movieLWFParts.lwfObject.SetEventHandler(
			"e_changeDispElement", 
			delegate(LWF.Movie movie, LWF.Button button)
			{
				// Redraws from the current index, which waitStatusEnd has already moved to the
				// next card before looping.
				SetDispData( playDataList[nowDispIndex] );
			}
		); 
	}

	/// <summary>
	/// Sets the disp data.
	/// </summary>
	/// <param name="data">Data.</param>
	private void SetDispData( MoviePlayData data )
	{
		movieLWFParts.SetTexture("0_introTxt", data.sampleIntroTitleImg );
		movieLWFParts.SetTexture("0_background", data.sampleEventImg );
		movieLWFParts.SetTextFit("text_name",data.baseCard.Charactor.Name);
		movieLWFParts.SetText("text_serif",data.sampleText);//フキダシ
		movieLWFParts.SetTexture("0_storyTitleTxt",data.sampleStoryTitleImg);
		movieLWFParts.SetTexture("0_cardImg", data.baseCard.GetImagePath( ImageSize.Medium ) );
		movieLWFParts.SetTexture("0_charaName", data.sampleCharaNameImg );
		LWF.Movie charaN = movieLWFParts.lwfSearchMovieInstance ("charaName");
		if(charaN != null){
			// Picks the name plate frame by rarity: "pr" and "ur" for those rarities, and "sr" for
			// any other.
			string subfix ="sr";
			if(data.baseCard.Rarity.pk == CommonConst.RARITY_P_RARE){
				subfix ="pr";
			}else if(data.baseCard.Rarity.pk == CommonConst.RARITY_U_RARE){
				subfix ="ur";
			}
			charaN.GotoAndStop(subfix);
		}

		//初期素質を設定
		int paramType = data.baseCard.Data["param_type"].ToInt();
		// Slot 1 always holds the card's own param type. Slots 2 and 3 hold the other two types,
		// larger value first, and a tie puts the lower type number in slot 2. Type 1 is knowledge
		// (max_int), 2 is sports (max_vit) and 3 is sense (max_chr). Example: param_type 2 with
		// max_int 120 and max_chr 300 puts vit in slot 1, chr 300 in slot 2 and int 120 in slot 3.
		// Any other type leaves the slots as they were.
		switch( paramType )
		{
			case 1:
				SetParam(1,paramType,data.max_int);
				if( data.max_vit >= data.max_chr )
				{
					SetParam(2,2,data.max_vit);
					SetParam(3,3,data.max_chr);
				}
				else
				{
					SetParam(3,2,data.max_vit);
					SetParam(2,3,data.max_chr);
				}
				break;
			case 2:
				SetParam(1,paramType,data.max_vit);
				if( data.max_int >= data.max_chr )
				{
					SetParam(2,1,data.max_int);
					SetParam(3,3,data.max_chr);
				}
				else
				{
					SetParam(3,1,data.max_int);
					SetParam(2,3,data.max_chr);
				}
				break;
			case 3:
				SetParam(1,paramType,data.max_chr);
				if( data.max_int >= data.max_vit )
				{
					SetParam(2,1,data.max_int);
					SetParam(3,2,data.max_vit);
				}
				else
				{
					SetParam(3,1,data.max_int);
					SetParam(2,2,data.max_vit);
				}
				break;
		}

		LWF.Movie frontMovie = movieLWFParts.lwfSearchMovieInstance("frontSkill");
		if(frontMovie != null)
		{
			// A skill id above 0 fills the two-line skill panel; otherwise the panel is hidden.
			if( data.baseCard.Data["fskill_id"].ToInt() > 0 ){
				frontMovie.GotoAndStop("txtLine_2");
				movieLWFParts.SetTexture("0_zokuseiIcon",data.baseCard.FrontSkill.GetParamTypeThumbnailPath(ImageSize.Small),frontMovie);
				movieLWFParts.SetTextFit("text_frontSkillName",data.baseCard.FrontSkill.Name);
				movieLWFParts.SetTextFitLineCount("text_frontSkillDetail",2,data.baseCard.FrontSkill.Description);
			}else{
				frontMovie.SetVisible(false);
			}
		}
		LWF.Movie backMovie = movieLWFParts.lwfSearchMovieInstance("backSkill");
		if(backMovie != null)
		{
			if( data.baseCard.Data["bskill_id"].ToInt() > 0 ){
				backMovie.GotoAndStop("txtLine_2");
				movieLWFParts.SetTexture("0_zokuseiIcon",data.baseCard.BackSkill.GetParamTypeThumbnailPath(ImageSize.Small),backMovie);
				movieLWFParts.SetTextFit("text_backSkillName",data.baseCard.BackSkill.Name);
				movieLWFParts.SetTextFitLineCount("text_backSkillDetail",2,data.baseCard.BackSkill.Description);
			}else{
				backMovie.SetVisible(false);
			}
		}
	}

	/// <summary>
	/// index selects the "param{index}" movie and the digit colour (yellow for slot 1, white
	/// otherwise), and type selects the icon frame.
	/// </summary>
	private void SetParam(int index,int type ,int value)
	{
		//背景設定
		string txtPath = "param" + index;
		LWF.Movie paramMC = movieLWFParts.lwfSearchMovieInstance(txtPath);
		if( paramMC != null )
		{
			LWF.Movie innerMV = paramMC.SearchMovieInstance("zokusei");
			if(innerMV != null){
				if(type == 2){
					innerMV.GotoAndStop("sports");
				}else if(type == 1){
					innerMV.GotoAndStop("knowledge");
				}else if(type == 3){
					innerMV.GotoAndStop("sense");
				}
			}

			//数字を右端から一桁ずつに分離する
			int value1 = ( value / 1000 / 10 ) % 10;
			int value2 = ( value / 1000 ) % 10;
			int value3 = ( value / 100 ) % 10;
			int value4 = ( value / 10 ) % 10;
			int value5 = ( value / 1 ) % 10;

			string numName = "_num_white_";
			if( index == 1 )
			{
				numName = "_num_yellow_";
			}
			//数字設定
			movieLWFParts.SetTexture(numName+"0", value >= 10000 ? "LWF/newCardIntro/num/"+numName +value1 : TransImagePath , paramMC);
			movieLWFParts.SetTexture(numName+"1", value >= 1000 ? "LWF/newCardIntro/num/"+numName +value2 : TransImagePath , paramMC);
			movieLWFParts.SetTexture(numName+"2", value >= 100 ? "LWF/newCardIntro/num/"+numName +value3 : TransImagePath , paramMC);
			movieLWFParts.SetTexture(numName+"3", value >= 10 ? "LWF/newCardIntro/num/"+numName +value4 : TransImagePath , paramMC);
			movieLWFParts.SetTexture(numName+"4", "LWF/newCardIntro/num/"+numName +value5 , paramMC);
		}
	}

	private IEnumerator waitVoiceEnd(LWF.Movie mc,int playChannel = 0)
	{
		// Waits at least two seconds, then polls the voice channel every half second until it
		// stops, and only then resumes at storyImgEnd.
		yield return new WaitForSeconds(2f);

		AudioSource voice_channel = Singleton<SoundManager>.instance.getVoiceAudioSource(playChannel);
		while(voice_channel.isPlaying)
		{
			yield return new WaitForSeconds(0.5f);
		}
		//Moveを進める。
		mc.GotoAndPlay("storyImgEnd");
	}

	private IEnumerator waitStoryEnd(LWF.Movie mc)
	{
		yield return new WaitForSeconds(2f);
		//Moveを進める。
		mc.GotoAndPlay("chara_status");
	}
	

	private IEnumerator waitStatusEnd(LWF.Movie mc)
	{
		yield return new WaitForSeconds(2f);
		//Moveを進める。
		//次のキャラクターの画像が読み込まれている状態で、ステータスが出切っていた場合いループを進める。
		nowDispIndex++;
		// After the last card the whole movie hands off; otherwise the timeline restarts at
		// loopStart.
		if( nowDispIndex >= playDataList.Count)
		{
			movieLWFParts.GotoNextMovie();
		}
		else
		{
			mc.GotoAndPlay("loopStart");
		}
	}
	

	public override void Play(MovieLWFParts lwfParts)
	{
		lwfParts.lwfObject.lwf.rootMovie.Play();
	}

	public override void Stop(MovieLWFParts lwfParts)
	{ }
}

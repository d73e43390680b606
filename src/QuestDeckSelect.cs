/*
 * Drives the quest deck-selection screen. setQuestData has to run first. It loads the theme
 * character from QuestManager and fills the header. It builds a scroll over the manager's deck
 * list, whose per-deck callback draws nine card slots. It registers SetDeckData as the scroll-end
 * callback and draws the current page. SetDeckData stores the page in QuestManager, then shows the
 * deck's vit/int/chr totals with element, subject-category, good/bad subject and reader-skill
 * bonuses added. themeChara, deckScrollParts and currrnt_page are shared by these steps and the
 * button handlers. deckChainCountList is read inside the scroll callback, so it must be assigned
 * before decks are drawn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Quest;

public class QuestDeckSelect : MonoBehaviour, UIReceiver
{
	private const string TransImagePath = "Images/1x1transparent";
	private const string lvlNumberTexture_BasePath = "LWF/quest/QuestReady/number/num";
	/// <summary>
	/// Fraction of each stat added, rounded up, for cards whose element_id equals the theme
	/// character's.
	/// </summary>
	private const float ELEMNET_BONUS = 0.1f;
	/// <summary>
	/// Fraction of one stat added, rounded up, for cards whose param_type equals the subject
	/// category.
	/// </summary>
	private const float SUBJECTCATEGORY_BONUS = 0.5f;
	/// <summary>
	/// The named group captures what follows "cardSetMC", e.g. "cardSetMC7" gives "7".
	/// </summary>
	private const string cardSetMCPattern = "cardSetMC(?<id>\\w+)";

	public LWFParts StartLWF;
	public LWFParts ReaderSkillLWF;
	public GameObject deckScrollArea;
	public LWFParts lArrow;
	public LWFParts rArrow;
	
	private QuestDeckScrollParts deckScrollParts;

	private MCharactor themeChara;
	private GetText textDict;
	public JSON.JsonParse deckChainCountList;

	private int currrnt_page = 0;



	public void UIReceiverReset(){
	}
	public GameObject getDelegateUIReceiver() {
		return null;
	}
	
	private static Dictionary<string, int> aps = null;
	private static Dictionary<string, int> apt = null;
	
	/// <summary>
	/// e.g. 5 gives lvlNumberTexture_BasePath followed by "5".
	/// </summary>
	private static string GetLvlNumberTexturePath(int number)
	{
		return lvlNumberTexture_BasePath + number.ToString();
	}


	public void Awake()
	{
	}


	public void Start()
	{
	}
		

	/// <summary>
	/// Returns 1 for best friend, 3 for rival and 2 for friend. The lists are tested in that order,
	/// so an id in several lists gets the first match. A stored id of 0 is skipped, so charactor_id
	/// 0 always returns 0. Callers use the result plus one as a frame number.
	/// </summary>
	private int GetThemeCharaFriend(int charactor_id) 
	{
		if ((themeChara.Data["best_friend_1_id"].ToInt() != 0 && themeChara.Data["best_friend_1_id"].ToInt() == charactor_id) ||
		    (themeChara.Data["best_friend_2_id"].ToInt() != 0 && themeChara.Data["best_friend_2_id"].ToInt() == charactor_id) ||
		    (themeChara.Data["best_friend_3_id"].ToInt() != 0 && themeChara.Data["best_friend_3_id"].ToInt() == charactor_id) ) {
			return 1;
		}

		if ((themeChara.Data["rival_friend_1_id"].ToInt() != 0 && themeChara.Data["rival_friend_1_id"].ToInt() == charactor_id) ||
		    (themeChara.Data["rival_friend_2_id"].ToInt() != 0 && themeChara.Data["rival_friend_2_id"].ToInt() == charactor_id) ||
		    (themeChara.Data["rival_friend_3_id"].ToInt() != 0 && themeChara.Data["rival_friend_3_id"].ToInt() == charactor_id) ) {
			return 3;
		}
		
		if ((themeChara.Data["friend_1_id"].ToInt() != 0 && themeChara.Data["friend_1_id"].ToInt() == charactor_id) ||
		    (themeChara.Data["friend_2_id"].ToInt() != 0 && themeChara.Data["friend_2_id"].ToInt() == charactor_id) ||
		    (themeChara.Data["friend_3_id"].ToInt() != 0 && themeChara.Data["friend_3_id"].ToInt() == charactor_id) ) {
			return 2;
		}

		return 0;

	}
	
	public void setQuestData() {
		this.textDict = new GetText("ui_quest_deckselect");
		QuestManager manager = Singleton<QuestManager>.instance;
		themeChara = MCharactor.Get( manager.GetQuestCharactorID() );
		JSON.JsonParse subjectSetData = MasterData.GetAll("charactor.subject");
		
		// Called before GetDeckList and GetCurrentDeck read the decks below.
		Singleton<QuestManager>.instance.SetDecks();


		StartLWF.SetTextFit("text_name",themeChara.Name);
		StartLWF.SetText("text_gakunen",themeChara.Text["ELEMENT_NAME"]);
		StartLWF.SetText("text_school",themeChara.Text["GROUP_NAME"]);


		StartLWF.SetTexture("0_itemImg",themeChara.GetThumbnailPath(ImageSize.Small));
		

		LWF.Movie attributeMarkMC = StartLWF.lwfSearchMovieInstance("attributeMarkMC");
		if( attributeMarkMC != null ){
			attributeMarkMC.GotoAndStop( themeChara.Data["element_id"].ToInt() );
		}

		LWF.Movie schoolIconMC = StartLWF.lwfSearchMovieInstance("schoolIconMC");
		if( schoolIconMC != null ){
			schoolIconMC.GotoAndStop( themeChara.Data["group_id"].ToInt() );
		}

		LWF.Movie timezoneMovie = StartLWF.lwfSearchMovieInstance("timezone");
		if( timezoneMovie != null ){
			timezoneMovie.GotoAndStop( manager.GetDifficulty() );
		}

		

		// Draws one deck per page. First all nine slots are switched to show or hide, then a
		// single ForceExec applies them, and only then are the shown slots filled.
		deckScrollParts = ScrollParts.setScroll<MUserDeck.MDeck>(deckScrollArea, manager.GetDeckList(), (deck, parts) => {
			LWFParts lwfParts =  parts as LWFParts;
			if (lwfParts == null) {
				return;
			}
			for(int i = 1; i <= 9; i++){
				LWF.Movie mc = lwfParts.lwfSearchMovieInstance( "cardSetMC" + i );
					
					//player_cardが存在しているなら
				if(deck[i] != null){
					mc.GotoAndStop("show");
				}else{
					mc.GotoAndStop("hide");
				}
			}
			lwfParts.lwfObject.lwf.ForceExec( null, null );

			for(int i = 1; i <= 9; i++){
				LWF.Movie mc = lwfParts.lwfSearchMovieInstance( "cardSetMC" + i );
					//player_cardが存在しているなら
				if(deck[i] != null){

					lwfParts.SetTexture("0_itemImg", deck[i].GetThumbnailPath( ImageSize.Small ), mc);

					LWF.Movie gakunenTxtMC = mc.SearchMovieInstance("gakunenTxtMC",true);
					if( gakunenTxtMC != null ){
						gakunenTxtMC.GotoAndStop(deck[i].Charactor.Data["element_id"].ToInt());
					}

					int nowLevel = deck[i].Data["level"].ToInt();
					// The level is split into decimal digits. For example, level 57 gives 0, 5 and
					// 7: the hundreds texture is transparent because 57 < 100, then num5 and num7.
					// Level 105 shows all three digits. Levels of 1000 or more show only their
					// last three digits.
					int number_100 =  ( nowLevel / 100 ) % 10;
					int number_10 =  ( nowLevel / 10 ) % 10;
					int number_1 =  ( nowLevel / 1 ) % 10;

					lwfParts.SetTexture("0_num0", (nowLevel >= 100) ? GetLvlNumberTexturePath(number_100) : TransImagePath, mc);
					lwfParts.SetTexture("0_num1", (nowLevel >= 10)  ? GetLvlNumberTexturePath(number_10) :  TransImagePath, mc);
					lwfParts.SetTexture("0_num2",  GetLvlNumberTexturePath(number_1), mc);


					LWF.Movie upDownIconMC = mc.SearchMovieInstance("upDownIconMC",true);
					if( upDownIconMC != null ){
						if( deck[i].Charactor.Data["good_subject_id"].ToInt() == manager.GetQuestSubjectID() ){
							upDownIconMC.SetVisible(true);
							upDownIconMC.GotoAndStop("up");
						}else if( deck[i].Charactor.Data["bad_subject_id"].ToInt() == manager.GetQuestSubjectID()   ){
							upDownIconMC.SetVisible(true);
							upDownIconMC.GotoAndStop("down");
						}
						else{
							upDownIconMC.SetVisible(false);
						}	
					}


					// The chain count is read by deck type and slot, then capped at 3; the frame
					// is the count plus one, so 0 gives frame 1 and 5 gives frame 4.
					int chainNumber = deckChainCountList[deck.Type][i].ToInt();
					if (chainNumber > 3) {
						chainNumber = 3;
					}
					LWF.Movie chainTxtMC = mc.SearchMovieInstance("chainTxtMC",true);
					if( chainTxtMC != null ){
						chainTxtMC.GotoAndStop(chainNumber + 1);
					}

					LWF.Movie kizunaMC = mc.SearchMovieInstance("kizunaTxtMC", true);
					int friendType = GetThemeCharaFriend(deck[i].Charactor.pk);
					if (kizunaMC != null) {
						kizunaMC.GotoAndStop(friendType + 1);
					}

				}
			}
			return;
		}) as QuestDeckScrollParts;

		// SetDeckData is called directly after SetIndex, so the stats for the remembered page are
		// drawn without waiting for a scroll to end. currrnt_page keeps the last page across
		// calls.
		deckScrollParts.InitArrowRenderData();
		deckScrollParts.SetScrollEndCallback(SetDeckData);
		deckScrollParts.SetIndex(currrnt_page);
		SetDeckData(currrnt_page);

		int consume = manager.GetQuestConsume();
		// A pickup character halves the cost, rounded up: 5 becomes 3, 4 becomes 2.
		if( manager.isPickUpCharactor(manager.GetQuestCharactorID())){
			consume = Mathf.CeilToInt(consume / 2.0f);
		}

		StartLWF.SetText("text_lessonTitle", manager.GetQuestName());
		StartLWF.SetText("text_usePoint", textDict.Trans("CONSUME_MESSAGE", new System.Collections.Hashtable() {
			{"consume", consume}
		}));


		LWF.Movie subjectSetMC1 = StartLWF.lwfSearchMovieInstance("subjectSetMC1");
		if( subjectSetMC1 != null ){

			// Three subject slots. listIndex is 0 to 2 for the manager lookup, and the numMC
			// frames are 1 to 3.
			for(int i = 1; i <= 3; i++){
				LWF.Movie subjectIconMC = subjectSetMC1.SearchMovieInstance("subjectIconMC"+i,true);
				LWF.Movie subjectTypeMark = subjectSetMC1.SearchMovieInstance("subjectTypeMark"+i,true);
				LWF.Movie numMC = subjectSetMC1.SearchMovieInstance("numMC"+i,true);
				int listIndex = i-1;
				int subjectId = manager.GetQuestSubjectListID(listIndex);

				if(subjectIconMC != null){
					subjectIconMC.GotoAndStop(subjectId);
				}
				if(subjectTypeMark != null){
					subjectTypeMark.GotoAndStop(GetSubjectType(subjectId));
				}
				if(numMC != null){
					numMC.GotoAndStop(listIndex + 1);
				}
			}
		}
		
	}

	/// <summary>
	/// Maps subject ids 1–5 to category 1, 6 to 2 and 7–9 to 3; any other id gives 0, which no card
	/// param_type is matched against in the switch below. Category 1 raises Int, 2 raises Vit and 3
	/// raises Chr.
	/// </summary>
	protected int GetSubjectCategory (int subject_id)
	{
		int subject_category = 0;
		switch (subject_id) {
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
			subject_category = 1;
			break;
		case 6:
			subject_category = 2;
			break;
		case 7:
		case 8:
		case 9:
			subject_category = 3; 
			break;
		default:
			break;
		}
		return subject_category;
	}

	private void SetDeckData(int page) 
	{
		// The left arrow is hidden on page 0 and the right arrow on the last page. For example,
		// with page_max_count 3, page 2 hides the right arrow because 2 + 1 >= 3.
		if (page <= 0) {
			lArrow.gameObject.SetActive(false);
		} else {
			lArrow.gameObject.SetActive(true);
		}

		if (page + 1 >= deckScrollParts.page_max_count) {
			rArrow.gameObject.SetActive(false);
		} else {
			rArrow.gameObject.SetActive(true);
		}

		currrnt_page = page;
		// Storing the index makes GetCurrentDeck below, and e_cardBT later, refer to this page's
		// deck.
		Singleton<QuestManager>.instance.SetCurrentDeckIndex(page);

		int subject_id = Singleton<QuestManager>.instance.GetQuestSubjectID();
		MUserDeck.MDeck currentDeck = Singleton<QuestManager>.instance.GetCurrentDeck();
		
		LWF.Movie deckIconMC = StartLWF.lwfSearchMovieInstance("deckIconMC");
		if( deckIconMC != null ){
			deckIconMC.GotoAndStop( currentDeck.DeckIndex );
		}


		int subject_category = GetSubjectCategory(subject_id);
		
		int bonus_vit_element = 0;
		int bonus_int_element = 0;
		int bonus_chr_element = 0;
		
		int bonus_vit_subject_category = 0;
		int bonus_int_subject_category = 0;
		int bonus_chr_subject_category = 0;
		
		int bonus_vit_special = 0;
		int bonus_int_special = 0;
		int bonus_chr_special = 0;
		
		int bonus_vit_readerskill = 0;
		int bonus_int_readerskill = 0;
		int bonus_chr_readerskill = 0;
		
		// Worked card with Vit 55: the element bonus is ceil(5.5) = 6, and in category 2 the
		// category bonus is ceil(27.5) = 28. A good subject adds the full 55; a bad subject
		// subtracts ceil(27.5) = 28. Good is tested first, so bad is applied only when good does
		// not match.
		foreach (MPlayerCard card in currentDeck.CardList) {

			// 属性ボーナス
			if (card.Charactor.Data["element_id"].ToInt() == themeChara.Data["element_id"].ToInt()) {
				bonus_vit_element += (int)Mathf.Ceil(ELEMNET_BONUS * card.Vit);
				bonus_int_element += (int)Mathf.Ceil(ELEMNET_BONUS * card.Int);
				bonus_chr_element += (int)Mathf.Ceil(ELEMNET_BONUS * card.Chr);
			}

			// 科目内容ボーナス
			if (card.Card.Data["param_type"].ToInt() == subject_category) {
				switch (subject_category) {
				case 1:
					bonus_int_subject_category += (int)Mathf.Ceil(SUBJECTCATEGORY_BONUS * card.Int);
					break;
				case 2:
					bonus_vit_subject_category += (int)Mathf.Ceil(SUBJECTCATEGORY_BONUS * card.Vit);
					break;
				case 3:					
					bonus_chr_subject_category += (int)Mathf.Ceil(SUBJECTCATEGORY_BONUS * card.Chr);
					break;
				default:
					break;
				}
			}

			// 科目固有ボーナス
			if (card.Charactor.Data["good_subject_id"].ToInt() == subject_id) {
				bonus_vit_special += card.Vit;
				bonus_int_special += card.Int;
				bonus_chr_special += card.Chr;
			} else if (card.Charactor.Data["bad_subject_id"].ToInt() == subject_id) {
				bonus_vit_special -= (int)Mathf.Ceil(0.5f * card.Vit);
				bonus_int_special -= (int)Mathf.Ceil(0.5f * card.Int);
				bonus_chr_special -= (int)Mathf.Ceil(0.5f * card.Chr);
			}

		}
		
		// 愛読者スキルのボーナス計算
		JSON.JsonParse readerSkill = Singleton<QuestManager>.instance.GetReaderSkill();
		// Each target is reduced mod 100 to a slot number, e.g. 103 gives slot 3. Each case
		// assigns rather than adds, so a later effect with the same name replaces an earlier
		// result. Unknown names leave the bonuses at 0.
		if( readerSkill != null ){
			foreach (JSON.JsonParse readerSkillEffect in readerSkill["effects"]) {
				
				List<int> targetList = new List<int>();
				foreach (JSON.JsonParse readerSkillTarget in readerSkillEffect["target"]) {
					targetList.Add(readerSkillTarget.ToInt() % 100);
				}
				
				switch (readerSkillEffect["name"].ToString()) {
				case "IntUp":
					bonus_int_readerskill = CalcReaderSkillBonus("IntUp", readerSkillEffect["value"].ToFloat(), currentDeck, targetList);
					break;
				case "VitUp":
					bonus_vit_readerskill = CalcReaderSkillBonus("VitUp", readerSkillEffect["value"].ToFloat(), currentDeck, targetList);
					break;
				case "ChrUp":
					bonus_chr_readerskill = CalcReaderSkillBonus("ChrUp", readerSkillEffect["value"].ToFloat(), currentDeck, targetList);
					break;
				default:
					break;
				}
			}
		}
		
		StartLWF.SetText("text_param",currentDeck.Name);

		// The reader skill shown is taken from the card in slot 1. The level suffix is added only
		// when IsHaveSkill is true; otherwise the comment text is cleared.
		if(currentDeck[1].Card.Skill.IsHaveSkill){
			ReaderSkillLWF.SetText("text_readerSkillName",currentDeck[1].Card.Skill.Name + "Lv." +  currentDeck[1].Data["ability_level"].ToString());
			ReaderSkillLWF.SetText("text_readerSkillComment",currentDeck[1].Card.Skill.NSkillText);
		}else{
			ReaderSkillLWF.SetText("text_readerSkillName",currentDeck[1].Card.Skill.Name);
			ReaderSkillLWF.SetText("text_readerSkillComment",string.Empty);
		}
		
		// 属性
		StartLWF.SetText( "text_sports_gakunenBonus", bonus_vit_element > 0 ? "+" + bonus_vit_element.ToString() : bonus_vit_element.ToString() );
		StartLWF.SetText( "text_knowledge_gakunenBonus", bonus_int_element > 0 ? "+" + bonus_int_element.ToString() : bonus_int_element.ToString() );
		StartLWF.SetText( "text_sense_gakunenBonus", bonus_chr_element > 0 ? "+" + bonus_chr_element.ToString() : bonus_chr_element.ToString() );

		StartLWF.SetText("text_sports_specialBonus", bonus_vit_special > 0 ? "+" + bonus_vit_special.ToString() : bonus_vit_special.ToString() );
		StartLWF.SetText("text_knowledge_specialBonus", bonus_int_special > 0 ? "+" + bonus_int_special.ToString() : bonus_int_special.ToString() );
		StartLWF.SetText("text_sense_specialBonus", bonus_chr_special > 0 ? "+" + bonus_chr_special.ToString() : bonus_chr_special.ToString() );

		StartLWF.SetText("text_sports_readerSkillBonus", bonus_vit_readerskill > 0 ? "+" + bonus_vit_readerskill.ToString() : bonus_vit_readerskill.ToString() );
		StartLWF.SetText("text_knowledge_readerSkillBonus", bonus_int_readerskill > 0 ? "+" + bonus_int_readerskill.ToString() : bonus_int_readerskill.ToString() );
		StartLWF.SetText("text_sense_readerSkillBonus", bonus_chr_readerskill > 0 ? "+" + bonus_chr_readerskill.ToString() : bonus_chr_readerskill.ToString() );

		// Each total is the deck base plus the element, special, reader-skill and subject-category
		// bonuses. The category bonus has no text field of its own and appears only here.
		StartLWF.SetText("text_sports", currentDeck.Vit + bonus_vit_element + bonus_vit_special + bonus_vit_readerskill + (bonus_vit_subject_category) );
		StartLWF.SetText("text_knowledge", currentDeck.Int + bonus_int_element + bonus_int_special + bonus_int_readerskill + (bonus_int_subject_category) );
		StartLWF.SetText("text_sense", currentDeck.Chr + bonus_chr_element + bonus_chr_special + bonus_chr_readerskill + (bonus_chr_subject_category) );
	}
	
	/// <summary>
	/// Sums ceil(stat × value) over the target slots that hold a card; empty slots add nothing, and
	/// a slot listed twice is counted twice. For example, IntUp 0.2 on slots with Int 40 and 33
	/// gives 8 + ceil(6.6) = 15. An unknown effect name gives 0.
	/// </summary>
	private int CalcReaderSkillBonus(string effect_name, float effect_value, MUserDeck.MDeck deck, List<int> target_list) {
		
		int bonus = 0;
		
		foreach(int target in target_list) {
			if (deck[target] == null) {
				continue;
			}
			switch (effect_name) {
			case "IntUp":
				bonus += Mathf.CeilToInt(deck[target].Int * effect_value);
				break;
			case "VitUp":
				bonus += Mathf.CeilToInt(deck[target].Vit * effect_value);
				break;
			case "ChrUp":
				bonus += Mathf.CeilToInt(deck[target].Chr * effect_value);
				break;
			default:
				break;
			}
			
		}		
		
		return bonus;
	}
	
	
	private void e_cardBT(UIEvent e) {
		// Only single taps and long presses get through; other event kinds are ignored.
		if (e.singleTapEventp() == false && e.longPressEventp() == false) {
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		LWF.Button button = e.extraData as LWF.Button;
		// The slot number comes from the parent movie's name, not from the button itself.
		string name = button.parent.name;


		if( name.StartsWith("cardSetMC") ){
			Regex expression = new Regex(cardSetMCPattern);
			Match match = expression.Match(name);
			int cardNumber = int.Parse( match.Groups["id"].Value );
			// Only slots 1 to 9 are accepted, and an empty slot opens no popup.
			if( cardNumber > 0 && cardNumber < 10 ){
				MUserDeck.MDeck currentDeck = Singleton<QuestManager>.instance.GetCurrentDeck();
				if( currentDeck[cardNumber] != null ){
					Singleton<PopupManager>.instance.showPlayerCardPopup( currentDeck[cardNumber], false );
				}
			}
		}

	}
	
	private void e_rightArrowBT(UIEvent e)
	{
		if (e.singleTapEventp() == false && e.longPressEventp() == false) {
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		deckScrollParts.moveLeft();
	}
	
	private void e_leftArrowBT(UIEvent e)
	{
		if (e.singleTapEventp() == false && e.longPressEventp() == false) {
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		deckScrollParts.moveRight();
	}
	
	/// <summary>
	/// The returned names are used as frame labels. Unknown ids fall back to "knowledge", unlike
	/// GetSubjectCategory, which returns 0 for them.
	/// </summary>
	private string GetSubjectType(int subject_id)
	{
		switch (subject_id) {
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
			return "knowledge";
		case 6:
			return "sports";
		case 7:
		case 8:
		case 9:
			return "sense";
		default:
			return "knowledge";
		}
	}
}

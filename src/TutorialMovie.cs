/*
 * Configures and drives an LWF tutorial animation chosen by TUTORIAL_MOVIE_TYPE. The constructor
 * picks the LWF directory and file. Init swaps in textures, selects the text-key prefix and
 * registers event handlers. m_iSceneCount is the shared scene index: tutorial_partition events
 * advance it, tutorial_txt events show its text, and the skip button jumps to the next scene's
 * label. A tutorial_end event hands over to the next movie.
 */
using UnityEngine;
using LWF;

public class TutorialMovie : AbstractMovie
{
	public enum TUTORIAL_MOVIE_TYPE
	{
		TUTORIAL_MOVIE_TYPE_MYCLASS = 0,
		TUTORIAL_MOVIE_TYPE_SCENARIO_SELECT = 1,
		TUTORIAL_MOVIE_TYPE_SCENARIO_QUEST = 2,
		TUTORIAL_MOVIE_TYPE_SCENARIO_PVP = 3,
		TUTORIAL_MOVIE_TYPE_SCENARIO_MISSION = 4,
		TUTORIAL_MOVIE_TYPE_SCENARIO_GVG = 5,
		TUTORIAL_MOVIE_TYPE_MAX = 6,
	}

	private TUTORIAL_MOVIE_TYPE m_MovieType;
	private int m_iSceneCount;
	private GetText textDict;

	public TutorialMovie(TUTORIAL_MOVIE_TYPE type)
	{
		m_MovieType = type;
		m_iSceneCount = 0;

		// TUTORIAL_MOVIE_TYPE_MAX has no case here, so it leaves lwfDir and lwfFile as they were.
		switch(m_MovieType)
		{
		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_MYCLASS:
			lwfDir = "tutorialAnim/myClass";
			lwfFile = "tutorial_myClass";
			break;

		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_SELECT:
			lwfDir = "tutorialAnim/quest1";
			lwfFile = "tutorial_scenario1";
			break;

		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_QUEST:
			lwfDir = "tutorialAnim/quest2";
			lwfFile = "tutorial_scenario2";
			break;
		
		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_PVP:
			lwfDir = "tutorialAnim/pvp";
			lwfFile = "tutorial_pvp";
			break;
		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_MISSION:
			lwfDir = "tutorialAnim/mission";
			lwfFile = "tutorial_mission";
			break;
		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_GVG:
			lwfDir = "tutorialAnim/gvg";
			lwfFile = "GvG_base_tuto";
			break;
		}
	}

	public override void Init(MovieLWFParts lwfParts)
	{
		// The text dictionary is created once and reused if Init runs again.
		if (textDict == null)
		{
			textDict = new GetText("ui_tutorial_anim");
		}

		string text_base = string.Empty;

		// Textures shared by every type are replaced before the type-specific ones.
		lwfParts.SetTexture("tutorial_tex", "LWF/tutorialAnim/tutorial_tex");
		lwfParts.SetTexture("chibi_base_tex", "LWF/chibiChara/tex/chibi_rinko_tex");
		lwfParts.SetTexture("Balloon_tex", "LWF/tutorial/Balloon_tex");

		// text_base is the prefix for text keys, so MYCLASS_ with scene 3 reads the key
		// MYCLASS_03.
		switch (m_MovieType)
		{
		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_MYCLASS:
			lwfParts.SetTexture("MyPage_tex", "LWF/userHome/MyPage_tex");
			text_base = "MYCLASS_";
			break;

		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_SELECT:
			text_base = "SCENARIO_SELECT_";
			break;

		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_QUEST:
			text_base = "SCENARIO_QUEST_";
			break;

		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_PVP:
			text_base = "PVP_";
			break;

		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_MISSION:
			lwfParts.SetTexture("back_ground", "Images/ScenarioQuest/Background/3");
			lwfParts.SetTexture("main_chara", "Images/CardNF/Large/1370021");
			lwfParts.SetTexture("RaidReady_tex", "LWF/raid/RaidReady_tex");
			text_base = "MISSION_";
			break;
		case TUTORIAL_MOVIE_TYPE.TUTORIAL_MOVIE_TYPE_SCENARIO_GVG:
			lwfParts.SetTexture("_black", "LWF/gvgBattle/_black");
			lwfParts.SetTexture("_gpGaugeParts_pink", "LWF/gvgBattle/_gpGaugeParts_pink");
			lwfParts.SetTexture("_gpGaugeParts", "LWF/gvgBattle/_gpGaugeParts");
			lwfParts.SetTexture("_spotLight", "LWF/gvgBattle/_spotLight");
			lwfParts.SetTexture("_statusGaugeBase", "LWF/gvgBattle/_statusGaugeBase");
			lwfParts.SetTexture("_statusHPGauge", "LWF/gvgBattle/_statusHPGauge");
			lwfParts.SetTexture("_whiteBase2_middle", "LWF/gvgBattle/_whiteBase2_middle");
			lwfParts.SetTexture("GvgBattle_PopUp_tex", "LWF/gvgBattle/GvgBattle_PopUp_tex");
			text_base = "GVG_";
			break;
		}

		InitCommonEvent(lwfParts, text_base);
	}

	public override void Play(MovieLWFParts lwfParts)
	{
		// Starts the root movie; Stop leaves playback untouched.
		lwfParts.lwfObject.lwf.rootMovie.Play();
	}

	public override void Stop(MovieLWFParts lwfParts)
	{
	}

	private void InitCommonEvent(MovieLWFParts lwfParts, string text_base)
	{
		LWF.Movie mc_instance = lwfParts.lwfSearchMovieInstance("mc");
		SetEvent("skipBT", delegate(UIEvent ev, MovieLWFParts l)
		{
			// Targets the label of the following scene, so with m_iSceneCount 2 the skip button
			// jumps to s3. A missing label only logs a warning and leaves playback where it is.
			int work = m_iSceneCount + 1;
			string label = "s" + work;

			int frame = lwfParts.lwfObject.lwf.SearchFrame(mc_instance, label);
			if (frame < 0)
			{
				Debug.Log("TutorialMovie::Init()  warning! not found label [" + label + "]");
				return;
			}

			mc_instance.GotoAndPlay(label);
		});

		lwfParts.lwfObject.SetEventHandler("tutorial_txt", delegate(LWF.Movie ev, LWF.Button l)
		{
			int work = m_iSceneCount;
			// D2 pads the number to two digits, so PVP_ reads PVP_00 at scene 0 and PVP_12 at
			// scene 12.
			string work_key = text_base + string.Format("{0:D2}", work);
			lwfParts.SetText("text_tutorial", textDict[work_key].ToString());
		});

		lwfParts.lwfObject.SetEventHandler("tutorial_partition", delegate(LWF.Movie ev, LWF.Button l)
		{
			// Advancing here changes both the key that the next tutorial_txt event reads and the
			// label that skip jumps to.
			m_iSceneCount++;
		});

		lwfParts.lwfObject.SetEventHandler("tutorial_end", delegate(LWF.Movie ev, LWF.Button l)
		{
			lwfParts.GotoNextMovie();
		});
	}
}

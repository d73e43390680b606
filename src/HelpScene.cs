/*
 * Help scene. On entry it resets its UI receivers, shows the schoolroom background and asks
 * helpCommon for the help list. On return it only restores the background.
 */
using UnityEngine;
using HTTP;

public class HelpScene : SceneBase
{
    public HelpMain helpCommon;
    
	public HelpScene()
	{
	}
    public override void Init()
    {
        base.Init();
    }
	
	public override void startTo(object[] args)
	{
		// Receivers are reset only on first entry, not in backTo.
		resetRecivers(this.gameObject);
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		sceneManager.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();
        // ヘルプ内容一覧をリクエスト
	    helpCommon.showHelpList(null);
	}
	
	public override void backTo(object[] args)
	{
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		sceneManager.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();
	}
}

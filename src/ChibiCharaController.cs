/*
 * Drives a small LWF character animation on a Unity object, plus an effect prefab overlay for
 * combo counts and a write effect. SetItem must run first: it loads the character's LWF by id when
 * none is loaded, finds the movie clips, instantiates the effect prefab as a child and hides it.
 * Every other method uses those references. setAnimeation plays a label taken from a table indexed
 * by AnimeType, and setDir mirrors the clip horizontally through scaleX for side and diagonal
 * animations.
 */
using LWF;

public class ChibiCharaController : UnityEngine.MonoBehaviour
{
	private LWFObjectEx lwfObject = null;
	private LWF.Movie chibiMC = null;
	private LWF.Movie deskMC = null;

	public UnityEngine.GameObject effectPrefab;	// アサインすること！
	private UnityEngine.GameObject effectObject;
	private LWFParts comboParts;
	
	
	private string dir = "chibiChara";
	private string mcName = "chibiMC";
	/// <summary>
	/// Labels indexed by AnimeType values 0 to 10, so the enum order and this array must stay
	/// aligned.
	/// </summary>
	private string[] animeLabelName = new string[] 
	{
		"front_normal", 
		"front_banzai", 
		"back_normal", 
		"back_banzai", 
		"diagonally_normal", 
		"diagonally_banzai", 
		"diagonally_highTouch", 
		"diagonally_trouble", 
		"side_normal", 
		"side_banzai",
		"walking"
	};
	
	public enum AnimeType
	{
		ANIMETYPE_FRONT_NORMAL      = 0,
		ANIMETYPE_FRONT_BANZAI      = 1,
		ANIMETYPE_BACK_NORMAL       = 2,
		ANIMETYPE_BACK_BANZAI       = 3,
		/// <summary>
		/// Shares value 4 with ANIMETYPE_DIAGONALLY_NORMAL and marks the start of the range that
		/// can face left or right.
		/// </summary>
		ANIMETYPE_SIDEANIMETIONS    = 4,
		ANIMETYPE_DIAGONALLY_NORMAL = 4,
		ANIMETYPE_DIAGONALLY_BANZAI = 5,
		ANIMETYPE_DIAGONALLY_HIGHTOUCH = 6,
		ANIMETYPE_DIAGONALLY_TROUBLE = 7,
		ANIMETYPE_SIDE_NORMAL       = 8,
		ANIMETYPE_SIDE_BANZAI       = 9,
		ANIMETYPE_WALKING			= 10,
		ANIMETYPE_MAX               = 11,
	}


	private bool dirLeft = true;

	/// <summary>
	/// ANIMETYPE_MAX has no label, so the first setAnimeation call always plays its animation.
	/// </summary>
	private AnimeType nowAnime = AnimeType.ANIMETYPE_MAX;
	
	public float width
	{
		// Reads the size of the loaded LWF, so it is only valid after SetItem.
		get {return lwfObject.lwf.width; }
		private set {}
	}
	
	public float height
	{
		get {return lwfObject.lwf.height; }
		private set {}
	}

	/// <summary>
	/// キャラ読み込み
	/// </summary>
	/// <param name="charactor_id">キャラクターID(chr***)</param>
	public void SetItem(int charactor_id)
	{
		if (lwfObject == null)
		{
			// Reuses an existing LWFObjectEx component or adds one.
			lwfObject = gameObject.GetComponent<LWFObjectEx>();
			if (lwfObject == null) lwfObject = gameObject.AddComponent<LWFObjectEx>();
		}

		if (lwfObject.lwf == null)
		{
			// Loads only when no LWF is loaded yet, so later calls keep the first character.
			lwfObject.LoadByName(dir, charactor_id.ToString());
			lwfObject.GotoAndPlayMovie("_root", "lwfStart");

			// 初期化時にアニメーションステートを更新する為のもの
			lwfObject.lwf.interactive = true;
			lwfObject.lwf.ForceExec(null, null);
			lwfObject.lwf.interactive = false;
		}
		
		chibiMC = lwfObject.lwf.SearchMovieInstance(mcName);
		deskMC	= chibiMC.SearchMovieInstance("deskMC");

		effectObject = UnityEngine.GameObject.Instantiate(effectPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
		effectObject.transform.parent = gameObject.transform;
		effectObject.transform.localPosition = UnityEngine.Vector3.zero + new UnityEngine.Vector3(0,150,-5);
		effectObject.transform.localScale = new UnityEngine.Vector3(1,1,1);
		comboParts = effectObject.GetComponent<LWFParts>();
		comboParts.startInit();
		HideEffect();
	}
	
	/// <summary>
	/// 向き制御
	/// </summary>
	/// <param name="isLeft">向き(左か右か)</param>
	public void setDir(bool isLeft)
	{
		// Flips immediately only when the current animation is side or diagonal and the direction
		// actually changes; dirLeft is stored either way, so the next setAnimeation applies it.
		if (AnimeType.ANIMETYPE_SIDEANIMETIONS <= nowAnime &&
		    nowAnime < AnimeType.ANIMETYPE_MAX &&
		    dirLeft != isLeft) {
			if (isLeft) {
				chibiMC.scaleX = 1.0f;
			} else {
				chibiMC.scaleX = -1.0f;
			}
		}

		dirLeft = isLeft;
	}
	
	/// <summary>
	/// アニメーション制御
	/// </summary>
	/// <param name="anim">アニメーションの種類</param>
	public void setAnimeation(AnimeType anim, bool is_dispDesk = false)
	{
		// Requesting the current type does nothing, so is_dispDesk is not applied in that case
		// either.
		if(nowAnime == anim) {
			return;
		}
		
		nowAnime = anim;
		chibiMC.GotoAndPlay(animeLabelName[(int)anim]);

		// deskMC is looked up again after the jump because the new label may or may not contain
		// it, and it is shown only when is_dispDesk is true.
		deskMC = chibiMC.SearchMovieInstance("deskMC");
		if(deskMC != null) {
			deskMC.SetVisible(is_dispDesk);
		}
	
		// Scale resets to 1 and becomes -1 for types from SIDEANIMETIONS onward when facing right,
		// for example WALKING facing right plays mirrored.
		chibiMC.scaleX = 1.0f;
		if(AnimeType.ANIMETYPE_SIDEANIMETIONS <= anim &&
			!dirLeft) {
			chibiMC.scaleX = -1.0f;
		}
	}

	/// <summary>
	/// MCを表示する
	/// </summary>
	public void ShowComboEffect(int combo)
	{
		// Shows only chainCountMC at offset (0,170,-20) and writes the combo number into
		// numberMCinMC using the numOrange images.
		comboParts.gameObject.SetActive(true);
		comboParts.lwfSearchMovieInstance("eff_resultDamageMC").SetVisible(false);
		comboParts.lwfSearchMovieInstance("chainCountMC").SetVisible(true);
		comboParts.lwfSearchMovieInstance("writeEffectMC").SetVisible(false);
		effectObject.transform.localPosition = UnityEngine.Vector3.zero + new UnityEngine.Vector3(0,170,-20);
		comboParts.lwfSearchMovieInstance("chainCountMC").GotoAndPlay(2);
		comboParts.lwfSearchMovieInstance("chainCountMC").SearchMovieInstance("numberMC").GotoAndPlay("recoveryAnim");
		BossBattleUtils.SetNumbers(comboParts, comboParts.lwfSearchMovieInstance("chainCountMC").SearchMovieInstance("numberMCinMC"), "numOrange", combo);
	}
	/// <summary>
	/// MCを表示する
	/// </summary>
	public void ShowWriteEffect()
	{
		// Shows only writeEffectMC, placed lower at (0,80,-20), and restarts it from frame 2.
		comboParts.gameObject.SetActive(true);
		effectObject.transform.localPosition = UnityEngine.Vector3.zero + new UnityEngine.Vector3(0,80,-20);
		comboParts.lwfSearchMovieInstance("eff_resultDamageMC").SetVisible(false);
		comboParts.lwfSearchMovieInstance("chainCountMC").SetVisible(false);
		comboParts.lwfSearchMovieInstance("writeEffectMC").SetVisible(true);
		comboParts.lwfSearchMovieInstance("writeEffectMC").GotoAndPlay(2);
	}

	/// <summary>
	/// MCを非表示にする
	/// </summary>
	public void HideEffect()
	{
		// Deactivates the whole effect object; each Show method reactivates it.
		comboParts.gameObject.SetActive(false);
	}

}

/*
 * Drives an LWF player on the same GameObject for the loading overlay. CreateLWF loads an
 * animation once, SetFrame jumps to a label, and SetText and SetParcent fill in text and digit
 * textures. RemoveSelf starts an alpha fade that Update advances each frame, destroying the object
 * once it is fully transparent. Start moves the object and all of its children onto the "Top"
 * layer.
 */
using UnityEngine;

public class LoadingObject : MonoBehaviour
{
	/// <summary>
	/// 消えるフラグ
	/// </summary>
	private bool mIsRemove = false;

	LWFObjectEx lwfObject;

	private LWF.ColorTransform mColorTrans;
	
	/// <summary>
	/// 消える時間
	/// </summary>
	private float mRemoveTime = 0.0f;
	
	/// <summary>
	/// 現在の時間
	/// </summary>
	private float mCurrentTime = 0.0f;

	private void Awake()
	{
		lwfObject = gameObject.GetComponent<LWFObjectEx>();
		mColorTrans = new LWF.ColorTransform( 1.0f, 1.0f, 1.0f, 1.0f );	
    }

	private void Start()
	{
		initRender();
	}

	public void initRender()
	{
		setLayer( this.gameObject, LayerMask.NameToLayer("Top") );
	}

    public static void setLayer(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform t in go.transform)
        {
            setLayer(t.gameObject, layer);
        }
    }



	private void Update () {
		if(mIsRemove)
		{
			mCurrentTime += Time.deltaTime;
			// Alpha falls linearly; for example, with time 0.5 and 0.25 s elapsed, alpha is 0.5.
			// The object is destroyed on the first frame the alpha reaches 0 or below.
			mColorTrans.multi.alpha = 1.0f - (mCurrentTime / mRemoveTime);
			
			if( mColorTrans.multi.alpha <= 0.0f ) {
				Destroy( this.gameObject );
			}
			else{
			lwfObject.SetColorTransform( mColorTrans );
			}
			
		}
	}
	
	public void CreateLWF(string lwf, string name){
		// Only the first call loads; later calls keep the existing animation. ForceExec runs with
		// interactive briefly set to true.
		if(lwfObject.lwf == null){
			lwfObject.LoadByName(lwf, name);
			lwfObject.lwf.interactive = true;
			lwfObject.lwf.ForceExec();
			lwfObject.lwf.interactive = false;
		}
	}

	public void SetFrame(string frame){
		lwfObject.lwf.rootMovie.GotoAndPlay(frame);
		lwfObject.lwf.ForceExec();
	}
	public void SetText(string instanceName,string text)
	{
		if(lwfObject.lwf != null){
			lwfObject.SetText(instanceName, text);
		}
	}
	public void SetParcent(int number)
	{
		LWF.Movie numMC = lwfObject.lwf.SearchMovieInstance("numMC");
		if (numMC != null)
		{
			// For example, 57 gives digits 0, 5 and 7; the hundreds digit is blank because 57 is
			// below 100, so "57" is shown. Values above 999 show only their last three digits.
			int digit3 = number / 100 %  10;//100のくらい
			int digit2 = number / 10 %  10;//10のくらい
			int digit1 = number / 1 %  10;//1のくらい
			lwfObject.SetTexture("digit3", number >= 100 ? ("LWF/Loading/num/num"+digit3) : "Images/1x1transparent", numMC);
			lwfObject.SetTexture("digit2", number >= 10 ? ("LWF/Loading/num/num" + digit2) : "Images/1x1transparent", numMC);
			lwfObject.SetTexture("digit1", "LWF/Loading/num/num" + digit1,numMC);
		}
	}
	
	public void RemoveSelf(float time = 0.5f)
	{
		// Repeated calls do not restart or lengthen a fade already under way.
		if( mIsRemove == false )
		{
			mIsRemove = true;
			mRemoveTime = time;
			mCurrentTime = 0.0f;
		}
	}

	private void OnDestroy()
	{
	}
}

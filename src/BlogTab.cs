/*
 * Switches between the three blog tabs (profile, attribute and goal) and keeps their buttons on
 * the shared base LWF in step with the tab shown. Each tab button handler sets the tab on TabParts
 * and then calls changeButtonStatus. That method compares the current tab's LWFParts name with
 * each tab's, selects the matching button with the rollOver frame and deselects the others.
 * UIReceiverReset returns to the profile tab the same way.
 */
using UnityEngine;


public class BlogTab : MonoBehaviour, UIReceiver{

	public const string TAB_PROFILE		=	"profile";
	public const string TAB_ATTRIBUTE	=	"attribute";
	public const string TAB_GOAL		=	"goal";

	// タブのLWFParts参照用
	private LWFParts partsProfile;
	private LWFParts partsAttribute;
	private LWFParts partsGoal;

	private LWFParts baseLWF;
	
	public TabParts tabParts;
	
	// デフォルトのタブ
	public string activeTab = TAB_PROFILE;
	
	
#region Unity callback

	void Awake(){

		if (this.tabParts == null) {
			this.tabParts = this.gameObject.GetComponent<TabParts>();
		}

		// The base LWF is found by a fixed GameObject name in the scene; GameObject.Find returns
		// null when no object has that name.
		baseLWF = baseLWF ?? GameObject.Find("LWFParts.blogStudentListBase").GetComponent<LWFParts>();

	}
#endregion

#region Event Handler
	private void e_tabProfileBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		tabParts.setTab (TAB_PROFILE);
		changeButtonStatus();
		activeTab = TAB_PROFILE;

	}

	private void e_tabAttributeBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		tabParts.setTab (TAB_ATTRIBUTE);
		changeButtonStatus();
		activeTab = TAB_ATTRIBUTE;
	}

	private void e_tabNextMarkBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		tabParts.setTab (TAB_GOAL);
		changeButtonStatus();
		// activeTab is assigned after the buttons are updated, so changeButtonStatus reads the
		// current tab from TabParts, not from this field.
		activeTab = TAB_GOAL;
	}
#endregion

#region 公開メソッド
	/// <summary>
	/// タブの状態取得
	/// </summary>
	void changeButtonStatus(){
		
		LWFParts activePartsTabCombine = null;
		LWF.Movie profileButtonLWF = null;
		LWF.Movie attributeButtonLWF = null;
		LWF.Movie goalButtonLWF = null;

		//タブごとにそれぞれbuttonのLWFパーツ取得
		partsProfile   = partsProfile   ?? tabParts.getTabByName(TAB_PROFILE).GetComponentInChildren<LWFParts>();
		partsAttribute = partsAttribute ?? tabParts.getTabByName(TAB_ATTRIBUTE).GetComponentInChildren<LWFParts>();
		partsGoal      = partsGoal      ?? tabParts.getTabByName(TAB_GOAL).GetComponentInChildren<LWFParts>();

		//アクティブなタブのパーツlwf取得
		activePartsTabCombine = tabParts.getCurrentTab().GetComponentInChildren<LWFParts>();
		
		// A tab's button movie is fetched only when that tab has an LWFParts, and any button left
		// null is skipped below.
		if (partsProfile != null) {
			profileButtonLWF = baseLWF.lwfSearchMovieInstance("tabProfileBtnMC");
		}

		if (partsAttribute != null) {
			attributeButtonLWF = baseLWF.lwfSearchMovieInstance("tabAttributeBtnMC");
		}

		if (partsGoal != null) {
			goalButtonLWF = baseLWF.lwfSearchMovieInstance("tabNextMarkBtnMC");
		}

		
		if(activePartsTabCombine == null){
			return;
		}

		if(profileButtonLWF != null){
			// Tabs are matched by GameObject name, so two tabs whose LWFParts share a name would
			// both show as selected.
			if( activePartsTabCombine.name == partsProfile.name ){
				baseLWF.setMovieSelected(profileButtonLWF, true, "rollOver");
			}else{
				baseLWF.setMovieSelected(profileButtonLWF, false, ""); 
			}
		}

		if(attributeButtonLWF != null){
			if( activePartsTabCombine.name == partsAttribute.name ){
				baseLWF.setMovieSelected(attributeButtonLWF, true, "rollOver");
			}else{
				baseLWF.setMovieSelected(attributeButtonLWF, false, ""); 
			}
		}

		if(goalButtonLWF != null){
			if( activePartsTabCombine.name == partsGoal.name ){
				baseLWF.setMovieSelected(goalButtonLWF, true, "rollOver");
			}else{
				baseLWF.setMovieSelected(goalButtonLWF, false, ""); 
			}
		}
		
	}
	
#endregion
	
	
#region UIReceiver

	public void UIReceiverReset()
	{
		tabParts.setTab (TAB_PROFILE);
		changeButtonStatus();
	}
	
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
#endregion
}

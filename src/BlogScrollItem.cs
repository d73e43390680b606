/*
 * Displays one character row in the blog list: the small icon, name, title and popularity of a
 * PlayerCharactor, plus a notice badge. setItemBlog stores the character before calling
 * setNewFlag, because the badge choice reads that stored character through hasAttention. The badge
 * has four outcomes from two flags: attention with new shows "both", attention alone shows
 * "notice", new alone shows "new", and neither hides it.
 */
using UnityEngine;
using JSON;

public class BlogScrollItem : MonoBehaviour {

	private LWFParts lwfParts;
	
	private PlayerCharactor m_playerCharactor;
	/// <summary>
	/// Read-only access to the character last passed to setItemBlog; it is null until then.
	/// </summary>
	public PlayerCharactor playerCharactor{ get { return m_playerCharactor; } }

#region Unity callback
	void Awake()
	{
		// LWFParts参照取得
		if (this.lwfParts == null) {
			this.lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}
#endregion

#region 公開メソッド
	/// <summary>
	/// Setss the item blog.
	/// </summary>
	/// <param name="item">Item.</param>
	public void setItemBlog(PlayerCharactor item) {
		m_playerCharactor = item;
		this.lwfParts.SetTexture("0_charaImgSmall", string.Format("Images/CharactorIcon/Small/{0}-01", item.Charactor.pk));
		this.lwfParts.SetText("text_charaListName", item.Charactor.Data["name"].ToString());
		this.lwfParts.SetText("text_charaListTitle", item.Text["TITLE_NAME"]);
		this.lwfParts.SetText("text_charaListPopularity", item.Data["popularity"].ToString());
		
		setNewFlag(item.isNewFlag);
	}
	
	/// <summary>
	/// 新しいフラグ.
	/// </summary>
	public void setNewFlag(bool flag){
		// The badge is made visible first, so every branch except the last one, which hides it
		// again, leaves it shown.
		this.lwfParts.lwfSearchMovieInstance("noticeMC").SetVisible(true);
		if(hasAttention()){
			if(flag){
				this.lwfParts.lwfSearchMovieInstance("noticeMC").GotoAndStop("both");	
			}else{
				this.lwfParts.lwfSearchMovieInstance("noticeMC").GotoAndStop("notice");	
			}
			
		}else{
			if(flag){
				this.lwfParts.lwfSearchMovieInstance("noticeMC").GotoAndStop("new");
			}else{
				this.lwfParts.lwfSearchMovieInstance("noticeMC").SetVisible(false);		
			}
		}
	}

	/// <summary>
	/// 注目フラグ.
	/// </summary>
	private bool hasAttention(){
		// Attention becomes true on the first match of three checks, in this order: hasRankReward
		// is set, a story is unread, or a voice of either intimacy-max type is opened but not yet
		// listened to.
		bool _hasAttention = false;
		if(m_playerCharactor.hasRankReward){
			//ランクに1つでもお届けものがあれば
			_hasAttention = true;	
			return _hasAttention;
		}
		
		if(!m_playerCharactor.isStoryAllRead){
			//アルバム見てないのが1つでもあれば
			_hasAttention = true;	
			return _hasAttention;	
		}
		
		//既読してない、開示済みのボイスがあれば
		foreach(VoiceData voiceData in m_playerCharactor.voiceList){
			if(voiceData.voice_type == CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX_ACCOMPLISHMENT
				|| voiceData.voice_type == CommonConst.VOICE_TYPE.VOICE_TYPE_INTIMACY_MAX){
				if(!voiceData.is_listened && voiceData.is_opened){
					_hasAttention = true;
					return _hasAttention;	
				}
			}
		}
		return _hasAttention;
	}
	
#endregion
}

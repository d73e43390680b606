/*
 * Top-level UI part, 1080 × 720 by default. In awakeInit it registers upper render data with the
 * RenderManager singleton, with no parent, and the callback applies the assigned layer to this
 * object through setLayer.
 */
using UnityEngine;

public class UpperParts : UIParts
{
	public UpperParts ()
	{
	}
	
	public float width = 1080;
	public float height = 720;
	
	#region UIPartsベース
	public override float getWidth ()
	{
		return this.width;
	}
	
	public override float getHeight ()
	{
		return this.height;
	}
	#endregion
	
	#region Componentベース
	/// <summary>
	/// 初期化処理。
	/// </summary>
	public override void awakeInit()
	{
		// トップは自身の領域にレイヤーを設定する
		Singleton<RenderManager>.instance.createUpperRenderData(this.gameObject, (RenderData rd) =>
		{
			var urd = rd as UpperRenderData;

			setLayer(this.gameObject, urd.layer);
			
			return true;
		}, null);
	}
	#endregion
}

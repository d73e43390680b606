/// <summary>
/// スクロール領域の描画。maskLayerのマスクで切り抜いた範囲にscrollLayerの中身を描く
/// </summary>
public class ScrollRenderData : RenderData
{
	/// <summary>
	/// Both layer numbers are stored as given, with no check here.
	/// </summary>
	public int maskLayer;
	public int scrollLayer;
}

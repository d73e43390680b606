/// <summary>
/// Live2Dの手前に描くレイヤー。同じ親のLive2DFrontRenderDataは一つのレイヤーを共有する
/// </summary>
public class Live2DFrontRenderData : RenderData
{
	public int layer;
}

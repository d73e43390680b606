/// <summary>
/// 親の上に重ねて描くレイヤー。同じ親のUpperRenderDataは一つのレイヤーを共有する
/// </summary>
public class UpperRenderData : RenderData
{
	public int layer;
}

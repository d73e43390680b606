/// <summary>
/// Holds a card sort type, a sort order and a filter key; Copy overwrites all three from another
/// instance.
/// </summary>
public class PlayerCardFilterParameter
{

	public PlayerCardSort.SORT_TYPE sortType;
	public PlayerCardSort.SORT_ORDER_TYPE sortOrderType;
	public int filterKey = 4161399;
	
	public void Copy(PlayerCardFilterParameter param)
	{
		filterKey = param.filterKey;
		sortType = param.sortType;
		sortOrderType = param.sortOrderType;
	}
}

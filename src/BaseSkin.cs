/// <summary>
/// Character image poses.
/// </summary>
public class BaseSkin
{
	/// <summary>
	/// ALL is the base pose that MCharactor.GetImagePath shows by default and that the guild top
	/// uses for the guild's favourite characters.
	/// </summary>
	public enum TYPE
	{
		ALL = 11,
	}
}

/// <summary>
/// Type with only an empty parameterless constructor and no members.
/// </summary>
public class MPlayer
{
	public MPlayer ()
	{
	}
}

/// <summary>
/// Bond data for two characters. The constructor sets only Charactor from the id, and every other
/// field keeps its default.
/// </summary>
public class KizunaData
{
	public MCharactor BaseCharactor;
	public MCharactor Charactor;
	public string grade;
	public int nextExperience;
	public int expProgress;
	public int experience;
	public int level;

	public KizunaData(int charactor_id)
	{
		Charactor = MCharactor.Get(charactor_id);
	}
}

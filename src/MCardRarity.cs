/// <summary>
/// Rarity row from card.rarity by rarity id, exposing its full name and the short name that cards
/// append.
/// </summary>
public class MCardRarity : MADataModel<MCardRarity>
{
	public MCardRarity (int rarity_id) : base (rarity_id, "card.rarity")
    {
        Id = rarity_id;
    }

    public int Id { get; private set; }

    public string Name { get { return Data["name"].ToString(); } }

    public string ShortName { get { return Data["short_name"].ToString(); } }
}

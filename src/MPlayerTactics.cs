/*
 * Wraps one owned tactics record, resolving its master MTactics once from tactics_id for name and
 * image paths, while reading level and equipped state from Data on each call.
 */
using Utils;
using JSON;

public class MPlayerTactics : MADataModel<MPlayerTactics>
{
	public MPlayerTactics (JSON.JsonParse json) : base(json)
	{
		Tactics = MADataModel<MTactics>.Get(json["tactics_id"].ToInt());
	}

	public override string Name
	{
		get {
			return Tactics.Name;
		}
	}

	public MTactics Tactics {
		get; private set;
	}

	public string GetImagePath(ImageSize size) {
		return Tactics.GetImagePath(size);
	}

	public string GetThumbnailPath(ImageSize size) {
		return Tactics.GetThumbnailPath (size);
	}
	public int Level{
		get{
			return Data["level"].ToInt();
		}
	}
	public bool Equiped{
		get{
			return Data["equiped"].ToBoolean();
		}
	}
}

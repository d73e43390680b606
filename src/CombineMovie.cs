using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The result movie of training, awakening and teacher training: the base card with the material
/// cards or teacher materials it took, and its level, rank and parameters before (the card as it
/// was) and after (the response's basecard). Level and rank labels play only when the response's
/// result reports a gain. Any tap lets the chain go on once the movie has ended.
/// </summary>
public class CombineMovie : AbstractMovie
{
	private const string TransImagePath = "Images/1x1transparent";

	/// <summary>
	/// The combine screen takes at most ten materials.
	/// </summary>
	private const int MATERIAL_MAX = 10;

	private JSON.JsonParse resultData;
	private MPlayerCard baseCard;
	private List<MPlayerCard> materialCardList;
	private Dictionary<string, int> buildupMaterialDict;

	public CombineMovie(JSON.JsonParse data)
	{
		lwfDir = "combine";
		lwfFile = "combine";

		resultData = data;
	}

	/// <summary>
	/// materialCardList is null for teacher training, which uses buildupMaterialDict (material pk to
	/// quantity) instead.
	/// </summary>
	public void setData(MPlayerCard baseCard, List<MPlayerCard> materialCardList, Dictionary<string, int> buildupMaterialDict = null)
	{
		this.baseCard = baseCard;
		this.materialCardList = materialCardList;
		this.buildupMaterialDict = buildupMaterialDict;
	}

	public override void Init(MovieLWFParts lwfParts)
	{
		JSON.JsonParse after = resultData["basecard"];
		JSON.JsonParse result = resultData["result"];

		lwfParts.SetTexture("0_baseCardImg", baseCard.Card.GetImagePath(ImageSize.Medium, after["rank_id"].ToInt()));
		SetMaterials(lwfParts);

		SetParam(lwfParts, "Lv", "level", after);
		SetParam(lwfParts, "Knowledge", "p_int", after);
		SetParam(lwfParts, "Sports", "p_vit", after);
		SetParam(lwfParts, "Sense", "p_chr", after);

		lwfParts.lwfSearchMovieInstance("levelUpMC").SetVisible(result["level"].ToInt() > 0);
		lwfParts.lwfSearchMovieInstance("rankUpMC").SetVisible(result["rank"].ToInt() > 0);

		SetEvent(delegate(string eventName, UIEvent ev, MovieLWFParts l)
		{
			lwfParts.GotoNextMovie();
		});
	}

	/// <summary>
	/// Slots are filled from 1 in the order given; the slots left over show nothing.
	/// </summary>
	private void SetMaterials(MovieLWFParts lwfParts)
	{
		List<string> images = new List<string>();
		if (materialCardList != null) {
			foreach (MPlayerCard card in materialCardList) {
				images.Add(card.GetThumbnailPath(ImageSize.Small));
			}
		}
		if (buildupMaterialDict != null) {
			foreach (string pk in buildupMaterialDict.Keys) {
				images.Add(MADataModel<MBuildupMaterial>.Get(int.Parse(pk)).GetThumbnailPath(ImageSize.Small));
			}
		}
		for (int i = 0; i < MATERIAL_MAX; i++) {
			lwfParts.SetTexture("0_materialImg" + (i + 1), i < images.Count ? images[i] : TransImagePath);
		}
	}

	/// <summary>
	/// Writes text_before{name} and text_after{name}; a value that went up is shown in red, as the
	/// combine screen's own preview does.
	/// </summary>
	private void SetParam(MovieLWFParts lwfParts, string name, string key, JSON.JsonParse after)
	{
		int beforeValue = baseCard.Data[key].ToInt();
		int afterValue = after[key].ToInt();
		lwfParts.SetText("text_before" + name, beforeValue.ToString());
		lwfParts.SetText("text_after" + name, afterValue > beforeValue ? CombineUtil.colorTagString(afterValue.ToString(), "red") : afterValue.ToString());
	}

	public override void Play(MovieLWFParts lwfParts)
	{
		lwfParts.lwfObject.lwf.rootMovie.Play();
	}
}

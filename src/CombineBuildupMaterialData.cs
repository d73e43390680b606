/*
 * Pairs a master material, looked up by material_id, with the owned quantity from JSON;
 * consumeNumber stays 0 here.
 */
using UnityEngine;

public class CombineBuildupMaterialData {
	public MBuildupMaterial BuildupMaterial;
	public int consumeNumber;
	public int quantity;

	public CombineBuildupMaterialData(JSON.JsonParse json){
		BuildupMaterial = MADataModel<MBuildupMaterial>.Get(json["material_id"].ToInt());
		quantity = json["quantity"].ToInt();
	}
}

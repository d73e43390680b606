/*
 * Copies one present box JSON record into public fields and looks up its gift entity from
 * entity_type and entity_value.
 */
using Utils;
using JSON;

public class PresentBoxData {
	public int entity_type;
	public int quantity;
	public int entity_value;
	public int all_quantity;
	public DateTime updated_at;
	public string message;
	public int id;
	public IGiftEntityModel entity;
	public PresentBoxData (JsonParse data) {
		init(data);
	}

	private void init (JsonParse data) {
		entity_type = data["entity_type"].ToInt();
		quantity = data["quantity"].ToInt();
		entity_value = data["entity_value"].ToInt();
		all_quantity = data["all_quantity"].ToInt();
		updated_at = data["updated_at"].ToDateTime();
		message = data["message"].ToString();
		id = data["id"].ToInt();
		// The cast throws if MEntity.Get returns an object that is not an IGiftEntityModel.
		entity = (IGiftEntityModel)MEntity.Get(entity_type, entity_value);
	}
}

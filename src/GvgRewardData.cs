/*
 * One reward parsed from JSON: the entity type and id, the entity object looked up from them, the
 * quantity and the reward type. A message is kept only when is_acquire is true.
 */
using UnityEngine;
using JSON;

// 報奨データ
public class GvgRewardData
{
	public int		entityType;
	public int		entityId;
	public IGiftEntityModel	entity;
	public GvgRewardType	type;
	public int		quantity;

	public bool		hasMessage = false;
	public string	message = string.Empty;

	public GvgRewardData( JsonParse data )
	{
		init(data);
	}

	private void init(JsonParse data)
	{
		entityType 		= data["entity_type"].ToInt();
		entityId 		= data["entity_id"].ToInt();
		entity 			= (IGiftEntityModel)(object)MEntity.Get(entityType, entityId);
		quantity 		= data["quantity"].ToInt();
		// The integer is cast directly: 1 is entry and 2 is win.
		type 			= (GvgRewardType)data["reward_type"].ToInt();

		hasMessage 		= data["is_acquire"].ToBoolean();

		// メッセージを取得できた時だけメッセージを登録
		if (hasMessage)
		{
			// Otherwise message keeps its empty default.
			message			= data["message"].ToString();
		}
	}

	public enum GvgRewardType
	{
		GVG_REWARD_ENTRY = 1, // 参戦報奨
		GVG_REWARD_WIN   = 2, // 勝利報奨
	}
}

/// <summary>
/// Wraps one role id. Each check compares it to a single constant, so an unlisted id fails all
/// three.
/// </summary>
public class GuildRole {
	public const int ROLE_MASTER = 1;
	public const int ROLE_SUB_MASTER = 5; //副リーダー
	public const int ROLE_MEMBER = 10;
	
	int roleId;

	public GuildRole(int role_id) {
		roleId=role_id;
	}

	public bool isMaster() {
		return (roleId==ROLE_MASTER);
	}
	public bool isSubMaster() {
		return (roleId==ROLE_SUB_MASTER);
	}
	public bool isMember() {
		return (roleId==ROLE_MEMBER);
	}
}

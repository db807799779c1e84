/// <summary>
/// A monster the player or an ally owns; an ally's leader monster arrives from the server.
/// </summary>
public class PlayerMonster
{
	public string Id;
}

using System;

/// <summary>
/// A friend record as the server sends it (hence the lowercase names).
/// </summary>
public class Ally
{
	public string objectId;

	/// <summary>
	/// The address messages to this player are sent to.
	/// </summary>
	public string playerInbox;

	public string nickname;

	public bool bot;

	public PlayerMonster leaderMonster = new PlayerMonster();

	public DateTime addedDate;

	public DateTime lastUse;

	/// <summary>
	/// Takes the other record's server-side details; the local dates stay.
	/// </summary>
	public void UpdateInfos(Ally ally)
	{
		playerInbox = ally.playerInbox;
		nickname = ally.nickname;
		bot = ally.bot;
		leaderMonster = ally.leaderMonster;
	}
}

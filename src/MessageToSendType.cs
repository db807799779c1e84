/// <summary>
/// Kind of an outbox message; an uninvite reaches the other player as a decline.
/// </summary>
public enum MessageToSendType
{
	Greeting,
	FriendUsedGift,
	Invite,
	InviteAccept,
	InviteDecline,
	Uninvite
}

/// <summary>
/// Kind of an inbox message.
/// </summary>
public enum InboxMessageType
{
	Message,
	Invite,
	InviteAccept,
	InviteDecline
}

/// <summary>
/// A message waiting in the outbox; GID is given by OutboxModel.AddMessage.
/// </summary>
public class MessageToSend
{
	public int GID;

	public MessageToSendType type;

	public string playerInbox;

	public string message;

	public string[] Params;

	public static MessageToSend CreateUninvite(Ally ally)
	{
		MessageToSend messageToSend = new MessageToSend();
		messageToSend.type = MessageToSendType.Uninvite;
		messageToSend.playerInbox = ally.playerInbox;
		return messageToSend;
	}
}

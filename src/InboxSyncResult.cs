/// <summary>
/// Sync reply: personal and global messages, plus lastMsgSentGID for outbox cleanup.
/// </summary>
public class InboxSyncResult
{
	public int lastMsgSentGID;

	public InboxModel personalMsgs;

	public InboxModel globalMsgs;
}

/*
 * Request sent on sync: the platform, the last personal message date, and the outbox.
 */
using System;

public class InboxSyncParam
{
	public string platform;

	public DateTime lastPersonalMsg;

	public OutboxModel msgsToSend;
}

/*
 * Parsed server reply that wraps sync results with auth and client-time flags.
 */
using System;

public class InboxSyncData
{
	public bool authFlag = true;

	public bool invalidClientTime;

	public DateTime serverTime = DateTime.MinValue;

	public InboxSyncResult syncInboxResult;
}

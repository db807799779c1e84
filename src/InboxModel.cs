using System;
using System.Collections.Generic;

/// <summary>
/// Received messages, and the send time of the newest one received from the server.
/// </summary>
public class InboxModel
{
	public List<MessageModel> Messages = new List<MessageModel>();

	public DateTime LastReceived = DateTime.MinValue;

	/// <param name="first">Puts the message at the top of the list instead of the end.</param>
	public void AddMessage(MessageModel message, bool first)
	{
		if (first)
		{
			Messages.Insert(0, message);
		}
		else
		{
			Messages.Add(message);
		}
	}

	/// <summary>
	/// Adds the incoming messages and moves LastReceived to the newest of them.
	/// </summary>
	public void UpdateMessages(InboxModel inbox)
	{
		foreach (MessageModel message in inbox.Messages)
		{
			AddMessage(message, false);
			if (message.sentDate > LastReceived)
			{
				LastReceived = message.sentDate;
			}
		}
	}
}

using System.Collections.Generic;

/// <summary>
/// Messages waiting to be sent; each gets the next GID, and they stay until the server has accepted
/// them.
/// </summary>
public class OutboxModel
{
	public List<MessageToSend> Messages = new List<MessageToSend>();

	/// <summary>
	/// The GID the next message gets.
	/// </summary>
	public int lastGID = 1;

	public void AddMessage(MessageToSend message)
	{
		message.GID = lastGID++;
		Messages.Add(message);
	}

	/// <summary>
	/// Drops the messages the server has accepted: those up to lastAcceptedGID.
	/// </summary>
	public void Cleanup(int lastAcceptedGID)
	{
		Messages.RemoveAll(m => m.GID <= lastAcceptedGID);
	}
}

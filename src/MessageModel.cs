using System;
using Newtonsoft.Json;

/// <summary>
/// An inbox message. Title, Summary and Body are localization keys; Params fill the summary's
/// placeholders. sentDate is UTC.
/// </summary>
public class MessageModel
{
	public int GID;

	public Ally Sender;

	public InboxMessageType MsgType;

	public string Title;

	public string Summary;

	public string Body;

	public string[] Params;

	public Gift Gift;

	public string Image;

	public DateTime sentDate;

	[JsonIgnore]
	public string FormattedSummary
	{
		get
		{
			return (Params == null || Params.Length == 0) ? Summary : LocalizationManager.Instance.Format(Summary, Params);
		}
	}
}

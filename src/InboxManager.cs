/*
 * Merges a per-player inbox, a cached inbox of global messages and an outbox of messages to send,
 * and synchronises them with the server through the "SyncInbox" game command. The inbox and outbox
 * live in ProgressionManager's player data, while the global inbox is read from and written to
 * GlobalInboxCache.json. LoadContent must succeed first, because most methods check _isLoaded and
 * do nothing or return empty results until then. A sync sends the last received date and the
 * outbox; UpdateSyncInbox then filters the returned messages, updates friends and queued replies,
 * saves, and raises OnInboxUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InboxManager : InitialLoadable
{
	/// <summary>
	/// Orders messages newest first by sentDate, and puts null entries after all others.
	/// </summary>
	public class MessageDateComparer : IComparer<MessageModel>
	{
		public int Compare(MessageModel x, MessageModel y)
		{
			if (x == null)
			{
				return 1;
			}
			if (y == null)
			{
				return -1;
			}
			return y.sentDate.CompareTo(x.sentDate);
		}
	}

	public enum GreetingType
	{
		GreetingThankYou = 0,
		GreetingGoodMorning = 1,
		GreetingHello = 2,
		GreetingGoodNight = 3,
		GreetingCanYouWaterLeader = 4,
		GreetingCanYouLightLeader = 5,
		GreetingCanYouShadowLeader = 6,
		GreetingCanYouWoodLeader = 7,
		GreetingCanYouFireLeader = 8,
		GreetingCheckOutGatcha = 9,
		GreetingDoneWhatYouAsked = 10
	}

	/// <summary>
	/// Set on every SyncInboxes call; when it is true, a failed sync shows no popup.
	/// </summary>
	private bool _failSynchroSilently;

	private InboxModel _globalInbox;

	private static InboxManager _instance = new InboxManager();

	/// <summary>
	/// Holds a single pending callback; each path that ends a sync invokes it once and then clears
	/// it.
	/// </summary>
	private event EventHandler _syncCompletedCallback;

	public event Utils.CallbackHandler OnInboxUpdated;

	public OutboxModel OutBox
	{
		get
		{
			return ProgressionManager.Instance.PlayerData.Outbox;
		}
		set
		{
			ProgressionManager.Instance.PlayerData.Outbox = value;
		}
	}

	public InboxModel PlayerInbox
	{
		get
		{
			return ProgressionManager.Instance.PlayerData.ReceivedInbox;
		}
		set
		{
			ProgressionManager.Instance.PlayerData.ReceivedInbox = value;
		}
	}

	public static InboxManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public override void LoadContent()
	{
		base.LoadContent();
		// Without loaded player data, _isLoaded stays false and LoadingComplete is not raised, so
		// the other methods keep acting as if nothing were loaded.
		if (!ProgressionManager.Instance.IsLoaded)
		{
			return;
		}
		UpdateReferencesToBox();
		_isLoaded = true;
		OnLoadingComplete();
	}

	/// <summary>
	/// Guarantees a non-null inbox, outbox and message lists, then reloads _globalInbox from the
	/// cache file, replacing any copy in memory; a null result gives an empty inbox.
	/// </summary>
	private void UpdateReferencesToBox()
	{
		if (ProgressionManager.Instance.PlayerData.ReceivedInbox == null)
		{
			PlayerInbox = new InboxModel();
		}
		if (PlayerInbox.Messages == null)
		{
			PlayerInbox.Messages = new List<MessageModel>();
		}
		if (OutBox == null)
		{
			OutBox = new OutboxModel();
		}
		if (OutBox.Messages == null)
		{
			OutBox.Messages = new List<MessageToSend>();
		}
		_globalInbox = FileManager.Instance.GetJSONObject<InboxModel>("GlobalInboxCache.json", false, true);
		if (_globalInbox == null)
		{
			_globalInbox = new InboxModel();
		}
	}

	/// <summary>
	/// Counts messages across both inboxes and returns the count as text, or "0" before loading.
	/// </summary>
	public string GetMessagesNumber()
	{
		List<MessageModel> inbox = GetInbox();
		return (inbox != null) ? inbox.Count.ToString() : "0";
	}

	public void ClearInboxes()
	{
		OutBox.Messages.Clear();
		// lastGID restarts at 1 along with the emptied outbox.
		OutBox.lastGID = 1;
		PlayerInbox.Messages.Clear();
		// With MinValue, the next sync sends the earliest possible date as lastPersonalMsg.
		PlayerInbox.LastReceived = DateTime.MinValue;
		_globalInbox.Messages.Clear();
		_globalInbox.LastReceived = DateTime.MinValue;
	}

	public List<MessageModel> GetInbox()
	{
		if (!_isLoaded)
		{
			return new List<MessageModel>();
		}
		// Builds a new list, so changing it leaves both inboxes as they are; DeleteMessage is what
		// removes from the stored inboxes.
		List<MessageModel> list = new List<MessageModel>(_globalInbox.Messages);
		list.AddRange(PlayerInbox.Messages);
		list.Sort(new MessageDateComparer());
		return list;
	}

	public void SendGameplayMessage(string title, string body, string summary = null, Gift gift = null, string[] paramsString = null)
	{
		MessageModel messageModel = new MessageModel();
		messageModel.Title = title;
		messageModel.Body = body;
		messageModel.Gift = gift;
		// With no summary, the first 30 characters of the body plus "..." are used: a 45-character
		// body keeps characters 0 to 29, and a 12-character body is kept whole but still gets
		// "...".
		messageModel.Summary = !string.IsNullOrEmpty(summary) ? summary : body.Substring(0, Mathf.Min(body.Length, 30)) + "...";
		messageModel.MsgType = InboxMessageType.Message;
		messageModel.Params = paramsString;
		messageModel.sentDate = DateTime.UtcNow;
		SendGameplayMessage(messageModel);
	}

	public void SendGameplayMessage(MessageModel message)
	{
		// Messages sent before loading are dropped.
		if (_isLoaded)
		{
			PlayerInbox.AddMessage(message, true);
		}
	}

	public string GetGreetingString(GreetingType key)
	{
		// For example, GreetingHello becomes "greetinghello".
		return key.ToString().ToLower();
	}

	public void SendGreeting(string recipientInbox, GreetingType greetingkey)
	{
		if (_isLoaded)
		{
			MessageToSend messageToSend = new MessageToSend();
			messageToSend.message = GetGreetingString(greetingkey);
			messageToSend.type = MessageToSendType.Greeting;
			messageToSend.playerInbox = recipientInbox;
			if (ProgressionManager.Instance.IsLoaded)
			{
				// The sender's nickname is the only parameter when progression is loaded;
				// otherwise Params stays unset.
				messageToSend.Params = new string[1] { LocalizationManager.AutoCaps(ProgressionManager.Instance.PlayerProgression.nickName) };
			}
			OutBox.AddMessage(messageToSend);
		}
	}

	public void SendFriendUsedGift(string recipientInbox)
	{
		if (_isLoaded)
		{
			MessageToSend messageToSend = new MessageToSend();
			messageToSend.type = MessageToSendType.FriendUsedGift;
			messageToSend.playerInbox = recipientInbox;
			if (ProgressionManager.Instance.IsLoaded)
			{
				messageToSend.Params = new string[1] { LocalizationManager.AutoCaps(ProgressionManager.Instance.PlayerProgression.nickName) };
			}
			OutBox.AddMessage(messageToSend);
		}
	}

	public bool SendInvite(Ally recipient, EventHandler finishedCallback = null)
	{
		if (!_isLoaded || recipient == null || string.IsNullOrEmpty(recipient.playerInbox))
		{
			return false;
		}
		// Earlier queued invites to the same inbox are removed so only the new one is sent;
		// RemoveAt(i--) keeps the loop from skipping the element that moves into slot i.
		for (int i = 0; i < OutBox.Messages.Count; i++)
		{
			if (OutBox.Messages[i].type == MessageToSendType.Invite && recipient.playerInbox == OutBox.Messages[i].playerInbox)
			{
				OutBox.Messages.RemoveAt(i--);
			}
		}
		MessageToSend messageToSend = new MessageToSend();
		messageToSend.type = MessageToSendType.Invite;
		messageToSend.playerInbox = recipient.playerInbox;
		// lastUse is stamped even when AddFriend fails below.
		recipient.lastUse = DateTime.UtcNow;
		if (ProgressionManager.Instance.IsLoaded)
		{
			messageToSend.Params = new string[1] { LocalizationManager.AutoCaps(ProgressionManager.Instance.PlayerProgression.nickName) };
		}
		if (FriendManager.Instance.AddFriend(recipient))
		{
			// Bots are added as friends but get no outbox message.
			if (!recipient.bot)
			{
				OutBox.AddMessage(messageToSend);
			}
			if (finishedCallback != null)
			{
				// With a callback, a sync runs at once with silent failure, and the callback fires
				// when it ends; otherwise progression is saved to disk.
				SyncInboxes(finishedCallback, true);
			}
			else
			{
				ProgressionManager.Instance.SaveProgressionToDisk();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Queues exactly one reply, InviteAccept or InviteDecline, and returns whether it accepted. An
	/// accept turns into a decline when the friend list has no room or AddFriend fails; an existing
	/// friend gets an accept with isAlreadyFriend set. silent suppresses the popups.
	/// </summary>
	public bool ReplyToInvite(Ally recipient, bool accept, out bool isAlreadyFriend, bool silent = false)
	{
		isAlreadyFriend = false;
		if (!_isLoaded)
		{
			return false;
		}
		if (!accept)
		{
			// A decline also drops every queued outbox message to that inbox, whatever its type.
			for (int i = 0; i < OutBox.Messages.Count; i++)
			{
				if (recipient.playerInbox == OutBox.Messages[i].playerInbox)
				{
					OutBox.Messages.RemoveAt(i--);
				}
			}
		}
		if (accept)
		{
			if (!FriendManager.Instance.EnoughFriendRoom())
			{
				if (!silent)
				{
					PopUpManager.Instance.ShowMessage("friendlistfull_title", "friendlistfull_body", "ok_button", -1f, PopUpManager.EPopUpAnimation.ScaleUp);
				}
				accept = false;
			}
			else if (FriendManager.Instance.IsFriend(recipient.objectId))
			{
				isAlreadyFriend = true;
				if (!silent)
				{
					PopUpManager.Instance.ShowMessage("addally_alreadyfriend_title", LocalizationManager.Instance.Format("addally_alreadyfriend_body", LocalizationManager.AutoCaps(recipient.nickname)), "ok_button", -1f, PopUpManager.EPopUpAnimation.ScaleUp);
				}
			}
			else if (!(accept = FriendManager.Instance.AddFriend(recipient, false)) && !silent)
			{
				PopUpManager.Instance.ShowMessage("friendlistfull_title", "friendlistfull_body", "ok_button", -1f, PopUpManager.EPopUpAnimation.ScaleUp);
			}
		}
		MessageToSend messageToSend = new MessageToSend();
		messageToSend.type = accept ? MessageToSendType.InviteAccept : MessageToSendType.InviteDecline;
		messageToSend.playerInbox = recipient.playerInbox;
		if (ProgressionManager.Instance.IsLoaded)
		{
			messageToSend.Params = new string[1] { LocalizationManager.AutoCaps(ProgressionManager.Instance.PlayerProgression.nickName) };
		}
		OutBox.AddMessage(messageToSend);
		return accept;
	}

	public InboxSyncParam GetSyncInboxParam(InboxModel inModel = null, OutboxModel outModel = null)
	{
		InboxSyncParam inboxSyncParam = new InboxSyncParam();
		// Before loading, both models must be passed in; otherwise the returned param keeps its
		// default, empty fields.
		if (_isLoaded || (inModel != null && outModel != null))
		{
			if (inModel == null)
			{
				inModel = PlayerInbox;
			}
			if (outModel == null)
			{
				outModel = OutBox;
			}
			inboxSyncParam.platform = Utils.GetCurrentPlateform();
			inboxSyncParam.lastPersonalMsg = inModel.LastReceived;
			inboxSyncParam.msgsToSend = outModel;
		}
		return inboxSyncParam;
	}

	public void SyncInboxes(EventHandler syncCompleted = null, bool failSilently = false)
	{
		InboxSyncParam param = GetSyncInboxParam();
		_failSynchroSilently = failSilently;
		// A null argument keeps any callback still pending from an earlier call.
		if (syncCompleted != null)
		{
			this._syncCompletedCallback = syncCompleted;
		}
		ConfigRegistry localRegistry = UpdateManager.GetLocalRegistry();
		// The timeout is ten seconds unless the server boot config supplies
		// RequestsValidationTimeOut.
		float timeOut = 10f;
		if (localRegistry.ServerBootData != null && localRegistry.ServerBootData.config != null)
		{
			timeOut = localRegistry.ServerBootData.config.RequestsValidationTimeOut;
		}
		GameCommandManager.RunGameCommand<InboxSyncResult>("SyncInbox", param, InboxSyncCallback_NewBackend, false, timeOut);
	}

	private void InboxSyncCallback_NewBackend(object response, RequestResultType status, string error)
	{
		InboxSyncResult inboxSyncResult = response as InboxSyncResult;
		// A success whose response is not an InboxSyncResult reaches UpdateSyncInbox as null,
		// which returns before saving.
		if (status == RequestResultType.Success)
		{
			UpdateSyncInbox(inboxSyncResult);
			if (this._syncCompletedCallback != null)
			{
				this._syncCompletedCallback(this, null);
				_syncCompletedCallback = null;
			}
		}
		else
		{
			InboxSyncFailedCallback(null);
		}
	}

	/// <summary>
	/// Handles a raw JSON reply. A missing reply, or one starting with "(error)", counts as a
	/// failure. When authFlag is false, the pending callback is dropped and a reset popup is shown.
	/// When invalidClientTime is set, the server time is taken, IdentifyTimeCheat is called, and
	/// the method ends without touching the inboxes. Exceptions are logged, and the callback still
	/// fires at the end.
	/// </summary>
	private void InboxSyncSuccessCallback(object param)
	{
		string text = param as string;
		if (text == null || text.StartsWith("(error)"))
		{
			InboxSyncFailedCallback(param);
			return;
		}
		try
		{
			InboxSyncData inboxSyncData = Utils.FromServerJson<InboxSyncData>(text);
			if (inboxSyncData != null && !inboxSyncData.authFlag)
			{
				_syncCompletedCallback = null;
				MessagePopUp messagePopUp = PopUpManager.Instance.ShowMessage("messagepopup_resetgame_title", "messagepopup_resetgame_body", "ok_button", -1f, PopUpManager.EPopUpAnimation.ScaleUp);
				messagePopUp.PopUpClosed += ExecGameResetAndReboot();
			}
			if (inboxSyncData.invalidClientTime)
			{
				UpdateManager.serverTime = inboxSyncData.serverTime;
				UpdateManager.Instance.IdentifyTimeCheat(false);
				if (this._syncCompletedCallback != null)
				{
					this._syncCompletedCallback(this, null);
					_syncCompletedCallback = null;
				}
				return;
			}
			UpdateSyncInbox(inboxSyncData.syncInboxResult);
		}
		catch (Exception ex)
		{
			Debug.Log("ERROR " + ex.Message);
		}
		if (this._syncCompletedCallback != null)
		{
			this._syncCompletedCallback(this, null);
			_syncCompletedCallback = null;
		}
	}

	private void InboxSyncFailedCallback(object param)
	{
		// With silent failure the callback fires at once; otherwise it waits until the user closes
		// the popup.
		if (!_failSynchroSilently)
		{
			MessagePopUp messagePopUp = PopUpManager.Instance.ShowMessage("inboxmenu_msgnotfetched_title", "inboxmenu_msgnotfetched_body", "ok_button", -1f, PopUpManager.EPopUpAnimation.ScaleUp);
			messagePopUp.PopUpClosed += HandleInboxFailedPopUpClosed;
		}
		else
		{
			HandleInboxFailedPopUpClosed(this);
		}
	}

	private void HandleInboxFailedPopUpClosed(object sender)
	{
		if (this._syncCompletedCallback != null)
		{
			this._syncCompletedCallback(this, null);
			_syncCompletedCallback = null;
		}
	}

	public void UpdateSyncInbox(InboxSyncResult result)
	{
		// A null result or a null personalMsgs returns before saving or raising OnInboxUpdated,
		// even if global messages came with it.
		if (result == null || result.personalMsgs == null)
		{
			return;
		}
		// Reloads the global inbox from its cache file before the new global messages are merged
		// into it.
		UpdateReferencesToBox();
		OutBox.Cleanup(result.lastMsgSentGID);
		// Global messages are taken only once the tutorial is complete; before that none are
		// recorded as redeemed.
		if (TutorialManager.Instance.StateIs(TutorialStep.TutorialComplete) && result.globalMsgs != null && result.globalMsgs.Messages != null)
		{
			// RedeemedGlobalMsgs both filters the batch and is pruned to the GIDs the server still
			// sends. For example, with redeemed {1, 2} and the server sending 2 and 3: 2 is
			// dropped from the batch, 3 is kept and recorded, and 1 is pruned because it was not
			// sent, leaving {2, 3}.
			List<int> sentGIDs = new List<int>();
			for (int i = 0; i < result.globalMsgs.Messages.Count; i++)
			{
				// The GID is recorded before any removal, so an already redeemed message still
				// counts as sent and survives the pruning.
				sentGIDs.Add(result.globalMsgs.Messages[i].GID);
				if (ProgressionManager.Instance.PlayerData.RedeemedGlobalMsgs.Contains(result.globalMsgs.Messages[i].GID))
				{
					result.globalMsgs.Messages.RemoveAt(i--);
				}
				else
				{
					ProgressionManager.Instance.PlayerData.RedeemedGlobalMsgs.Add(result.globalMsgs.Messages[i].GID);
				}
			}
			_globalInbox.UpdateMessages(result.globalMsgs);
			List<int> staleGIDs = new List<int>(ProgressionManager.Instance.PlayerData.RedeemedGlobalMsgs);
			foreach (int gid in sentGIDs)
			{
				staleGIDs.Remove(gid);
			}
			foreach (int gid in staleGIDs)
			{
				ProgressionManager.Instance.PlayerData.RedeemedGlobalMsgs.Remove(gid);
			}
		}
		if (result.personalMsgs != null && result.personalMsgs.Messages.Count > 0)
		{
			// Computed over the whole batch, before filtering removes any of it.
			DateTime newest = result.personalMsgs.Messages.Max(message => message.sentDate);
			ManageIncomingMessage(result.personalMsgs, PlayerInbox.LastReceived);
			PlayerInbox.UpdateMessages(result.personalMsgs);
			// The messages the reconciliation dropped were received too: they are not fetched again.
			if (newest > PlayerInbox.LastReceived)
			{
				PlayerInbox.LastReceived = newest;
			}
		}
		// Listeners are notified only after the save attempt.
		SaveMailBoxes();
		if (this.OnInboxUpdated != null)
		{
			this.OnInboxUpdated(this);
		}
	}

	/// <summary>
	/// Filters and reacts to a batch of personal messages in place. Duplicate passes run first, so
	/// each sender's invites are handled once. Each message is then checked against two
	/// FriendManager.GetFriend lookups, friend with one argument and inviter with true, and may
	/// queue replies, change friends or be rewritten. Gift bouncing, enlisting and gift collapsing
	/// run last, on what is left.
	/// </summary>
	private void ManageIncomingMessage(InboxModel inbox, DateTime lastSupposedMail)
	{
		List<MessageModel> messages = inbox.Messages;
		DeleteInvitesWithAFollowingDecline(messages);
		DeleteMultipleMessages(messages, InboxMessageType.Invite);
		DeleteMultipleMessages(messages, InboxMessageType.InviteAccept);
		DeleteMessagesWithSameGID(messages);
		for (int i = 0; i < messages.Count; i++)
		{
			Ally sender = messages[i].Sender;
			if (sender == null)
			{
				continue;
			}
			Ally friend = FriendManager.Instance.GetFriend(sender.objectId);
			Ally inviter = FriendManager.Instance.GetFriend(sender.objectId, true);
			switch (messages[i].MsgType)
			{
			case InboxMessageType.InviteAccept:
				// When neither lookup knows the sender, a decline is queued and the accept is
				// dropped; with both lookups null, the checks below don't apply to it.
				if (friend == null && inviter == null)
				{
					bool isAlreadyFriend = false;
					ReplyToInvite(sender, false, out isAlreadyFriend);
					inbox.Messages.RemoveAt(i--);
				}
				// When the sender is already a friend with no second entry, the accept adds
				// nothing and is dropped.
				if (friend != null && inviter == null)
				{
					inbox.Messages.RemoveAt(i--);
				}
				// When the sender is found only by the true lookup, the sender becomes a friend
				// and the message is kept; the gift is cleared for senders in the friend history.
				if (friend == null && inviter != null)
				{
					if (FriendManager.Instance.IsInFriendHistoric(sender.objectId))
					{
						messages[i].Gift = null;
					}
					FriendManager.Instance.AddFriend(sender, false);
				}
				break;
			case InboxMessageType.InviteDecline:
				// The sender is removed from both lookups, and the decline itself is not kept.
				FriendManager.Instance.RemoveFriend(sender.objectId, true);
				FriendManager.Instance.RemoveFriend(sender.objectId, false);
				inbox.Messages.RemoveAt(i--);
				break;
			case InboxMessageType.Invite:
				// An invite from an unknown sender who is in the friend history is kept but
				// carries no gift.
				if (friend == null && inviter == null && FriendManager.Instance.IsInFriendHistoric(messages[i].Sender.objectId))
				{
					messages[i].Gift = null;
				}
				// An invite from an existing friend is accepted silently and removed.
				if (friend != null && inviter == null)
				{
					bool isAlreadyFriend = false;
					ReplyToInvite(sender, true, out isAlreadyFriend, true);
					inbox.Messages.RemoveAt(i--);
				}
				// When the sender has an entry only under the true lookup, the invite is accepted
				// silently and is shown as an accept message instead.
				if (friend == null && inviter != null)
				{
					if (FriendManager.Instance.IsInFriendHistoric(messages[i].Sender.objectId))
					{
						messages[i].Gift = null;
					}
					bool isAlreadyFriend = false;
					ReplyToInvite(sender, true, out isAlreadyFriend, true);
					messages[i].MsgType = InboxMessageType.InviteAccept;
					messages[i].Title = "acceptinvitemsg_title";
					messages[i].Summary = "acceptinvitemsg_summary";
					messages[i].Body = "acceptinvitemsg_body";
				}
				break;
			}
		}
		// Bouncing runs before TransformMultipleGift, so messages from non-friends are gone before
		// later duplicates lose their gifts.
		BounceBackGiftFromUnknownSource(messages);
		HandleFriendsEnlisting(messages);
		TransformMultipleGift(messages);
	}

	/// <summary>
	/// For each Invite or InviteAccept, removes later InviteDecline messages from the same sender,
	/// but only when the message just before the decline in the list has a lower GID; the invite
	/// itself stays.
	/// </summary>
	private void DeleteInvitesWithAFollowingDecline(List<MessageModel> msgs)
	{
		for (int i = 0; i < msgs.Count; i++)
		{
			Ally sender = msgs[i].Sender;
			if (sender == null)
			{
				continue;
			}
			if (msgs[i].MsgType == InboxMessageType.Invite || msgs[i].MsgType == InboxMessageType.InviteAccept)
			{
				for (int j = i + 1; j < msgs.Count; j++)
				{
					if (msgs[j].Sender != null && sender.objectId == msgs[j].Sender.objectId && msgs[j].MsgType == InboxMessageType.InviteDecline && msgs[j - 1].GID < msgs[j].GID)
					{
						// j-- keeps the element that moves into slot j from being skipped.
						msgs.RemoveAt(j--);
					}
				}
			}
		}
	}

	/// <summary>
	/// Drops enlist messages once EnlistRewardLevel is 4 or more, or when EnlistPlayer rejects the
	/// sender; EnlistPlayer only runs below level 4, because || stops at the first true operand.
	/// </summary>
	private void HandleFriendsEnlisting(List<MessageModel> msgs)
	{
		for (int i = 0; i < msgs.Count; i++)
		{
			Ally sender = msgs[i].Sender;
			if (sender != null && msgs[i].Title == "msg_enlist_player_title" && (ProgressionManager.Instance.PlayerData.EnlistRewardLevel >= 4 || !ProgressionManager.Instance.PlayerData.EnlistPlayer(sender)))
			{
				msgs.RemoveAt(i--);
			}
		}
	}

	/// <summary>
	/// Removes "afriendusedyou_title" messages whose sender is not a friend; if the true lookup
	/// does not know the sender either, an uninvite is queued for them.
	/// </summary>
	private void BounceBackGiftFromUnknownSource(List<MessageModel> msgs)
	{
		for (int i = 0; i < msgs.Count; i++)
		{
			Ally sender = msgs[i].Sender;
			if (sender != null && msgs[i].Title == "afriendusedyou_title" && !FriendManager.Instance.IsFriend(sender.objectId))
			{
				msgs.RemoveAt(i--);
				if (!FriendManager.Instance.IsFriend(sender.objectId, true))
				{
					OutBox.AddMessage(MessageToSend.CreateUninvite(sender));
				}
			}
		}
	}

	/// <summary>
	/// For each sender, the first "afriendusedyou_title" message in list order keeps its gift, and
	/// every later one becomes the no-coin variant; three such messages from one sender leave a
	/// single gift.
	/// </summary>
	private void TransformMultipleGift(List<MessageModel> msgs)
	{
		for (int i = 0; i < msgs.Count; i++)
		{
			Ally sender = msgs[i].Sender;
			if (sender == null || !(msgs[i].Title == "afriendusedyou_title"))
			{
				continue;
			}
			for (int j = i + 1; j < msgs.Count; j++)
			{
				if (msgs[j].Sender != null && sender.objectId == msgs[j].Sender.objectId && msgs[j].Title == "afriendusedyou_title")
				{
					msgs[j].Gift = null;
					msgs[j].Title = "afriendusedyou_nocoin_title";
					msgs[j].Body = "afriendusedyou_nocoin_body";
					msgs[j].Summary = "afriendusedyou_nocoin_summary";
					msgs[j].Image = "Messages/NoCoin.png";
				}
			}
		}
	}

	/// <summary>
	/// For each sender, keeps the first message with a given GID and removes later ones in list
	/// order.
	/// </summary>
	private void DeleteMessagesWithSameGID(List<MessageModel> msgs)
	{
		for (int i = 0; i < msgs.Count; i++)
		{
			Ally sender = msgs[i].Sender;
			if (sender == null)
			{
				continue;
			}
			for (int j = i + 1; j < msgs.Count; j++)
			{
				if (msgs[j].Sender != null && sender.objectId == msgs[j].Sender.objectId && msgs[i].GID == msgs[j].GID)
				{
					msgs.RemoveAt(j--);
				}
			}
		}
	}

	/// <summary>
	/// Messages without a sender are never removed by this pass, neither as the first message nor
	/// as a later one.
	/// </summary>
	private void DeleteMultipleMessages(List<MessageModel> msgs, InboxMessageType messageType)
	{
		for (int i = 0; i < msgs.Count; i++)
		{
			if (msgs[i].MsgType != messageType)
			{
				continue;
			}
			Ally sender = msgs[i].Sender;
			if (sender == null)
			{
				continue;
			}
			for (int j = i + 1; j < msgs.Count; j++)
			{
				// Only later messages of the same type from the same sender are removed.
				if (msgs[j].Sender != null && sender.objectId == msgs[j].Sender.objectId && msgs[j].MsgType == messageType)
				{
					msgs.RemoveAt(j--);
				}
			}
		}
	}

	/// <summary>
	/// Looks in the personal inbox first, then in the global one, and returns false with no event
	/// when the message is in neither. A deleted global message keeps its GID in
	/// RedeemedGlobalMsgs, so later syncs filter it out for as long as the server keeps sending it.
	/// </summary>
	public bool DeleteMessage(MessageModel msg)
	{
		int index = PlayerInbox.Messages.IndexOf(msg);
		if (index != -1)
		{
			PlayerInbox.Messages.RemoveAt(index);
		}
		else
		{
			index = _globalInbox.Messages.IndexOf(msg);
			if (index != -1)
			{
				_globalInbox.Messages.RemoveAt(index);
			}
			else
			{
				return false;
			}
		}
		if (this.OnInboxUpdated != null)
		{
			this.OnInboxUpdated(this);
		}
		return true;
	}

	public void SaveMailBoxes()
	{
		// Saving is skipped until the tutorial passes InboxMenuRail, and also while the tutorial
		// is at FusionTutoRail.
		if (TutorialManager.Instance.StateIsHigherThan(TutorialStep.InboxMenuRail) && !TutorialManager.Instance.StateIs(TutorialStep.FusionTutoRail))
		{
			FileManager.Instance.SaveJSONObject("GlobalInboxCache.json", _globalInbox);
			ProgressionManager.Instance.SaveProgressionToDisk();
		}
	}

	private PopUpGeneric.CallbackHandler ExecGameResetAndReboot()
	{
		Utils.ProceedToGameReboot(true, true);
		return null;
	}
}

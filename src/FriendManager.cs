/*
 * Wraps the player's friend, pending-invite and removed-friend lists, which live in
 * ProgressionManager's PlayerData, and runs the add-ally-by-code flow. SendAskAllyByCode shows a
 * loading popup and runs the AskAllyByCode game command. Its callback closes that popup, then
 * reports not found or already friends, or opens an invite popup. The invite popup's accept
 * handler checks friend room, bumps the per-day counter and sends the invite through InboxManager,
 * and InviteSentCallback closes the second loading popup. _loadingPopUp and _allyFound carry state
 * between these steps, so a second lookup started before the first finishes overwrites them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FriendManager
{
    Ally _selectedAlly;
    LoadingPopUp _loadingPopUp;
    /// <summary>
    /// Ally from the latest code lookup; the invite handler and InviteSentCallback read it after
    /// the lookup callback has returned.
    /// </summary>
    Ally _allyFound;

    /// <summary>
    /// Set once Initialize has run, after which later calls return at once; a list nulled in
    /// PlayerData afterwards is therefore not recreated.
    /// </summary>
    bool _initialized;

    private FriendManager()
    {
        Initialize();
    }

    #region Singleton Instance

    /// <summary>
    /// Raised by UpdateEnlistedFriendSeenNumber after the new count is saved to disk.
    /// </summary>
    public event Utils.CallbackHandler OnEnlistedFriendSeenNumberUpdated;

    /// <summary>
    /// Built when the type is first used, and the constructor's Initialize reads PlayerData, so
    /// ProgressionManager must already have player data at that moment.
    /// </summary>
    private static FriendManager _instance = new FriendManager();

    /// <summary>
    /// These properties read and write PlayerData directly, so assigning a new list replaces the
    /// list that gets saved.
    /// </summary>
    public List<Ally> PendingInvites { get { return ProgressionManager.Instance.PlayerData.PendingInvites; } set { ProgressionManager.Instance.PlayerData.PendingInvites = value; } }
    public List<Ally> Friends { get { return ProgressionManager.Instance.PlayerData.Friends; } set { ProgressionManager.Instance.PlayerData.Friends = value; } }
    public List<string> FriendHistoric { get { return ProgressionManager.Instance.PlayerData.FriendHistoric; } set { ProgressionManager.Instance.PlayerData.FriendHistoric = value; } }
    /// <summary>
    /// Friend capacity; EnoughFriendRoom and HandleAskCodeInviteFriend compare it with friends plus
    /// pending invites.
    /// </summary>
    public long FriendsMax
    {
        get { return ProgressionManager.Instance.PlayerData.FriendsMax; }
    }

    public void Initialize()
    {

        if (_initialized)
        {
            return;
        }
        _selectedAlly = null;
        _loadingPopUp = null;
        _allyFound = null;
        if (PendingInvites == null)
        {
            PendingInvites = new List<Ally>();
        }
        if (FriendHistoric == null)
        {
            FriendHistoric = new List<string>();
        }
        if (Friends == null)
        {
            Friends = new List<Ally>();
        }
        _initialized = true;

    }

    public static FriendManager Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion Singleton Instance

    public Ally SelectedAlly
    {
        get { return _selectedAlly; }

        // A non-null ally has its leader monster's Id overwritten with the generic ally ID on the
        // passed object itself, so the caller's instance changes too; null just clears the
        // selection.
        set
        {
            if (value != null)
            {
                value.leaderMonster.Id = TeamDefinition.AllyMonsterGenericID;
            }
            _selectedAlly = value;
        }
    }

    /// <summary>
    /// Resets the daily counter first when the last add-by-code date is before today, then allows
    /// adding while the counter is below MaxAddFriendByDay. Example: with a limit of 5, a counter
    /// at 5 from yesterday resets to 0 and the method returns true. The date itself is updated only
    /// in HandleAskCodeInviteFriend.
    /// </summary>
    public bool CanAddMoreFriendByCodeToday()
    {
        if (ProgressionManager.Instance.PlayerData.LastAddedFriendByCodeDate < DateTime.Today)
        {
            ProgressionManager.Instance.PlayerData.NumberFriendAddedByCodeToday = 0;
        }
        return GlobalGameConfigManager.Instance.GameConfig.MaxAddFriendByDay > (long)ProgressionManager.Instance.PlayerData.NumberFriendAddedByCodeToday;
    }

    /// <summary>
    /// Pending invites count against the cap: 18 friends plus 2 pending with a maximum of 20 gives
    /// false.
    /// </summary>
    public bool EnoughFriendRoom()
    {
        return CountFriend(true) < FriendsMax;
    }

    /// <summary>
    /// With pending set, the ally is queued as an invite stamped with the current UTC time, but
    /// only if it is neither a friend nor already pending. Otherwise it becomes a friend if it is
    /// not one already. Any pending entry with the same objectId is removed after keeping the later
    /// lastUse, and the id leaves the removed-friend history. Returns false when nothing was added.
    /// </summary>
    public bool AddFriend(Ally newFriend, bool pending = false)
    {
        if (pending)
        {
            if (IsFriend(newFriend.objectId) == false && IsFriend(newFriend.objectId, true) == false)
            {
                newFriend.addedDate = System.DateTime.UtcNow;
                PendingInvites.Add(newFriend);
                return true;
            }
        }
        else if (IsFriend(newFriend.objectId) == false)
        {
            Ally pendingAlly = GetFriend(newFriend.objectId, true);
            if (pendingAlly != null)
            {
                if (pendingAlly.lastUse > newFriend.lastUse)
                {
                    newFriend.lastUse = pendingAlly.lastUse;
                }
                PendingInvites.Remove(pendingAlly);
            }
            FriendHistoric.Remove(newFriend.objectId);
            Friends.Add(newFriend);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removing an accepted friend records its id in FriendHistoric unless it is already there;
    /// pending removals record nothing. Every removal that finds the ally trims the history from
    /// the front, oldest first, to MaxRemovedFriendInHistoric entries. Example: with a maximum of 3
    /// and three ids stored, adding a fourth drops the first. Returns the list removal result, or
    /// true when no such ally exists.
    /// </summary>
    public bool RemoveFriend(string objId, bool pending = false)
    {
        Ally friend = GetFriend(objId, pending);
        if (friend != null)
        {
            int index = FriendHistoric.IndexOf(objId);
            if (index < 0 && pending == false)
            {
                FriendHistoric.Add(objId);
            }
            while (FriendHistoric.Count > GlobalGameConfigManager.Instance.GameConfig.MaxRemovedFriendInHistoric)
            {
                FriendHistoric.RemoveAt(0);
            }
            return pending ? PendingInvites.Remove(friend) : Friends.Remove(friend);
        }
        return true;
    }

    /// <summary>
    /// pending selects which single list is searched, so an ally who is only pending reports false
    /// for the default call.
    /// </summary>
    public bool IsFriend(string objectId, bool pending = false)
    {
        Initialize();
        return GetFriend(objectId, pending) != null;
    }

    public bool IsInFriendHistoric(string objectId)
    {
        return FriendHistoric.Contains(objectId);
    }

    public int CountFriend(bool includePending = false)
    {
        return Friends.Count + (includePending ? PendingInvites.Count : 0);
    }

    /// <summary>
    /// Linear scan that returns the first ally whose objectId matches, or null when there is none.
    /// </summary>
    public Ally GetFriendByList(string objId, List<Ally> list)
    {
        foreach (var ally in list)
        {
            if (ally.objectId == objId)
            {
                return ally;
            }
        }
        return null;
    }

    public Ally GetFriend(string objectId, bool pending = false)
    {
        Ally ally = null;
        if (pending)
        {
            ally = GetFriendByList(objectId, PendingInvites);
        }
        else
        {
            ally = GetFriendByList(objectId, Friends);
        }
        return ally;
    }

    /// <summary>
    /// Applies only to accepted friends. It sends a used-friend gift to the ally's inbox, then logs
    /// and credits the same UseFriendSelfCoinBonus amount of FriendCoin as a SpecialItem to the
    /// local player.
    /// </summary>
    public void CreditUsedFriendBonus(Ally ally)
    {
        if (IsFriend(ally.objectId))
        {
            InboxManager.Instance.SendFriendUsedGift(ally.playerInbox);
            AnalyticsManager.Instance.TrackResource(TransactionType.Credit, "FriendCoin", GlobalGameConfigManager.Instance.GameConfig.UseFriendSelfCoinBonus, "PlayWithAlly", "FriendCoin");
            OfferManager.Instance.CreditValuable(new Valuable(ValuableType.SpecialItem, GlobalGameConfigManager.Instance.GameConfig.UseFriendSelfCoinBonus, "FriendCoin"), false);
        }
    }

    public void SendAskAllyByCode(string withoutDash)
    {
        Initialize();
        // Configure returns the popup to keep; it stays open until the lookup callback or
        // AskAllyRequestFailed closes it.
        _loadingPopUp = PopUpManager.Instance.PushPopup("LoadingPopUp") as LoadingPopUp;
        _loadingPopUp = _loadingPopUp.Configure("askally_checkingcodevalidity");

        // Invoke new auth backend service
        ConfigRegistry registry = UpdateManager.GetLocalRegistry();
        // Fallback of 10 seconds, used when the local registry has no boot data or no config.
        float requestsTimeOut = 10f;
        if (registry.ServerBootData != null && registry.ServerBootData.config != null)
        {
            requestsTimeOut = registry.ServerBootData.config.RequestsValidationTimeOut;
        }
        Dictionary<string, object> context = new Dictionary<string, object>();
        context.Add("clientTime", System.DateTime.UtcNow); //  Compared with serverTime
        context.Add("allyCode", withoutDash);
        GameCommandManager.RunGameCommand<Ally>("AskAllyByCode", context, AskAllyRequestCallback_NewBackend, false, requestsTimeOut);
    }

    /// <summary>
    /// Any error string routes to the failure popup whatever the status. Otherwise a null or
    /// non-Ally response means not found. Only accepted friends count as already added, so an ally
    /// with a pending invite still reaches the invite popup, whose accept handler is
    /// HandleAskCodeInviteFriend.
    /// </summary>
    void AskAllyRequestCallback_NewBackend(System.Object response, RequestResultType status, string error)
    {
        Initialize();

        if (!string.IsNullOrEmpty(error))
        {
            AskAllyRequestFailed(null);
            return;
        }

        _allyFound = response as Ally;

        if (_allyFound == null)
        {
            PopUpManager.Instance.ClosePopup(_loadingPopUp);
            _loadingPopUp = null;
            AnalyticsManager.Instance.TrackDesign("AttemptAddAllyByCode", new string[] { "Success", "false", "Reason", "NotFound" });
            PopUpManager.Instance.ShowMessage("addally_friendnotfound_title", "addally_friendnotfound_body", "ok_button", -1.0f, PopUpManager.EPopUpAnimation.ScaleUp);
        }
        else
        {
            PopUpManager.Instance.ClosePopup(_loadingPopUp);
            _loadingPopUp = null;
            if (FriendManager.Instance.IsFriend(_allyFound.objectId))
            {
                AnalyticsManager.Instance.TrackDesign("AttemptAddAllyByCode", new string[] { "Success", "false", "Reason", "AllReadyAdded" });
                PopUpManager.Instance.ShowMessage("addally_alreadyfriend_title", LocalizationManager.Instance.Format("addally_alreadyfriend_body", _allyFound.nickname), "ok_button", -1.0f, PopUpManager.EPopUpAnimation.ScaleUp);
            }
            else
            {
                AnalyticsManager.Instance.TrackDesign("AttemptAddAllyByCode", new string[] { "Success", "true", "Reason", "null" });
                AllyInvitePopUp allyInvitePopUp = PopUpManager.Instance.PushPopup("AllyInvitePopUp") as AllyInvitePopUp;
                allyInvitePopUp.Configure(HandleAskCodeInviteFriend, HandleAskCodeInviteFriendDeclined, true, "allybycodefoundpopup_title", "allybycodefoundpopup_body", _allyFound);
            }
        }
    }


    /// <summary>
    /// Handles an AskAllyResult reply. An invalid client time hands the server time to
    /// UpdateManager, flags a time cheat and shows TimeCheatErrorPopUp, whose closing triggers
    /// CallUpdateAfterTimeCheat. Other replies follow the same not-found, already-friend and invite
    /// paths as AskAllyRequestCallback_NewBackend. A null or non-AskAllyResult param goes to
    /// AskAllyRequestFailed.
    /// </summary>
    void AskAllyRequestSuccess(System.Object param)
    {
        AskAllyResult result = param as AskAllyResult;
        if (result != null)
        {
            if (result.invalidClientTime)
            {
                AnalyticsManager.Instance.TrackDesign("AttemptAddAllyByCode", new string[] { "Success", "false", "Reason", "RequestError" });
                UpdateManager.serverTime = result.serverTime;
                UpdateManager.Instance.IdentifyTimeCheat(false);
                TimeCheatPopUp timeCheat = PopUpManager.Instance.PushPopup("TimeCheatErrorPopUp") as TimeCheatPopUp;
                timeCheat.SetRefTime(result.serverTime);
                timeCheat.PopUpClosed += new PopUpGeneric.CallbackHandler(UpdateManager.Instance.CallUpdateAfterTimeCheat);
            }
            else
            {
                _allyFound = result.requestedAlly;
                if (_allyFound == null)
                {
                    PopUpManager.Instance.ClosePopup(_loadingPopUp);
                    _loadingPopUp = null;
                    AnalyticsManager.Instance.TrackDesign("AttemptAddAllyByCode", new string[] { "Success", "false", "Reason", "NotFound" });
                    PopUpManager.Instance.ShowMessage("addally_friendnotfound_title", "addally_friendnotfound_body", "ok_button", -1.0f, PopUpManager.EPopUpAnimation.ScaleUp);
                }
                else
                {
                    PopUpManager.Instance.ClosePopup(_loadingPopUp);
                    _loadingPopUp = null;
                    if (FriendManager.Instance.IsFriend(_allyFound.objectId))
                    {
                        AnalyticsManager.Instance.TrackDesign("AttemptAddAllyByCode", new string[] { "Success", "false", "Reason", "AllReadyAdded" });
                        PopUpManager.Instance.ShowMessage("addally_alreadyfriend_title", LocalizationManager.Instance.Format("addally_alreadyfriend_body", _allyFound.nickname), "ok_button", -1.0f, PopUpManager.EPopUpAnimation.ScaleUp);
                    }
                    else
                    {
                        AnalyticsManager.Instance.TrackDesign("AttemptAddAllyByCode", new string[] { "Success", "true", "Reason", "null" });
                        AllyInvitePopUp allyInvitePopUp = PopUpManager.Instance.PushPopup("AllyInvitePopUp") as AllyInvitePopUp;
                        allyInvitePopUp.Configure(HandleAskCodeInviteFriend, HandleAskCodeInviteFriendDeclined, true, "allybycodefoundpopup_title", "allybycodefoundpopup_body", _allyFound);
                    }
                }
            }
        }
        else
        {
            AskAllyRequestFailed(null);
        }
    }

    void HandleAskCodeInviteFriendDeclined(System.Object sender)
    {

    }

    /// <summary>
    /// Re-checks room with pending invites included. The per-day counter restarts at 1 when the
    /// last add was before today and increments otherwise, and the date is stamped as today before
    /// the invite is sent. Example: a counter at 4 from yesterday becomes 1.
    /// </summary>
    void HandleAskCodeInviteFriend(System.Object sender)
    {
        if (Instance.CountFriend(true) < Instance.FriendsMax)
        {
            if (ProgressionManager.Instance.PlayerData.LastAddedFriendByCodeDate < DateTime.Today)
            {
                ProgressionManager.Instance.PlayerData.NumberFriendAddedByCodeToday = 1;
            }
            else
            {
                ProgressionManager.Instance.PlayerData.NumberFriendAddedByCodeToday += 1;
            }
            ProgressionManager.Instance.PlayerData.LastAddedFriendByCodeDate = DateTime.Today;
            PopUpManager.Instance.ClosePopup(sender as PopUpGeneric);
            // When SendInvite returns false, the too-many-today message is shown; when it returns
            // true, a loading popup opens that InviteSentCallback later closes.
            if (!InboxManager.Instance.SendInvite(_allyFound, InviteSentCallback))
            {
                MessagePopUp messagePopUp = PopUpManager.Instance.ShowMessage("friendpopup_toomanyfriendtoday_title", "friendpopup_toomanyfriendtoday_body", "ok_button", -1.0f, PopUpManager.EPopUpAnimation.ScaleUp);
                messagePopUp.PopUpClosed += new PopUpGeneric.CallbackHandler(HandleAskCodeInviteFriendDeclined);
            }
            else
            {
                _loadingPopUp = PopUpManager.Instance.PushPopup("LoadingPopUp") as LoadingPopUp;
                _loadingPopUp = _loadingPopUp.Configure("askally_sendinvite");
            }
        }
        else
        {
            MessagePopUp messagePopUp = PopUpManager.Instance.ShowMessage("inboxmessage_nomorefriendroom_title", "inboxmessage_nomorefriendroom_body", "ok_button", -1.0f, PopUpManager.EPopUpAnimation.ScaleUp);
            messagePopUp.PopUpClosed += new PopUpGeneric.CallbackHandler(HandleAskCodeInviteFriendDeclined);
        }
    }

    /// <summary>
    /// Refreshes the list only when the current menu is the friend menu, then closes the
    /// send-invite loading popup and confirms using _allyFound's nickname, so _allyFound must still
    /// hold the invited ally.
    /// </summary>
    void InviteSentCallback(System.Object sender, System.EventArgs e)
    {
        FriendMenuScript fm = MenuManager.Instance.CurrentMenu as FriendMenuScript;
        if (fm != null)
        {
            fm.RefreshFriendList(null);
        }
        PopUpManager.Instance.ClosePopup(_loadingPopUp);
        _loadingPopUp = null;
        PopUpManager.Instance.ShowMessage("addally_invitesent_title", LocalizationManager.Instance.Format("addally_invitesent_body", _allyFound.nickname), "ok_button", -1.0f, PopUpManager.EPopUpAnimation.ScaleUp);
    }

    /// <summary>
    /// Shared failure path: tracks a RequestError event, closes any loading popup and shows the
    /// not-connected message; param is not read.
    /// </summary>
    void AskAllyRequestFailed(System.Object param)
    {
        AnalyticsManager.Instance.TrackDesign("AttemptAddAllyByCode", new string[] { "Success", "false", "Reason", "RequestError" });
        PopUpManager.Instance.ClosePopup(_loadingPopUp);
        _loadingPopUp = null;
        PopUpManager.Instance.ShowMessage("askallymenu_notconnected_title", "askallymenu_notconnected_body", "ok_button", -1.0f, PopUpManager.EPopUpAnimation.ScaleUp);
    }

    /// <summary>
    /// Copies fresh info into the stored friend with the same objectId; Find returns null when the
    /// ally is not in Friends, so callers must pass a current friend.
    /// </summary>
    public void UpdateFriendAllyReg(Ally friend)
    {
        Ally playerFriend = ProgressionManager.Instance.PlayerData.Friends.Find(O => O.objectId == friend.objectId);
        playerFriend.UpdateInfos(friend);
    }

    /// <summary>
    /// Applies only to accepted friends. RemoveFriend adds the id to the history, then an uninvite
    /// message is queued in the compressed progression outbox.
    /// </summary>
    public void Unfriend(Ally ally)
    {
        Initialize();
        if (IsFriend(ally.objectId))
        {
            RemoveFriend(ally.objectId);
            ProgressionManager.Instance.PlayerProgression.CompressedData.Outbox.AddMessage(MessageToSend.CreateUninvite(ally));
        }
    }

    /// <summary>
    /// Stores and saves the count before raising the event, so handlers see the value already
    /// persisted.
    /// </summary>
    public void UpdateEnlistedFriendSeenNumber(int seenNumber)
    {
        ProgressionManager.Instance.PlayerData.LastEnlistNumberSeen = seenNumber;
        ProgressionManager.Instance.SaveProgressionToDisk();
        if (OnEnlistedFriendSeenNumberUpdated != null)
            this.OnEnlistedFriendSeenNumberUpdated(this);
    }
}

/*
 * Exercises the inbox, friends and promotional gift code against a local GameServer, stepping the
 * engine frame by frame until asynchronous callbacks fire. Login switches player identity by
 * saving the current progression and pointing the persistent data path at a per-player folder, so
 * one process can act as A, B and C in turn while their messages travel through the server. Until
 * and Sync turn the callback-based SyncInboxes into blocking steps with a bounded frame budget.
 * The popup helpers find a UI object, compare its localized title and press its button, so each
 * test's order of calls follows what a player would tap.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The inbox synced with the game server stand-in, friends and allies by code, inbox items and
/// promotional gifts. Players A, B, C share the process: Login saves one and loads another's save.
/// </summary>
public class InboxTests : GameTest
{
    /// <summary>
    /// Built and started per test instance; some tests dispose it early so later requests fail, and
    /// Dispose then disposes it again.
    /// </summary>
    readonly GameServer _server;

    public InboxTests()
    {
        Fresh(typeof(ProgressionManager), typeof(PopUpManager), typeof(MenuManager), typeof(InboxManager), typeof(PoolManager));
        // The server is built with the game server URL from the local registry's boot config, so
        // requests made by the inbox and friend code can reach it.
        _server = new GameServer(UpdateManager.GetLocalRegistry().ServerBootData.config.GameServerUrl);
        _server.Start();
    }

    public override void Dispose()
    {
        // The server is stopped before the base cleanup runs.
        _server.Dispose();
        base.Dispose();
    }

    static InboxManager Inbox { get { return InboxManager.Instance; } }
    static FriendManager Friends { get { return FriendManager.Instance; } }
    static PlayerData Data { get { return ProgressionManager.Instance.PlayerData; } }

    /// <summary>
    /// Saves only when progression is already loaded, so a test's first login has nothing to write.
    /// LoadContent then reads the save in DataPath/id, or starts a new one. The id becomes both
    /// playerId and nickname, and the tutorial step defaults to complete. Inbox.LoadContent runs
    /// last so the inbox is read from the new player's folder.
    /// </summary>
    void Login(string id, TutorialStep step = TutorialStep.TutorialComplete)
    {
        if (ProgressionManager.Instance.IsLoaded)
            ProgressionManager.Instance.SaveProgressionToDisk();
        // Directory.CreateDirectory returns the existing folder when there is one, so logging back
        // in as a player reuses that player's earlier save.
        Engine.PersistentDataPath = Directory.CreateDirectory(Path.Combine(DataPath, id)).FullName;
        ProgressionManager.Instance.LoadContent();
        PlayerProgression progression = ProgressionManager.Instance.PlayerProgression;
        progression.playerId = progression.nickName = id;
        progression.TutorialState = step;
        Inbox.LoadContent();
    }

    /// <summary>
    /// The inbox name is "inbox-" plus the id, matching the names the tests send to; for example,
    /// AllyOf("B") has the inbox "inbox-B".
    /// </summary>
    static Ally AllyOf(string id) { return new Ally { objectId = id, playerInbox = "inbox-" + id, nickname = id }; }

    /// <summary>
    /// Polls at most 1000 times, each time advancing one 0.02 s frame and sleeping 5 ms so the
    /// server can answer. The final assert makes a timeout fail the test instead of letting it go
    /// on with a false condition.
    /// </summary>
    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Engine.Frame(0.02f);
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Runs one full sync and blocks until its callback fires; the callback's arguments are
    /// ignored.
    /// </summary>
    static void Sync()
    {
        bool done = false;
        Inbox.SyncInboxes((s, e) => done = true);
        Until(() => done);
    }


    /// <summary>
    /// Assertions compare against localized text, so they hold whatever the current language table
    /// holds.
    /// </summary>
    static string L(string key) { return LocalizationManager.Instance.Localize(key); }

    static Text Child(Component root, string name) { return Utils.FindComponent<Text>(root.gameObject, name); }

    /// <summary>
    /// Presses the named button by invoking its onClick directly, with no pointer event.
    /// </summary>
    static void Tap(Component root, string name) { Utils.FindComponent<Button>(root.gameObject, name).onClick.Invoke(); }

    /// <summary>Waits for the message popup, checks its title and taps OK.</summary>
    static MessagePopUp Shown(string titleKey)
    {
        // Returns the popup after OK is pressed, so callers can still read its body text.
        Until(() => Find<MessagePopUp>() != null);
        MessagePopUp popup = Find<MessagePopUp>();
        Assert.Equal(L(titleKey), popup.Title.text);
        popup.OkButton.onClick.Invoke();
        return popup;
    }

    [Fact]
    public void Sync_SendsOutboxAndDeliversToRecipientNewestFirst()
    {
        // B befriends A before A sends anything, so A's used-friend gift reaches B instead of
        // bouncing as it does for a stranger.
        _server.AddPlayer("B", "B");
        Login("B");
        Friends.AddFriend(AllyOf("A"));
        Login("A");
        Inbox.SendGreeting("inbox-B", InboxManager.GreetingType.GreetingHello);
        Inbox.SendFriendUsedGift("inbox-B");
        // Right after SyncInboxes the count is still 0, so the callback never runs synchronously.
        // The extra frames after the first call show it runs exactly once.
        int calls = 0;
        Inbox.SyncInboxes((s, e) => calls++);
        Assert.Equal(0, calls);
        Until(() => calls == 1);
        Engine.Frames(3);
        Assert.Equal(1, calls);
        // Messages are taken out of the outbox once the sync has sent them.
        Assert.Empty(Inbox.OutBox.Messages);
        Login("B");
        Sync();
        var inbox = Inbox.GetInbox();
        // Newest first: the used-friend gift was sent after the greeting, so it comes first.
        Assert.Equal(new[] { "afriendusedyou_title", "greetingmsg_title" }, inbox.Select(m => m.Title));
        Assert.All(inbox, m => Assert.Equal("A", m.Sender.objectId));
        // The greeting summary is formatted with the sender's nickname, which Login set to "A".
        Assert.Equal("A says hello!", inbox[1].FormattedSummary);
        Assert.Equal(GameServer.FriendUsedGiftCoins, (long)inbox[0].Gift.Items[0].Amount);
    }

    [Fact]
    public void Sync_KeepsMessagesQueuedMeanwhile_AndTakesGlobalMessagesOnceAfterTutorial()
    {
        _server.AddPlayer("B", "B");
        _server.AddGlobalMessage("news_title", "news_summary", "news_body");
        // A is still at the InboxMenuRail tutorial step, so the global news message is not
        // delivered yet.
        Login("A", TutorialStep.InboxMenuRail);
        Inbox.SendGreeting("inbox-B", InboxManager.GreetingType.GreetingHello);
        bool done = false;
        Inbox.SyncInboxes((s, e) => done = true);
        // Queued after the sync started but before its callback, so this greeting must stay in the
        // outbox instead of being dropped with the ones already sent.
        Inbox.SendGreeting("inbox-B", InboxManager.GreetingType.GreetingThankYou);
        Until(() => done);
        Assert.Equal("greetingthankyou", Assert.Single(Inbox.OutBox.Messages).message);
        Assert.Empty(Inbox.GetInbox());
        ProgressionManager.Instance.PlayerProgression.TutorialState = TutorialStep.TutorialComplete;
        // Two syncs after the tutorial is complete deliver the news exactly once.
        Sync();
        Sync();
        Assert.Equal("news_title", Assert.Single(Inbox.GetInbox()).Title);
    }

    [Fact]
    public void Sync_ServerDown_ShowsNotFetchedBeforeCallback_OrCallsBackSilently()
    {
        // The server is stopped before anything is requested, so every sync in this test fails.
        _server.Dispose();
        Login("A");
        int calls = 0;
        Inbox.SyncInboxes((s, e) => calls++);
        Until(() => Find<MessagePopUp>() != null);
        // The not-fetched popup is shown before the callback runs. The callback fires only after
        // OK is pressed inside Shown.
        Assert.Equal(0, calls);
        Shown("inboxmenu_msgnotfetched_title");
        Assert.Equal(1, calls);
        // With true as the extra argument the same failure calls back without showing any popup.
        Inbox.SyncInboxes((s, e) => calls++, true);
        Until(() => calls == 2);
        Assert.Null(Find<MessagePopUp>());
    }

    [Fact]
    public void GameplayMessages_GoStraightIntoTheInbox()
    {
        Login("A");
        // With no summary given, the summary is the first 30 characters of this 40-character body
        // followed by "...".
        Inbox.SendGameplayMessage("t1", "0123456789012345678901234567890123456789");
        Assert.Equal("1", Inbox.GetMessagesNumber());
        MessageModel message = Inbox.GetInbox()[0];
        Assert.Equal("012345678901234567890123456789...", message.Summary);
        Assert.True(Inbox.DeleteMessage(message));
        // Deleting a message that is already gone returns false.
        Assert.False(Inbox.DeleteMessage(message));
        Inbox.SendGameplayMessage("t2", "body", "summary");
        Inbox.SendGreeting("inbox-B", InboxManager.GreetingType.GreetingHello);
        // Clears both the inbox and the queued outbox greeting.
        Inbox.ClearInboxes();
        Assert.Equal("0", Inbox.GetMessagesNumber());
        Assert.Empty(Inbox.OutBox.Messages);
    }

    [Fact]
    public void Invite_AcceptedThroughMessagePopUp_MakesBothAllies()
    {
        _server.AddPlayer("B", "B");
        Login("A");
        bool sent = false;
        // SendInvite returns true and adds B as a friend locally at once, before the send
        // completes.
        Assert.True(Inbox.SendInvite(AllyOf("B"), (s, e) => sent = true));
        Assert.True(Friends.IsFriend("B"));
        Until(() => sent);
        Login("B");
        Sync();
        MessageModel invite = Assert.Single(Inbox.GetInbox());
        Assert.Equal(InboxMessageType.Invite, invite.MsgType);
        bool deleted = false;
        var popup = (InboxMessagePopUp)PopUpManager.Instance.PushPopup("InboxMessagePopUp");
        // The callback passed to Configure reports the removal of the invite, which accepting
        // triggers.
        popup.Configure(invite, o => deleted = true);
        popup.AcceptButton.onClick.Invoke();
        Assert.True(deleted);
        Assert.True(Friends.IsFriend("A"));
        Assert.Empty(Inbox.GetInbox());
        // B's sync sends the acceptance. A's sync then keeps B as a friend and leaves nothing in
        // A's inbox.
        Sync();
        Login("A");
        Sync();
        Assert.True(Friends.IsFriend("B"));
        Assert.Empty(Inbox.GetInbox());
    }

    [Fact]
    public void Invites_DeclineRemovesFriend_CrossedInvitesAreAccepted()
    {
        _server.AddPlayer("A", "A");
        _server.AddPlayer("B", "B");
        Login("C");
        // Synced while still logged in as C, so C's invite to A is on the server before A logs in.
        Inbox.SendInvite(AllyOf("A"));
        Sync();
        Login("A");
        Inbox.SendInvite(AllyOf("B"));
        Friends.AddFriend(AllyOf("C"), true);
        // A already holds C as a friend when C's invite arrives, so the invite shows up as an
        // acceptance and an InviteAccept is queued back to C. The invite A sent to B left the
        // outbox during this same sync.
        Sync();
        Assert.True(Friends.IsFriend("C"));
        MessageModel crossed = Assert.Single(Inbox.GetInbox());
        Assert.Equal(InboxMessageType.InviteAccept, crossed.MsgType);
        Assert.Equal("acceptinvitemsg_title", crossed.Title);
        Assert.Equal(MessageToSendType.InviteAccept, Assert.Single(Inbox.OutBox.Messages).type);
        Login("B");
        Sync();
        bool already;
        // B declines A's invite and the next sync sends the decline.
        Inbox.ReplyToInvite(Inbox.GetInbox()[0].Sender, false, out already);
        Sync();
        Login("A");
        Sync();
        Assert.False(Friends.IsFriend("B"));
        // The decline removes B from A's friends and adds no inbox message of its own.
        Assert.Single(Inbox.GetInbox());
        // The decline was received: a new invite is not undone by it on later syncs.
        Inbox.SendInvite(AllyOf("B"));
        Sync();
        Sync();
        Assert.True(Friends.IsFriend("B"));
    }

    [Fact]
    public void UsedFriendGifts_BounceFromStrangers_OnlyFirstKeepsGift_NotLostAfterInvite()
    {
        // B befriends A, but C never does.
        _server.AddPlayer("B", "B");
        _server.AddPlayer("C", "C");
        Login("B");
        Friends.AddFriend(AllyOf("A"));
        Login("A");
        // A sends B an invite before the two used-friend gifts.
        Inbox.SendInvite(AllyOf("B"));
        Inbox.SendFriendUsedGift("inbox-B");
        Inbox.SendFriendUsedGift("inbox-B");
        Inbox.SendFriendUsedGift("inbox-C");
        Sync();
        Login("C");
        Sync();
        // C shows nothing from a non-friend; instead an Uninvite addressed to A's inbox is queued.
        Assert.Empty(Inbox.GetInbox());
        MessageToSend bounce = Assert.Single(Inbox.OutBox.Messages);
        Assert.Equal(MessageToSendType.Uninvite, bounce.type);
        Assert.Equal("inbox-A", bounce.playerInbox);
        Login("B");
        Sync();
        var inbox = Inbox.GetInbox();
        // Only the first used-friend gift keeps its gift. The newer one arrives as the no-coin
        // variant with no gift, and the invite adds no item.
        Assert.Equal(new[] { "afriendusedyou_nocoin_title", "afriendusedyou_title" }, inbox.Select(m => m.Title));
        Assert.Null(inbox[0].Gift);
        Assert.NotNull(inbox[1].Gift);
    }

    [Fact]
    public void Friends_AddRemoveRoomBonusUnfriendAndEnlistSeen()
    {
        Login("A");
        GameConfig config = GlobalGameConfigManager.Instance.GameConfig;
        // The removed-friend history is limited to 2, and the changed config is also written to
        // GameConfig.json.
        config.MaxRemovedFriendInHistoric = 2;
        FileManager.Instance.SaveJSONObject("GameConfig.json", config);
        Assert.True(Friends.AddFriend(AllyOf("B"), true));
        // Adding the same ally twice with true fails the second time. The plain AddFriend call
        // that follows still returns true.
        Assert.False(Friends.AddFriend(AllyOf("B"), true));
        Assert.True(Friends.AddFriend(AllyOf("B")));
        Assert.False(Friends.IsFriend("B", true));
        Friends.AddFriend(AllyOf("C"), true);
        // With B and C as friends, a maximum of 2 leaves no room.
        Data.FriendsMax = 2;
        Assert.False(Friends.EnoughFriendRoom());
        // Crediting the bonus adds UseFriendSelfCoinBonus FriendCoin items and queues a
        // FriendUsedGift to B.
        Friends.CreditUsedFriendBonus(Friends.GetFriend("B"));
        Assert.Equal(config.UseFriendSelfCoinBonus, Data.GetSpecialItemCount("FriendCoin"));
        Assert.Equal(MessageToSendType.FriendUsedGift, Inbox.OutBox.Messages.Last().type);
        Friends.Unfriend(Friends.GetFriend("B"));
        Assert.False(Friends.IsFriend("B"));
        Assert.Equal(MessageToSendType.Uninvite, Inbox.OutBox.Messages.Last().type);
        foreach (string id in new[] { "D", "E" })
        {
            Friends.AddFriend(AllyOf(id));
            Friends.RemoveFriend(id);
        }
        // With the limit of 2, the history ends as exactly D then E, in removal order.
        Assert.Equal(new[] { "D", "E" }, Friends.FriendHistoric);
        int raised = 0;
        Friends.OnEnlistedFriendSeenNumberUpdated += s => raised++;
        // The event fires once, and the seen number is written to disk: LoadContent reads back 3.
        Friends.UpdateEnlistedFriendSeenNumber(3);
        Assert.Equal(1, raised);
        ProgressionManager.Instance.LoadContent();
        Assert.Equal(3, Data.LastEnlistNumberSeen);
    }

    [Fact]
    public void DailyAddByCodeLimit_ResetsOnANewDay()
    {
        Login("A");
        // The by-code counter is at the daily maximum with today's date, so no more adds are
        // allowed.
        Data.NumberFriendAddedByCodeToday = GlobalGameConfigManager.Instance.GameConfig.MaxAddFriendByDay;
        Data.LastAddedFriendByCodeDate = DateTime.Today;
        Assert.False(Friends.CanAddMoreFriendByCodeToday());
        Data.LastAddedFriendByCodeDate = DateTime.Today.AddDays(-1);
        // A date from yesterday allows adding again, and the same check also resets the counter to
        // 0.
        Assert.True(Friends.CanAddMoreFriendByCodeToday());
        Assert.Equal(0, (int)Data.NumberFriendAddedByCodeToday);
    }

    [Fact]
    public void AllyByCode_Found_InviteSentAndFriendMenuRefreshed()
    {
        // AddPlayer returns the code another player would type; the nickname is "bob".
        string code = _server.AddPlayer("B", "bob");
        Login("A");
        MenuManager.Instance.ShowMenu("FriendMenu", MenuManager.EMenuAnimation.OLDLEFTNEWUP);
        var menu = (FriendMenuScript)MenuManager.Instance.CurrentMenu;
        Friends.SendAskAllyByCode(code);
        // The checking popup is already up right after the call, before any frame runs.
        Assert.Equal(L("askally_checkingcodevalidity"), Find<LoadingPopUp>().Message.text);
        Until(() => Find<AllyInvitePopUp>() != null);
        Assert.Null(Find<LoadingPopUp>());
        // The found popup shows the nickname formatted as "Bob".
        Assert.Equal(LocalizationManager.Instance.Format("allybycodefoundpopup_body", "Bob"), Find<AllyInvitePopUp>().Body.text);
        Find<AllyInvitePopUp>().AcceptButton.onClick.Invoke();
        // Accepting counts one add by code for today before the invite is sent.
        Assert.Equal(1, (int)Data.NumberFriendAddedByCodeToday);
        Assert.Equal(L("askally_sendinvite"), Find<LoadingPopUp>().Message.text);
        Shown("addally_invitesent_title");
        Assert.Null(Find<LoadingPopUp>());
        // The friend menu list is refreshed to show the new ally. The empty outbox shows the
        // invite was not queued for a later sync.
        Assert.Equal("bob", menu.FriendList.text);
        Assert.Empty(Inbox.OutBox.Messages);
    }

    [Fact]
    public void AllyByCode_NotFound_AlreadyFriend_FriendMeanwhile_NoRoom_NotConnected()
    {
        string code = _server.AddPlayer("B", "bob");
        Login("A");
        // Each case below ends on a message popup named by its title key: an unknown code, an
        // existing friend, a friend added while the invite popup is open, no friend room, and a
        // stopped server.
        Friends.SendAskAllyByCode("000000");
        Shown("addally_friendnotfound_title");
        Friends.AddFriend(AllyOf("B"));
        Friends.SendAskAllyByCode(code);
        Shown("addally_alreadyfriend_title");
        Friends.RemoveFriend("B");
        Friends.SendAskAllyByCode(code);
        Until(() => Find<AllyInvitePopUp>() != null);
        Friends.AddFriend(AllyOf("B"));
        Find<AllyInvitePopUp>().AcceptButton.onClick.Invoke();
        // Becoming a friend while the invite popup is open is reported with the
        // too-many-friends-today title and body.
        Assert.Equal(L("friendpopup_toomanyfriendtoday_body"), Shown("friendpopup_toomanyfriendtoday_title").Body.text);
        Friends.RemoveFriend("B");
        Data.FriendsMax = 0;
        Friends.SendAskAllyByCode(code);
        Until(() => Find<AllyInvitePopUp>() != null);
        Find<AllyInvitePopUp>().AcceptButton.onClick.Invoke();
        Shown("inboxmessage_nomorefriendroom_title");
        // The invite popup is still open after the no-room message, so it is declined before the
        // next request.
        Find<AllyInvitePopUp>().DeclineButton.onClick.Invoke();
        _server.Dispose();
        Friends.SendAskAllyByCode(code);
        Shown("askallymenu_notconnected_title");
    }

    [Fact]
    public void InboxItems_ShowMessages_TapOpensPopUp_DeleteRemovesItem()
    {
        Login("A");
        // 121 minutes ago is displayed as "2h ago". Each later message is an hour older, which
        // sets the order in the list.
        DateTime twoHoursAgo = DateTime.UtcNow.AddMinutes(-121);
        Inbox.SendGameplayMessage(new MessageModel { Summary = "gift1", Gift = new Gift { Items = { new Valuable(ValuableType.Gold, 12500) } }, sentDate = twoHoursAgo });
        Inbox.SendGameplayMessage(new MessageModel { Summary = "gift2", Gift = new Gift { Items = { new Valuable(ValuableType.GoldKey, 1) } }, sentDate = twoHoursAgo.AddHours(-1) });
        Inbox.SendGameplayMessage(new MessageModel { Summary = "note", Body = "note", Image = "Messages/NoCoin.png", sentDate = twoHoursAgo.AddHours(-2) });
        MenuManager.Instance.ShowMenu("InboxMenu", MenuManager.EMenuAnimation.OLDLEFTNEWUP);
        var menu = MenuManager.Instance.CurrentMenu;
        var items = menu.GetComponentsInChildren<InboxMessageItem>();
        // Items are listed newest first.
        Assert.Equal(new[] { "gift1", "gift2", "note" }, items.Select(i => Child(i, "_summary").text));
        Assert.Equal("2h ago", Child(items[0], "_sentDateText").text);
        // 12500 gold is abbreviated to "12.5K". The gold key item in the next item hides its
        // amount, and the plain note hides the notification image.
        Assert.Equal("12.5K", Child(items[0], "_amount").text);
        Assert.False(Child(items[1], "_amount").gameObject.activeSelf);
        Assert.False(Utils.FindComponent<Image>(items[2].gameObject, "_notifImage").gameObject.activeSelf);
        Engine.Frame(0.02f);
        Tap(items[2], "_button");
        // Deleting from the popup removes the message from the inbox and its item from the open
        // menu.
        Find<InboxMessagePopUp>().DeleteButton.onClick.Invoke();
        Assert.Equal(new[] { "gift1", "gift2" }, Inbox.GetInbox().Select(m => m.Summary));
        Assert.Equal(2, menu.GetComponentsInChildren<InboxMessageItem>().Length);
    }

    [Fact]
    public void PromotionalGift_ClaimCreditsClosesAndShowsVipLevelUp()
    {
        Login("A");
        var popup = (PromotionalGiftPopUp)PopUpManager.Instance.PushPopup("PromotionalGiftPopUp");
        popup.Configure(new PromotionalGiftModel { gift = new Gift { Items = { new Valuable(ValuableType.Gold, 100) }, VIPPoints = 10 } });
        // The description is the amount followed by the localized item name.
        Assert.Equal("100 " + L("Gold"), Child(popup, "_description").text);
        Engine.Frames(2);
        // Two frames are enough for the Ray1 image to have rotated away from zero.
        Assert.NotEqual(0f, Utils.FindComponent<Image>(popup.gameObject, "Ray1").transform.localEulerAngles.z);
        Tap(popup, "_claimButton");
        // Claiming credits the 100 gold as coins and closes the popup. The 10 VIP points bring up
        // the VIP level-up popup.
        Assert.Equal(100, (long)ProgressionManager.Instance.PlayerProgression.Coins);
        Assert.Null(Find<PromotionalGiftPopUp>());
        Assert.NotNull(Find<VIPLevelUpPopup>());

        // With no offer display assigned there is no image to wait for.
        Fresh(typeof(LoadingManager));
        popup = (PromotionalGiftPopUp)PopUpManager.Instance.PushPopup("PromotionalGiftPopUp");
        // Reflection clears the private _display field, and Fresh on LoadingManager just before
        // means IsLoading starts out false.
        typeof(PromotionalGiftPopUp).GetField("_display", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(popup, null);
        popup.Configure(new PromotionalGiftModel { gift = new Gift { Items = { new Valuable(ValuableType.Gold, 1) } } });
        Assert.False(LoadingManager.Instance.IsLoading);
    }

    [Fact]
    public void PromotionalGift_UnclaimableGoesToInbox_PreclaimedCreditedOnce()
    {
        Login("A");
        var popup = (PromotionalGiftPopUp)PopUpManager.Instance.PushPopup("PromotionalGiftPopUp");
        // The promo id "ended" makes the claim fail.
        var gift = new Gift { Items = { new Valuable(ValuableType.Gold, 100) }, PromoId = "ended" };
        popup.Configure(new PromotionalGiftModel { gift = gift });
        Tap(popup, "_claimButton");
        Shown("redeemcode_couldnotclaim_title");
        MessageModel postponed = Assert.Single(Inbox.GetInbox());
        Assert.Equal("promotionalgiftpostponed_title", postponed.Title);
        // The postponed inbox message holds the same Gift instance, and no coins are credited.
        Assert.Same(gift, postponed.Gift);
        Assert.Equal(0, (long)ProgressionManager.Instance.PlayerProgression.Coins);
        popup = (PromotionalGiftPopUp)PopUpManager.Instance.PushPopup("PromotionalGiftPopUp");
        // Configuring with true credits the gift at once; pressing claim afterwards must not
        // credit it a second time.
        popup.Configure(new PromotionalGiftModel { gift = gift }, true);
        Assert.Equal(100, (long)ProgressionManager.Instance.PlayerProgression.Coins);
        Tap(popup, "_claimButton");
        Assert.Equal(100, (long)ProgressionManager.Instance.PlayerProgression.Coins);
    }
}

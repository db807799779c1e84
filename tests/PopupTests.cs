/*
 * Exercises the settings popup, popup timing, push notification handling, UI width fitting,
 * localization and tutorial-step persistence through the game's singletons. The constructor resets
 * the settings, progression, popup and menu singletons so each test starts over. OpenSettings
 * builds the game scene by hand, opens the settings popup through its button, runs a frame and
 * returns the popup found in the scene. Tests drive the UI by invoking onClick handlers directly.
 * They check results through component state, saved files read back after a Fresh reset, the sound
 * manager's audio sources and the shared Log text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Popups, the settings popup, UI fit and push notifications.
/// </summary>
public class PopupTests : GameTest
{
    public PopupTests()
    {
        Fresh(typeof(UserSettings), typeof(ProgressionManager), typeof(PopUpManager), typeof(MenuManager));
    }

    /// <summary>
    /// Asserts that the two state objects are never both active or both inactive, so a toggle in a
    /// mixed state fails here instead of reading as off; returns true when the on state shows.
    /// </summary>
    static bool Shown(ToggleButtonScript toggle)
    {
        Assert.NotEqual(toggle.OnState.activeSelf, toggle.OffState.activeSelf);
        return toggle.OnState.activeSelf;
    }

    static void DisableDeviceTransfer()
    {
        // The flag is changed in the local registry and written back to ConfigRegistry.json, so
        // the next settings popup opened reads it, as DeviceTransferBeforeTheTutorialEnds checks.
        var registry = UpdateManager.GetLocalRegistry();
        registry.ServerBootData.version.DeviceTransferEnabled = false;
        FileManager.Instance.SaveJSONObject("ConfigRegistry.json", registry);
    }

    /// <summary>The host's part: the game's scene with its maze, and a tap on the settings button.</summary>
    SettingsPopupScript OpenSettings(TutorialStep step)
    {
        // The step is set before opening because the popup chooses between the exit-dungeon and
        // device-transfer buttons from it, as the TutorialComplete and FusionTutoRail tests show.
        ProgressionManager.Instance.PlayerProgression.TutorialState = step;
        // The maze gives the popup a dungeon to leave; ExitDungeonAsksFirst checks the MazeScript
        // is gone after confirming.
        new GameObject("UI").AddComponent<UIComponentManager>().MazeScript = new GameObject("Maze").AddComponent<MazeScript>();
        new GameObject("SettingButton").AddComponent<SettingButtonScript>().OpenMenu();
        // One 0.02-second frame runs before the popup is looked up.
        Engine.Frame(0.02f);
        return Find<SettingsPopupScript>();
    }

    [Fact]
    public void SettingsFromTheGameShowSavedSettingsAndExit()
    {
        // The setting is saved and the settings singleton reset, so the popup must show the value
        // read back rather than one held in memory.
        UserSettings.Instance.CurrentSettings.MusicActive = false;
        UserSettings.Instance.SaveSettings();
        Fresh(typeof(UserSettings));

        var popup = OpenSettings(TutorialStep.TutorialComplete);

        Assert.False(Shown(popup.MusicToggle));
        Assert.True(Shown(popup.SFXToggle));
        Assert.False(Shown(popup.ReverseVerticalToggle));
        Assert.True(popup.ExitDungeonButton.gameObject.activeSelf);
        // Device transfer stays hidden once the tutorial is complete.
        Assert.False(popup.DeviceTransfer.gameObject.activeSelf);
        // Single requires exactly one non-looping source, the one sound effects play on, and fails
        // if there are none or several.
        var sfx = SoundManager.instance.GetComponentsInChildren<AudioSource>().Single(s => !s.loop);
        Assert.True(sfx.isPlaying);
        Assert.Equal("Sound/SoundFX/pop_up_opens", sfx.clip.name);
        Assert.Contains("OpenOptions Source,Game", Log.ToString());
    }

    [Fact]
    public void TogglesFlipShowAndSaveEachSetting()
    {
        var popup = OpenSettings(TutorialStep.TutorialComplete);

        // The toggles' buttons call these, as wired in the popup's layout.
        foreach (var toggle in new[] { popup.ReverseVerticalToggle, popup.ReverseHorizontalToggle, popup.MusicToggle, popup.SFXToggle })
            toggle.GetComponent<Button>().onClick.Invoke();

        // Each click flipped its setting from the defaults: reverse swipes off, music and sound
        // effects on.
        Assert.True(Shown(popup.ReverseVerticalToggle));
        Assert.True(Shown(popup.ReverseHorizontalToggle));
        Assert.False(Shown(popup.MusicToggle));
        Assert.False(Shown(popup.SFXToggle));
        // Music off shows as volume 0 on the single looping source.
        Assert.Equal(0f, SoundManager.instance.GetComponentsInChildren<AudioSource>().Single(s => s.loop).volume);
        // Resetting the settings singleton makes the next read come from what was saved, showing
        // that every click persisted.
        Fresh(typeof(UserSettings));
        var read = UserSettings.Instance.CurrentSettings;
        Assert.True(read.ReverseSwipeY && read.ReverseSwipeX && !read.MusicActive && !read.SfxActive);

        // With sound effects off, a popup opens silently.
        var sfx = SoundManager.instance.GetComponentsInChildren<AudioSource>().Single(s => !s.loop);
        // The source is stopped first so isPlaying could only be true if the new message popup
        // played a sound.
        sfx.Stop();
        PopUpManager.Instance.ShowMessage("ok_button", "ok_button");
        Assert.False(sfx.isPlaying);
    }

    [Fact]
    public void ExitDungeonAsksFirst()
    {
        var popup = OpenSettings(TutorialStep.TutorialComplete);
        // The exit button opens a confirmation question instead of leaving at once.
        popup.ExitDungeonButton.onClick.Invoke();
        var question = Find<QuestionPopUp>();
        Assert.Equal("Leave the dungeon?", question.Title.text);
        question.NoButton.onClick.Invoke();
        // Comparing with == null uses Unity's overloaded equality, which is true for a destroyed
        // object, while Assert.Null would see the still-set C# reference.
        Assert.True(question == null);
        // Declining closes only the question; the settings popup and the maze remain.
        Assert.True(popup != null);
        Assert.NotNull(Find<MazeScript>());

        popup.ExitDungeonButton.onClick.Invoke();
        // Confirming removes the maze, opens the campaign menu and closes both popups.
        Find<QuestionPopUp>().YesButton.onClick.Invoke();
        Assert.Null(Find<MazeScript>());
        Assert.Equal("CampaignMenu(Clone)", MenuManager.Instance.CurrentMenu.name);
        Assert.True(popup == null);
        Assert.Null(Find<QuestionPopUp>());
    }

    [Fact]
    public void DeviceTransferBeforeTheTutorialEnds()
    {
        // Before the tutorial ends, the exit button is hidden and device transfer is offered
        // instead.
        var popup = OpenSettings(TutorialStep.FusionTutoRail);
        Assert.False(popup.ExitDungeonButton.gameObject.activeSelf);
        Assert.True(popup.DeviceTransfer.gameObject.activeSelf);
        Assert.Contains("OpenOptions Source,Game", Log.ToString());

        // Tapping device transfer closes the popup and switches to the device transfer menu.
        popup.DeviceTransfer.onClick.Invoke();
        Assert.True(popup == null);
        Assert.Equal("DeviceTransferMenu(Clone)", MenuManager.Instance.CurrentMenu.name);

        // With the registry flag off, neither button shows even mid-tutorial.
        DisableDeviceTransfer();
        popup = OpenSettings(TutorialStep.FusionTutoRail);
        Assert.False(popup.ExitDungeonButton.gameObject.activeSelf);
        Assert.False(popup.DeviceTransfer.gameObject.activeSelf);
    }

    [Fact]
    public void CloseCrossDeclinesAndSaveValidates()
    {
        var popup = OpenSettings(TutorialStep.TutorialComplete);
        // The counter is shared by both popups, so the final count of 1 comes from the save alone.
        var validated = 0;
        popup.PopUpValidated += s => validated++;
        // The closing cross closes the popup without raising PopUpValidated.
        popup.ClosingCross.onClick.Invoke();
        Assert.True(popup == null);
        Assert.Equal(0, validated);

        popup = OpenSettings(TutorialStep.TutorialComplete);
        popup.PopUpValidated += s => validated++;
        popup.SaveSettingButton.onClick.Invoke();
        Assert.True(popup == null);
        Assert.Equal(1, validated);
    }

    [Fact]
    public void FitWidthDividesByTheRescaleFactorAtStart()
    {
        // The width is set back to 1080 in finally, so a failed assert does not leave 540 for
        // later tests.
        Screen.width = 540;
        try
        {
            var go = new GameObject("Bar");
            ((RectTransform)go.transform).sizeDelta = new Vector2(400, 100);
            go.AddComponent<FitWidthOfUIElement>();
            Engine.Frame(0.02f);
            // With the width at 540, the asserted 800 means 400 was divided by 0.5; the height of
            // 100 is left as it was.
            Assert.Equal(new Vector2(800, 100), ((RectTransform)go.transform).sizeDelta);
        }
        finally
        {
            Screen.width = 1080;
        }
    }

    [Fact]
    public void PushNotificationsRegisterOnceAndFollowDeepLinks()
    {
        // The token is static, so it is cleared to keep a value from an earlier test out of this
        // one.
        NotificationsHandler.DeviceGCMToken = null;
        var first = new GameObject("Notifications").AddComponent<NotificationsHandler>();
        var second = new GameObject("Notifications").AddComponent<NotificationsHandler>();
        // The second handler is destroyed, leaving the first as the only Instance.
        Assert.True(second == null);
        Assert.Same(first, NotificationsHandler.Instance);
        // Two frames give the handler time to register and receive a generated token.
        Engine.Frames(2);
        Assert.StartsWith("device-", NotificationsHandler.DeviceGCMToken);

        // A notification without a dl key only logs a warning and opens no menu.
        NativeNotificationAgent.RaiseNotificationClicked(new Dictionary<string, string> { { "msg", "hi" } });
        Assert.Null(MenuManager.Instance.CurrentMenu);
        Assert.Contains("Warning: Received data from local notif and not a DL", Log.ToString());
        // The part of the dl value before the slash selects the menu that opens.
        NativeNotificationAgent.RaiseNotificationClicked(new Dictionary<string, string> { { "dl", "CampaignMenu/Events" } });
        Assert.Equal("CampaignMenu(Clone)", MenuManager.Instance.CurrentMenu.name);
        // An unknown menu changes nothing.
        NativeNotificationAgent.RaiseNotificationClicked(new Dictionary<string, string> { { "dl", "NoSuchMenu" } });
        Assert.Equal("CampaignMenu(Clone)", MenuManager.Instance.CurrentMenu.name);
        // Push launches follow the same dl key, with object-typed values.
        GoogleCloudMessageService.RaisePushLaunched("push", new Dictionary<string, object> { { "dl", "FriendMenu" } });
        Assert.Equal("FriendMenu(Clone)", MenuManager.Instance.CurrentMenu.name);
    }

    [Fact]
    public void PopupsOpenWhenReadyAndAfterTheirDelay()
    {
        var opened = 0;
        var slow = (PurchaseConfirmationPopUp)PopUpManager.Instance.PushPopup("ConfirmationOfPurchase");
        slow.PopUpOpened += s => opened++;
        // The purchase confirmation raises PopUpOpened only after Configure gives it an offer;
        // three frames alone do not.
        Engine.Frames(3);
        Assert.Equal(0, opened);
        slow.Configure(OfferManager.Instance.GetOffers()[0]);
        Engine.Frames(3);
        Assert.Equal(1, opened);

        // The last argument is a 0.5-second delay: four 0.1-second frames reach 0.4 and nothing
        // opens, two more reach 0.6 and it does.
        var message = PopUpManager.Instance.ShowMessage("exitdungeon_title", "Already finished text.", "ok_button", 0.5f);
        message.PopUpOpened += s => opened++;
        Engine.Frames(4, 0.1f);
        Assert.Equal(1, opened);
        Engine.Frames(2, 0.1f);
        Assert.Equal(2, opened);
        // The title key is localized, while the body, not being a key, is shown as given.
        Assert.Equal("Leave the dungeon?", message.Title.text);
        Assert.Equal("Already finished text.", message.Body.text);

        message.OkButton.onClick.Invoke();
        Assert.True(message == null);
        // Closing an already closed popup, or null, must not throw and must leave the other open
        // popup alone.
        PopUpManager.Instance.ClosePopup(message);
        PopUpManager.Instance.ClosePopup(null);
        Assert.True(slow != null);
    }

    [Fact]
    public void LocalizationFallsBackToTheTextAndResolvesReferences()
    {
        var loc = LocalizationManager.Instance;
        // Each $-prefixed key is replaced and the escaped \n becomes a line break; text that is
        // not a key, such as +120 or an empty string, comes back unchanged.
        Assert.Equal("Yes\nNo", loc.Localize("$yes_button\\n$no_button"));
        Assert.Equal("+120", loc.Localize("+120"));
        Assert.Equal("", loc.Localize(""));
        Assert.Equal("Bob is already your ally.", loc.Format("addally_alreadyfriend_body", "Bob"));
        Assert.Equal("Bob", LocalizationManager.AutoCaps("bob"));
        // Seconds are dropped: 2:05:09 reads 2h 5m.
        Assert.Equal("2h 5m", loc.LocalizeTime(new TimeSpan(2, 5, 9), false));
    }

    [Fact]
    public void TutorialStepIsOrderedAndKeptInTheSavedProgression()
    {
        ProgressionManager.Instance.LoadContent();
        Assert.True(ProgressionManager.Instance.IsLoaded);
        // Freshly loaded progression starts below InboxMenuRail.
        Assert.False(TutorialManager.Instance.StateIsHigherThan(TutorialStep.InboxMenuRail));

        ProgressionManager.Instance.PlayerProgression.TutorialState = TutorialStep.FusionTutoRail;
        // Saving, resetting and loading again must keep FusionTutoRail.
        ProgressionManager.Instance.SaveProgressionToDisk();
        Fresh(typeof(ProgressionManager));
        ProgressionManager.Instance.LoadContent();
        Assert.True(TutorialManager.Instance.StateIs(TutorialStep.FusionTutoRail));
        Assert.True(TutorialManager.Instance.StateIsHigherThan(TutorialStep.InboxMenuRail));
        // StateIsHigherThan is strict, so it is false for the current step itself; events stay
        // locked at this step.
        Assert.False(TutorialManager.Instance.StateIsHigherThan(TutorialStep.FusionTutoRail));
        Assert.False(TutorialManager.Instance.IsEventUnlocked());
    }
}

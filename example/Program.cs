/*
 * Runs a scripted session of the game in a console. It gives the game a fresh persistent data
 * folder and builds the boot scene's objects in code. With the GameServer running, it then loads
 * progression and inbox, opens settings, toggles music and leaves the dungeon through a
 * confirmation popup. After that it drops gold, syncs the inbox, deep-links to the shop and opens
 * an offer. Singletons such as ProgressionManager, InboxManager and MenuManager carry state from
 * step to step, so the steps depend on their order. After each simulated tap at least one
 * Engine.Frame runs, so new objects get their Start and coroutines advance before anything is
 * read.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: what the engine would do. It starts the game server stand-in, builds the boot
/// scene in code, runs frames and passes a few taps to the game's own buttons, printing what shows.
/// </summary>
public static class Program
{
    public static void Main()
    {
        string dataPath = Path.Combine(Path.GetTempPath(), "GameExample");
        // Deleting the folder left by an earlier run makes saved data start empty each time; the
        // setter on the next line recreates the folder, because Application.persistentDataPath's
        // setter creates the directory.
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        Engine.PersistentDataPath = dataPath;

        // The boot scene.
        new GameObject("FileManager").AddComponent<FileManager>();
        new GameObject("SingleTouch").AddComponent<SingleTouch>();
        new GameObject("NativeNotificationListener").AddComponent<NativeNotificationListener>();
        new GameObject("NotificationsHandler").AddComponent<NotificationsHandler>();
        new GameObject("FrameRateController").AddComponent<FrameRateController>();
        // Gold is later spawned at this transform, found by the name given here.
        new GameObject("MazeCamera").AddComponent<Camera>().transform.position = new Vector3(0, 5, -10);
        new GameObject("UIFXCamera");
        // The script is added while the object is active and then the object is switched off, so
        // its pending Start is skipped and it gets no Update until the Arena is activated.
        new GameObject("Arena").AddComponent<ArenaScript>().gameObject.SetActive(false);
        var ui = new GameObject("UIComponentManager").AddComponent<UIComponentManager>();
        ui.MazeScript = new GameObject("Maze").AddComponent<MazeScript>();
        var fading = new GameObject("Fading");
        fading.AddComponent<Image>();
        ui.AddFading = fading.AddComponent<ScreenFading>();
        ui.PoppingTextMenuZone = new GameObject("PoppingTextMenuZone");
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("InGameHud"));
        var settingsButton = new GameObject("SettingsButton").AddComponent<Button>();
        // The click is wired to the SettingButtonScript on the same object, so invoking onClick
        // below acts as a tap on the button.
        settingsButton.onClick.AddListener(settingsButton.gameObject.AddComponent<SettingButtonScript>().OpenMenu);

        // The using block disposes the server when the run ends, even if a step throws.
        using (var server = new GameServer(UpdateManager.GetLocalRegistry().ServerBootData.config.GameServerUrl))
        {
            server.Start();
            ProgressionManager.Instance.LoadContent();
            // A returning player who has finished the tutorial.
            ProgressionManager.Instance.PlayerProgression.TutorialState = TutorialStep.TutorialComplete;
            InboxManager.Instance.LoadContent();
            // Three frames let every pending Start run and coroutines take their first steps
            // before the status line is printed.
            Engine.Frames(3);
            Console.WriteLine("Boot scene up; multi-touch " + (Input.multiTouchEnabled ? "on" : "off") + ", device token " + NotificationsHandler.DeviceGCMToken);

            settingsButton.onClick.Invoke();
            // Start runs on the next Frame, not when an object is created, so one frame must pass
            // before the new popup is looked up.
            Engine.Frame(0.02f);
            var settings = Top<SettingsPopupScript>();
            Console.WriteLine("Settings popup open; music " + UserSettings.Instance.CurrentSettings.MusicActive);
            settings.MusicToggle.GetComponent<Button>().onClick.Invoke();
            Console.WriteLine("Tapped the music toggle; music " + UserSettings.Instance.CurrentSettings.MusicActive);
            settings.ExitDungeonButton.onClick.Invoke();
            Engine.Frame(0.02f);
            Print(Top<QuestionPopUp>());
            Top<QuestionPopUp>().YesButton.onClick.Invoke();
            Engine.Frame(0.02f);
            Console.WriteLine("Answered yes; menu shown: " + MenuManager.Instance.CurrentMenu.name);

            LootFactory.Instance.SpawnGold(200, GameObject.Find("MazeCamera").transform);
            // Sixty frames of 0.02 s advance Time.time by 1.2 s, giving the gold's updates and
            // coroutines time to run before the coin count is read.
            Engine.Frames(60);
            Console.WriteLine("Gold dropped; the HUD counts " + InGameHudView.Instance.Coins + " coins");

            server.AddGlobalMessage("greetingmsg_title", "greetingmsg_title", "greetingmsg_title");
            bool synced = false;
            InboxManager.Instance.SyncInboxes((s, e) => synced = true);
            // Each pass sleeps 10 ms and then runs a frame, so a coroutine waiting on the request
            // can resume once it is done. After 500 passes, at least 5 s, the loop gives up and
            // prints whatever count there is.
            for (int i = 0; i < 500 && !synced; i++)
            {
                System.Threading.Thread.Sleep(10);
                Engine.Frame(0.02f);
            }
            Console.WriteLine("Inbox synced: " + InboxManager.Instance.GetMessagesNumber() + " message(s)");

            DeepLinkManager.Instance.TravelTo("ShopMenu", MenuManager.EMenuAnimation.OLDLEFTNEWUP);
            Engine.Frame(0.02f);
            Console.WriteLine("Menu shown: " + MenuManager.Instance.CurrentMenu.name);
            // First throws if the shop menu holds no OfferCard.
            MenuManager.Instance.CurrentMenu.GetComponentsInChildren<OfferCard>().First().GetComponent<Button>().onClick.Invoke();
            Engine.Frame(0.02f);
            Print(Top<OfferPopUp>());
        }
    }

    /// <summary>The newest live popup of that type.</summary>
    static T Top<T>() where T : Component
    {
        // Engine.Objects is a snapshot in creation order, so the last match is the newest; the
        // result is null when none exists.
        return Engine.Objects.Select(o => o.GetComponent<T>()).LastOrDefault(c => c != null);
    }

    static void Print(Component popup)
    {
        // Empty texts are dropped, so the texts "Exit?", "" and "Yes" print as "Exit? | Yes".
        var texts = popup.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t.Length > 0);
        Console.WriteLine(popup.GetType().Name + " shows: " + string.Join(" | ", texts));
    }
}

/*
 * Settings popup that shows the player's control and sound toggles from UserSettings and saves
 * each change at once. It can also offer an exit-dungeon button or a device-transfer button. A
 * caller supplies the exit handler through EnableExitDungeonButton, which stores it in _onExit.
 * Start then wires the buttons and hides the exit button when no handler was stored. Leaving goes
 * through a yes/no question popup, and analytics events are sent for opening, toggling and exit
 * choices.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopupScript : PopUpGeneric
{
    public ToggleButtonScript ReverseVerticalToggle;
    public ToggleButtonScript ReverseHorizontalToggle;
    public ToggleButtonScript MusicToggle;
    public ToggleButtonScript SFXToggle;

    public Button ExitDungeonButton;
    public Button ClosingCross;
    public Button SaveSettingButton;
    public Button DeviceTransfer;

    /// <summary>
    /// Handler from the maze, run once the player confirms leaving; null means no exit is offered.
    /// </summary>
    private Utils.CallbackHandler _onExit;

    // Use this for initialization
    void Start()
    {
        ExitDungeonButton.onClick.AddListener(OnExitButtonClicked);

        ClosingCross.onClick.AddListener(() => { CloseWithNoValidation(null); });

        SaveSettingButton.onClick.AddListener(ValidateAndClose);

        // If EnableExitDungeonButton stored a handler before Start ran, the exit button stays
        // visible; with none, it is hidden.
        if (_onExit == null)
        {
            ExitDungeonButton.gameObject.SetActive(false);
        }

        UpdateState();
    }

    private void OnExitButtonClicked()
    {
        AnalyticsManager.Instance.TrackDesign("ExitDungeonClicked", new string[0]);
        // Asks for confirmation first: yes runs OnExitDungeonClicked, no only records the refusal.
        PopUpManager.Instance.ShowQuestionPopUp("exitdungeon_title",
            "exitdungeon_body",
            "yes_button",
            "no_button",                
            OnExitDungeonClicked,
            ExitDungeonDeclined,
            PopUpManager.EPopUpAnimation.ScaleUp,
            0f);
    }

    private void ExitDungeonDeclined(object sender)
    {
        AnalyticsManager.Instance.TrackDesign("ExitDungeonClicked", new[] {"Confirmed", "false"});
    }


    /// <summary>
    /// Activate Exit Dungeon button if parameter isn't null. Give the method to call when the user wants to leave the
    /// dungeon
    /// </summary>
    /// <param name="callback"></param>
    public void EnableExitDungeonButton(Utils.CallbackHandler callback)
    {
        ConfigRegistry registry = UpdateManager.GetLocalRegistry();
        
        // False when the registry, its boot data or its version is missing, so device transfer
        // stays off without server data.
        bool deviceTransferEnabled = registry != null && registry.ServerBootData != null && registry.ServerBootData.version != null && registry.ServerBootData.version.DeviceTransferEnabled;
        
        //enable exit button if in a dungeon
        if (callback != null)
        {

            // Players who finished the tutorial get the exit button. Others get the
            // device-transfer button only when the server enables it, and otherwise this method
            // leaves both buttons as they are.
            if (TutorialManager.Instance.StateIs(TutorialStep.TutorialComplete))
            {
                //enable exit button for tutorial complete users only
                _onExit = callback;
                ExitDungeonButton.gameObject.SetActive(true);

                DeviceTransfer.gameObject.SetActive(false);
            }
            else if(deviceTransferEnabled)
            {
                //Hide ExitDungeon and show DeviceTransfer button
                ExitDungeonButton.gameObject.SetActive(false);
                ExitDungeonButton.onClick.RemoveAllListeners();
                
                DeviceTransfer.gameObject.SetActive(true);
                // Added on each call; ClickedOnDeviceTransfer clears it again after a click.
                DeviceTransfer.onClick.AddListener(ClickedOnDeviceTransfer);
            }
           
            // The Source label tells analytics whether settings were opened in game (with a
            // handler) or from the misc menu.
            AnalyticsManager.Instance.TrackDesign("OpenOptions", new []{"Source", "Game"});
        }
        else
        {
            AnalyticsManager.Instance.TrackDesign("OpenOptions", new []{"Source", "MiscMenu"});
        }
    }

    private void ClickedOnDeviceTransfer()
    {
        //Close Popup
        CloseWithNoValidation(null);
        // Listeners are removed so a later EnableExitDungeonButton call does not stack a second
        // one.
        DeviceTransfer.onClick.RemoveAllListeners();
        DeviceTransferManager.Instance.LaunchFeature(null);
    }

    private void OnExitDungeonClicked(object sender)
    {
        AnalyticsManager.Instance.TrackDesign("ExitDungeonClicked", new []{"Confirmed", "true"});
        // The handler runs at most once and is then cleared, so a repeated confirmation only
        // closes the popup.
        if (_onExit != null)
        {
            _onExit(this);
            _onExit = null;
        }

        OnPopUpClosed();
    }

    /// <summary>
    /// Update the toggle states
    /// </summary>
    public void UpdateState()
    {
        // Copies the saved values into the toggles; Start calls this, so the toggles match the
        // settings when the popup appears.
        ReverseVerticalToggle.SetState(UserSettings.Instance.CurrentSettings.ReverseSwipeY);
        ReverseHorizontalToggle.SetState(UserSettings.Instance.CurrentSettings.ReverseSwipeX);
        MusicToggle.SetState(UserSettings.Instance.CurrentSettings.MusicActive);
        SFXToggle.SetState(UserSettings.Instance.CurrentSettings.SfxActive);
    }

    /// <summary>
    /// Reverse swipe Y
    /// </summary>
    public void ToggleReverseVertical()
    {
        // The tracked value is the setting before the flip: tapping while ReverseSwipeY is False
        // sends "False" and then stores True.
        AnalyticsManager.Instance.TrackDesign("ChangeSwipeOptions", new []{"InvertVertical",UserSettings.Instance.CurrentSettings.ReverseSwipeY.ToString()});
        
        UserSettings.Instance.CurrentSettings.ReverseSwipeY = !UserSettings.Instance.CurrentSettings.ReverseSwipeY;
        ReverseVerticalToggle.SetState(UserSettings.Instance.CurrentSettings.ReverseSwipeY);

        // Saved on every toggle, so closing with the cross leaves no unsaved change behind.
        UserSettings.Instance.SaveSettings();
    }

    /// <summary>
    /// Reverse Swipe X
    /// </summary>
    public void ToggleReverseHorizontal()
    {
        AnalyticsManager.Instance.TrackDesign("ChangeSwipeOptions", new []{"InvertHorizontal",UserSettings.Instance.CurrentSettings.ReverseSwipeX.ToString()});
        
        UserSettings.Instance.CurrentSettings.ReverseSwipeX = !UserSettings.Instance.CurrentSettings.ReverseSwipeX;
        ReverseHorizontalToggle.SetState(UserSettings.Instance.CurrentSettings.ReverseSwipeX);

        UserSettings.Instance.SaveSettings();
    }

    /// <summary>
    /// Set music active or not
    /// </summary>
    public void ToggleMusic()
    {
        AnalyticsManager.Instance.TrackDesign("ChangeSoundOptions", new []{"ActiveMusic",UserSettings.Instance.CurrentSettings.MusicActive.ToString()});
        
        UserSettings.Instance.CurrentSettings.MusicActive = !UserSettings.Instance.CurrentSettings.MusicActive;
        MusicToggle.SetState(UserSettings.Instance.CurrentSettings.MusicActive);
        UserSettings.Instance.SaveSettings();

        // After saving, the sound manager updates the music volume; the SFX toggle makes no such
        // call.
        SoundManager.instance.UpdateMusicVolume();
    }

    /// <summary>
    /// Set SFX active or not
    /// </summary>
    public void ToggleSFX()
    {
        AnalyticsManager.Instance.TrackDesign("ChangeSoundOptions", new []{"ActiveFX",UserSettings.Instance.CurrentSettings.SfxActive.ToString()});
        
        UserSettings.Instance.CurrentSettings.SfxActive = !UserSettings.Instance.CurrentSettings.SfxActive;
        SFXToggle.SetState(UserSettings.Instance.CurrentSettings.SfxActive);
        UserSettings.Instance.SaveSettings();
    }
}

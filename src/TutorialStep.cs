/// <summary>
/// Tutorial steps in the order the player goes through them.
/// </summary>
public enum TutorialStep
{
    Intro,
    InboxMenuRail,
    FusionTutoRail,
    TutorialComplete
}

/// <summary>
/// Answers where the player is in the tutorial; the step is kept in the player's progression.
/// </summary>
public class TutorialManager
{
    private static TutorialManager _instance = new TutorialManager();

    public static TutorialManager Instance
    {
        get { return _instance; }
    }

    private TutorialStep State
    {
        get { return ProgressionManager.Instance.PlayerProgression.TutorialState; }
    }

    public bool StateIs(TutorialStep step)
    {
        return State == step;
    }

    public bool StateIsHigherThan(TutorialStep step)
    {
        return State > step;
    }

    /// <summary>
    /// Events open once the tutorial is complete.
    /// </summary>
    public bool IsEventUnlocked()
    {
        return StateIs(TutorialStep.TutorialComplete);
    }
}

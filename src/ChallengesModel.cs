using System.Collections.Generic;

/// <summary>
/// The player's progress in the challenges, by challenge id (part of PlayerData).
/// </summary>
public class ChallengesModel
{
    public Dictionary<string, int> Progress = new Dictionary<string, int>();

    /// <summary>
    /// Records the latest value reached for the challenge.
    /// </summary>
    public void UpdateChallenge(string challengeId, int value)
    {
        Progress[challengeId] = value;
    }
}

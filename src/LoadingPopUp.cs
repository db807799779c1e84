/// <summary>
/// A popup that tells what the game is waiting for; whoever opened it closes it.
/// </summary>
public class LoadingPopUp : PopUpGeneric
{
    public LocalizedTextField Message;

    public LoadingPopUp Configure(string messageKey)
    {
        Message.LocalizedText = messageKey;
        return this;
    }
}

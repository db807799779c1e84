/// <summary>
/// Holds the callback type that popups call back through.
/// </summary>
public class CallbackInvoker
{
    public delegate void EventCallback(object sender);
}

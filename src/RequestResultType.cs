/// <summary>
/// Outcome of a game command sent to the server.
/// </summary>
public enum RequestResultType
{
	Success,
	Error,
	Timeout
}

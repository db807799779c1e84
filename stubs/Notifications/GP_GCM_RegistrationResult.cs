// Stand-in for the Google Cloud Messaging plug-in's registration result.
public class GP_GCM_RegistrationResult
{
    public bool IsSucceeded;
    public string RegistrationDeviceId;
    public int Response;
    public string Message;
}

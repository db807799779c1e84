using System.Collections.Generic;

/// <summary>
/// Tracks the objects still loading: each registers when it starts and reports when it has loaded.
/// </summary>
public class LoadingManager
{
    private static LoadingManager _instance = new LoadingManager();

    private readonly List<object> _loading = new List<object>();

    public static LoadingManager Instance
    {
        get { return _instance; }
    }

    public bool IsLoading
    {
        get { return _loading.Count > 0; }
    }

    public void RegisterObjectToLoad(object obj)
    {
        _loading.Add(obj);
    }

    public void ReportObjectLoaded(object obj)
    {
        _loading.Remove(obj);
    }
}

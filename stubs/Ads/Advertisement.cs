// Stand-in for the ads plug-in (UnityEngine.Advertisements): a rewarded video is always ready and
// every video shown reports Finished to the options' callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Ads: video shown for " + placementId);
            if (options != null && options.resultCallback != null)
                options.resultCallback(ShowResult.Finished);
        }
    }
}

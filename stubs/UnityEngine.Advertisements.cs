// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready; Show, if called anyway, answers Failed at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>
        /// Never ready here, unlike Unity Ads, where a loaded placement reports true.
        /// </summary>
        public static bool IsReady(string placementId) { return false; }

        public static void Show(string placementId, ShowOptions options)
        {
            Console.Error.WriteLine("Ads stand-in: no ad to show for " + placementId);
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
        }
    }
}

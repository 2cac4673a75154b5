// Stand-in for Unity Ads (namespace UnityEngine.Advertisements), an ad service that is not rebuilt: it has
// nothing to show, so IsReady is false and Show reports Failed. Only a test's own call may set ready or
// result.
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
        public static bool ready;
        public static ShowResult result = ShowResult.Failed;
        public static int shown;

        public static void Initialize(string gameId) { }
        public static bool IsReady() { return ready; }
        public static void Show(string placementId) { Show(placementId, null); }

        public static void Show(string placementId, ShowOptions options)
        {
            if (ready) shown++;
            if (options != null && options.resultCallback != null) options.resultCallback(ready ? result : ShowResult.Failed);
        }
    }
}

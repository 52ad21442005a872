// Stand-in for Unity Ads (UnityEngine.Advertisements): a rewarded video reports the result set in env ADS_VIDEO_RESULT (default Finished).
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
        public static bool IsReady() { return true; }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result;
            if (!Enum.TryParse(Environment.GetEnvironmentVariable("ADS_VIDEO_RESULT"), true, out result) || !Enum.IsDefined(result))
                result = ShowResult.Finished;
            Console.Out.WriteLine("[ad] rewarded video " + result);
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }
    }
}

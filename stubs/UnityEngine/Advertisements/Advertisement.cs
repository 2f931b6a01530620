// Stand-in for Unity Ads' UnityEngine.Advertisements.Advertisement: no video is ever ready and Show
// answers Failed at once, unless a test has set TestResult.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        // Test hook: when set, every placement is ready and Show answers with this result.
        public static ShowResult? TestResult { get; set; }

        public static bool isShowing
        {
            get { return false; }
        }

        public static void Initialize(string gameId, bool testMode)
        {
        }

        public static bool IsReady(string placementId)
        {
            return TestResult.HasValue;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            var result = TestResult ?? ShowResult.Failed;
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }
    }
}

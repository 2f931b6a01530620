// Stand-in for Unity Ads' UnityEngine.Advertisements.ShowOptions.
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }
}

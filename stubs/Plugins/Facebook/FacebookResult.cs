// Stand-in for the Facebook SDK's result objects: one plain class behind every result interface.
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal class FacebookResult : ILoginResult, IGraphResult, IAppInviteResult, IAppRequestResult
    {
        public string Error { get; set; }

        public bool Cancelled { get; set; }

        public IDictionary<string, object> ResultDictionary { get; set; }

        public AccessToken AccessToken { get; set; }

        public override string ToString()
        {
            return Error ?? (Cancelled ? "cancelled" : "ok");
        }
    }
}

// Stand-in for Unity's UnityEngine.WWW: a real HTTP GET or POST through HttpClient, awaited as a yield instruction.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        static int running;

        volatile bool finished;
        byte[] data;
        string errorText;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Interlocked.Increment(ref running);
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response;
                    if (postData == null)
                    {
                        response = await client.GetAsync(url);
                    }
                    else
                    {
                        var content = new ByteArrayContent(postData);
                        content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                        response = await client.PostAsync(url, content);
                    }
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    errorText = e.Message;
                }
                finished = true;
                Interlocked.Decrement(ref running);
            });
        }

        // Test hook: a request has not finished yet.
        public static bool IsRunning { get { return running > 0; } }

        public string url { get; }

        public bool isDone { get { return finished; } }

        public string error { get { return finished ? errorText : null; } }

        public byte[] bytes { get { return finished ? data ?? new byte[0] : new byte[0]; } }

        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public override bool keepWaiting { get { return !finished; } }

        // Nothing is decoded: the texture stays blank.
        public void LoadImageIntoTexture(Texture2D texture) { }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

    }
}

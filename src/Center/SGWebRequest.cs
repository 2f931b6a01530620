using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DalriVex.Center
{
    /// <summary>
    /// Posts a text body and receives a text reply off the main thread; the result is polled by a
    /// coroutine. With useZip the body and the reply travel as a zip archive (ZipHelper).
    /// </summary>
    public static class SGWebRequest
    {
        public class RequestResult
        {
            public volatile bool IsDone;
            public Exception Exception;
            public Action<string> Callback;
            public string Text;
        }

        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        static int running;

        // Test hook, as WWW.IsRunning: a request has not finished yet.
        public static bool IsRunning { get { return running > 0; } }

        public static RequestResult Send(string url, string body, Action<string> callback, bool useZip)
        {
            var result = new RequestResult { Callback = callback };
            Interlocked.Increment(ref running);
            Task.Run(async () =>
            {
                try
                {
                    var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    var content = new ByteArrayContent(useZip ? ZipHelper.Zip(bytes) : bytes);
                    using (var response = await client.PostAsync(url, content))
                    {
                        response.EnsureSuccessStatusCode();
                        var reply = await response.Content.ReadAsByteArrayAsync();
                        result.Text = Encoding.UTF8.GetString(useZip ? ZipHelper.Unzip(reply) : reply);
                    }
                }
                catch (Exception e)
                {
                    result.Exception = e;
                }
                result.IsDone = true;
                Interlocked.Decrement(ref running);
            });
            return result;
        }
    }
}

// Part of the server stand-ins (the backend here, the promotion server in stubs/Promo): an HttpListener on
// 127.0.0.1 that serves each request on one background thread and answers 500 when serving it throws.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DalriVex.Backend
{
    public abstract class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        string name;

        public string Url { get; private set; }

        // Port 0 picks a free port.
        protected void Listen(int port, string name)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            this.name = name;
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = name }.Start();
        }

        // Close alone: after Stop, Close would bind the port once more for a moment, and a
        // request arriving then throws inside HttpListener.
        public void Stop()
        {
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        protected abstract void Serve(HttpListenerContext context);

        void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Serve(context);
                }
                catch (Exception e)
                {
                    // A broken request (a bad zip, bad XML ...) is answered 500.
                    Console.Error.WriteLine(name + ": " + e.Message);
                    try
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}

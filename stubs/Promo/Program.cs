// Stand-in for the cross-promotion server: runs PromoServer standalone, with one offer, until the process is killed.
using System;
using System.Threading;

namespace DalriVex.Promo
{
    internal static class Program
    {
        // Argument: [port]. The port falls back to GAME_PROMO_PORT, then 5090.
        static void Main(string[] args)
        {
            var portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_PROMO_PORT");
            var server = PromoServer.Start(string.IsNullOrEmpty(portText) ? 5090 : int.Parse(portText));
            server.Offers.Add(new PromoOffer());
            Console.WriteLine("Promo server listening on " + server.Url + " (set GAME_PROMO_URL to it)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

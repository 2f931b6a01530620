// Stand-in for Unity's UnityEngine.Ping: reaches no address; done at once with a small fixed time.
namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address)
        {
            ip = address;
        }

        public string ip { get; }

        public bool isDone { get { return true; } }

        public int time { get { return 20; } }

        public void DestroyPing() { }
    }
}

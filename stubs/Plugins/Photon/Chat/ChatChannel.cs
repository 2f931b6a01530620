// Stand-in for Photon Chat's ChatChannel: a channel's name and the messages received on it.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
    public class ChatChannel
    {
        public ChatChannel(string name)
        {
            Name = name;
            Senders = new List<string>();
            Messages = new List<object>();
        }

        public string Name { get; private set; }

        public List<string> Senders { get; private set; }

        public List<object> Messages { get; private set; }

        public bool IsPrivate { get; internal set; }

        public int MessageCount
        {
            get { return Messages.Count; }
        }

        public void Add(string sender, object message)
        {
            Senders.Add(sender);
            Messages.Add(message);
        }

        public void ClearMessages()
        {
            Senders.Clear();
            Messages.Clear();
        }
    }
}

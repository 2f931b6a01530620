// Stand-in for Photon LoadBalancing's LoadBalancingPeer: the link to the in-process server; answers and events wait here for Service.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class LoadBalancingPeer : PhotonPeer
    {
        private readonly LoadBalancingClient client;
        private readonly Queue<Action> incoming = new Queue<Action>();

        internal LoadBalancingPeer(LoadBalancingClient client)
        {
            this.client = client;
        }

        // True between a Connect... call and Disconnect.
        internal bool IsConnected { get; set; }

        // Content is handed to the receivers as the same object (no serialisation).
        public virtual bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, RaiseEventOptions raiseEventOptions)
        {
            return IsConnected && LocalServer.RaiseEvent(client, eventCode, customEventContent, raiseEventOptions ?? RaiseEventOptions.Default);
        }

        internal void Enqueue(Action message)
        {
            incoming.Enqueue(message);
        }

        internal void Clear()
        {
            incoming.Clear();
        }

        // Runs what had arrived before this call; what it queues waits for the next one.
        internal void DispatchIncoming()
        {
            for (int n = incoming.Count; n > 0 && incoming.Count > 0; n--)
            {
                incoming.Dequeue()();
            }
        }
    }
}

// Stand-in for the game's backend server: one account as the server keeps it, in memory.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace DalriVex.Backend
{
    public class BackendAccount
    {
        public string Pid { get; set; }

        // Assigned on register; the game keeps it as AccountInfo.Device_Id and sends base64("pid:password").
        public string Password { get; set; }

        // The device id sent by register or change_did.
        public string DeviceId { get; set; }

        // The last full save text sent to set_data, or null.
        public string Save { get; set; }

        // Account info under the game's AccountInfo keys: pid, nickname, device_id (the password), level,
        // rating, facebook_id ...; set_data merges into it.
        public JsonObject Info { get; set; } = new JsonObject();

        // Timer name to its end time (UTC).
        public Dictionary<string, DateTime> Timers { get; } = new Dictionary<string, DateTime>();

        // Used by abuse reports to name the sender.
        public string Nickname
        {
            get { return BackendServer.Str(Info["nickname"]); }
        }
    }
}

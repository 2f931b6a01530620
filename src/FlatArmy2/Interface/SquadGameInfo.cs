/*
 * Serializable description of a squad game setup: game type, map key, master nickname, channel,
 * room and player list. GetMap and GetGameType resolve the stored key and type against the
 * StuffHolder collections and return null when nothing matches. IsMaster is true when the master
 * nickname equals the local character's nickname.
 */
using DalriVex.FlatArmy2.Stuff;
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Annotations;

namespace DalriVex.FlatArmy2.Interface
{
    [Serializable]
    public class SquadGameInfo
    {
        public SquadGameInfo()
        {
            // The list starts empty, so Count and enumeration work before any player is added.
            Players = new List<SquadPlayerInfo>();
        }

        public GameTypeEnum GameType { get; set; }
        public string MapKey { get; set; }
        public string Master { get; set; }
        public string ChannelName { get; set; }
        public string RoomName { get; set; }
        public List<SquadPlayerInfo> Players { get; set; }
   
        [UsedImplicitly]
        public bool IsMaster
        {
            get
            {
                return Master == CharacterData.Instance.Info.Nickname;
            }
        }

        public Map GetMap()
        {
            return StuffHolder.Maps.FirstOrDefault(m => m.Key == MapKey);
        }

        public GameTypeInfo GetGameType()
        {
            return StuffHolder.GameTypes.FirstOrDefault(o => o.Type == GameType);
        }

        public override string ToString()
        {
            return Helper.ToStringFull(this) + Helper.ToStringCustom(Players, ", ") + " " + ChannelName + " " + RoomName;
        }
    }
}

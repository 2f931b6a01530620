using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Conquest: the level's flags are taken by standing at them. On the master, a flag that only
    /// one team's living players are within CaptureRadius of fills its progress over CaptureTime
    /// seconds and then goes to that team, each capturer scoring one; every owned flag gives its
    /// team one point a second. Owners ("Flag{n}") and team scores ("TS1", "TS2") are room
    /// properties that every client shows.
    /// </summary>
    public class ConquestRoom : GameRoom
    {
        public const float CaptureRadius = 2f;
        public const float CaptureTime = 5f;

        private List<CaptureFlagInfo> flags = new List<CaptureFlagInfo>();
        private float nextScoreTime;
        private string shownState;

        public ConquestRoom(string roomName, RoomOptions options)
            : base(roomName, options)
        {
            ScoreTeam = new Dictionary<int, float> { { 0, 0 }, { 1, 0 }, { 2, 0 } };
        }

        public IEnumerable<CaptureFlagInfo> Flags
        {
            get { return flags; }
        }

        public Dictionary<int, float> ScoreTeam { get; private set; }

        public override void LoadLevel()
        {
            base.LoadLevel();
            flags = Level.Instance.GetComponentsInChildren<CaptureFlagInfo>().ToList();
        }

        public override void Service(float delta)
        {
            base.Service(delta);
            if (GameStatus != GameStatusEnum.Started)
            {
                return;
            }
            if (LoadBalancingClient.LocalPlayer.IsMasterClient)
            {
                UpdateCapture(delta);
            }
            ShowFlags();
        }

        private void UpdateCapture(float delta)
        {
            var changed = new Hashtable();
            for (int i = 0; i < flags.Count; i++)
            {
                var flag = flags[i];
                var capturers = GamePlayers.Where(p => p.Alive && p.Team > 0 && Vector2.Distance(p.Position, flag.transform.position) <= CaptureRadius).ToList();
                var teams = capturers.Select(p => p.Team).Distinct().ToList();
                if (teams.Count != 1 || teams[0] == flag.Team)
                {
                    flag.Progress = Mathf.Max(0, flag.Progress - delta / CaptureTime);
                    continue;
                }
                flag.Progress += delta / CaptureTime;
                flag.SetProgressSide(GetSide(teams[0]));
                if (flag.Progress >= 1)
                {
                    changed["Flag" + i] = teams[0];
                    flag.SetSide(GetSide(teams[0]), teams[0]);
                    foreach (var player in capturers)
                    {
                        player.SetCustomProperties(new Hashtable { { PropertyEnum.Score, player.Score + 1 } });
                    }
                }
            }
            if (Time.time >= nextScoreTime)
            {
                nextScoreTime = Time.time + 1f;
                changed["TS1"] = ScoreTeam[1] + flags.Count(f => f.Team == 1);
                changed["TS2"] = ScoreTeam[2] + flags.Count(f => f.Team == 2);
            }
            if (changed.Count > 0)
            {
                SetCustomProperties(changed);
            }
        }

        /// <summary>
        /// Applies the owners and scores of the room properties and hands them to the conquest
        /// panel: "teams_score_text" is {enemy, ally}, "team_mark_colors" one colour per flag.
        /// </summary>
        private void ShowFlags()
        {
            for (int i = 0; i < flags.Count; i++)
            {
                var team = GetCustomProperty<int>("Flag" + i, 0);
                if (team != flags[i].Team)
                {
                    flags[i].SetSide(GetSide(team), team);
                }
            }
            ScoreTeam[1] = GetCustomProperty<float>("TS1", 0f);
            ScoreTeam[2] = GetCustomProperty<float>("TS2", 0f);
            var allyTeam = GameLocalPlayer.Team == 2 ? 2 : 1;
            var state = ScoreTeam[1] + "/" + ScoreTeam[2] + "/" + string.Join(",", flags.Select(f => f.Side));
            if (state == shownState)
            {
                return;
            }
            shownState = state;
            Main.Instance.Data.Set("conquest_panel_state", true);
            Main.Instance.Data.Set("teams_score_text", new[] { ScoreTeam[3 - allyTeam].ToString("0"), ScoreTeam[allyTeam].ToString("0") });
            Main.Instance.Data.Set("team_mark_colors", flags.Select(f => f.Side == SideEnum.Ally ? Color.blue : f.Side == SideEnum.Enemy ? Color.red : Color.white).ToArray());
        }

        private SideEnum GetSide(int team)
        {
            if (team == 0)
            {
                return SideEnum.Neutral;
            }
            return team == GameLocalPlayer.Team ? SideEnum.Ally : SideEnum.Enemy;
        }

        /// <summary>
        /// The team scores are the conquest points; every player ranks by the team's.
        /// </summary>
        protected override void FillScore(Character.EndGameStat stat)
        {
            stat.teamScore = new Dictionary<int, int> { { 0, 0 }, { 1, (int)ScoreTeam[1] }, { 2, (int)ScoreTeam[2] } };
            foreach (var player in stat.players)
            {
                player.realScore = stat.teamScore[player.team];
            }
        }
    }
}

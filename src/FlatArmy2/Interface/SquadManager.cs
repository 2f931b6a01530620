/*
 * Drives the squad setup panel. Service is timer-driven from Update and acts only while the panel
 * is TeamSetupCombat. It reads the shared squad_setup_game_info from Model, shows the game type
 * and map, and lays out one line per player under the no-team parent or a team container. It then
 * rebuilds the friend list with invite buttons. An invite button records a target team and opens
 * the friend list through squad_setup_friends. Picking an online friend sends
 * squad_setup_invite_player and closes the list. A squad-invite private message raises a yes/no
 * message box. Each panel change destroys the player lines, so the next Service rebuilds them.
 */
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2.Interface
{
    public class SquadManager : BaseBindableBehaviour
    {
        [SerializeField]
        private Text gameTypeText;
        [SerializeField]
        private Text mapText;

        [SerializeField]
        private Transform teamOne, teamTwo;
        [SerializeField]
        private SquadPlayerLine linePrefab;
        [SerializeField]
        private SquadEmptyLine lineEmptyPrefab;
        [SerializeField]
        private GameObject loading;

        [SerializeField]
        private FriendInfo friendPrefab;

        [SerializeField]
        private Text message;

        /// <summary>
        /// Created in Awake and serviced from every Update; it is null before Awake, which Update
        /// checks.
        /// </summary>
        private TimersManager timer;
        /// <summary>
        /// Player lines keyed by nickname. Service adds, reparents and removes entries, and
        /// OnPanelChanged destroys all of them. Two players with the same nickname would share one
        /// line.
        /// </summary>
        private Dictionary<string, SquadPlayerLine> playerLines = new Dictionary<string, SquadPlayerLine>();
        /// <summary>
        /// Friend rows keyed by account. A row is reused only when the same key compares equal on a
        /// later UpdateFriends call; otherwise a new row is cloned and the old one destroyed.
        /// </summary>
        private Dictionary<PhotonAccountInfo, FriendInfo> currentRows = new Dictionary<PhotonAccountInfo, FriendInfo>();
        /// <summary>
        /// Indexed by SquadPlayerInfo.Team: 0 is the prefab's own parent (no team), and 1 and 2 are
        /// the team containers. A Team value outside 0..2 throws in Service.
        /// </summary>
        private Transform[] parents;
        /// <summary>
        /// Invite buttons indexed like parents: 0 for the no-team layout, 1 and 2 for each team.
        /// </summary>
        private List<SquadEmptyLine> addPlayerButtons;
        /// <summary>
        /// Team index chosen by the last invite button pressed; it is copied into the invitation
        /// when a friend is picked.
        /// </summary>
        private int currentInviteTeam;

        void Awake()
        {
            // The loading overlay stays up and the friend list stays closed until a Service run
            // finds the chat connected.
            loading.gameObject.SetActive(true);
            Model.Set("squad_setup_friends", false);
            message.text = L._("loading");

            timer = new TimersManager(this);
            teamOne.GetComponentInChildren<Text>().text = L._("team").ToUpper() + " 1";
            teamTwo.GetComponentInChildren<Text>().text = L._("team").ToUpper() + " 2"; 
            
            parents = new[]
            {
                linePrefab.transform.parent,
                teamOne,
                teamTwo
            };

            // Every button starts under the prefab's parent; buttons 1 and 2 are then moved into
            // their team containers, so they hide together with those containers.
            addPlayerButtons = new List<SquadEmptyLine>
            {
                AddInviteButton(0),
                AddInviteButton(1),
                AddInviteButton(2),
            };
            addPlayerButtons[1].transform.SetParent(teamOne);
            addPlayerButtons[2].transform.SetParent(teamTwo);
            
            // Bound last, after addPlayerButtons is filled, because OnPanelChanged indexes it.
            BindChangeField("panel", OnPanelChanged);
        }

        protected void OnEnable()
        {
            // Bound on enable and unbound on disable, so private messages raise no invite question
            // while this panel is inactive.
            Main.Instance.Chat.BindChannelAction("private", OnPMRecived);
        }

        protected void OnDisable()
        {
            Main.Instance.Chat.UnbindChannelAction(OnPMRecived);
        }

        private void OnPMRecived(DalriVex.FSM.ZEventArgs eventInfo)
        {
            Debug.LogWarning("OnPMRecived");
            try
            {
              // A missing argument, a wrong type or a null cast all throw inside the try, and the
              // catch logs the exception instead of letting it escape the chat callback.
              PrivateMessage privateMessage = eventInfo.Args[1] as PrivateMessage;
              if (privateMessage.Type == PrivateMessage.TypeEnum.InviteToSquad)
              {
                             SquadGameInfo info = privateMessage.Message as SquadGameInfo;
                             // The received SquadGameInfo rides along as the message box payload
                             // under the invite_question key, and its master's nickname fills the
                             // question text.
                             MessageContent content = MessageContent.GetWindowYesNo(
                                 "invite_question", 
                                 L._("invite_question", info.Master), 
                                 info);
                             Main.Send("messagebox_show", this, content);
              }
              
            }
            catch(Exception e)
            {
                Debug.LogException(e);
            }
        }
    
        /// <summary>
        /// Hides both team containers, which also hides the team invite buttons inside them, plus
        /// the no-team button. It then destroys every player line so Service recreates them from
        /// the model.
        /// </summary>
        private void OnPanelChanged()
        {
            teamOne.gameObject.SetActive(false);
            teamTwo.gameObject.SetActive(false);
            addPlayerButtons[0].gameObject.SetActive(false);

            foreach (var kvp in playerLines)
            {
                Destroy(kvp.Value.gameObject);
            }

            playerLines.Clear();
        }

        private SquadEmptyLine AddInviteButton(int team)
        {
            var btn = lineEmptyPrefab.Clone(true);
            // Each call captures its own team argument, so every button keeps its own index.
            btn.AddAction(() =>
            {
                currentInviteTeam = team;
                Model.Set("squad_setup_friends", true);
            });

            return btn;
        }

        void Update()
        {
            if (timer != null)
            {
                timer.Service();
            }
        }

        [TimersManager.Timer(1f)]
        private void Service()
        {
            // Nothing runs unless the team setup panel is showing, not even the friend refresh.
            PanelEnum panel = Model.Get<PanelEnum>("panel");
            if (panel != PanelEnum.TeamSetupCombat)
            {
                return;
            }

            // Without game info the squad layout is skipped, but friends and the loading overlay
            // are still refreshed.
            SquadGameInfo info = Model.Get<SquadGameInfo>("squad_setup_game_info");
            if (info != null)
            {
                 
                GameTypeInfo gameType = info.GetGameType();
                Map map = info.GetMap();

                if (gameType != null)
                {
                    gameTypeText.text = gameType.DisplayText;
                }
                else
                {
                    Debug.LogError("[SquadManager] Service() room gametype not found");
                    gameTypeText.text = string.Empty;
                }

                if (map != null)
                {
                    mapText.text = map.DisplayText;
                }
                else
                {
                    Debug.LogError("[SquadManager] Service() room map not found");
                    mapText.text = string.Empty;
                }

                bool teamMode = Helper.IsTeamGametype(info.GameType);
                // Full means exactly 4 players, which is two teams of maxInTeam 2.
                bool fullRoom = info.Players.Count == 4;

                teamOne.gameObject.SetActive(teamMode);
                teamTwo.gameObject.SetActive(teamMode);

                if (teamMode)
                {
                    int countTeam1 = info.Players.Count(o => o.Team == 1);
                    int countTeam2 = info.Players.Count(o => o.Team == 2);
                    int maxInTeam = 2;

                    // A team button shows only to the master, only when the room is not full and
                    // only when that team has fewer than 2 players. For example, with 2 players in
                    // team 1 and 1 in team 2, only team 2's button shows.
                    addPlayerButtons[1].gameObject.SetActive(!fullRoom && info.IsMaster && countTeam1 < maxInTeam);
                    addPlayerButtons[2].gameObject.SetActive(!fullRoom && info.IsMaster && countTeam2 < maxInTeam);
                }
                // The no-team button exists only outside team mode; in team mode it stays hidden.
                addPlayerButtons[0].gameObject.SetActive(!fullRoom && info.IsMaster && !teamMode);

                // Partys
                foreach (var player in info.Players)
                {
                    if (!playerLines.ContainsKey(player.Nickname))
                    {
                        // Only the master gets a remove button, and never on their own line.
                        bool showButton = player.Nickname != CharacterData.Instance.Info.Nickname && info.IsMaster;
                        // A new nickname gets a cloned line; later runs only update that line.
                        playerLines[player.Nickname] = linePrefab.Clone(true);
                        playerLines[player.Nickname].SetupPlayer(player, showButton);
                    }
                    else
                    {
                        playerLines[player.Nickname].UpdatePlayer(player);
                    }

                    // Reparent only when the team changed; Team indexes parents, so it must be 0,
                    // 1 or 2.
                    if (playerLines[player.Nickname].transform.parent != parents[player.Team])
                    {
                        playerLines[player.Nickname].transform.parent = parents[player.Team];
                    }
                }

                // ToArray copies the pairs so entries can be removed during the loop. Lines of
                // players no longer listed are destroyed. The rest move to the top of their
                // parent, which keeps them above an invite button in the same parent.
                foreach (var kvp in playerLines.ToArray())
                {
                    bool found = info.Players.Count(o => o.Nickname == kvp.Key) > 0;
                    if (!found)
                    {
                        Destroy(playerLines[kvp.Key].gameObject);
                        playerLines.Remove(kvp.Key);
                    }
                    else
                    {
                        kvp.Value.transform.SetAsFirstSibling();
                    }
                }
            }

            // Runs even without game info; the overlay stays visible while the chat is
            // disconnected.
            UpdateFriends();
            loading.gameObject.SetActive(!Main.Instance.Chat.IsConnected);
        }

        private void UpdateFriends()
        {
            // With no friends, the list is cleared and the not-found message replaces it.
            if (!Main.Instance.Chat.IsHaveFriends)
            {
                // The rows are destroyed and the map emptied, so no destroyed row is reached later.
                currentRows.ToList().ForEach(o => Destroy(o.Value.gameObject));
                currentRows.Clear();
                message.gameObject.SetActive(true);
                message.text = L._("friends_not_found");
                return;
            }
            else 
            {
                message.gameObject.SetActive(false);
            }

            // Built fresh on each run. Rows of friends still listed are reused, new friends get a
            // cloned row, and rows left only in the old map are destroyed afterwards.
            Dictionary<PhotonAccountInfo, FriendInfo> newRows = new Dictionary<PhotonAccountInfo, FriendInfo>();

            foreach (var friend in Main.Instance.Chat.Friends)
            {
                FriendInfo line;

                if (currentRows.ContainsKey(friend))
                {
                    line = currentRows[friend];
                }
                else
                {
                    line = friendPrefab.Clone(true);
                }

                // Setup also runs on reused rows, so changes of status or level show on every run.
                line.Setup(friend);

                if(friend.Status == ChatUserStatusEnum.Online)
                {
                    PhotonAccountInfo invitedFriend = friend;
                    // The button is set only for online friends. The lambda reads
                    // currentInviteTeam when clicked, so the invitation gets the team of the last
                    // invite button pressed.
                    line.SetupButton(L._("invite"), () =>
                    {
                        SquadPlayerInfo inv = new SquadPlayerInfo();
                        inv.Nickname = invitedFriend.Nickname;
                        inv.Level = (int)invitedFriend.Level;
                        inv.Status = SquadPlayerStatusEnum.Offline;
                        inv.Team = currentInviteTeam;

                        Debug.LogWarning("invite " + invitedFriend.Nickname);
                        InviteToSquad(inv);
                        // Closes the friend list once the invitation is sent.
                        Model.Set("squad_setup_friends", false); 
                    });
                }

                newRows[friend] = line;
            }

            // Rows of friends that dropped out of the list are destroyed before the map is
            // swapped.
            currentRows.Where(o => !newRows.ContainsKey(o.Key))
                    .ToList()
                    .ForEach(o => Destroy(o.Value.gameObject));

            this.currentRows = newRows;

            OrderPlayers();
        }

        private void InviteToSquad(SquadPlayerInfo inv)
        {
            Main.Send("squad_setup_invite_player", null, inv);
        }

        /// <summary>
        /// Sorts rows by status value, highest first, then by level distance from the local
        /// character, and shades alternate rows. Each row in turn becomes the first sibling, so the
        /// last sorted row ends up on top. For example, at local level 10 with online friends at
        /// levels 12 and 7, the sort gives 12 then 7, and 7 is shown above 12.
        /// </summary>
        private void OrderPlayers()
        {
            int index = 0;
            foreach (var row in currentRows.OrderByDescending(o => (int)o.Key.Status).ThenBy(o => Mathf.Abs((int)o.Key.Level - (int)CharacterData.Instance.Info.Level)))
            {
                index++;

                // index starts at 1, so the first sorted row gets the lighter 0.2 grey and the
                // following rows alternate with the darker 0.1.
                if (index % 2 == 0)
                {
                    row.Value.BgImage.color = new Color(0.1f, 0.1f, 0.1f, 0.6f);
                }
                else
                {
                    row.Value.BgImage.color = new Color(0.2f, 0.2f, 0.2f, 0.6f);
                }

                row.Value.transform.SetAsFirstSibling();            
            }
        }
    

    }
}

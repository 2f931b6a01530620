/*
 * Fills a friends panel with one row per friend reported by the chat service, each cloned from a
 * hidden row prefab, and shows a text message instead while the chat is loading or no friends
 * exist. Start sets up the state and bindings, and showing the Friends panel starts a Facebook
 * login. UpdateFriends carries a TimersManager timer attribute and the manager is serviced from
 * Update. It rebuilds rows only while that panel is selected. Rows are kept in a dictionary keyed
 * by account, so rows already on screen are reused between refreshes.
 */
using DalriVex.FSM;
using DalriVex.FlatArmy2.Character;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2.Interface
{
    public class FriendsControl : BaseBindableBehaviour
    {
        public const string InviteButton = "invite_friends_button";

        public Text Message;
        public FriendInfo rowPrefab;

        /// <summary>
        /// Maps each displayed friend's account to its row object, and is replaced as a whole on
        /// every refresh.
        /// </summary>
        private Dictionary<PhotonAccountInfo, FriendInfo> currentRows;
        private TimersManager timer;        
       
        private void Start()
        {
            // The prefab only serves as a template for clones, so it stays hidden.
            rowPrefab.gameObject.SetActive(false);
            Message.text = L._("loading");

            currentRows = new Dictionary<PhotonAccountInfo, FriendInfo>();
            timer = new TimersManager(this);
            
            BindEvent(InviteButton, OnInviteButton);
            BindChangeField("panel", OnPanelChanged);
        }

        private void OnPanelChanged()
        {
            if(Model.Get<PanelEnum>("panel") == PanelEnum.Friends)
            {
                FacebookManager.Login();
            }
        }

        private void Update()
        {
            // Runs the timer manager every frame; the timed UpdateFriends depends on this call.
            timer.Service();
        }

        private void OnInviteButton()
        {
            FacebookManager.InviteFriends();
        }

        [TimersManager.Timer(1, false)]
        private void UpdateFriends()
        {
            // Skips all work while another panel is open, leaving the existing rows as they were.
            if(Model.Get<PanelEnum>("panel") != PanelEnum.Friends)
            {
                return;
            }

            //If chat is loading
            if (Main.Instance.Chat.IsLoading)
            {
                currentRows.ToList().ForEach(o => Destroy(o.Value.gameObject));
                currentRows.Clear();

                Message.gameObject.SetActive(true);
                Message.text = L._("loading");
                return;
            }

            //If not have any friends
            if (!Main.Instance.Chat.IsHaveFriends)
            {
                currentRows.ToList().ForEach(o => Destroy(o.Value.gameObject));
                currentRows.Clear();

                Message.gameObject.SetActive(true);
                Message.text = L._("friends_not_found");
                return;
            }

            //Set info
            Message.gameObject.SetActive(false);
            // Reconciles rows: friends already shown keep their row, new friends get a fresh
            // clone, and every row is refreshed through Setup.
            var newRows = new Dictionary<PhotonAccountInfo, FriendInfo>();
            foreach(var friend in Main.Instance.Chat.Friends)
            {
                FriendInfo row = null;

                if (currentRows.ContainsKey(friend))
                {
                    row = currentRows[friend];
                }
                else
                {
                    row = rowPrefab.Clone<FriendInfo>();
                }

                row.Setup(friend);
                newRows[friend] = row;
            }
            // Rows whose account is no longer in the friend list are destroyed before the map is
            // swapped.
            currentRows.Where(o => !newRows.ContainsKey(o.Key)).ToList().ForEach(o => Destroy(o.Value.gameObject));
            currentRows = newRows;

            OrderPlayers();
        }

        /// <summary>
        /// Sorts by status descending, then level ascending, and moves each row in turn to first
        /// sibling, so the last row in that order ends on top. With A (status 2, level 1), B
        /// (status 2, level 5) and C (status 1), the list reads C, B, A.
        /// </summary>
        private void OrderPlayers()
        {
            var colorIndex = 0;            
            foreach (var row in currentRows.OrderByDescending(o => (int)o.Key.Status).ThenBy(o => o.Key.Level.Value))
            {
                // Alternates backgrounds along the sort order: the first row (index 1) gets the
                // lighter 0.2 grey, the second gets the darker 0.1 grey.
                if ((++colorIndex) % 2 == 0)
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

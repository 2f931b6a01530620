/*
 * Keeps one LeaderboardCard per room player and decides the order the cards slide into. Join and
 * leave events add a rebuild step to LeaderBoardStatusPath, which Update advances, and the rebuild
 * compares the cards against the client's player list. A coroutine then recomputes each card's
 * NewIndex every 0.5 s, and each card animates itself to that row. Bound events switch the cards
 * between a full and a partial width, animated through the same path. At the end of a game an
 * achievement can unlock if the local player took first place shortly before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DalriVex.Center;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    public class LeaderboardView : BaseBindableBehaviour
    {
        public enum LeaderBoardStatusEnum
        {
            Full,

            Partial
        }

        public LeaderboardCard playerCardPrefab;

        private bool isStopped;
        /// <summary>
        /// In non-team modes the ordering loop replaces this list with the sorted one, so
        /// Cards.First() is the leader. In team modes the list keeps creation order.
        /// </summary>
        private List<LeaderboardCard> Cards = new List<LeaderboardCard>();
        /// <summary>
        /// Holds the players the cards were last built from. UpdatePlayersCards compares it with
        /// the client's list to find who joined or left.
        /// </summary>
        private List<BasePlayer> currentPlayers = new List<BasePlayer>();
        private ContinuesPath LeaderBoardStatusPath = new ContinuesPath();
        private float widthMin = 255;
        private float widthMax = 500;

        protected Color colorSelf = new Color32(243, 243, 76, 255);
        protected Color colorEnemy = new Color32(243, 76, 76, 255);
        protected Color colorAlly = new Color32(76, 76, 243, 255);


        /// <summary>
        /// Status starts as Full, the enum's default value.
        /// </summary>
        private LeaderBoardStatusEnum Status { get; set; }

        /// <summary>
        /// Records the current leader, and lastChangeTopPlayer records when the local player took
        /// the lead. A non-local leader gets Single.MinValue, so the 10-second check in
        /// OnCheckEndGame fails for it.
        /// </summary>
        private GamePlayer topPlayer;
        private float lastChangeTopPlayer;
        void Awake()
        {
            // New cards are cloned from this inactive template, so they stay hidden until
            // InitPosition activates them.
            playerCardPrefab.gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            isStopped = false;
            base.OnDestroy();
            if (Main.Instance.PhotonClient != null)
            {
                Main.Instance.PhotonClient.OnPlayerJoined -= PhotonClient_OnPlayerJoined;
                Main.Instance.PhotonClient.OnPlayerLeave -= PhotonClient_OnPlayerLeave;
            }
        }

        private void Update()
        {
            if (LeaderBoardStatusPath != null) LeaderBoardStatusPath.Update();
        }

        public void Start()
        {
            Main.Instance.PhotonClient.OnPlayerJoined += PhotonClient_OnPlayerJoined;
            Main.Instance.PhotonClient.OnPlayerLeave += PhotonClient_OnPlayerLeave;

            BindEvent("open_leaderboard_full", OnOpenFull);
            BindEvent("open_leaderboard_partial", OnOpenPartial);
            BindEvent("change_leader_board_status", OnChangeLeaderBoardStatus);
            BindChangeField("show_end_game_stats", OnCheckEndGame);
            StartCoroutine(OrderingCards());
        }

        private void OnCheckEndGame()
        {
            // The achievement unlocks only when the end-game flag is on and the local player
            // became leader at most 10 seconds earlier. For example, leading since 95 s passes
            // when the flag is set at 103 s, but not at 106 s.
            if(!Main.Instance.Data.GetBool("show_end_game_stats", false) || topPlayer == null || !topPlayer.IsLocal || Time.time - lastChangeTopPlayer > 10) return;
            SGStoreGameServices.UnlockAchievement("CgkIlLHIps8VEAIQEw");
        }

        IEnumerator OrderingCards()
        {
            while (!isStopped)
            {
                yield return new WaitForSeconds(0.5f);
                if (Cards.Count < 1) continue;

                var localPlayer = Main.Instance.PhotonClient.LocalPlayer;

                if (Main.Instance.PhotonClient.CurrentRoom == null)
                    continue;
                
                // Team modes order teams by total score and players by score within each team,
                // with one empty row after each team. Team totals 30 and 20 with two players each
                // give rows 0, 1 and then 3, 4.
                if (Main.Instance.PhotonClient.CurrentRoom.GameType == GameTypeEnum.TeamDeathmatch ||
                    Main.Instance.PhotonClient.CurrentRoom.GameType == GameTypeEnum.Conquest)
                {
                    var teams = Cards.GroupBy(o => o.AttachedPlayer.Team)
                        .Select(o => new
                        {
                            Key = o.Key,
                            cards = o.OrderByDescending(p => p.AttachedPlayer.Score)
                        })
                        .OrderByDescending(o => o.cards.Sum(p => p.AttachedPlayer.Score));


                    var cardIndex = 0;
                    foreach (var item in teams)
                    {
                        foreach (var c in item.cards)
                        {
                            c.NewIndex = cardIndex;
                            

                            // The local player's own row takes colorSelf before any team check.
                            // Team 0 is shown in white, apart from the ally and enemy colours.
                            if (c.AttachedPlayer == localPlayer)
                            {
                                c.SetColor(colorSelf);
                            }
                            else if (item.Key == 0)
                            {
                                c.SetColor(Color.white);
                            }
                            else if (item.Key == localPlayer.Team)
                            {
                                c.SetColor(colorAlly);
                            }
                            else
                            {
                                c.SetColor(colorEnemy);
                            }

                            cardIndex++;
                        }
                        cardIndex++;
                    }
                }
                else
                {
                    // On equal scores, the player whose score changed earlier ranks higher,
                    // because LastChangeScoreTime sorts ascending.
                    var cards = Cards
                        .OrderByDescending(c => c.AttachedPlayer.Score)
                        .ThenBy(o => o.AttachedPlayer.LastChangeScoreTime)
                        .ToList();

                    for (var i = 0; i < cards.Count; i++)
                    {
                        cards[i].NewIndex = i;
                    }

                    Cards = cards;

                    if (topPlayer != Cards.First().AttachedPlayer)
                    {
                        topPlayer = Cards.First().AttachedPlayer;
                        if (topPlayer.IsLocal)
                            lastChangeTopPlayer = Time.time;
                        else
                            lastChangeTopPlayer = Single.MinValue;
                    }
                }
                
                
            }
        }

        private void PhotonClient_OnPlayerLeave(BasePlayer player)
        {
            // The rebuild is added to the status path, so it runs from Update instead of inside
            // the network callback.
            LeaderBoardStatusPath.Add(() =>
            {
                UpdatePlayersCards();
                return Statuses.Next;
            });
        }

        private void PhotonClient_OnPlayerJoined(BasePlayer player)
        {
            LeaderBoardStatusPath.Add(() =>
            {
                UpdatePlayersCards();
                return Statuses.Next;
            });
        }

        void UpdatePlayersCards()
        {
            if (Main.Instance.PhotonClient == null || Main.Instance.PhotonClient.CurrentRoom == null)
                return;
            isStopped = true;
            var players = Main.Instance.PhotonClient.Players;

            var needCreate = players.Except(currentPlayers).ToList();
            var needRemove = currentPlayers.Except(players).ToList();

            needRemove.ForEach(p =>
            {
                Cards.Where(c => c.AttachedPlayer == p).ToList().ForEach(c =>
                {
                    // The card is deactivated first because Destroy takes effect only at the end
                    // of the frame.
                    c.gameObject.SetActive(false);
                    Cards.Remove(c);
                    Destroy(c.gameObject);
                });
            });

            needCreate.ForEach(p =>
            {
                var newCard = Instantiate(playerCardPrefab);
                newCard.transform.SetParentClear(transform);
                // Earlier siblings render beneath later ones, so each new card draws under the
                // existing rows.
                newCard.transform.SetAsFirstSibling();
                newCard.AttachedPlayer = (GamePlayer)p;
                newCard.PlayerName.text = newCard.AttachedPlayer.NickName;
                if (newCard.AttachedPlayer.IsLocal)
                    newCard.SetColor(colorSelf);

                // New cards are laid out at full width here; the loop below sets the board's.
                newCard.InitPosition(Cards.Count, widthMax);

                Cards.Add(newCard);
            });

            (transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                Cards.Count * LeaderboardCard.RowHeight + (Cards.Count - 1) * LeaderboardCard.Spacing);
            // The list is copied so it stays a snapshot. The board above is sized to n rows plus
            // n-1 gaps, so 4 cards give 4*80 + 3*10 = 350.
            currentPlayers = new List<BasePlayer>(players);


            // After a change, every card snaps straight to its list position at the width of the
            // board's state; the ordering loop then animates them into sorted order.
            for (var i = 0; i < Cards.Count; i++)
            {
                Cards[i].InitPosition(i, Status == LeaderBoardStatusEnum.Partial ? widthMin : widthMax);
            }
            isStopped = false;
        }

        public void OnChangeLeaderBoardStatus()
        {
            // Toggling sends the same messages as opening a state directly, so OnOpenFull or
            // OnOpenPartial makes the actual change.
            if (Status == LeaderBoardStatusEnum.Full)
            {
                Main.Send("open_leaderboard_partial", this);
            }
            else if (Status == LeaderBoardStatusEnum.Partial)
            {
                Main.Send("open_leaderboard_full", this);
            }
        }

        void OnOpenFull()
        {
            // Asking for the current state again is ignored, so no extra width animation is added.
            if (Status == LeaderBoardStatusEnum.Full)
                return;

            Status = LeaderBoardStatusEnum.Full;
            AddPath(Status);
        }

        void OnOpenPartial()
        {
            if (Status == LeaderBoardStatusEnum.Partial)
                return;

            Status = LeaderBoardStatusEnum.Partial;
            AddPath(Status);
        }

        void AddPath(LeaderBoardStatusEnum state)
        {
            var duration = 0.3f;
            LeaderBoardStatusPath.Add(p =>
            {
                // Over 0.3 s the width eases between 255 and 500. Opening uses sqrt(k) and closing
                // uses (1-k)^2, and both change fastest at the start. At k=0.25, opening gives
                // c=0.5 and a width of 377.5, while closing gives c=0.5625 and about 392.8.
                var k = Mathf.Clamp01(p.DeltaF / duration);
                float c = 1f;

                if (state == LeaderBoardStatusEnum.Full)
                {
                    c = Mathf.Sqrt(k);
                }
                else if (state == LeaderBoardStatusEnum.Partial)
                {
                    var m = (1 - k);
                    c = m * m;
                }

                var newWidth = Mathf.Lerp(widthMin, widthMax, c);
                foreach (var card in Cards)
                {
                    card.SetWidth(newWidth);
                }

                if (k < 1) return Statuses.Wait;
                return Statuses.Next;
            });
        }
    }
}

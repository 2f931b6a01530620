/*
 * Starts a deathmatch through CombatTests' helpers and attaches a hand-built LeaderboardView. The
 * invulnerable local player then kills every bot. The test checks that the cards cover all players
 * in score order, with their names, scores, positions and widths.
 */
using System.Linq;
using DalriVex.FlatArmy2;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DalriVex.Tests
{
    public class HangarLeaderboardTests : HangarUiTest
    {
        // The match and its scene content as the combat tests start them.
        readonly CombatTests match = new CombatTests();

        /// <summary>
        /// The borrowed CombatTests instance holds its own match, so it is disposed before the base
        /// fixture.
        /// </summary>
        public override void Dispose()
        {
            match.Dispose();
            base.Dispose();
        }

        [Fact]
        public void TheMatchLeaderboardShowsACardPerPlayerRankedByScoreAfterAKill()
        {
            match.StartInHangar();
            match.Play(GameTypeEnum.Deathmatch);
            CombatTests.Respawn();
            var client = Main.Instance.PhotonClient;
            // Invulnerable so that no bot can kill the local player while the match runs.
            client.LocalPlayer.Invulnerable = true;

            var view = Make<LeaderboardView>();
            view.gameObject.AddComponent<RectTransform>();
            view.playerCardPrefab = Part<LeaderboardCard>(view);
            view.playerCardPrefab.gameObject.AddComponent<RectTransform>();
            view.playerCardPrefab.gameObject.AddComponent<CanvasGroup>();
            Parts(view.playerCardPrefab, "PlayerIcon", "PlayerName", "PlayerKda");
            Activate(view);
            EngineLoop.RunFrame();
            Main.Send("open_leaderboard_partial");

            // The bots join one a second; each join rebuilds the cards.
            Assert.True(RunUntil(() => client.CurrentRoom.GamePlayers.Count(o => o.IsBot && o.Alive) == 3, 30));
            var bots = client.CurrentRoom.GamePlayers.Where(o => o.IsBot).ToList();
            foreach (var bot in bots)
                bot.TakeDamage(client.LocalPlayer, Vector3.left, 10000, DamageTypeEnum.Melee);
            RunFor(1.5f);

            var cards = view.GetComponentsInChildren<LeaderboardCard>().Where(o => o.AttachedPlayer != null)
                .OrderBy(o => o.CurrentIndex).ToList();
            Assert.Equal(client.CurrentRoom.GamePlayers.OrderBy(o => o.ID), cards.Select(o => o.AttachedPlayer).OrderBy(o => o.ID));
            // The indexes run 0 to 3, one per player, with no gaps.
            Assert.Equal(Enumerable.Range(0, 4), cards.Select(o => o.CurrentIndex));
            Assert.Same(client.LocalPlayer, cards[0].AttachedPlayer);
            Assert.True(client.LocalPlayer.Score >= 3);
            for (var i = 0; i < cards.Count; i++)
            {
                Assert.Equal(cards[i].AttachedPlayer.NickName, cards[i].PlayerName.text);
                Assert.Equal(cards[i].AttachedPlayer.Score.ToString(), cards[i].PlayerKda.text);
                // Each rank sits 90 units below the one before it, so the card at index 2 is at
                // -180.
                Assert.Equal(-90f * i, ((RectTransform)cards[i].transform).anchoredPosition.y);
                // Collapsed before the bots joined, the board stays so.
                Assert.Equal(255f, ((RectTransform)cards[i].transform).sizeDelta.x);
                if (i > 0)
                    Assert.True(cards[i - 1].AttachedPlayer.Score >= cards[i].AttachedPlayer.Score);
            }
        }
    }
}

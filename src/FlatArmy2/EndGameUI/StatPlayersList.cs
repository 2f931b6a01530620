/*
 * Builds the end-of-match player list. Show first destroys the cards made by its last call. It
 * then takes one Clone of the hidden card prefab for each player of the EndGameStat and hands each
 * its stat, player and report callback. Players are sorted by place ascending, and OrderBy keeps
 * equal places in their given order. Close only hides the list; its cards stay until the next Show
 * destroys them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy2.Character;
using UnityEngine;

namespace DalriVex.FlatArmy2.EndGameUI
{
    /// <summary>
    /// The players of the finished match, one card each by place, with their report buttons.
    /// </summary>
    public class StatPlayersList : MonoBehaviour
    {
        [SerializeField]
        private EndGamePlayerCard cardPrefab;

        private readonly List<EndGamePlayerCard> cards = new List<EndGamePlayerCard>();

        public void Show(EndGameStat stat, Action<EndGamePlayerCard> reportCallback)
        {
            cards.ForEach(o => Destroy(o.gameObject));
            cards.Clear();
            gameObject.SetActive(true);
            cardPrefab.gameObject.SetActive(false);

            foreach (var player in stat.players.OrderBy(o => o.place))
            {
                var card = cardPrefab.Clone(true);
                card.Set(stat, player, reportCallback);
                cards.Add(card);
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}

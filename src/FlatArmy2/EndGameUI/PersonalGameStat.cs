using DalriVex.FlatArmy2.Character;
using UnityEngine;

namespace DalriVex.FlatArmy2.EndGameUI
{
    /// <summary>
    /// The local player's result of the finished match: their card, then the level and the
    /// rating bars filling from the values before the match to the values after.
    /// </summary>
    public class PersonalGameStat : BaseBindableBehaviour
    {
        [SerializeField]
        private EndGamePlayerCard playerCard;

        [SerializeField]
        private CharacterLevelBar levelBar;

        [SerializeField]
        private DivisionLevelBar divisionBar;

        private readonly ContinuesPath path = new ContinuesPath();

        public void Show()
        {
            var stat = Model.Get("update_end_game_stats") as EndGameStat;
            gameObject.SetActive(true);
            path.Clear();
            if (stat == null)
            {
                return;
            }

            playerCard.Set(stat, stat.localPlayer, null, true);
            levelBar.AddPath(path, stat.characterStat);
            divisionBar.AddPath(path, stat.eloStat);
        }

        public void Close()
        {
            // The bars jump to their end values when the window goes before they finish.
            if (path.Count > 0)
            {
                path.Clear();
                levelBar.Finish();
                divisionBar.Finish();
            }
            gameObject.SetActive(false);
        }

        private void Update()
        {
            path.Update();
        }
    }
}

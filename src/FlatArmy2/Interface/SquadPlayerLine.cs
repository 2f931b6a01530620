/*
 * One player row in the squad list. UpdatePlayer writes the "[level] nickname" label, picks the
 * status sprite and colours the local player yellow. SetupPlayer also wires the remove button to
 * send squad_setup_remove_player with that nickname.
 */
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character;
using System.Linq;

namespace DalriVex.FlatArmy2.Interface
{
    public class SquadPlayerLine : MonoBehaviour
    {
        [SerializeField]
        private Image status;
        [SerializeField]
        private Text nickname;
        [SerializeField]
        private Button btnRemove;

        [SerializeField]
        private Sprite[] statuses;

        public void SetupPlayer(SquadPlayerInfo info, bool showButton)
        {
            UpdatePlayer(info);

            btnRemove.gameObject.SetActive(showButton);
            btnRemove.onClick.RemoveAllListeners();
            btnRemove.onClick.AddListener(() =>
            {
                Main.Send("squad_setup_remove_player", null, info.Nickname);
            });
        }

        public void UpdatePlayer(SquadPlayerInfo info)
        {
            nickname.text = string.Format("[{0}] {1}", info.Level, info.Nickname);
            // The status value indexes statuses. An out-of-range value or a null entry falls back
            // to the first sprite, and an empty array makes First throw.
            status.sprite = statuses.ElementAtOrDefault((int)info.Status) ?? statuses.First();
            nickname.color = info.Nickname == CharacterData.Instance.Info.Nickname
                ? Color.yellow
                : Color.white;
        }
    }
}

using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2.Interface
{
    /// <summary>
    /// One friend row: level, nickname and chat status, with an optional action button.
    /// </summary>
    public class FriendInfo : MonoBehaviour
    {
        public Image BgImage;

        [SerializeField]
        private Image status;
        [SerializeField]
        private Text nickname;
        [SerializeField]
        private Button button;
        [SerializeField]
        private Text buttonText;

        [SerializeField]
        private Sprite[] statuses;

        /// <summary>
        /// Shows the friend and hides the button; SetupButton shows it again.
        /// </summary>
        public void Setup(PhotonAccountInfo info)
        {
            nickname.text = string.Format("[{0}] {1}", info.Level, info.Nickname);
            status.sprite = statuses.ElementAtOrDefault((int)info.Status);
            button.gameObject.SetActive(false);
        }

        public void SetupButton(string text, Action action)
        {
            buttonText.text = text;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => action());
            button.gameObject.SetActive(true);
        }
    }
}

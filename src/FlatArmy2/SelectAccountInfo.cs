/*
 * Fills one account card's texts from an AccountInfo and wires its button to pass that same
 * AccountInfo to the given callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2
{
    public class SelectAccountInfo : MonoBehaviour
    {
        [SerializeField] Text Nickname;
        [SerializeField] Text Level;
        [SerializeField] Text Device;
        [SerializeField] Button SelectButton;

        public void Fill(AccountInfo data, Action<AccountInfo> onClick)
        {
            Nickname.text = data.Nickname;
            this.Level.text = data.Level.ToString();
            this.Device.text = data.Device_Model;
            // Removing old listeners means a reused card calls only the latest callback, and the
            // button is re-enabled whatever its earlier state.
            SelectButton.onClick.RemoveAllListeners();
            SelectButton.onClick.AddListener(() => { onClick(data); });
            SelectButton.interactable = true;
        }
    }
}

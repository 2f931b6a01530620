/*
 * Shows an account picker. The show event carries a list of AccountInfo and a description, and one
 * card is cloned from the hidden prefab per account before the canvas fades in. Close, bound to
 * the back button, destroys the cards and hides the canvas. Picking a card turns off input on the
 * group and sends the select event with that account. The later select-button event shows
 * enableWindow and fades the picker out. Update moves the canvasGroup alpha toward 1 or 0 as
 * needOpen says, and deactivates the canvas once alpha reaches 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character;
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    public class SelectAccountWindow : BaseBindableBehaviour
    {
        public const string ShowSelector = "show_account_selector_window";
        public const string SelectButton = "select_account_btn";
        public const string BackButton = "select_accout_back";

        [SerializeField] SelectAccountInfo infoPrefab;
        [SerializeField] Text Description;
        [SerializeField] GameObject canvasObj;
        [SerializeField] CanvasGroup canvasGroup;
        [SerializeField] GameObject enableWindow;

        bool needOpen;
        List<SelectAccountInfo> currentCards = new List<SelectAccountInfo>();

        void Start()
        {
            BindEvent(ShowSelector, OnReciveInfos);
            BindEvent(SelectButton, OnButton);
            BindEvent(BackButton, Close);

            canvasObj.SetActive(false);
            infoPrefab.gameObject.SetActive(false);

            needOpen = false;

            enableWindow.SetActive(false);
        }

        void Update()
        {
            if (needOpen)
            {
                // At four units per second, a full fade from 0 to 1 takes a quarter second.
                if (canvasGroup.alpha < 1.0)
                    canvasGroup.alpha = Mathf.Clamp01(canvasGroup.alpha + Time.deltaTime * 4);
            }
            else
            {
                if (canvasGroup.alpha > 0.0)
                    canvasGroup.alpha = Mathf.Clamp01(canvasGroup.alpha - Time.deltaTime * 4);
                else if (canvasObj.activeSelf)
                    canvasObj.SetActive(false);
            }
        }

        void OnReciveInfos(ZEventArgs args)
        {
            try
            {
                // Input is turned back on here because a card click turns it off.
                canvasGroup.interactable = true;
                canvasGroup.blocksRaycasts = true;
                // A second request before Close replaces the earlier cards.
                currentCards.ForEach(o => Destroy(o.gameObject));
                currentCards = new List<SelectAccountInfo>();
                // Args[0] must be a List<AccountInfo> and Args[1] a string; a wrong type or short
                // array throws and is only logged, leaving any cards made so far.
                var list = (List<AccountInfo>)args.Args[0];
                foreach (var accountInfo in list)
                {
                    var card = infoPrefab.Clone(true);
                    card.Fill(accountInfo, OnButtonClick);
                    currentCards.Add(card);
                }
                Description.text = ((string)args.Args[1]).ToUpper();
                canvasObj.SetActive(true);
                needOpen = true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        void Close()
        {
            currentCards.ForEach(o => Destroy(o.gameObject));
            needOpen = false;
            // Close hides the canvas at once instead of fading it out.
            canvasObj.SetActive(false);
        }

        void OnButtonClick(AccountInfo info)
        {
            // Input stays off until the next show event, so a second pick can't be sent meanwhile.
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            Main.Send(SelectButton, this, info);
        }

        void OnButton()
        {
            enableWindow.SetActive(true);
            needOpen = false;
        }
    }
}

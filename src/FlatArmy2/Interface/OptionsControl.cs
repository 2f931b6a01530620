/*
 * Drives the options panel, which holds per-language buttons, a sticker type selector, music,
 * effects and blood toggles, links to the policy, terms and bug report panels, and Facebook and
 * game services buttons, all driven through model keys and bound events. Awake creates the
 * language buttons and then wires the selection tree used by direction and action buttons. The
 * handlers depend on the tree's indexes: tab 0 holds the main settings and tab 1 the language
 * buttons. Picking a language opens a yes/no message box, and the answer arrives through the
 * messagebox_closed event, which applies the language and loads a scene. Connection state reaches
 * the account buttons through events that are subscribed only while the component is enabled.
 */
using DalriVex.Center;
using DalriVex.FSM;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2.Interface
{
    public class OptionsControl : BaseHangarPanel
    {
        /// <summary>
        /// Event names bound to the two account buttons, also used to build their visibility,
        /// enabled and text keys.
        /// </summary>
        public static class Events
        {
            public const string Facebook = "facebook_btn";
            public const string Gpgs = "gpgs_btn";
        }

        private static class Fields
        {
            public const string TutorialCombat = "tutorial_combat_toggle";
            public const string TutorialCraft = "tutorial_craft_toggle";
            public const string TutorialPerks = "tutorial_perks_toggle";
            public const string StickType = "sticks_type_selector";
        }

        /// <summary>
        /// Pairs a language with its icon; the serialized list of these decides which language
        /// buttons Awake creates.
        /// </summary>
        [System.Serializable]
        public class LocaleItem
        {
            public Options.LanguageEnum Language;
            public Sprite Icon;
        }

        /// <summary>
        /// Getter and setter pair that lets one toggle handler flip any boolean option.
        /// </summary>
        private delegate bool DGetter();
        private delegate void DSetter(bool value);

        [SerializeField]
        private ButtonControl localePrefab;

        [SerializeField]
        private List<LocaleItem> LocalItems;

        [SerializeField]
        private List<Toggle> tabs;
        [SerializeField]
        private SelectionTarget selectionRoot;
        
        private List<StickerInfo> stickersTypes;
        private Options.LanguageEnum selectedLanguage;      

        private List<TabInfo> tabsInfo;

        public override PanelEnum Panel { get { return PanelEnum.Options; } }

        private void Awake()
        {
            localePrefab.gameObject.SetActive(false);
            foreach (var item in LocalItems)
            {
                // Each clone gets the data name "locale_" plus the language name, which ties its
                // text key and its click event together.
                var newLocale = Instantiate(localePrefab);
                newLocale.dataName = "locale_" + item.Language.ToString();

                newLocale.transform.Find("icon").GetComponent<Image>().sprite = item.Icon;

                newLocale.transform.SetParentClear(localePrefab.transform.parent);

                // Copied to a local so that the click lambda opens the message for this item's
                // language.
                var lang = item.Language;
                Model.Set(ButtonControl.GetTextKey(newLocale.dataName), lang.ToString());
                BindEvent(newLocale.dataName, () => { OpenMessage(lang); });

                newLocale.gameObject.SetActive(true);

                // Registers the button in the Interface tab's selection list so direction buttons
                // can reach it. This has to happen before SetupSelectors rebinds that tab's click
                // events.
                selectionRoot.Childs[1].Childs.Add(newLocale.GetComponent<SelectionTarget>());
            }

            ConfigStickers();

            // Standalone builds hide both account buttons.
            if(Main.Platform == PlatformTypeEnum.Standalone)
            {
                Model.Set(ButtonControl.GetVisibleKey(Events.Gpgs), false);
                Model.Set(ButtonControl.GetVisibleKey(Events.Facebook), false);
            }      

            SetupSelectors();
        }

        private void OpenMessage(Options.LanguageEnum lang)
        {
            // Kept until the message box closes, because the closed event carries only the box id
            // and the result.
            selectedLanguage = lang;
            Main.Send("messagebox_show", this, MessageContent.GetWindowYesNo("change_language", L._("select_lang_question", lang.ToString())));
        }

        protected override void Start()
        {
            // Handlers are bound before base.Start runs, and the button texts are refreshed after
            // it.
            BindEvent("messagebox_closed", OnLanguageChanged);
            BindEvent("report_bug", () => { Main.Instance.PanelSelect(PanelEnum.ReportBug); });
            BindEvent("terms_of_use", () => { Main.Instance.PanelSelect(PanelEnum.TermsOfUse); });
            BindEvent("policy", () => { Main.Instance.PanelSelect(PanelEnum.PrivacyPolicy); });

            BindEvent(Events.Facebook, OnFacebook);
            BindEvent(Events.Gpgs, OnGpgs);
            
            base.Start();

            UpdateGPG();
            UpdateFacebookButtonText(FacebookManager.IsLoggedIn);
        }

        private void ConfigStickers()
        {
            // Builds one entry per sticker enum value, sorted by integer value.
            stickersTypes = Helper.GetEnumValues<StickerTypeEnum>().Select(o => new StickerInfo() { Type = o }).OrderBy(o => (int)o.Type).ToList();

            // The selector index is set to the enum's integer value, which matches the list
            // position only when the values run 0, 1, 2 without gaps.
            Model.Set(ListItemSelector.IndexDataname(Fields.StickType), (int)Options.StickersType);
            Model.Set(ListItemSelector.ValuesDataname(Fields.StickType), stickersTypes.Cast<ISelectorItem>().ToList());

            // ControlsChanged runs on every change of the selector, and once right away to sync
            // and log the initial state.
            BindChangeField(Fields.StickType, ControlsChanged);

            ControlsChanged();
        }

        private void ControlsChanged()
        {
            // When the model has no selection yet, falls back to the entry for the stored option;
            // otherwise a differing choice is written back to Options.
            var value = (StickerInfo)Model.Get(Fields.StickType);

            if (value == null)
            {
                value = stickersTypes.FirstOrDefault(o => o.Type == Options.StickersType);
            }
            else if (Options.StickersType != value.Type)
            {
                Options.StickersType = value.Type;
            }

            Analytics.LogOptions("ControlsChanged", ((int)value.Type).ToString());            
        }
        
        private void OnGpgs()
        {
            SGStoreGameServices.Connect();
        }

		private void OnEnable()
		{
            // Subscriptions are paired with OnDisable so a disabled panel gets no callbacks;
            // UpdateGPG here picks up connections that changed while the panel was hidden.
            SGStoreGameServices.OnConnectResult += SGStoreGameServicesOnConnectResult;
            FacebookManager.OnLoginResult += UpdateFacebookButtonText;
            UpdateGPG();
        }

        private void OnDisable()
        {
            SGStoreGameServices.OnConnectResult -= SGStoreGameServicesOnConnectResult;
            FacebookManager.OnLoginResult -= UpdateFacebookButtonText;
        }

		private void SGStoreGameServicesOnConnectResult(bool result)
		{
            UpdateGPG();
        }

		private void UpdateGPG()
        {
            // Once connected, the button is disabled and reads as connected; until then it stays
            // clickable and offers to connect.
            if (SGStoreGameServices.IsConnected)
            {
                Model.Set(ButtonControl.GetEnabledKey(Events.Gpgs), false);
                Model.Set(ButtonControl.GetTextKey(Events.Gpgs), L._("connected"));
            }
            else
            {
                Model.Set(ButtonControl.GetEnabledKey(Events.Gpgs), true);
                Model.Set(ButtonControl.GetTextKey(Events.Gpgs), L._("connect"));
            }            
        }

        private void OnFacebook()
        {
            // Logout updates the text at once, while login waits for the OnLoginResult event to
            // call UpdateFacebookButtonText.
            if (FacebookManager.IsLoggedIn)
            {
                FacebookManager.Logout();

                UpdateFacebookButtonText(false);
            }
            else
            {
                FacebookManager.Login();
            }
        }

        private void UpdateFacebookButtonText(bool state)
        {
            if (state)
            {
                Model.Set(ButtonControl.GetTextKey(Events.Facebook), L._("logout"));
            }
            else
            {
                Model.Set(ButtonControl.GetTextKey(Events.Facebook), L._("connect"));
            }
        }

        protected override void OnPanelChanged(ZEventArgs args)
        {
            base.OnPanelChanged(args);

            // Changes that only concern the message box id are ignored, so opening the language
            // question does not reset the tab.
            if (args != null && args.Args.Length > 0 && ((string)args.Args[0]) == "current_messagebox_id")
            {
                return;
            }

            // Each time the Options panel is shown, the Facebook text is refreshed and the first
            // tab is selected.
            if (Model.Get<PanelEnum>("panel") == PanelEnum.Options)
            {
                UpdateFacebookButtonText(FacebookManager.IsLoggedIn);
                tabs[0].isOn = true;
            }
        }

        private void OnLanguageChanged(ZEventArgs args)
        {
            // Acts only on the language question when its result is 0. After the language is set,
            // the main screen is selected and the scene with build index 2 is loaded.
            if (args.Args[0].ToString() == "change_language" && ((int)args.Args[1]) == 0)
            {
                Options.SetLanguage(selectedLanguage, s => 
                {
                    Main.Instance.PanelSelect(PanelEnum.MainScreen);
                    SceneManager.LoadScene(2);
                });
            }
        }

        /// <summary>
        /// Action and direction buttons are forwarded to the selection tree, which calls the
        /// per-item handlers wired in SetupSelectors.
        /// </summary>
        protected override void OnActionButton(ActionButtonsEnum btn)
        {
            selectionRoot.CallButtonAction(btn);
        }

        #region Selection    

        private void SetupSelectors()
        {
            // tabsInfo runs parallel to selectionRoot.Childs, so a child index doubles as a tab
            // index.
            tabsInfo = new List<TabInfo>();
            selectionRoot.Childs.ForEach(c => tabsInfo.Add(c.GetComponent<TabInfo>()));

            //Tab Main
            selectionRoot.Childs[0].SetChildSelection(OrientationEnum.Vertical, null, null);

            // Main tab child indexes are 1 for sticker type, 2 for music, 3 for effects, 4 for
            // blood and 5 for the row of link buttons; reordering those scene objects breaks this
            // wiring.
            selectionRoot.Childs[0].Childs[1].OnDirectionAction = StickersSelector;
            selectionRoot.Childs[0].Childs[2].OnDirectionAction = (dir) => OptionsSelector(dir, () => Options.SoundMusic, o => Options.SoundMusic = o);
            selectionRoot.Childs[0].Childs[2].OnButtonAction = (btn, i) => OptionsButtonsAction(btn, () => Options.SoundMusic, o => Options.SoundMusic = o);
            selectionRoot.Childs[0].Childs[3].OnDirectionAction = (dir) => OptionsSelector(dir, () => Options.SoundEffects, o => Options.SoundEffects = o);
            selectionRoot.Childs[0].Childs[3].OnButtonAction = (btn, i) => OptionsButtonsAction(btn, () => Options.SoundEffects, o => Options.SoundEffects = o);
            selectionRoot.Childs[0].Childs[4].OnDirectionAction = (dir) => OptionsSelector(dir, () => Options.IsBloodEnabled, o => Options.IsBloodEnabled = o);
            selectionRoot.Childs[0].Childs[4].OnButtonAction = (btn, i) => OptionsButtonsAction(btn, () => Options.IsBloodEnabled, o => Options.IsBloodEnabled = o);
            selectionRoot.Childs[0].Childs[5].OnDirectionAction = (dir) => BotSelector(dir, selectionRoot.Childs[0].Childs[5]);
            selectionRoot.Childs[0].Childs[5].OnButtonAction = BotButtonsAction;

            //Tab Interface
            selectionRoot.Childs[1].SetChildSelection(OrientationEnum.Vertical, null, null);
            selectionRoot.Childs[1].ReBindChildsClickEvents();

            //Root (tabs)
            selectionRoot.SetChildSelection(OrientationEnum.Horizontal, (i) => OnTabSelected(selectionRoot.ChildIndex), null);
            selectionRoot.ReBindChildsClickEvents();
            OnTabSelected(selectionRoot.ChildIndex);                   
        }

        void OnTabSelected(int index)
        {
            var tabInfo = tabsInfo[index];
            // Hides every secondary checkmark, then shows only the selected tab's.
            tabsInfo.Where(o => o.SecondaryCheckmark != null).ToList().ForEach(o => o.SecondaryCheckmark.SetActive(false));
            if(tabInfo.SecondaryCheckmark != null)
            {
                tabInfo.SecondaryCheckmark.SetActive(true);
            }
        }

        /// <summary>
        /// Rebinds depth first, children before their parent; a node without children returns
        /// without rebinding.
        /// </summary>
        private void ReBindChildsClickEventsRecursive(SelectionTarget selection)
        {
            if(selection.Childs.Count == 0)
            {
                return;
            }

            foreach(var child in selection.Childs)
            {
                ReBindChildsClickEventsRecursive(child);
            }

            selection.ReBindChildsClickEvents();
        }

        private bool BotButtonsAction(ActionButtonsEnum btn, int childIndex)
        {
            // While a blocking window is registered in the data, the handler returns false and
            // does nothing; the option and sticker handlers use the same guard.
            if (Main.Instance.Data.Get("blocking_window", null) != null)
            {
                return false;
            }

            if (btn == ActionButtonsEnum.Enter)
            {
                // Enter opens the privacy policy for child 0, terms of use for child 1 and bug
                // report for child 2; any other index still returns true.
                switch (childIndex)
                {
                    case 0:
                        Main.Instance.PanelSelect(PanelEnum.PrivacyPolicy);
                        break;
                    case 1:
                        Main.Instance.PanelSelect(PanelEnum.TermsOfUse);
                        break;
                    case 2:
                        Main.Instance.PanelSelect(PanelEnum.ReportBug);
                        break;
                }

                return true;
            }

            return false;
        }

        private bool OptionsButtonsAction(ActionButtonsEnum btn, DGetter get, DSetter set)
        {
            if (Main.Instance.Data.Get("blocking_window", null) != null)
            {
                return false;
            }

            // Enter flips the option through the getter and setter, so music that is on becomes
            // off.
            if (btn == ActionButtonsEnum.Enter)
            {
                set.Invoke(!get.Invoke());
                return true;
            }

            return false;
        }

        private bool OptionsSelector(DirectionButtonsEnum dir, DGetter get, DSetter set)
        {
            if (Main.Instance.Data.Get("blocking_window", null) != null)
            {
                return false;
            }

            switch (dir)
            {
                // Left and right both flip the value, so either direction toggles: with blood off,
                // pressing Left turns it on.
                case DirectionButtonsEnum.Right:
                case DirectionButtonsEnum.Left:
                    set.Invoke(!get.Invoke());                    
                    break;
                default:
                    return false;
            }

            return true;
        }

        protected override void OnDirectionButton(DirectionButtonsEnum dir)
        {
            selectionRoot.CallDirectionAction(dir);
        }

        private bool StickersSelector(DirectionButtonsEnum dir)
        {
            if (Main.Instance.Data.Get("blocking_window", null) != null)
            {
                return false;
            }

            switch (dir)
            {
                case DirectionButtonsEnum.Right:
                    // Steps the selector's index key up or down rather than setting the option
                    // directly.
                    Model.Inc(ListItemSelector.IndexDataname(Fields.StickType));
                    break;
                case DirectionButtonsEnum.Left:
                    Model.Dec(ListItemSelector.IndexDataname(Fields.StickType));
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Moves the highlight across the link row, clamped to its ends. With 3 children at index
        /// 2, Right gives 3, clamped to 2; at 0, Left gives -1, clamped to 0. Each child's state is
        /// then reset so that only the chosen one is active.
        /// </summary>
        private bool BotSelector(DirectionButtonsEnum dir, SelectionTarget selection)
        {
            int index = selection.ChildIndex;

            switch (dir)
            {
                case DirectionButtonsEnum.Left:
                    index--;
                    break;
                case DirectionButtonsEnum.Right:
                    index++;
                    break;
                default:
                    return false;
            }

            int count = selection.Childs.Count;
            selection.ChildIndex = Mathf.Clamp(index, 0, count - 1);
            for (int i = 0; i < count; i++)
            {
                selection.Childs[i].ChangeState(i == selection.ChildIndex);
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Adds a text label to an InputField on the same object; Input looks the component up on every
    /// access, and RequireComponent keeps it present.
    /// </summary>
    [RequireComponent(typeof(InputField))]
    public class CustomInputField : MonoBehaviour
    {
        public Text LabelText;

        public InputField Input
        {
            get
            {
                return GetComponent<InputField>();
            }
        }
    }
}

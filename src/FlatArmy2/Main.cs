/*
 * Acts as the app's root object, which stays alive across scene loads and holds the shared state
 * model, the state machine and the network clients. The first Awake sets the static Instance, adds
 * the helper components, creates the AccountManager and then calls Init. Init fills Data, loads
 * the options, subscribes to field changes and registers every game state. Start enters InitState,
 * and each frame Update services the state machine, the offline client, the timers and the async
 * work. Events go out through Send, first to the state machine and then to the listeners on Data.
 * Two timer methods save the account and upload it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DalriVex.Center;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine;
using UnityEngine.SceneManagement;
using DalriVex.FSM;

namespace DalriVex.FlatArmy2
{
    public class Main : MonoBehaviour
    {
		private OfflineClient offlineClient;
		private OnlineClientManager onlineManager;

        private HashSet<string> missedLocalizations = new HashSet<string>();
        private DateTime pauseTime;
        private TimersManager timer;



        #region Variables
        /// <summary>
        /// Joins the parts with dots; for example, a cheater on a test server gets
        /// "mobile.cheater.test.12", and a normal player gets "mobile.12".
        /// </summary>
        public static string ActualProtocolVersion
        {
            get
            {
                List<string> versionParts = new List<string>();
                versionParts.Add("mobile");
                
                if (CharacterData.Instance.IsCheater)
                    versionParts.Add("cheater");

                if (Options.IsServerTest)
                    versionParts.Add("test");

                versionParts.Add(12.ToString());
                return string.Join(".", versionParts.ToArray());
            }
        }

        public static string MarketLink
        {
            get
            {
                return "market://details?id=" + Bundle.identifier;
            }
        }

        /// <summary>
        /// True when the remote stats give a build number above the local Android build; a missing
        /// stat reads as 0, so the version is then never invalid.
        /// </summary>
        public static bool IsVersionInvalid()
        {
            int buildNumberRemote = StuffHolder.Stats.GetInt("Character", "serverVersionAndroid", 0);
            return buildNumberRemote > Bundle.buildNuimberAndroid;
        }
        public static PlatformTypeEnum Platform 
        {
            get
            {
                return PlatformTypeEnum.Mobile;
            }
        }

        #endregion
            
        internal void AddMissedLocalization(string key)
        {
            if(!string.IsNullOrEmpty(key) && !missedLocalizations.Contains(key))
            {
                missedLocalizations.Add(key);
            }
        }
       
		/// <summary>
		/// Disconnects any earlier offline client before replacing it and asks the online manager
		/// to rebuild its client, so both modes start fresh.
		/// </summary>
		public void InitClient()
		{
			if(offlineClient != null)
			{
				offlineClient.Disconnect();
			}
			offlineClient = new OfflineClient();
            onlineManager.ReInitClient();
		}
        #region MyRegion
        public static Main Instance { get; private set; }

        public ZData Data { get; protected set; }

        public StateMachine StateMachine { get; private set; }

        /// <summary>
        /// Offline when the player chose offline mode, or while storage_loaded_locally is unset or
        /// true; its default is true, so the game counts as online only once that flag is set to
        /// false.
        /// </summary>
        public bool IsOfflineMode
        {
			get
			{
				return Data.Get("selected_online_status", CombatModeEnum.Online) == CombatModeEnum.Offline || Data.Get("storage_loaded_locally", true);
			}
		}

		public Client PhotonClient 
		{
			get
			{
				// Callers get the offline client, which stays null until InitClient has run, or
				// the online manager's client, depending on the current mode.
				if (IsOfflineMode)
					return offlineClient;
				return onlineManager.PhotonClient;
			}
		}

        public OnlineClientManager OnlineClient
        {
            get
            {
                return onlineManager;
            }
        }

        public ChatManager Chat { get; private set; }

        public MainInputController InputManager { get; private set; }
        #endregion

        public PanelEnum CurrentPanel
        {
            get
            {
                return Data.Get<PanelEnum>("panel");
            }
        }

        private void Awake()
        {
            // Only the first instance sets itself up; later copies disable themselves, so extra
            // Main objects in reloaded scenes stay inert (no Start, Update or OnDisable).
            if (Instance != null)
            {
                enabled = false;
                return;
            }

            Debug.Log("Application.persistentDataPath " + Application.persistentDataPath);
            // Instance is set before Init, because Options.LoadSettings reads Main.Instance.Data
            // during Init.
            DontDestroyOnLoad(this.gameObject);
            timer = new TimersManager(this);
            Instance = this;
            gameObject.AddComponent<InGameLog>();
            gameObject.AddComponent<MessageBox>();
            gameObject.AddComponent<SceneLoadingFader>();
            gameObject.AddComponent<IapManager>();

            onlineManager = gameObject.AddComponent<OnlineClientManager>();
            Chat = gameObject.AddComponent<ChatManager>();            
            InputManager = gameObject.AddComponent<MainInputController>();

            // The account manager must exist before the save timers below first call
            // CharacterDataLayer.Manager.
            CharacterDataLayer.Manager = new AccountManager();
            pauseTime = DateTime.UtcNow;            
            Init();
            InGameLog.CheckLogVolume();
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
            AsyncOperations.Stop();
        }

		void Start()
		{
			StateMachine.ChangeState("InitState");
		}

        private void OnDestroy()
        {
        }

        #region Save
        /// <summary>
        /// Runs on its timer schedule; the AccountManager writes to prefs only when NeedSave has
        /// marked a change since the last write.
        /// </summary>
        [TimersManager.Timer(1, false)]
        private void SaveUpdate()
        {
            CharacterDataLayer.Manager.Update();
        }

        private bool SetFromPush<T>(Dictionary<string, object> data, string key, Action<T> setter)
        {
            return SetFromPush<T>(data, key, o => true, setter);
        }

        /// <summary>
        /// Returns true when the key is absent or the value was set, and false after a failed
        /// condition or cast, which is logged. For example, a boxed long read as int fails the cast
        /// and returns false without calling the setter.
        /// </summary>
        private bool SetFromPush<T>(Dictionary<string, object> data, string key, Func<T, bool> condition, Action<T> setter)
        {
            if (data.ContainsKey(key))
            {
                try
                {
                    if (condition((T)data[key]))
                    {
                        setter((T)data[key]);
                    }
                    else
                    {
                        Debug.LogErrorFormat("Condition was not met. key:{0} value:{1}", key, data[key]);
                        return false;
                    }
                }
                catch (InvalidCastException ex)
                {
                    Debug.LogErrorFormat("Can't cast [key:{0} value:{1}] to type {2}. {3}", key, data[key], typeof(T).FullName, ex);
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Uploads only when a character is loaded and ready; Upload itself sends only when a
        /// change is pending. The log is stored on every tick.
        /// </summary>
        [TimersManager.Timer(15, false)]
        private void SaveUpload()
        {
            if (CharacterData.Instance != null && CharacterData.Instance.IsReady)
            {
                CharacterDataLayer.Manager.Upload();
            }
            InGameLog.StoreLog();
        }
        
        #endregion
#region MainScreen sounds
        /// <summary>
        /// Triggered by any change to "panel"; top_menu_button becomes 0 on the main screen and 1
        /// on other panels.
        /// </summary>
        private void OnPanelChange(ZEventArgs args)
        {
            PanelEnum panel = Data.Get<PanelEnum>("panel");
            bool isMainScreen = panel == PanelEnum.MainScreen;
            if (isMainScreen)
            {
                SoundManager.PlayUISoundByName("char_scene/panel_close");                
            }
            else
            {
                SoundManager.PlayUISoundByName("char_scene/panel_open");
            }
            Data.Set("top_menu_button", isMainScreen ? 0 : 1);
        }
        #endregion

        protected void Init()
        {
            Debug.LogFormat("[Screen] size: {0}*{1}, dpi: {2}", Screen.width, Screen.height, Screen.dpi);            

            CustomTypes.Register();

            // Draws one random byte, so the secret key is a value from 0 to 255 that is new on
            // every launch.
            byte[] keyByte = new byte[1];
            using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(keyByte);
            }
            ServerSettings.secretKey = keyByte[0];
            
            // Data has to be created before Options.LoadSettings and before the field
            // subscriptions below, all of which write to it or listen on it.
            Data = new ZData();

            Options.LoadSettings();

            // Init web
            WebClient.Init();

            Data.AddChangeFieldEvent("panel", OnPanelChange);
            Data.AddChangeFieldEvent("current_selected_item", OnNewItemEquip);

            //State Machine
            StateMachine = new StateMachine();
            StateMachine.Add(new InitState());
            StateMachine.Add(new LoadDataState());
            StateMachine.Add(new HangarState());
            StateMachine.Add(new EnterGameState());
            StateMachine.Add(new JoinRoomState());
            StateMachine.Add(new CombatState());
            StateMachine.Add(new RewardState());
            StateMachine.Add(new TutorialCombatState());
            StateMachine.Add(new RegistrationState());
            StateMachine.Add(new LoadFailedState());
            StateMachine.Add(new LoginState());
            StateMachine.Add(new SquadSetupState());
            StateMachine.Add(new JoinSquadRoomState());
        }

        internal static void UpdateNotification(int id, string message, int minutes)
        {
            // The delay is the given minutes plus one second; for example, 5 gives 5:01.
            TimeSpan scheduled = new TimeSpan(0, minutes, 1);
            SGNotification.SendNotification(id, scheduled, Bundle.name, message, Color.white, true, true, true, string.Empty);
        }

        #region Events
        /// <summary>
        /// Equips the selected weapon or armor; for any other value nothing is equipped, but the
        /// model-update event is still sent.
        /// </summary>
        private void OnNewItemEquip(ZEventArgs args)
        {
            object item = Data.Get("current_selected_item");

            if (item is WeaponItem)
            {
                CharacterData.Instance.ArmoryInfo.EquipWeapon(item as WeaponItem);                
            }

            if (item is ArmorItem)
            {
                CharacterData.Instance.ArmoryInfo.EquipArmor(item as ArmorItem);                
            }

            Send("update_character_model", this);
        }
        /// <summary>
        /// Select new panel in main screen
        /// </summary>
        /// <param name="panel"></param>
        public void PanelSelect(PanelEnum panel)
        {
            Data.Set("main_menu", false);
            // Stored as an int; writing it fires OnPanelChange through the subscription made in
            // Init.
            Data.Set("panel", (int)panel);
        }
        /// <summary>
        /// Send Message to root
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="args"></param>
        public static void Send(string eventName, object sender = null, params object[] args)
        {

            // The state machine sees the event before the Data listeners do; both need Instance to
            // be set, so Send cannot run before the first Awake.
            Main.Instance.StateMachine.Event(eventName, args);
            Main.Instance.Data.EventManager.Invoke(eventName, sender, args);

        }

        public static void SendMessage(MessageContent content)
        {
            Send("messagebox_show", null, content);
        }

        public static void SendNotifyMessage(string text)
        {
            Send("messagebox_show", null, MessageContent.GetWindow("notify", text, "ok"));
        }
        #endregion

        private void OnApplicationPause(bool paused)
        {
            // Ending the session on pause and starting it again on resume keeps time spent in the
            // background out of the session.
            if(paused)
            {
                pauseTime = DateTime.UtcNow;
                if (CharacterData.Instance != null)
                    CharacterData.Instance.SessionEnd();

            }
            else if((DateTime.UtcNow - pauseTime).TotalSeconds > 30*60)
            {
                // After more than 1800 seconds (30 minutes) in the background, the game reloads
                // the connecting scene and restarts from InitState instead of resuming the
                // session.
                SceneManager.LoadScene((int)LevelEnum.Connecting);
				
				StateMachine.ChangeState("InitState");
            }
            else
            {
                if (CharacterData.Instance != null)
                    CharacterData.Instance.SessionStart();
            }
        }

        void Update()
        {
            StateMachine.Service();
            // The offline client exists only after InitClient and is advanced by the frame's delta
            // time.
            if (offlineClient != null)
			{
				offlineClient.Service(Time.deltaTime);
			}
            
            timer.Service();
			AsyncOperations.Update();            
        }
    }
}

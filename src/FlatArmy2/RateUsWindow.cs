/*
 * Runs a rate-the-game prompt that a hangar window manager queues. Check decides whether the
 * prompt should show, and Open raises the rate_us_window_state flag in the model. Each of the
 * three bound response buttons writes PlayerPrefs and then closes. Yes opens the market link and,
 * like Never, stores rategame as 1, which keeps Check false from then on. Later stores the current
 * UTC time so that Check waits 24 hours. Closing clears the state flag and raises OnWindowClosed
 * for the manager.
 */
using System;
using UnityEngine;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2
{
    public class RateUsWindow : BaseBindableBehaviour, IHangarWindow
    {       
        public static class Events
        {
            public const string ButtonResponseYes = "rate_response_yes";
            public const string ButtonResponseLater = "rate_response_later";
            public const string ButtonResponseNever = "rate_response_never";
        }

        public static class Fields
        {
            public const string RateGameStatus = "rategame";
            public const string RateGamelater = "rategame_later";
            public const string RateWindowState = "rate_us_window_state";
        }


        public event Action<IHangarWindow> OnWindowClosed;
        bool needShow = false;

        void Start()
        {
            HangarWindowManager.Instance.Register(this);
            // The window starts hidden until Open sets this flag.
            Model.Set(Fields.RateWindowState, false);

            BindEvent(Events.ButtonResponseYes, OnButtonYes);
            BindEvent(Events.ButtonResponseLater, OnButtonLater);
            BindEvent(Events.ButtonResponseNever, OnButtonNever);
        }

        void OnButtonYes()
        {            
            Application.OpenURL(Main.MarketLink);
            PlayerPrefs.SetInt(Fields.RateGameStatus, 1);
            PlayerPrefs.Save();
            OnClose();
        }

        void OnButtonLater()
        {
            PlayerPrefs.SetString("rategame_later", DateTime.UtcNow.ToString());
            PlayerPrefs.Save();
            OnClose();
        }

        void OnButtonNever()
        {
            PlayerPrefs.SetInt("rategame", 1);
            PlayerPrefs.Save();
            OnClose();
        }

        void OnClose()
        {
            needShow = false;
            Model.Set(Fields.RateWindowState, false);
            if (OnWindowClosed != null)
                OnWindowClosed(this);
        }

        bool IsTimeToReShow()
        {
            // With no stored time, the string of default(DateTime) is used, which lies in year 1,
            // so the 24-hour test passes; a string that fails to parse also counts as time to show
            // again.
            var timeStr = PlayerPrefs.GetString(Fields.RateGamelater, default(DateTime).ToString());
            DateTime time = DateTime.UtcNow;
            if (!DateTime.TryParse(timeStr, out time))
                return true;

            // For example, Later pressed at 10:00 UTC keeps this false until 10:00 UTC the next
            // day.
            return (DateTime.UtcNow - time).TotalHours >= 24;
        }

        #region IHangarWindow

        public bool IsNeedShow
        {
            get { return needShow; }
        }

        public int Index
        {
            // A constant index reported to the window manager; the special offer panel reports 5.
            get { return 3; }
        }

        public void Check()
        {
            // All four must hold: not Standalone, level 4 or more, no stored yes or never, and 24
            // hours past any Later.
            needShow = Main.Platform != PlatformTypeEnum.Standalone               
                && (int)CharacterData.Instance.Info.Level >= 4
                && PlayerPrefs.GetInt(Fields.RateGameStatus, 0) == 0
                && IsTimeToReShow();
        }

        public void Open()
        {
            if (Main.Platform == PlatformTypeEnum.Standalone)
                return;

            Model.Set(Fields.RateWindowState, true);
        }
        #endregion
    }

}

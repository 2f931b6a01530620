/*
 * Mission-select tutorial of six steps, shown while the character is on the MissionSelect stage.
 * Open starts step 0, which highlights the battle button. The next steps switch the mission tab to
 * Online, Friends and Offline in turn, then point at play. The click on play runs the last step,
 * which finishes the stage, sets up the character and starts an offline battle.
 */
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using System.Linq;

namespace DalriVex.FlatArmy2
{
	class TutorialMissions : TutorialBaseWindow, IHangarWindow
	{
		#region  Constants

		private const string SELECT_BATTLE_TYPE = "select_battle_type";
		private const string SELECT_MAP = "current_selected_map";

		#endregion  Constants

		protected override TutorStatesEnum CurrentState { get { return TutorStatesEnum.MissionSelect; } }

		protected override void CreateTutorialList()
		{
			stepActionList = new System.Collections.Generic.List<System.Action>()
			{
				OpenBattleScreen,
				OpenOnlineBattleTab,
				OpenFriendBattleTab,
				OpenOfflineBattleTab,
				StartBattle,
				OnBattleButtonPressed
			};
		}

		protected virtual void Start()
		{
			HangarWindowManager.Instance.Register(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			HangarWindowManager.Instance.Remove(this);
		}
		
		void IHangarWindow.Check()
		{
			if (CharacterData.Instance.TutorOnStage(CurrentState))
			{
				needShow = true;
			}
		}

		void IHangarWindow.Open()
		{
			NextStepTutorial();
		}

		void OpenBattleScreen()
		{
			Model.Set("panel", PanelEnum.MainScreen);
			Model.Set("main_menu", false);

			SlectButton("battle");
			ShowMessage(GirlSide.Left, 10);
		}

		void OpenOnlineBattleTab()
		{
			Model.Set("panel", PanelEnum.Missions);
			Main.Send("set_mission_type_tab", null,CombatModeEnum.Online);

			ShowMessage(GirlSide.Right, 20);
			SlectObject("Online");

			// A click anywhere on the fullscreen button advances to the next tab.
			GoNextAtClickToObject("fullscreen");
		}

		void OpenFriendBattleTab()
		{
			Main.Send("set_mission_type_tab", null,CombatModeEnum.Friends);

			ShowMessage(GirlSide.Left, 40);
			SlectObject("Friends");

			GoNextAtClickToObject("fullscreen");
		}

		void OpenOfflineBattleTab()
		{
			Main.Send("set_mission_type_tab", null, CombatModeEnum.Offline);

			ShowMessage(GirlSide.Right, 30);
			SlectObject("Offline");

			GoNextAtClickToObject("fullscreen");
		}

		void StartBattle()
		{
			ShowMessage(GirlSide.Left, 60);
			SlectObject("play");
		}

		void OnBattleButtonPressed()
		{
			uiPanel.VisibleBlackOut(false);
			// The stage is completed here directly, not through SkipTutorial.
			CharacterData.Instance.TutorCompleteStage(CurrentState);
			// Sets level 2 and one free skill point, then requests a save of the changed
			// character.
			CharacterData.Instance.Info.Level.Value = 2;
			CharacterData.Instance.FreeSkillPoint = 1;
			CharacterDataLayer.Manager.NeedSave(true);
			Main.Instance.Data.Set("selected_online_status", CombatModeEnum.Offline);
			// FirstOrDefault gives null when no map has the key "u4_city", and that null is then
			// stored as the selection.
			ISelectorItem map = StuffHolder.Maps.FirstOrDefault(o => o.Key == "u4_city");
			Model.Set(SELECT_MAP, map);
			Main.Send("play");
		}
	}
}

/*
 * Skills tutorial of seven steps for the Skills stage. It leads from the main screen through the
 * menu to the skill panel, then highlights and selects the first skill card. It grants three
 * weapons at the apply step, applies the skills and returns with the back button. It ends on the
 * main screen with the offline mission tab set. Converted accounts see messages 90 and 91 in place
 * of 10 and 80. The final fullscreen click runs NextStepTutorial past the list, which completes
 * the stage through SkipTutorial.
 */
using DalriVex.FlatArmy2.Character;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DalriVex.FlatArmy2
{
	class TutorialSkills : TutorialBaseWindow, IHangarWindow
	{
		#region  Constants

		public const string groupOpened = "tutorial_skills_group_opened";

		#endregion  Constants

		protected override TutorStatesEnum CurrentState { get { return TutorStatesEnum.Skills; } }

		protected override void CreateTutorialList()
		{
			stepActionList = new System.Collections.Generic.List<System.Action> 
			{
				OpenMenu, // 0
				SelectButtonSkils,	// 1
				OpenSkillPanel,	// 2
				SelectTree,	// 3
				SelectApply,	// 4
				SelectExit,	// 5
				GoBattle,	// 6
			};
		}

		void Start()
		{
			HangarWindowManager.Instance.Register(this);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			HangarWindowManager.Instance.Remove(this);
		}

		void IHangarWindow.Open()
		{
			NextStepTutorial();
		}

		void IHangarWindow.Check()
		{
			if (CharacterData.Instance.TutorOnStage(CurrentState))
			{
				needShow = true;
			}
		}

		void OpenMenu()
		{
			Model.Set("panel", PanelEnum.MainScreen);
			Model.Set("main_menu", false);
			
			uiPanel.FingerMoveToObject("back", 0);
			if (CharacterData.Instance.ConvertedAccount)
			{
				ShowMessage(GirlSide.Right, 90);
			}
			else
			{
				ShowMessage(GirlSide.Right, 10);
			}
			SlectButton("back");
		}

		void SelectButtonSkils()
		{
			Model.Set("main_menu", true);
			if (CharacterData.Instance.ConvertedAccount)
			{
				ShowMessage(GirlSide.Right, 90);
			}
			else
			{
				ShowMessage(GirlSide.Right, 10);
			}
			SlectObject("skills");
		}

		void OpenSkillPanel()
		{
			Model.Set("panel", PanelEnum.Skills);
			Model.Set("main_menu", false);
			
			uiPanel.VisibleBlackOut(false);
			ShowMessage(GirlSide.Left, 20, 170, false);
			GoNextAtClickToObject("fullscreen");
		}

		void SelectTree()
		{
			SlectObject("skill_tree");
			GlowSkill("skill_card_1", true);
			// A click on the card both selects the skill, as a real left click would, and advances
			// to the next step.
			GoNextAtClickToObject("skill_card_1", () => { ClickSkill("skill_card_1"); NextStepTutorial(); });
			ShowMessage(GirlSide.Right, 40, 170, false);
		}

		void ClickSkill(string name)
		{
			// Finds the card through the RectTransform its LinkerRect registered under "linker_"
			// plus name, so the card must be linked and must carry a SkillCard.
			var rect = Model.Get<RectTransform>(LinkerRect.GetDataName(name));
			var skillCard = rect.gameObject.GetComponent<Interface.SkillCard>();
			skillCard.Selection.OnClickEventSelf(PointerEventData.InputButton.Left);
		}

		void GlowSkill(string name, bool glow)
		{
			var rect = Model.Get<RectTransform>(LinkerRect.GetDataName(name));
			var skillCard = rect.gameObject.GetComponent<Interface.SkillCard>();
			skillCard.SpecialSelection.gameObject.SetActive(glow);
		}

		void SelectApply()
		{
			GlowSkill("skill_card_1", false);
			SlectButton("skill_apply_button");
			ShowMessage(GirlSide.Left, 60, -10);

			// The weapons are granted when this step starts, before the player presses apply.
			CharacterData.Instance.AddNewWeapon("sniperrifle1");
			CharacterData.Instance.AddNewWeapon("launcher1");
			CharacterData.Instance.AddNewWeapon("shotgun1");
		}

		void SelectExit()
		{
			// The pointer over the apply button only advanced the tutorial, so the apply action is
			// sent here.
			Main.Send("skill_apply_button", this, null);
			ShowMessage(GirlSide.Right, 70);
			uiPanel.FingerMoveToObject("back", 0);
			SlectButton("back");
		}

		void GoBattle()
		{
			Main.Send("notifications_update", this);
			Main.Send("set_mission_type_tab", null, CombatModeEnum.Offline);

			Model.Set("panel", PanelEnum.MainScreen);

			if (CharacterData.Instance.ConvertedAccount) {
				ShowMessage(GirlSide.Left, 91);				
			} else {
				ShowMessage(GirlSide.Left, 80);
			}
			GoNextAtClickToObject("fullscreen");
		}
	}
}

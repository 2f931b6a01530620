/*
 * Craft tutorial. Check shows it only to a character on the Craft stage at level 3 or higher,
 * after granting one rare item of each subtype 0–3 that is missing. Open points at the back
 * button. Each click then runs the next of three steps: opening the main menu, opening the craft
 * panel with a rare item selected, and finally crafting and completing the stage.
 */
using DalriVex.FlatArmy2.Character;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	class TutorialCraft : TutorialBaseWindow, IHangarWindow
	{
		#region  Constants

		public const string groupOpened = "tutorial_skills_group_opened";

		#endregion  Constants

		protected override TutorStatesEnum CurrentState { get { return TutorStatesEnum.Craft; } }

		protected override void CreateTutorialList()
		{
			stepActionList = new List<Action>
			{
				SelectButtonCraft,
				InfoCraft,
				Craft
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
			// Resets the step so that the click on the back button advances to step 0.
			Step = -1;
			Model.Set("panel", PanelEnum.MainScreen);
			Model.Set("main_menu", false);
			uiPanel.FingerMoveToObject("back", 0);

			ShowMessage(GirlSide.Right, 10);
			SlectButton("back");
		}

		void IHangarWindow.Check()
		{
			bool isCharacterUpperThanLevel3 = CharacterData.Instance.Info.Level >= 3;
			if (CharacterData.Instance.TutorOnStage(this.CurrentState))
			{
				if (isCharacterUpperThanLevel3)
				{
					for (int subtype = 0; subtype < 4; subtype++)
					{
						InventoryItem itemInfo = new InventoryItem();
						itemInfo.Rarity = Rarity.Rare;
						itemInfo.ItemSubtype = subtype;
						itemInfo.Amount = 1;
						// Only subtypes with none in the inventory receive the single item, so
						// repeated checks add nothing more.
						if (CharacterData.Instance.GetInventoryItemsAmount(itemInfo) <= 0)
						{
							CharacterData.Instance.ChangeInventoryItemsAmount(itemInfo);
						}
					}
					needShow = true;
				}
			}
		}

		void SelectButtonCraft()
		{
			Model.Set("main_menu", true);
			ShowMessage(GirlSide.Right, 10);
			SlectObject("craft");
		}

		void InfoCraft()
		{
			Model.Set("panel", PanelEnum.Craft);
			Model.Set("main_menu", false);
			Main.Send("craft_window_select_item", null, Rarity.Rare, true);
			uiPanel.VisibleBlackOut(false);
			ShowMessage(GirlSide.Left, 30);
			SlectButton("do_craft");
		}

		void Craft()
		{
			Main.Send("do_craft", null);
			// SkipTutorial is the normal finish here: it hides the panel, marks the stage complete
			// and closes the window.
			SkipTutorial();
		}
	}
}

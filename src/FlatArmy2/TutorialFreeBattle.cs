/*
 * Tutorial stage, chosen in the inspector, that has no steps of its own and completes from game
 * events bound in Start. A "play" event completes the stage and requests a craft rebuild. For the
 * CruftFreeBattle stage, opening the upgrade window adds a path action that skips the tutorial and
 * then clears the path.
 */
using DalriVex.FlatArmy2.Character;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	class TutorialFreeBattle : TutorialBaseWindow, IHangarWindow
	{
		[SerializeField]
		private TutorStatesEnum stage;

		#region Overrides of BaseTutorialWindow
		protected override TutorStatesEnum CurrentState { get { return stage; } }

		protected override void CreateTutorialList()
		{
			// With an empty list, any NextStepTutorial call goes straight to SkipTutorial.
			stepActionList = new System.Collections.Generic.List<System.Action>();
		}
		#endregion

		private void Start()
		{
			HangarWindowManager.Instance.Register(this);

			BindEvent("play", new DZEvent(OnCombatModeSelect));
			BindEvent("open_upgrade_window", new DZEvent(OnOpenWindow));
		}

		private void OnCombatModeSelect(ZEventArgs args)
		{
			if (CharacterData.Instance.TutorOnStage(this.CurrentState))
			{
				CharacterData.Instance.TutorCompleteStage(this.CurrentState);
				Main.Send("rebuild_craft");
			}
		}

		private void OnOpenWindow(ZEventArgs args)
		{
			if (CharacterData.Instance.TutorOnStage(this.CurrentState) && stage == TutorStatesEnum.CruftFreeBattle)
			{
				path.Add(() =>
				{
					SkipTutorial();
					path.Clear();
				});
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			HangarWindowManager.Instance.Remove(this);
		}

		void IHangarWindow.Open() { }

		void IHangarWindow.Check()
		{
			if (CharacterData.Instance.TutorOnStage(this.CurrentState))
			{
			}
		}
	}
}

/*
 * Base for step-by-step hangar tutorials. A subclass fills stepActionList with one action per
 * step, and each NextStepTutorial call resets the panel, advances Step and runs the matching
 * action, which usually shows a localized message and points at a linked UI object. Clicking that
 * pointer calls NextStepTutorial again, so the steps chain through user clicks. Running past the
 * last action calls SkipTutorial, which marks the stage complete and raises OnWindowClosed.
 */
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
	abstract class TutorialBaseWindow : BaseBindableBehaviour
	{
		#region  Fields
		[SerializeField]
		protected TutorialUIPanel uiPanel;

		protected ContinuesPath path = new ContinuesPath();

		protected bool needShow;
		/// <summary>
		/// List actions make by step
		/// </summary>
		protected List<Action> stepActionList;

		string currentKeyButton = string.Empty;
		/// <summary>
		/// -1 means no step has run yet; the first NextStepTutorial call makes it 0.
		/// </summary>
		protected int Step = -1;
		string currentMessege = "NoMessages";
		#endregion

		public event Action<IHangarWindow> OnWindowClosed;

		/// <summary>
		/// Sets current Step of tutorial.
		/// </summary>
		public void SetTutorialStep(int value)
		{
			Step = value;
		}

		public int Index { get { return 4; } }

		public bool IsNeedShow { get { return needShow; } }

		protected abstract TutorStatesEnum CurrentState { get; }

		protected virtual void Awake()
		{
			uiPanel.gameObject.SetActive(false);
			uiPanel.setPath(path);
		}

		protected virtual void Update()
		{
			if (path != null)
			{
				path.Update();
			}
		}

		//_______TutorialMachine_______

		protected void NextStepTutorial()
		{
			currentMessege = "NoMessages";
			
			if (stepActionList == null)
			{
				CreateTutorialList();
			}

			if (uiPanel)
			{
				uiPanel.gameObject.SetActive(true);
				uiPanel.RemmoviAllListener();
				uiPanel.HideAllPointer();
			}

			Step++;

			// Turns off the glow that SlectButton switched on for the previous step's button.
			if (currentKeyButton != string.Empty)
			{
				Model.Set(ButtonControl.GetGlowKey(currentKeyButton), false);
				currentKeyButton = string.Empty;
			}

			// Example: with three actions, the fourth call raises Step to 3, and 3 > 3 is false,
			// so the tutorial is skipped instead.
			if (stepActionList.Count > Step)
			{
				if (uiPanel && uiPanel.gameObject)
				{
					uiPanel.VisibleBlackOut(true);
					uiPanel.VisibleFinger(false);
					uiPanel.AnyButtonHide();
				}
				stepActionList[Step]();
			}
			else
			{
				SkipTutorial();
			}

			// Logged as the step plus the message id the step showed, e.g. "0_10", or "NoMessages"
			// if it showed none.
			Log(Step.ToString());
		}

		public virtual void SkipTutorial()
		{
			uiPanel.Hide();
			CharacterData.Instance.TutorCompleteStage(CurrentState);
			OnClose();
		}

		protected virtual void DefautClickPointer()
		{
			NextStepTutorial();
		}

		protected void SlectObject(string key, Action onClick = null)
		{
			if (onClick == null)
			{
				onClick = DefautClickPointer;
			}
			// Earlier listeners on the pointer's button are removed, so only this step's handler
			// runs on a click.
			Button button = uiPanel.PointerMoveToObject(key).GetComponent<Button>();
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() =>
			{
				onClick();
			});
		}

		protected void SlectButton(string key)
		{
			currentKeyButton = key;
			Model.Set(ButtonControl.GetGlowKey(key), true);
			SlectObject(key);
		}

		protected void GoNextAtClickToObject(string key, Action onClick = null)
		{
			if (onClick == null)
			{
				onClick = DefautClickPointer;
			}
			// Click handlers are cleared from every pointer first, so only the button placed over
			// key reacts.
			uiPanel.RemoveClickAllPointer();
			uiPanel.ButtonMoveToObject(key, onClick);
		}

		protected void ShowMessage(GirlSide side, int id, float verticalOffset = 0, bool isShowArrow = true)
		{
			uiPanel.gameObject.SetActive(true);
			uiPanel.VisibleBlackOut(true);
			uiPanel.ShowMessage(side, Message(CurrentState, id), verticalOffset, isShowArrow);
			currentMessege = id.ToString();
		}

		protected void Log(string message)
		{
			Analytics.LogTutorial(CurrentState.ToString(), message + "_" + currentMessege);
		}

		protected string Message(TutorStatesEnum state, int id)
		{
			// Example: the Skills state with id 40 gives the key "tutorial_skills_40".
			return L._(string.Format("tutorial_{0}_{1}", state.ToString().ToLower(), id));//tutorial_back_3
		}

		protected abstract void CreateTutorialList();

		protected void OnClose()
		{
			needShow = false;
			if (OnWindowClosed != null)
			{
				OnWindowClosed(this as IHangarWindow);
			}
		}
	}
}

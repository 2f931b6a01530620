/*
 * Shows level-up popups one at a time. Opening with an argument shows just that reward item.
 * Opening with none gathers the pending character, Elo, weapon and skill-group lists from the
 * shared Data, clears those fields and queues the items in that order. OnStartOpen lays out the
 * window by the current item's type. OnEndClose either dequeues the next item and opens again, or,
 * with the queue empty, clears the window's state and the blocking_window field. Confirm or Cancel
 * closes the window only while it is open and is the blocking window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DalriVex.FSM;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;

namespace DalriVex.FlatArmy2.Interface
{
	public class LevelupPopupWindow : BaseSliding
	{
		public static class Events
		{
			public const string OpenLevelupPopupWindow = "open_levelup_popup_window";
			public const string CloseLevelupPopupWindow = "close_levelup_popup_window";
			public const string CompleteLevelupPopupWindows = "complete_levelup_popup_windows";
		}

		/// <summary>
		/// The four LevelUpInfo fields hold List&lt;IRewardItem&gt; values that OnOpen reads and
		/// then nulls.
		/// </summary>
		public static class Fields
		{
			public const string CharacterLevelUpInfo = "character_levelup_info";
			public const string EloLevelUpInfo = "elo_levelup_info";
			public const string WeaponLevelUpInfo = "weapon_levelup_info";
			public const string SkillGroupLevelUpInfo = "skill_group_levelup_info";
			public const string LevelupPopupWindowState = "levelup_popup_window_state";
		}

		[SerializeField]
		Text header;

		[SerializeField]
		GameObject iconObject;

		[SerializeField]
		Image itemIcon;

		[SerializeField]
		GameObject particles;
		
		[SerializeField]
		GameObject rewardContainer;

		[SerializeField]
		RewardInfo rewardPrefab;

		[SerializeField]
		CharacterLevelup characterLevelup;

		[SerializeField]
		SkillGroupLevelup skillgroupLevelup;

		[SerializeField]
		WeaponLevelup weaponLevelup;

		/// <summary>
		/// Reward rows cloned for the current Elo item; destroyed and cleared at each OnStartOpen.
		/// </summary>
		List<GameObject> rewards;

		/// <summary>
		/// Items waiting after currentItem; filled only when OnOpen gathers from Data.
		/// </summary>
		Queue<IRewardItem> needShow;
		IRewardItem currentItem;

		/// <summary>
		/// Returned by State; set just before each OnChange call so the new value is what gets
		/// applied.
		/// </summary>
		bool localState;
		protected override string DataName
		{
			get { return Fields.LevelupPopupWindowState; }
		}

		protected override bool State
		{
			get { return localState; }
		}

		protected override void Start()
		{
			base.Start();

			// The prefab itself stays hidden; AddReward clones it once per reward.
			rewardPrefab.gameObject.SetActive(false);
			rewards = new List<GameObject>(2);

			BindEvent(Events.OpenLevelupPopupWindow, OnOpen);
			BindEvent(Events.CloseLevelupPopupWindow, OnClose);
			Main.Instance.InputManager.OnActionButtonPressed += OnActionButtonPressed;

			// The window starts closed.
			OnClose();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Main.Instance.InputManager.OnActionButtonPressed -= OnActionButtonPressed;
		}

		void OnOpen(ZEventArgs args)
		{
			currentItem = null;
			needShow = new Queue<IRewardItem>();

			// An explicit item bypasses the Data lists, so only that item is shown; if it is not
			// an IRewardItem, currentItem stays null.
			if (args.Args.Length > 0)
			{
				currentItem = args.Args[0] as IRewardItem;
			}
			else
			{
				var all = new List<IRewardItem>();

				// Characters
				var characterLvlUps = Main.Instance.Data.Get<List<IRewardItem>>(Fields.CharacterLevelUpInfo);
				if (characterLvlUps != null)
					all.AddRange(characterLvlUps);
				
				// Each field is nulled after reading so the same level-ups are not shown again on
				// the next open.
				Main.Instance.Data.Set(Fields.CharacterLevelUpInfo, null);
						
				// Elo
				var eloLvlUps = Main.Instance.Data.Get<List<IRewardItem>>(Fields.EloLevelUpInfo);
				if (eloLvlUps != null)
					all.AddRange(eloLvlUps);
				
				Main.Instance.Data.Set(Fields.EloLevelUpInfo, null);
			
				// Weapons
				var weaponLvlUps = Main.Instance.Data.Get<List<IRewardItem>>(Fields.WeaponLevelUpInfo);
				if (weaponLvlUps != null)
					all.AddRange(weaponLvlUps);

				Main.Instance.Data.Set(Fields.WeaponLevelUpInfo, null);
				
				// Skill groups
				var skillGrLvlUps = Main.Instance.Data.Get<List<IRewardItem>>(Fields.SkillGroupLevelUpInfo);
				if (skillGrLvlUps != null)
					all.AddRange(skillGrLvlUps);
				
				Main.Instance.Data.Set(Fields.SkillGroupLevelUpInfo, null);

				// Queue order is characters, Elo, weapons, then skill groups; the first item
				// becomes current.
				needShow = new Queue<IRewardItem>(all);
				if (needShow.Count > 0)
					currentItem = needShow.Dequeue();
			}

			// With nothing to show (no usable argument, or all four lists null or empty), the
			// window stays closed.
			if (currentItem == null)
				return;

			// Marks this window as the blocking window, which OnActionButtonPressed checks before
			// reacting.
			localState = true;
			Main.Instance.Data.Set(DataName, true);
			Main.Instance.Data.Set("blocking_window", this);
		}

		void OnClose()
		{
			particles.SetActive(false);
			localState = false;
			OnChange();
		}

		protected override void OnStartOpen()
		{
			if (currentItem == null)
			{
				Debug.LogError("Display item is null");
				return;
			}

			SoundManager.PlayUISoundByName("levelup");

			header.text = currentItem.DisplayName;
			iconObject.SetActive(false);
			characterLevelup.gameObject.SetActive(false);
			skillgroupLevelup.gameObject.SetActive(false);
			weaponLevelup.gameObject.SetActive(false);
			// Rows from a previous Elo item are destroyed before the new item is laid out.
			rewards.ForEach(o => Destroy(o));
			rewards.Clear();

			if (currentItem is LevelUpContent)
			{
				characterLevelup.gameObject.SetActive(true);
				characterLevelup.Show((currentItem as LevelUpContent).Level);
				// Character level-ups hide the reward list; the Elo branch sets its visibility
				// from the reward count.
				rewardContainer.SetActive(false);
			}
			else if (currentItem is SkillGroupItem)
			{
				skillgroupLevelup.gameObject.SetActive(true);
				skillgroupLevelup.Show(currentItem as SkillGroupItem);
			}
			else if (currentItem is WeaponItem)
			{
				weaponLevelup.gameObject.SetActive(true);
				weaponLevelup.Show(currentItem as WeaponItem);
			}
			else if (currentItem is EloRewardContent)
			{
				iconObject.SetActive(true);
				itemIcon.sprite = currentItem.Icon;

				var elo = currentItem as EloRewardContent;
				// The container shows only when there is at least one reward.
				rewardContainer.SetActive(elo.Rewards.Count > 0);
				foreach (var pair in elo.Rewards)
				{
					AddReward(pair);
				}
			}
			else
			{
				iconObject.SetActive(true);
				itemIcon.sprite = currentItem.Icon;
			}

			particles.SetActive(true);
		}

		protected override void OnEndClose()
		{
			currentItem = null;
			characterLevelup.gameObject.SetActive(false);
			
			// An empty queue ends the sequence and releases blocking_window; otherwise the next
			// item becomes current and localState is set true to open again.
			if (needShow == null || needShow.Count == 0)
			{
				Main.Instance.Data.Set(DataName, false);
				Model.Set("blocking_window", null);
			}
			else
			{
				currentItem = needShow.Dequeue();
				localState = true;
				OnChange();
			}
		}

		/// <summary>
		/// Lays out one row. A null sprite shows only the full-width text, or nothing if the text
		/// is empty. A sprite alone uses the large icon. A sprite with text uses the small icon
		/// plus the label.
		/// </summary>
		void AddReward(KeyValuePair<Sprite, string> reward)
		{
			var item = rewardPrefab.Clone();
			rewards.Add(item.gameObject);

			if (reward.Key == null)
			{
				item.imageObject.SetActive(false);
				item.imageTextObject.SetActive(false);

				if (string.IsNullOrEmpty(reward.Value))
				{
					item.textObject.SetActive(false);
				}
				else
				{
					item.textObject.SetActive(true);
					item.textFull.text = reward.Value;
				}
				
				return;
			}

			item.textObject.SetActive(false);

			if (string.IsNullOrEmpty(reward.Value))
			{
				item.imageObject.SetActive(true);
				item.imageTextObject.SetActive(false);
				item.iconFull.sprite = reward.Key;
			}
			else
			{
				item.imageObject.SetActive(false);
				item.imageTextObject.SetActive(true);
				item.icon.sprite = reward.Key;
				item.label.text = reward.Value;
			}
		}

		void OnActionButtonPressed(ActionButtonsEnum btn)
		{
			// Ignores buttons unless this window is open and is the current blocking window, so
			// presses meant for another window pass by.
			if (!Main.Instance.Data.GetBool(DataName))
				return;
			if (!ReferenceEquals(Main.Instance.Data.Get("blocking_window", null), this))
				return;

			if (btn == ActionButtonsEnum.Confirm || btn == ActionButtonsEnum.Cancel)
			{
				// Both Confirm and Cancel close; the close event is bound to OnClose.
				Main.Send(Events.CloseLevelupPopupWindow, this);
			}
		}
	}
}

/*
 * Provides badge views that show or hide their own game object depending on whether the character
 * has something to check. Each view works out IsNeedShow in Start and again each time the
 * notifications_update event is raised. Code that changes skills, armory items or free points must
 * raise that event for the badges to refresh. The slot views filter by one slot or damage type.
 * The armory and skill tree views cover their whole area, and the main view combines their two
 * static checks.
 */
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FSM;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2 {
	abstract class BaseNotificationView : BaseBindableBehaviour {
		public const string update = "notifications_update";

		protected abstract bool IsNeedShow();

		void Start() {
			BindEvent(update, OnUpdate);
			OnUpdate();
		}

		private void OnUpdate() {
			// Sets the view's own object active or inactive, so the badge appears or disappears as
			// a whole.
			gameObject.SetActive(IsNeedShow());
		}
	}

	class SkillNotificationView : BaseNotificationView 
	{
		public DamageTypeEnum slot;

		protected override bool IsNeedShow()
		{
			return CharacterData.Instance.GetSkillGroups().Any(o => o.Key == slot && o.Value.IsShowNotification);
		}
	}

	class ArmorNotificationView : BaseNotificationView {

		public ArmorSlotEnum slot;

		protected override bool IsNeedShow()
		{
			return CharacterData.Instance.ArmoryInfo.Armors.Count(
				o => o.StuffArmor.Slot == slot && o.IsShowNotification) > 0;
		}
	}
	class WeaponNotificationView : BaseNotificationView
	{
		public DamageTypeEnum slot;

		protected override bool IsNeedShow()
		{
			return CharacterData.Instance.ArmoryInfo.Weapons.Any(
				o => o.StuffWeapon.DamageType == slot && o.IsShowNotification);
		}
	}

	class ArmoryNotificationView : BaseNotificationView {

		protected override bool IsNeedShow() {
			return GetState();
		}

		/// <summary>
		/// This is static so that MainNotificationView can use the same check without needing an
		/// instance of this view.
		/// </summary>
		public static bool GetState() {
			var hasWeaponNotification = CharacterData.Instance.ArmoryInfo.Weapons.Any(o => o.IsShowNotification);
			var hasArmorNotification = CharacterData.Instance.ArmoryInfo.Armors.Any(o => o.IsShowNotification);
			return hasWeaponNotification || hasArmorNotification;
		}
	}

	class SkillTreeNotificationView : BaseNotificationView {

		protected override bool IsNeedShow() 
		{
			return GetState();
		}

		public static bool GetState() 
		{
			// A badge shows while at least one skill point has not been spent.
			return CharacterData.Instance.FreeSkillPoint > 0;
		}

	}

	class MainNotificationView : BaseNotificationView {

		protected override bool IsNeedShow() {
			return ArmoryNotificationView.GetState() || SkillTreeNotificationView.GetState();
		}
	}
}

/*
 * Shows a one-time notice when an account object from the older FlatArmy namespace is stored under
 * dataname, and clears that key so the notice does not show again. Closing the notice grants the
 * "rifle12" weapon, rebuilds the armory and shows a reward window with that weapon and the
 * player's gold. When a reward window closes while the tutorial is at the Combat stage, the Tokens
 * stage is completed and the hangar state refreshed.
 */
using System.Collections.Generic;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
	public class ConvertAccountInfoWindow : BaseBindableBehaviour
	{
		public const string dataname = "convert_accountinfo_window";
		public const string buttonClose = "convert_accountinfo_close";
		[SerializeField]
		private GameObject content;
		[SerializeField]
		private Text message;
		
		private void Start() {
			content.SetActive(false);
			BindEvent(buttonClose, OnCloseButton);
			BindEvent("on_closed_reward_window", OnCloseReward);
			
			var isConvert = Model.Get<DalriVex.FlatArmy.CharacterData>(dataname);
			if (isConvert != null) {
				Model.Set(dataname, null);
				message.text = L._("convert_account_message");
				content.SetActive(true);
			}
		}

		private void OnCloseReward() {
			if(CharacterData.Instance.TutorOnStage(TutorStatesEnum.Combat)) {
				CharacterData.Instance.TutorCompleteStage(TutorStatesEnum.Tokens);
				HangarWindowManager.Instance.UpdateWindowState();
			}
		}
		
		private void OnCloseButton() {
			var item = CharacterData.Instance.AddNewWeapon("rifle12");
			// The gold entry shows the player's current gold total, not an amount granted here.
			var list = new List<IDisplayItem>() { item.StuffWeapon, new CurrencyItem(CurrencyEnum.Gold, CharacterData.Instance.GetCurrency(CurrencyEnum.Gold))};
			Main.Send("rebuild_armory", this);
			Main.Send("show_reward_window", null, list , 3f);
			
		    content.SetActive( false );
		}
	}
}

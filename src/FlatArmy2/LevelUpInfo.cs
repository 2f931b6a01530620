/*
 * Holds scene references for the level-up view: level text, skill and map blocks, a reward item, a
 * progress bar and a flash image.
 */
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FlatArmy2.Character;

namespace DalriVex.FlatArmy2
{
	public class LevelUpInfo : MonoBehaviour {
		public Text Level;
		public GameObject SkillsBlock;
		public Text Skills;
		public GameObject MapBlock;
		public Text Maps;
		public LevelUpRewardItemInfo ItemInfo;
		public Image ProgressBar;
		public Image Flash;
	}
}

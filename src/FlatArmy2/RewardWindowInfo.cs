namespace DalriVex.FlatArmy2
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Class RewardWindowInfo.
    /// </summary>
    public class RewardWindowInfo : MonoBehaviour
    {
        /// <summary>
        /// Название награды
        /// </summary>
        public Text Text;

        /// <summary>
        /// Актив, отвечающий за включение отображения названия
        /// </summary>
        public GameObject TextBrick;

        /// <summary>
        /// Основной игровой объект окна
        /// </summary>
        public CanvasGroup group;

        /// <summary>
        /// Данные о награде
        /// </summary>
        public RewardItemInfo itemInfo;
    }
}

/*
 * Holds a UI Text reference for an end-game cell's value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2.EndGameUI
{
    public class CellInfo: MonoBehaviour
    {
        public Text Value;
    }
}

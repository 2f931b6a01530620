/*
 * Pairs an action button value with the sprite shown for it.
 */
using System;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    [Serializable]
    public class ButtonIcon
    {
        public ActionButtonsEnum Button;

        public Sprite Icon;
    }
}

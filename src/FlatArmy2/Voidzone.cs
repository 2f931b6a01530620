using System;
using UnityEngine;

namespace DalriVex.FlatArmy2
{
    /// <summary>
    /// Box of a level area that hurts the players inside (centre and size in level units).
    /// </summary>
    [Serializable]
    public class Voidzone
    {
        public Vector3 center;
        public Vector3 size;
    }
}

/*
 * Unity component that only holds a FriendInfo prefab reference, set in the editor.
 */
using UnityEngine;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Stuff;
using UnityEngine.UI;
using Camera = UnityEngine.Camera;
using Cursor = UnityEngine.Cursor;
using DalriVex.FlatArmy2.Annotations;

namespace DalriVex.FlatArmy2.Interface
{
    public class SquadInviteManager : MonoBehaviour
    {
        [SerializeField]
        private FriendInfo prefabLine;

    }
}

/*
 * Drives the in-game sticks from keyboard and mouse. Init creates a GameObject that carries the
 * component. Start hides the touch canvases once the tutorial is past stage 2 and turns off the
 * on-screen sticker buttons in the model. Update then passes moving, melee, grenade and shooting
 * input to InGameInputControl every frame.
 */
using DalriVex.FlatArmy2.Character;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
    public class MouseInput : BaseBindableBehaviour
    {
        private bool isMoving;
        private bool isShooting;
        private bool isAim;
        
        public static void Init()
        {
            var go = new GameObject("MouseInput");
            go.AddComponent<MouseInput>();
        }

        private void Start()
        {
            if (CharacterData.Instance.TutorialStage > 2)
            {
                try
                {
                    GameObject.Find("StickCanvas").SetActive(false);
                    GameObject.Find("TopCanvas").SetActive(false);
                    GameObject.Find("_CombatCanvas").SetActive(false);

                }
                catch (System.NullReferenceException)
                {
                    // A canvas the scene lacks or has already hidden is not found.
                }
                
            }
            Model.Set(StickerButtonControl.GetEnabledDataname(StickerType.Shooting), false);
            Model.Set(StickerButtonControl.GetEnabledDataname(StickerType.Moving), false);
            Model.Set(StickerButtonControl.GetEnabledDataname(StickerType.Grenade), false);
            Model.Set(StickerButtonControl.GetEnabledDataname(StickerType.Melee), false);
            Model.Set(StickerButtonControl.GetEnabledDataname(StickerType.Reload), false);
        } 
        
        private void Update()
        {
            var movingDir = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            // The aim points from the character's screen position, raised 0.9 units, toward the
            // cursor, and is normalized to unit length.
            var aimDir = (Vector2)(Input.mousePosition - Camera.main.WorldToScreenPoint(Soul.Instance.transform.position + Vector3.up * 0.9f));
            aimDir.Normalize();

            // While the middle button is held, each frame sends a press and a release of the
            // grenade stick together.
            if (Input.GetMouseButton(2))
            {
                InGameInputControl.Instance.SetStick(StickerType.Grenade, aimDir, true);
                InGameInputControl.Instance.SetStick(StickerType.Grenade, aimDir, false);
            }

            InGameInputControl.Instance.SetStick(StickerType.Melee, aimDir, Input.GetKey(KeyCode.C));
            
            if (canMove)
            {
                isMoving = !Extentions.IsZero(movingDir);
                Debug.Log(movingDir.ToString());
                InGameInputControl.Instance.SetStick(StickerType.Moving, movingDir, isMoving);
            }

            // Holding the right button aims. Fire is sent only while both the right and left
            // buttons are held, and without the right button the aim direction becomes zero.
            if (!Input.GetMouseButton(1))
            {
                aimDir = Vector2.zero;
                isAim = false;
            }
            else
            {
                isAim = true;
            }

            InGameInputControl.Instance.SetStick(StickerType.Shooting, aimDir.normalized, isAim && (Input.GetMouseButton(0)));
        }


        private bool canMove = true;
    }
}

/*
 * Draws the tutorial overlay: a blackout, a pool of highlight pointers, a pointing finger, a click
 * button placed over targets, and left and right guide characters with a message box. Most visual
 * changes are queued on a ContinuesPath so that fades and moves run in order. FingerMoveToObject,
 * VisibleBlackOut and Hide act at once instead. A step queued as an action runs once, while a step
 * queued as a function keeps running while it returns Wait and hands over when it returns Next.
 * Awake must run before the pool or the button is used.
 */
using UnityEngine;
using DalriVex.FlatArmy2;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;


namespace DalriVex.FlatArmy2
{
    class TutorialUIPanel : BaseBindableBehaviour
    {
        [SerializeField]
        protected ReverseMaskPointer pointer;

        [SerializeField]
        protected GameObject blackOut;

        /// <summary>
        /// Twelve inactive clones of the pointer template, filled in Awake. A pointer counts as
        /// free while it is inactive, so at most twelve can be shown together.
        /// </summary>
        List<ReverseMaskPointer> pointerPool;

        [SerializeField]
        OrientationFromLinkerKey finger;

        [SerializeField]
        protected OrientationFromLinkerKey buttonOrentation;
        Button button;

        [SerializeField]
        protected BaseUIElementInfo leftGirl;

        [SerializeField]
        protected BaseUIElementInfo rightGirl;
        protected BaseUIElementInfo currentGirl;
        GirlSide currentSide;

        const float TIME_SHOWE_GIRL = 0.3f;
        const float TIME_HIDE_GIRL = 0.2f;

        /// <summary>
        /// The local y of the left character's message box, read in Awake. It is the baseline that
        /// both sides' vertical offsets are added to.
        /// </summary>
        float defautVerticalPositionMsBox;

        protected ContinuesPath path = new ContinuesPath();


        /// <summary>
        /// Replaces the queue this panel adds its steps to. Steps already queued on the old path
        /// stay on that path.
        /// </summary>
        public void setPath(ContinuesPath path)
        {
            this.path = path;
        }

        protected virtual void Awake()
        {
            pointerPool = new List<ReverseMaskPointer>();
            pointer.gameObject.SetActive(false);

            for (int i = 0; i < 12; i++)
            {
                ReverseMaskPointer p = pointer.Clone(true);
                // Sibling index 0 puts each clone first among its siblings, so it is drawn before
                // the rest of the panel.
                p.transform.SetSiblingIndex(0);
                pointerPool.Add(p);
            }

            HideAllPointer();

            button = buttonOrentation.gameObject.GetComponent<Button>();

            leftGirl.gameObject.SetActive(false);
            rightGirl.gameObject.SetActive(false);
            finger.gameObject.SetActive(false);
           
            defautVerticalPositionMsBox = leftGirl.gameObj[0].transform.localPosition.y;
        }

        public void RemoveClickAllPointer()
        {
            pointerPool.ForEach(o =>
            {
                o.GetComponent<Button>().onClick.RemoveAllListeners();
            });
        }

        public void HideAllPointer()
        {
            pointerPool.ForEach(o =>
            {
                o.gameObject.SetActive(false);
            });
        }

        ReverseMaskPointer getFreePointer()
        {
            // Returns the first inactive pointer, or null when all twelve are in use.
            return pointerPool.Where(o => !o.gameObject.activeSelf).FirstOrDefault();
        }

        public void VisibleBlackOut(bool visible)
        {
            blackOut.gameObject.SetActive(visible);
        }

        public void HidePointer()
        {
            // The blackout shows at once, but the pointers are hidden only when the path reaches
            // this step, so earlier queued steps still see them.
            VisibleBlackOut(true);
            path.Add(() => {
                HideAllPointer();
            });
        }

        
        public ReverseMaskPointer PointerMoveToObject(string key)
        {
            ReverseMaskPointer p = getFreePointer();

            p.Show();
            p.MoveToObject(key);
            
            return p;
        }

        public void AnyButtonHide()
        {
            buttonOrentation.gameObject.SetActive(false);
        }

        public void ButtonMoveToObject(string key, System.Action onClick)
        {
            // Queued so the button moves only after earlier steps finish. Listeners are cleared
            // first, so a click runs only the latest onClick.
            path.Add(() =>
            {
                buttonOrentation.gameObject.SetActive(true);
                buttonOrentation.PositionAndScaleFromLinker(key);
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => {
                    onClick();
                });
            });
           
        }

        public void RemmoviAllListener()
        {
            // Skips when Awake found no Button on the button object.
            if (button)
                button.onClick.RemoveAllListeners();
        }

        public void VisibleFinger(bool visible)
        {
            finger.gameObject.SetActive(visible);
            if (visible)
            {
                var fingerImage = finger.GetComponent<Image>();
                var fromColor = new Color(1, 1, 1, 0);
                var toColor = Color.white;

                // Starts fully transparent and fades to white over TIME_SHOWE_GIRL. At DeltaF 0.15
                // the factor is 0.5, giving alpha 0.5. Hiding, by contrast, is immediate.
                fingerImage.color = fromColor;
                path.Add(p =>{
                        var factor = Mathf.Clamp01(p.DeltaF / TIME_SHOWE_GIRL);
                        fingerImage.color = Color.Lerp(fromColor, toColor, factor);
                        if (factor < 1) return Statuses.Wait;
                        return Statuses.Next;
                    });
            }
        }

        public void FingerMoveToObject(string key, int rotation)
        {
            // Not queued, so the finger jumps to the target before earlier queued steps finish.
            finger.gameObject.SetActive(true);
            finger.PositionFromLinkerAndRotation(key, rotation);
        }

        public void ShowMessage(GirlSide side, string message, float verticalOffset = 0, bool isShoweArrow = true)
        {

            // Switching sides while a character is visible first queues a fade-out over
            // TIME_SHOWE_GIRL and then clears currentGirl. The action below therefore treats the
            // new side as a fresh show.
            if (currentGirl != null && currentGirl.gameObject.activeSelf && currentSide != side)
            {
                var uiGroup = currentGirl.gameObject.GetComponent<CanvasGroup>();
                path.Add(p =>
                {
                    var factor = Mathf.Clamp01(p.DeltaF / TIME_SHOWE_GIRL);
                    uiGroup.alpha = (1 - factor);
                    if (factor < 1) return Statuses.Wait;
                    currentGirl = null;
                    return Statuses.Next;
                });
            }
            path.Add(() =>
            {
                // A fresh show or a side change swaps characters, reactivates the panel in case
                // Hide turned it off, and queues a fade-in from alpha 0. A call on the same side
                // only updates the text, position and arrow.
                if (!currentGirl || currentSide != side)
                {
                    currentSide = side;
                    if (currentGirl) currentGirl.gameObject.SetActive(false);
                    switch (side)
                    {
                        case GirlSide.Left:
                            currentGirl = leftGirl;
                            break;
                        case GirlSide.Right:
                            currentGirl = rightGirl;
                            break;
                        default:
                            break;
                    };
                    currentGirl.gameObject.SetActive(true);
                    this.gameObject.SetActive(true);
                    var uiGroup = currentGirl.gameObject.GetComponent<CanvasGroup>();
                    uiGroup.alpha = 0;
                    path.Add(p =>
                    {
                        var factor = Mathf.Clamp01(p.DeltaF / TIME_SHOWE_GIRL);
                        uiGroup.alpha = factor;
                        if (factor < 1) return Statuses.Wait;
                        return Statuses.Next;
                    });
                }

                currentGirl.Texts[0].text = message;
                // The message box y is the Awake baseline plus the offset, so -200 puts it 200
                // units below the baseline; x is kept.
                currentGirl.gameObj[0].transform.localPosition = new Vector3(currentGirl.gameObj[0].transform.localPosition.x, defautVerticalPositionMsBox + verticalOffset, 0);

                currentGirl.gameObj[1].SetActive(isShoweArrow);

            });

        }

        /// <summary>
        /// Resets everything at once without using the path. Alphas go to 0 and currentGirl to
        /// null, so the next ShowMessage fades in again. The pooled pointers are left as they are.
        /// </summary>
        public void Hide()
        {
            if (pointer != null)
                pointer.gameObject.SetActive(false);
            currentGirl = null;
            leftGirl.gameObject.GetComponent<CanvasGroup>().alpha = 0;
            rightGirl.gameObject.GetComponent<CanvasGroup>().alpha = 0;
            leftGirl.gameObject.SetActive(false);
            rightGirl.gameObject.SetActive(false);
            finger.gameObject.SetActive(false);
            buttonOrentation.gameObject.SetActive(false);
            this.gameObject.SetActive(false);
        }
    }
}

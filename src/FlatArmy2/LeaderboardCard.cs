/*
 * Shows one player's row on the leaderboard and slides it to a new row whenever its index changes.
 * A coroutine started in Start calls Check every 0.1 s, and Update advances path every frame.
 * Check refreshes the icon and score text. When NewIndex, which is set from outside, differs from
 * CurrentIndex, Check adds a move animation to path. InitPosition places the card on a row
 * directly, without animation.
 */
using System.Collections;
using System.Collections.Generic;
using DalriVex.FlatArmy2.Character;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy2
{
    public class LeaderboardCard : MonoBehaviour
    {
        public const float Spacing = 10f;
        public const float RowHeight = 80f;

        public Image PlayerIcon;
        public Text PlayerName;
        public Text PlayerKda;

        public GamePlayer AttachedPlayer;
        public int CurrentIndex;
        public int NewIndex;
        public bool isMoving = true;

        public Sprite DeadIcon;

        protected ContinuesPath path = new ContinuesPath();
        protected CanvasGroup canvasGroup;
        protected RectTransform RectTransf
        {
            get
            {
                return transform as RectTransform;
            }
        }

        /// <summary>
        /// время переключения позиции
        /// </summary>
        private float movingDuration = 0.12f;

        public void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        void Start()
        {
            StartCoroutine(CheckCoroutine());
        }

        IEnumerator CheckCoroutine()
        {
            while (true)
            {
                Check();
                yield return new WaitForSeconds(0.1f);
            }
        }
        public void SetWidth(float width)
        {
            RectTransf.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
        void Check()
        {
            if (AttachedPlayer != null)
            {
                // A living player with headgear shows that headgear's icon. A dead player, or one
                // without headgear, shows DeadIcon.
                if (AttachedPlayer.Alive && AttachedPlayer.Armors[ArmorSlotEnum.Headgear] != null)
                {
                    PlayerIcon.sprite = AttachedPlayer.Armors[ArmorSlotEnum.Headgear].Icon;
                }
                else
                {
                    PlayerIcon.sprite = DeadIcon;
                }

                // In a Conquest room the row shows the team's score instead of the player's, so
                // every card of one team shows the same number.
                if (Main.Instance.PhotonClient.CurrentRoom != null && Main.Instance.PhotonClient.CurrentRoom is ConquestRoom)
                {
                    var scoreTeam = (Main.Instance.PhotonClient.CurrentRoom as ConquestRoom).ScoreTeam;
                    PlayerKda.text = scoreTeam[AttachedPlayer.Team].ToString("0");
                }
                else
                {
                    PlayerKda.text = AttachedPlayer.Score.ToString();
                }
            }
            // StartMoving sets CurrentIndex to NewIndex at once, so one index change starts one
            // move, not one per tick.
            if (NewIndex != CurrentIndex)
            {
                StartMoving(movingDuration);
            }
        }

        void Update()
        {
            if (path != null) path.Update();
        }

        public void SetColor(Color color)
        {
            PlayerName.color = color;
            PlayerKda.color = color;
        }

        public void InitPosition(int index, float width)
        {
            // Cards are cloned from a template that the view deactivates, so Unity has not run
            // Awake yet. Calling it here fetches canvasGroup before any move uses it.
            Awake();

            RectTransf.sizeDelta = new Vector2(width, RowHeight);

            CurrentIndex = index;
            NewIndex = index;
            SetPositionByIndex(CurrentIndex);
            gameObject.SetActive(true);
            Check();
        }

        /// <summary>
        /// получить смещение по индексу
        /// </summary>
        protected float GetYFromIndex(int index)
        {
            // With an 80-high rect and Spacing 10, index 2 gives (80 + 10) * 2 = 180. SetPosition
            // negates this, so the row sits 180 below the top.
            return (RectTransf.rect.height + Spacing) * index;
        }

        protected void SetPositionByIndex(int index)
        {
            SetPosition(GetYFromIndex(index));
        }

        protected void SetPosition(float position)
        {
            RectTransf.anchoredPosition = new Vector2(0, -position);
        }


        protected void StartMoving(float time)
        {
            isMoving = true;
            // sign is +1 for a move to a higher index (down the board) and -1 otherwise. needHide
            // is true only for jumps of more than one row.
            var sign = NewIndex - CurrentIndex <= 0 ? -1 : 1;
            var needHide = Mathf.Abs(NewIndex - CurrentIndex) > 1;
            var currentPosition = GetYFromIndex(CurrentIndex);
            var newPosition = GetYFromIndex(NewIndex);
            CurrentIndex = NewIndex;

            path.Add(p => Statuses.Next);
            path.Add(p =>
            {
                // k runs from 0 to 1 over time seconds. The first half moves up to half a row away
                // from the old spot, and the second half arrives from half a row before the new
                // spot, so for a one-row move both halves meet in the middle. Example: index 0 to
                // 3 with 90-unit steps and sign 1. At k=0.25 the offset is 22.5 with alpha 0.5. At
                // k=0.5 the card jumps to 225 with alpha 0. At k=1 it reaches 270 with alpha 1.
                float k = Mathf.Clamp01(p.DeltaF / time);
                if (k < 0.5f)
                {
                    SetPosition(currentPosition + (RectTransf.rect.height + Spacing) * (k) * sign);
                    if (needHide)
                    {
                        canvasGroup.alpha = 1 - (k * 2);
                    }
                }
                else
                {
                    SetPosition(newPosition - (RectTransf.rect.height + Spacing) * (1 - k) * sign);
                    if (needHide)
                    {
                        canvasGroup.alpha = (k * 2) - 1;
                    }
                }
                // Clamp01 makes k exactly 1 once time has passed, so this exact comparison ends
                // the step.
                if (k == 1)
                {
                    isMoving = false;
                    return Statuses.Next;
                }
                return Statuses.Wait;
            });
        }
    }
}

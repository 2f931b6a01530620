/*
 * Maps an Elo value onto a ladder of 150-point steps grouped into 600-point leagues, with the last
 * league open above 3000 and the ladder capped at 9000. League, Division and Index are derived
 * from Elo on each read; Next, Previous and CurrentInterval build neighbouring ratings through
 * FromIndex. For Elo 1000 this gives League 1, Index 6 and Division 2, so RankName uses "III" and
 * the icon path ends in "2_3".
 */
using UnityEngine;

namespace DalriVex.FlatArmy2.Character
{
    public class RatingInfo
    {
        public const int LADDER_STEP = 600;
        public const int LADDER_STEP_LEAGUES = 150;
        public const int LADDER_DIVISIONS = 5;
        public const int LADDER_LEAGUES = 6;
        public const int LADDER_MAX_ELO = 9000;

        private readonly string[] divisions = new string[LADDER_DIVISIONS] { "I", "II", "III", "IV", "V" };

        public ProtectedFloat Elo
        {
            get;
            set;
        }
        public int League
        {
            get
            {
                return (int)Mathf.Clamp((float)Elo / LADDER_STEP, 0, LADDER_LEAGUES - 1);
            }
        }
        public int Index
        {
            get
            {
                return (int)((float)Elo / LADDER_STEP_LEAGUES);
            }
        }
        public string EloFormated
        {
            get { return Mathf.RoundToInt((float)Elo).ToString(); }
        }
        public Sprite Icon
        {
            get { return Resources.Load<Sprite>("Textures/divisions/" + (League + 1) + "_" + (LADDER_DIVISIONS - Division)); }
        }
        public string RankName
        {
            get
            {
                return L._("league_" + (League + 1)) + " " + divisions[(LADDER_DIVISIONS - 1) - Division];
            }
        }
        /// <summary>
        /// Position within the league: for leagues 0 to 4 the result runs 0 to 3, since a 600-point
        /// league holds four 150-point steps; only league 5, where the league clamp stops, reaches
        /// 4, e.g. Elo 3700 gives (3700 - 3000) / 150 = 4.67, clamped to 4.
        /// </summary>
        public int Division
        {
            get { return (int)Mathf.Clamp(((float)Elo - (League * LADDER_STEP)) / LADDER_STEP_LEAGUES, 0, LADDER_DIVISIONS - 1); }
        }

        /// <summary>
        /// Returns null at index 0, so there is no step before Elo 0 to 149.
        /// </summary>
        public RatingInfo Previous
        {
            get 
            {
                if (Index == 0)
                {
                    return null;
                }

                return FromIndex(Index - 1);
            }
        }
        public RatingInfo Next
        {
            get
            {
                var next = FromIndex(Index + 1);
                if ((float)next.Elo >= LADDER_MAX_ELO)
                {
                    return null;
                }

                return next;
            }
        }
        /// <summary>
        /// Band from the current step's start to the next step's start, e.g. 900 to 1050 for Elo
        /// 1000; at the top step, which has no Next, the band runs to 9000.
        /// </summary>
        public Interval CurrentInterval
        {
            get 
            {
                var next = Next;
                if (next == null)
                {
                    return new Interval(LADDER_STEP_LEAGUES * Index, LADDER_MAX_ELO);
                }
                else
                {
                    return new Interval(LADDER_STEP_LEAGUES * Index, LADDER_STEP_LEAGUES * next.Index);
                }
            }
        }

        public RatingInfo(float elo)
        {
            Elo = elo;
        }
        public RatingInfo() : this(0)
        {
        }

        public static RatingInfo FromIndex(int index)
        {
            return new RatingInfo(LADDER_STEP_LEAGUES * index);
        }
    }
}

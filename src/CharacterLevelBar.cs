/*
 * Shows a character's level and experience gain on an end-game progress bar. AddPath stores the
 * CharacterStat, shows BeforeLevel and queues base bar steps from BeforeProgress to AfterProgress.
 * It then queues a step revealing the experience and premium texts, and finally a timed wait.
 * PostOwerflowBar and Finish read lastStat, so AddPath must run first.
 */
using DalriVex;
using DalriVex.FlatArmy2;
using DalriVex.FlatArmy2.Character;
using static DalriVex.FlatArmy2.Character.EndGameStat;
using UnityEngine;
using UnityEngine.UI;

public class CharacterLevelBar : ProgressBar
{
    [SerializeField]
    Text level;
    [SerializeField]
    Text progressText;
    [SerializeField]
    Text premiumText;
    private CharacterStat lastStat;
    public override void Finish()
    {
        base.Finish();
        level.text = lastStat.AfterLevel.ToString();
        if (lastStat.IsMaxLevel)
            progressText.text = L._("maximum");
        else if (lastStat.Experience != 0)
        {
            if (lastStat.Premium != 0)
            {
                progressText.text = lastStat.Experience.ToString();
                // "+0;-#" prefixes positive values with a plus and negatives with a minus, e.g. 40
                // gives "+40" and -5 gives "-5"; zero gives "+0".
                premiumText.text = lastStat.Premium.ToString("+0;-#");
            }
            else
            {
                progressText.text = lastStat.Experience.ToString("+0;-#");
            }
        }
        progressText.gameObject.SetActive(lastStat.Experience != 0);
        premiumText.gameObject.SetActive(lastStat.Premium != 0);
    }

    /// <summary>
    /// The label switches to AfterLevel only on a level-up; otherwise it keeps the BeforeLevel set
    /// in AddPath.
    /// </summary>
    public override Statuses PostOwerflowBar(ContinuesPath p)
    {
        if (lastStat.AfterLevel > lastStat.BeforeLevel)
        {
            level.text = lastStat.AfterLevel.ToString();
        }
        return base.PostOwerflowBar(p);
    }

    public void AddPath(ContinuesPath path, CharacterStat stat)
    {
        progressText.gameObject.SetActive(false);
        premiumText.gameObject.SetActive(false);
        lastStat = stat;
        level.text = stat.BeforeLevel.ToString();
        base.AddPath(path , stat.BeforeProgress, stat.AfterProgress, stat.BeforeLevel != stat.AfterLevel,false);

        if (lastStat.Experience != 0)
        {
            path.Add(()=>
            {
                progressText.gameObject.SetActive(lastStat.Experience != 0);
                premiumText.gameObject.SetActive(lastStat.Premium != 0);
                if (!CharacterData.Instance.IsPremiumPlayer)
                {
                    // The grey marks the premium bonus for non-premium players; only this step
                    // sets the color, Finish does not.
                    premiumText.color = new Color32(96, 96, 96, 255);
                }
                progressText.text = string.Empty;
                premiumText.text = string.Empty;
                if (stat.IsMaxLevel)
                    progressText.text = L._("maximum");
                else if (lastStat.Premium != 0)
                {
                    progressText.text = lastStat.Experience.ToString();
                    premiumText.text = lastStat.Premium.ToString("+0;-#");
                }
                else
                {
                    progressText.text = lastStat.Experience.ToString("+0;-#");
                }
            });
        }

        // Returns Wait while p.DeltaF is below 0.25 and Next after that, holding the path once the
        // texts appear.
        path.Add(p => p.DeltaF < 0.25f ? Statuses.Wait : Statuses.Next);
    }
}

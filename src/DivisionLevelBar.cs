/*
 * Shows a player's rating change at match end as an animated progress bar with a division icon and
 * a signed delta. AddPath stores the stat and appends steps to a shared ContinuesPath. OwerflowBar
 * and Finish later read that stored stat, so AddPath must run before either of them.
 */
using DalriVex;
using DalriVex.FlatArmy2.Character;
using UnityEngine;
using UnityEngine.UI;
public class DivisionLevelBar : ProgressBar
{
    [SerializeField] private Text progressText;
    [SerializeField] private Image iconDevision;
    private Color minusColor = new Color32(180, 6, 0, 255);
    private EndGameStat.EloStat lastStat;

    void SetIcon(Sprite icon)
    {
        if (icon == null)
        {
            iconDevision.gameObject.SetActive(false);
        }
        else
        {
            iconDevision.gameObject.SetActive(true);
            iconDevision.sprite = icon;
        }
    }

    public override void Finish()
    {
        // Unrated matches stop here, which leaves the dimmed bar with its starting icon and no
        // delta text.
        if (!lastStat.IsRating) return;

        base.Finish();
        SetIcon(lastStat.AfterLeftIcon);

        if (lastStat.Value != 0)
        {
            // The format "+0;-#" puts a sign on both cases: 12 shows as "+12" and -5 as "-5".
            progressText.text = lastStat.Value.ToString("+0;-#");
            progressText.gameObject.SetActive(true);
        }
    }

    public override Statuses OwerflowBar(ContinuesPath p)
    {
        // Swaps to the after-match icon when the bar overflows, then lets the base class go on.
        SetIcon(lastStat.AfterLeftIcon);
        return base.OwerflowBar(p);
    }

    public void AddPath(ContinuesPath path, EndGameStat.EloStat stat)
    {
        this.lastStat = stat;

        this.gameObject.SetActive(true);
        gameObject.GetComponent<CanvasGroup>().alpha = !stat.IsRating ? 0.4f : 1F;
        SetIcon(stat.BeforeLeftIcon);
        progressText.gameObject.SetActive(false);

        bool isBack = false;
        // This counts as a loss when the level drops, or when the level stays the same and
        // progress falls. For example, level 3 at 0.7 going to level 3 at 0.4 turns the fill red
        // and passes isBack to the base.
        if (stat.AfterLevel < stat.BeforeLevel || (stat.AfterLevel == stat.BeforeLevel) && stat.AfterProgress< stat.BeforeProgress)
        {
            isBack = true;
            afterProgress.color= minusColor;
        }

        base.AddPath(path, stat.BeforeProgress, stat.AfterProgress, stat.AfterLevel != stat.BeforeLevel, isBack);
        path.Add(new DContinueVoidAction(()=> {
            var isEq = Mathf.Abs(stat.Value) < 1;
            progressText.gameObject.SetActive(!isEq);
            if (!isEq)
            {
                progressText.text = stat.Value.ToString("+0;-#");
            }
        }));

        path.Add(new DContinueActionWithPath((p) => {
            // Holds the path with Wait until p.DeltaF reaches 0.25, then lets the next step run.
            if (p.DeltaF < 0.25f)
            {
                return Statuses.Wait;
            }
            return Statuses.Next;
        }));
    }
}

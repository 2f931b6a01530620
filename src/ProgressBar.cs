using DalriVex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A fill bar animated as steps of a ContinuesPath: afterProgress moves from the value before to
/// the value after, through one wrap (a level passed) when asked; beforeProgress marks where it
/// started.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    [SerializeField]
    protected Image beforeProgress;

    [SerializeField]
    protected Image afterProgress;

    [SerializeField]
    protected float fillTime = 0.5f;

    protected float before;
    protected float after;
    protected bool isBack;

    public void AddPath(ContinuesPath path, float before, float after, bool overflow, bool isBack)
    {
        this.before = before;
        this.after = after;
        this.isBack = isBack;

        path.Add(() =>
        {
            beforeProgress.fillAmount = before;
            afterProgress.fillAmount = before;
        });

        var from = before;
        if (overflow)
        {
            // Going up the bar fills to the end and restarts empty; going back it empties and
            // restarts full.
            path.Add(p => Fill(p, before, isBack ? 0f : 1f));
            path.Add(OwerflowBar);
            path.Add(PostOwerflowBar);
            from = isBack ? 1f : 0f;
        }

        path.Add(p => Fill(p, from, after));
    }

    public virtual Statuses OwerflowBar(ContinuesPath p)
    {
        beforeProgress.fillAmount = isBack ? 1f : 0f;
        afterProgress.fillAmount = beforeProgress.fillAmount;
        return Statuses.Next;
    }

    public virtual Statuses PostOwerflowBar(ContinuesPath p)
    {
        return Statuses.Next;
    }

    /// <summary>
    /// Shows the value after at once.
    /// </summary>
    public virtual void Finish()
    {
        afterProgress.fillAmount = after;
    }

    private Statuses Fill(ContinuesPath p, float from, float to)
    {
        var t = fillTime > 0f ? Mathf.Clamp01(p.DeltaF / fillTime) : 1f;
        afterProgress.fillAmount = Mathf.Lerp(from, to, t);
        return t < 1f ? Statuses.Wait : Statuses.Next;
    }
}

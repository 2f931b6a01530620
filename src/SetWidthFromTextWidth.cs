/*
 * Sizes a UI element to its text's width plus a fixed offset, capped at maxWidth. It sets a
 * LayoutElement when one exists and otherwise resizes the RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetWidthFromTextWidth : MonoBehaviour 
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private int offsetSize;

    private LayoutElement le;
    private RectTransform rt;
    public float maxWidth = 250;

#region MonoBehaviour API
    void OnEnable()
    {
        // Lookups run only while neither target is cached; when a LayoutElement exists, rt stays
        // null and only the layout width is set.
        if (le == null && rt == null)
        {
            le = GetComponent<LayoutElement>();
            if (le == null)
            {
                rt = transform as RectTransform;
            }
        }
        updateWidth();
    }
#endregion

    public void updateWidth()
    {
        float width;
        // Example: with offset 20, a preferred width of 180 gives 200; a preferred width of 240
        // gives 260, which reaches the 250 cap, so 250 is used.
        if (text.preferredWidth + offsetSize >= maxWidth)
        {
            width = maxWidth;
        }
        else
        {
            width = text.preferredWidth + offsetSize;
        }

        if (le != null)
        {
            le.preferredWidth = width;
        }
        if (rt != null)
        {
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
    }
}

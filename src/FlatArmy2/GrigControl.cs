/*
 * Grid layout that places active child RectTransforms from the top-left corner. FixedColumnCount
 * splits the inner width and height into optionValue columns and as many rows as needed,
 * recalculating cellSize. Flexible keeps cellSize and fits as many cells per line as the width
 * allows. It then balances the number of items per line and spreads the leftover width as extra
 * gaps. Unless fixedVertical is set, Flexible also resizes this RectTransform's height to fit the
 * rows.
 */
namespace DalriVex.FlatArmy2
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [ExecuteInEditMode()]
    public class GrigControl : BaseGrigControl
    {
        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount,
        }

        [SerializeField]
        private bool fixedVertical;

        [SerializeField]
        private Vector2 spacing;

        [SerializeField]
        private Constraint options;

        [SerializeField]
        private int optionValue;

        protected override void UpdateChilds()
        {
            tracker.Clear();

            // The inner area sits inside a spacing margin on every side. y grows downward, so the
            // start y is negative.
            var start = new Vector2(this.spacing.x, -this.spacing.y);
            var maxsize = new Vector2(Parent.rect.width - this.spacing.x * 2, Parent.rect.height - this.spacing.y * 2);

            switch (this.options)
            {
                case Constraint.Flexible:
                    FlexibleGrid(start, maxsize);
                    break;
                case Constraint.FixedColumnCount:
                    FixedColumnGrid(start, maxsize);
                    break;
                case Constraint.FixedRowCount:
                    break;
                default:
                    break;
            }                 
        }

        private void FixedColumnGrid(Vector2 pos, Vector2 size)
        {
            var childs = this.transform.GetChilds().Where(o => o.gameObject.activeSelf).ToList();
            // At least one column.
            var colcount = Mathf.Max(1, optionValue);
            // Rows needed, e.g. 7 items in 3 columns gives 3 rows.
            var rowCount = Mathf.CeilToInt((float)childs.Count / (float)colcount);
            // The width is shared between columns with one spacing between each. For example, a
            // width of 620, spacing of 10 and 3 columns gives (620 + 10) / 3 - 10 = 200.
            cellSize.x = (size.x + spacing.x) / colcount - spacing.x;
            cellSize.y = (size.y + spacing.y) / rowCount - spacing.y;

            for (int i = 0; i < childs.Count; i++)
            {
                var item = childs[i];
                // A non-RectTransform child still uses up its index, so its cell is left empty.
                var itemRect = item as RectTransform;
                if (itemRect == null || !itemRect.gameObject.activeSelf)
                {
                    continue;
                }

                ConfigChild(itemRect);

                var col = i % colcount;
                var row = i / colcount;
                // This is the top-left of the cell. For example, column 2 with 200-wide cells and
                // spacing 10 gives x = 10 + 2 × 210 = 430.
                pos = new Vector2(spacing.x, -spacing.y) + new Vector2(col * (cellSize.x + spacing.x), -row * (cellSize.y + spacing.y));
                itemRect.anchoredPosition = pos;
            }
        }

        private void FlexibleGrid(Vector2 pos, Vector2 size)
        {
            float lasty = 0;
            List<Transform> childs = this.transform.GetChilds().Where(o => o.gameObject.activeSelf).ToList();

            // Cells per line. For example, a width of 620, cell width of 100 and spacing of 10
            // give floor(630 / 110) = 5.
            int fitLine = Mathf.FloorToInt((size.x + spacing.x) / (cellSize.x + spacing.x));
            int lineCount = Mathf.CeilToInt((float)childs.Count / (float)fitLine);
            // The lines are then balanced. For example, 7 items at 5 per line give 2 lines of 4,
            // so the last line holds 7 - 4 = 3.
            int colCount = Mathf.CeilToInt((float)childs.Count / (float)lineCount);
            int lastCount = childs.Count - (lineCount - 1) * colCount;
            var lineSpacing = this.spacing;
 
            if (fixedVertical)
            {
                // Puts equal vertical gaps above, between and below the lines across the parent's
                // full height.
                lineSpacing.y = (Parent.rect.height - lineCount * cellSize.y) / (lineCount + 1);
                pos.y = -lineSpacing.y;
            }
            else
            {
                // The height is driven here because it is set from the placed rows at the end.
                tracker.Add(this, Parent, DrivenTransformProperties.SizeDeltaY);
            }

            // The leftover width on a full line is spread over colCount + 1 gaps. With the numbers
            // above, 620 - (4 × 110 - 10) = 190, so each gap grows by 190 / 5 × 1.01 ≈ 38.4.
            var prefLeft = size.x - (colCount * (cellSize.x + spacing.x) - spacing.x);
            lineSpacing.x += prefLeft / (colCount + 1) * 1.01f; //+1%           
            pos.x = lineSpacing.x;

            var lastwLeft = size.x - (lastCount * (cellSize.x + spacing.x) - spacing.x);
            // The last line gets its own gap from its own item count, so a shorter last line is
            // also spread across the width. Here that is 10 + 300 / 4 × 1.01 ≈ 85.8.
            var lastlineoffset = new Vector2(spacing.x + lastwLeft / (lastCount + 1) * 1.01f, lineSpacing.y);
            
            for (int i = 0; i < childs.Count; i++)
            {
                var item = childs[i];
                var itemRect = item as RectTransform;
                if (itemRect == null || !itemRect.gameObject.activeSelf)
                {
                    continue;
                }

                ConfigChild(itemRect);

                itemRect.anchoredPosition = new Vector2(pos.x, pos.y);
                pos.x += cellSize.x;
                lasty = pos.y;

                // Picks the gaps for the next placement. Once no more than lastCount items remain,
                // the last line's gaps apply, including the x where the line starts after
                // wrapping.
                var currentspacing = (childs.Count - i - 1) <= lastCount 
                    ? (lastlineoffset)
                    : (lineSpacing);

                if (pos.x + currentspacing.x > size.x)
                {
                    pos.y -= (cellSize.y + currentspacing.y);
                    pos.x = currentspacing.x;
                }
                else
                {
                    pos.x += currentspacing.x;
                }
            }

            if (!fixedVertical)
            {
                // lasty is the top of the last row and is negative. Subtracting a row and a line
                // gap gives the bottom edge, and its negation is the height.
                lasty -= cellSize.y + lineSpacing.y;
                this.Parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -lasty);

                if (this.layout != null)
                {
                    this.layout.preferredHeight = -lasty;
                }   
            }
        }

        protected override void ConfigChild(RectTransform item)
        {
            base.ConfigChild(item);
            // Top-left anchors and pivot make anchoredPosition the cell's top-left corner relative
            // to the parent's top-left, which matches the negative y values used above.
            item.anchorMax = Vector2.up;
            item.anchorMin = Vector2.up;
            item.pivot = Vector2.up;           
        }
    }
}

/*
 * Base for UI grid layouts that size and drive their child RectTransforms. Layout and hierarchy
 * callbacks only raise needUpdate. LateUpdate also compares the active RectTransform children with
 * the cached list. When either says so, it refreshes the list and calls UpdateChilds, at most once
 * per frame. Subclasses override UpdateChilds to place the children and call ConfigChild on each
 * one. ConfigChild applies cellSize and registers the child with the tracker, so the editor treats
 * those properties as driven.
 */
namespace DalriVex.FlatArmy2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    [ExecuteInEditMode()]
    public class BaseGrigControl : UIBehaviour
    {
        [SerializeField]
        protected Vector2 cellSize = Vector2.one * 100;

        protected LayoutElement layout;

        protected List<RectTransform> childs = new List<RectTransform>();

        protected bool needUpdate;

        protected DrivenRectTransformTracker tracker = new DrivenRectTransformTracker();

        protected RectTransform Parent { get { return this.transform as RectTransform; } }

        protected override void OnEnable()
        {
            this.layout = GetComponent<LayoutElement>();
            this.needUpdate = true;
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            this.needUpdate = true;
        }

        protected override void OnCanvasGroupChanged()
        {
            base.OnCanvasGroupChanged();
            this.needUpdate = true;
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            this.needUpdate = true;
        }

        protected override void OnCanvasHierarchyChanged()
        {
            base.OnCanvasHierarchyChanged();
            this.needUpdate = true;
        }

        private void OnTransformChildrenChanged()
        {
            this.needUpdate = true;
        }

        private void LateUpdate()
        {
            // This is a lazy query. SequenceEqual and ToList each enumerate it, so the stored list
            // is taken at refresh time. Reordering or toggling children also triggers a refresh.
            var childsNext = this.transform.GetChilds().Where(o => o.transform != null && o.gameObject.activeSelf && o.transform is RectTransform)
                    .Select(o => o.transform as RectTransform);
            
            if (!this.childs.SequenceEqual(childsNext))
            {
                this.needUpdate = true;
            }

            if (this.needUpdate)
            {
                this.childs = childsNext.ToList();
                this.UpdateChilds();
                // The flag is cleared after UpdateChilds, so any flag raised while it runs does
                // not cause another pass on the next frame.
                this.needUpdate = false;
            }
        }

        protected virtual void UpdateChilds()
        {
            // The base version only releases the driven properties and places nothing.
            this.tracker.Clear();
        }

        protected virtual void ConfigChild(RectTransform item)
        {
            item.localScale = Vector3.one;
            item.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cellSize.x);
            item.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, cellSize.y);

            // This claims every property of the child, so the editor keeps them locked until
            // tracker.Clear runs at the next update.
            this.tracker.Add(this, item, DrivenTransformProperties.All);
        }
    }
}

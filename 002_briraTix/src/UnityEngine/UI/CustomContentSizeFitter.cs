/*
 * Drives this object's width to follow another RectTransform's width plus padding, capped at
 * maxSize, and leaves the height untouched. Enabling the component or a change in its own
 * dimensions marks the layout for a rebuild, and Unity's layout system then calls
 * SetLayoutHorizontal to write the width. ForceDirty rebuilds the layout immediately instead of
 * waiting. While active, a driven-transform tracker marks the width as controlled, and it is
 * cleared on disable.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class CustomContentSizeFitter : UIBehaviour, ILayoutSelfController, ILayoutController
    {
        // サイズ制御用
        public float maxSize;
        public float padding;
        // サイズ参照対象
        [SerializeField] private RectTransform target;
        // RectTransform
        [NonSerialized]
        private RectTransform m_Rect;
        private RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null) m_Rect = GetComponent<RectTransform>();
                return m_Rect;
            }
        }
        private DrivenRectTransformTracker m_Tracker;
        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }
        protected override void OnDisable()
        {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }
        // RectTransformの値が変わった時
        protected override void OnRectTransformDimensionsChange()
        {
            SetDirty();
        }
        // レイアウト強制更新処理
        public void ForceDirty()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }
        // 横サイズの変更
        public void SetLayoutHorizontal()
        {
            if (target == null) return;
            // Clearing first keeps tracker entries from piling up across repeated layout passes.
            m_Tracker.Clear();
            m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaX);
            // With target width 200 and padding 20, maxSize 180 gives min(180, 220) = 180, while
            // maxSize 300 gives 220.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Min(maxSize, target.rect.width + padding));
        }
        // 縦サイズの変更
        public void SetLayoutVertical()
        {
            // 切り替えなし
        }
        // レイアウト更新用
        private void SetDirty()
        {
            if (IsActive())
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
        }
    }
}

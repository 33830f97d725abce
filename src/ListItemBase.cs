using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Base for list cells. Size and Position read and write the assigned RectTransform directly, so
/// the prefab must assign that reference and use pivot (0, 1).
/// </summary>
public class ListItemBase : MonoBehaviour
    {
        /// <summary>
        /// Delegate used by this class (and ScrollRectItemsAdapter8 as well) to notify when the "selected" status of an item has changed
        /// </summary>
        /// <param name="item">The selected/unselected item</param>
        public delegate void OnSelectedHandler(ListItemBase item);

        public OnSelectedHandler onSelected;

        int _Index;
        public int Index { get { return _Index; } set { _Index = value; } }

        [SerializeField]
        RectTransform _rectTransform; // 为了避免GetComponent调用，请手动为prefab分配RectTransform组件引用


        /// <summary>
        /// Notifies the handler with this item. With clear set, the handler is dropped after this
        /// one call, so later calls do nothing until a new handler is assigned.
        /// </summary>
        public void Selected(bool clear = false)
        {
            if (onSelected != null)
            {
                onSelected(this);
                if (clear)
                    onSelected = null;
            }
        }

        /// <summary>
        /// RectTransform.sizeDelta是Size参照的元素的宽高（Pivot属性决定了Size将会影响Pivot的哪一边，这个无关紧要）。 RectTransform.rect.sizes是实际计算出的宽高
        /// 为了简化处理，需要你确保你ListItem预制体的Pivot坐标设置为(0, 1)且 RectTransform.sizeDelta等于RectTransform.rect.size，所以为了方便性能要求是： RectTransform.pivot = (0, 1)  
        /// </summary>
        public Vector2 Size { get { return _rectTransform.sizeDelta; } set { _rectTransform.sizeDelta = value; } }
        /// <summary>
        /// RectTransform.anchoredPosition等于此RectTransform的Position相对于父Transform元素的锚方框之间的位置
        /// 为了简化处理，需要你确保你ListItem预制体上的Pivot坐标设置为(0, 1)，所以为了方便性能要求是： RectTransform.pivot = (0, 1)，
        /// 并且您应该只将 RectTransform.anchorMin和RectTransform.anchorMax设置为 (0, 0) or (0, 1) or (1, 0) or (1, 1) 
        /// </summary>
        public Vector2 Position { get { return _rectTransform.anchoredPosition; } set { _rectTransform.anchoredPosition = value; } }
    }

using UnityEngine;
using UnityEngine.UI;

namespace WELSANIA.Menu
{
    /// <summary>
    /// Scrolls a vertical list so that a row is in view, placing it by its sibling index: the first
    /// row scrolls to the top, the last to the bottom.
    /// </summary>
    public class ScrollIntoView : MonoBehaviour
    {
        [SerializeField] ScrollRect scrollRect;

        public void ScrollTo(RectTransform target)
        {
            if (scrollRect == null || scrollRect.content == null || target == null)
                return;

            int count = scrollRect.content.childCount;
            if (count <= 1)
            {
                scrollRect.verticalNormalizedPosition = 1f;
                return;
            }

            int index = target.GetSiblingIndex();
            scrollRect.verticalNormalizedPosition = Mathf.Max(0f, 1f - index / (count - 1f));
        }
    }
}

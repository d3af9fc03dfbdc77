/*
 * Invokes onVisible once, on the first frame that any corner of this object's RectTransform lies
 * inside the viewport's world-space rectangle; Start caches the rect and Update polls each frame
 * until then.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze
{
    public class CreditLineWatcher : MonoBehaviour
    {
        public RectTransform viewport;
        public UnityEvent onVisible;

        private RectTransform rect;
        /// <summary>
        /// Set on first detection, so onVisible fires at most once per component instance.
        /// </summary>
        private bool triggered;

        void Start()
        {
            rect = GetComponent<RectTransform>();
        }

        void Update()
        {
            if (!triggered && IsVisible())
            {
                triggered = true;
                onVisible.Invoke();
            }
        }

        bool IsVisible()
        {
            Vector3[] viewportCorners = new Vector3[4];
            Vector3[] rectCorners = new Vector3[4];

            viewport.GetWorldCorners(viewportCorners);
            rect.GetWorldCorners(rectCorners);

            // World corners 0 and 2 are bottom-left and top-right, so this spans the viewport;
            // Contains compares only x and y.
            Rect viewportRect = new Rect(
                viewportCorners[0],
                viewportCorners[2] - viewportCorners[0]
            );

            // Check each corner of the element
            for (int i = 0; i < 4; i++)
            {
                if (viewportRect.Contains(rectCorners[i]))
                    return true;
            }

            return false;
        }
    }
}

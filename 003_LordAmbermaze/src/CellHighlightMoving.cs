/*
 * Makes four corner arrows of a cell highlight pulse outward and back without end along their own
 * diagonals. All the work happens once in Start: each arrow is first aimed half a step toward the
 * opposite diagonal, then given an endless yoyo tween one step outward, eased by easeType.
 */
using DG.Tweening;
using UnityEngine;

namespace LordAmbermaze
{
    public class CellHighlightMoving : MonoBehaviour
    {
        [SerializeField] private Transform arrow_up_left;
        [SerializeField] private Transform arrow_up_right;
        [SerializeField] private Transform arrow_down_left;
        [SerializeField] private Transform arrow_down_right;
        /// <summary>
        /// Offset per axis, in local units, of the outward move; the zero-duration pre-shift uses
        /// half of it.
        /// </summary>
        [SerializeField] private float delta = .1f;
        /// <summary>
        /// Seconds for one leg of the yoyo, so a full out-and-back cycle takes twice this.
        /// </summary>
        [SerializeField] private float duration = .1f;
        [SerializeField] private Ease easeType = Ease.InOutCubic;

        void Start()
        {
            // Zero-duration tweens aim each arrow half a delta inward; with delta 0.1 the
            // upper-left arrow is aimed by (+0.05, -0.05).
            arrow_up_left.DOLocalMove((Vector2)arrow_up_left.localPosition - new Vector2(-delta/2, delta/2), 0);
            arrow_up_right.DOLocalMove((Vector2)arrow_up_right.localPosition - new Vector2(delta/2, delta/2), 0);
            arrow_down_left.DOLocalMove((Vector2)arrow_down_left.localPosition - new Vector2(-delta/2, -delta/2), 0);
            arrow_down_right.DOLocalMove((Vector2)arrow_down_right.localPosition - new Vector2(delta/2, -delta/2), 0);
            // Loops of -1 with Yoyo play out and back without end; SetLink binds each tween to its
            // arrow's GameObject, so the tween is killed when that object is destroyed.
            arrow_up_left.DOLocalMove((Vector2)arrow_up_left.localPosition + new Vector2(-delta, delta), duration)
                         .SetEase(easeType)
                         .SetLoops(-1, LoopType.Yoyo)
                         .SetLink(arrow_up_left.gameObject);
            arrow_up_right.DOLocalMove((Vector2)arrow_up_right.localPosition + new Vector2(delta, delta), duration)
                          .SetEase(easeType)
                          .SetLoops(-1, LoopType.Yoyo)
                          .SetLink(arrow_up_right.gameObject);
            arrow_down_left.DOLocalMove((Vector2)arrow_down_left.localPosition + new Vector2(-delta, -delta), duration)
                           .SetEase(easeType)
                           .SetLoops(-1, LoopType.Yoyo)
                           .SetLink(arrow_down_left.gameObject);
            arrow_down_right.DOLocalMove((Vector2)arrow_down_right.localPosition + new Vector2(delta, -delta), duration)
                            .SetEase(easeType)
                            .SetLoops(-1, LoopType.Yoyo)
                            .SetLink(arrow_down_right.gameObject);
        }


    }
}

/*
 * Underground cell whose exit block drops 3 units when OnExit runs; the UUID base records this, so
 * on later loads Start moves the block down instantly with a zero-length tween.
 */
using WELSANIA.Core.UUID;
using DG.Tweening;
using UnityEngine;

namespace LordAmbermaze.ScenesManagement {
    public class UndergroundTeleportCell : UUID, IUndergroundCell {
        [SerializeField]
        private Transform exitBlock;
        [SerializeField]
        Vector2Int _exitDirection;

        public Vector2 GetPos => transform.localPosition;

        public Vector2Int ExitDirection => _exitDirection;

        private void Start() {
            if (used_id()) {
                exitBlock.DOMoveY(exitBlock.transform.position.y - 3, 0);
            }
        }

        public void OnExit() {
            // Lowers the block over one second, then save_id stores the id that the used_id check
            // in Start reads.
            exitBlock.DOMoveY(exitBlock.transform.position.y - 3, 1);
            save_id();
        }
    }
}

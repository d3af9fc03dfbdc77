/*
 * Moves a container one step away from the player on request and restores it afterward, keeping it
 * within fixed bounds around the battle area. Init must run before AdjustPosition, since it
 * records the container's start position and finds the battleground.
 */
using LordAmbermaze.Battle;
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public class ChestKeyAdjuster : MonoBehaviour
    {
        [SerializeField]
        private Transform _containerTransform;
        private Vector3 _initPosition;
        private IBattleGround _battleGround;
        public void Init()
        {
            
            _initPosition = _containerTransform.position;
            _battleGround = GetComponentInParent<IBattleGround>();
        }

        public void AdjustPosition()
        {
            var dif = this.transform.position - (Vector3)_battleGround.PlayerCurPos;
            // Snapping near-zero values matters because Ceil would turn a tiny positive residue
            // into a whole step.
            dif.x = Mathf.Approximately(dif.x, 0f) ? 0f : dif.x;
            dif.y = Mathf.Approximately(dif.y, 0f) ? 0f : dif.y;
            var changer = new Vector3(
                Mathf.Sign(dif.x) * Mathf.Clamp01(Mathf.Ceil(Mathf.Abs(dif.x))),
                Mathf.Sign(dif.y) * Mathf.Clamp01(Mathf.Ceil(Mathf.Abs(dif.y))),
                0f
            );
            // Each axis is now -1, 0 or 1. Example: dif (2.3, 0) gives (1, 0), which, being
            // horizontal, becomes straight up (0, 1); dif (0.4, -1.2) gives (1, -1) and is kept.
            if (Mathf.Abs(changer.x) > Mathf.Abs(changer.y))
                changer = Vector2.up;
            var btPos = _battleGround.BattleTransform.position;
            var pos = _initPosition + changer - btPos;
            _containerTransform.position = MoveFromBorder(pos) + btPos;
        }

        /// <summary>
        /// The bounds are offsets from the battle transform, so the caller subtracts its position
        /// first and adds it back afterward.
        /// </summary>
        private Vector3 MoveFromBorder(Vector3 pos)
        {
            var x = Mathf.Clamp(pos.x, -8.1f, 7.9f);
            var y = Mathf.Clamp(pos.y, -4.62f, 4.4f);

            return new Vector3(x, y, pos.z);
        }

        public void RefreshPosition()
        {
            _containerTransform.position = _initPosition;
        }
    }
}

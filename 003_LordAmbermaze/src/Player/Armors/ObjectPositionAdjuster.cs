/*
 * Shifts a container away from the player while it is shown and puts it back on exit, clamped to
 * bounds around the battle area whose upper edge is 2.7. Init must run before AdjustPosition to
 * record the start position and find the battleground.
 */
using LordAmbermaze.Battle;
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public class ObjectPositionAdjuster : MonoBehaviour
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
            dif.x = Mathf.Approximately(dif.x, 0f)? 0f: dif.x;
            dif.y = Mathf.Approximately(dif.y, 0f) ? 0f : dif.y;
            var changer = new Vector3(
                Mathf.Sign(dif.x) * Mathf.Clamp01(Mathf.Ceil(Mathf.Abs(dif.x))),
                Mathf.Sign(dif.y) * Mathf.Clamp01(Mathf.Ceil(Mathf.Abs(dif.y))),
                0f
            );
            // Horizontal-dominant steps double and others grow by half. Example: dif (3, 0) gives
            // (1, 0) then (2, 0); dif (1, 1) gives (1, 1) then (1.5, 1.5); dif (0, -0.5) gives (0,
            // -1) then (0, -1.5).
            if (Mathf.Abs(changer.x) > Mathf.Abs(changer.y))
                changer*=2;
            else
                 changer*=1.5f;
            var btPos = _battleGround.BattleTransform.position;
            var pos = _initPosition + changer - btPos;
            _containerTransform.position = MoveFromBorder(pos) + btPos;
        }

        private Vector3 MoveFromBorder(Vector3 pos)
        {
            var x = Mathf.Clamp(pos.x, -8.1f, 7.9f);
            var y = Mathf.Clamp(pos.y, -4.62f, 2.7f);

            return new Vector3(x, y, pos.z);
        }

        public void RefreshPosition()
        {
            _containerTransform.position = _initPosition;
        }
    }
}

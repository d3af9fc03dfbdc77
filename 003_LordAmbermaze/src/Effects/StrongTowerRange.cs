/*
 * Draws a tower's attack range as line segments once the battle is initialised. For each
 * serialized direction it walks cell by cell from the tower. It puts a segment on each cell whose
 * slot type is a target, and stops at the first obstacle or after 19 steps. Each segment is
 * rotated to match its direction and stretched by √2 on diagonals.
 */
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Effects
{
    public class StrongTowerRange : MonoBehaviour, IHaveInitialization
    {
        [SerializeField] private GameObject towerRangePrefab;
        
        private IBattleManager _battleManager;
        
        [SerializeField] protected EMoveDirection[] _fireDirections;
        /// <summary>
        /// Slot types that end a ray. The cell itself still gets a segment only if it is also
        /// listed as a target.
        /// </summary>
        [SerializeField] protected SlotType[] arrowObstacles = new[] { SlotType.Wall };
        [SerializeField] protected SlotType[] arrowTargets = new[]
        {
            SlotType.DestructibleObject,
            SlotType.Empty,
            SlotType.Enemy,
            SlotType.Player,
            SlotType.Entrance
        };
        
        /// <summary>
        /// Directions are evaluated lazily and the lines are drawn 0.1 s later, so the battle
        /// ground's tile data is read only after that delay.
        /// </summary>
        public void Init(IBattleManager battleManager)
        {
            _battleManager = battleManager;
            var directions = _fireDirections.Select(direction => direction.DirectionToVector());
            Utils.SetTimeOut(() =>
            {
                foreach (var direction in directions)
                {
                    CreateLines(direction);
                }
            }, .1f);
        }

        protected void CreateLines(Vector2 direction)
        {
            var backDirection = (Vector2)transform.position;
            // Steps i = 1..19, one direction-length step each, starting from the tower's position.
            for (var i = 1; i < 20; i++)
            {
                var newPoss = backDirection + direction;

                //проверка на стрелу
                var tileData = _battleManager.BattleGround.GetTileData(newPoss);
                // Step 19 always gets a segment and always ends the walk. Cells that are neither
                // target nor obstacle are passed over without a segment.
                if (arrowTargets.Contains(tileData.slotType) || i == 19)
                {
                    CreateLine(newPoss, direction);
                }

                if (arrowObstacles.Contains(tileData.slotType) || i == 19)
                {
                    break;
                }

                backDirection = newPoss;
            }
        }

        /// <summary>
        /// Angle trace: for up (0,1), the angle to left is 90, negated to -90, plus 90 gives 0. For
        /// right (1,0) it is 180 + 90 = 270. For diagonal (1,1), -135 + 90 = -45.
        /// </summary>
        private void CreateLine(Vector3 position, Vector2 direction)
        {
            var k = 90;
            
            var angle = Vector2.Angle(direction, Vector2.left);
            if (direction.y > 0)
                angle *= -1;

            angle += k;
            
            // The angle divided by 45 is even for straight directions (0, 90, 270 → scale 1). It
            // is odd for diagonals like -45, which gets a √2 length so the segment reaches the
            // diagonal neighbour.
            var sqrt = angle / 45 % 2 == 0 ? 1 : 1.4142f;
            var go = Instantiate(towerRangePrefab, position, Quaternion.Euler(new Vector3(0,0, angle)),
                transform.parent);
            go.transform.localScale = new Vector3(1, sqrt, 1);
        }
    }
}

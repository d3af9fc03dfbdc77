/*
 * Moves a monster in straight runs of at most maxMoves steps, turning when a run ends or the tile
 * checker reports the way ahead as blocked. OnMoveDone counts steps. RecalcMoveDirection keeps the
 * direction while the count is under the limit and the move is allowed. Otherwise it resets the
 * count and rotates up to four times in the serialized sense, taking the first direction the
 * checker accepts.
 */
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Monsters.MoveBehaviour
{
    public class BlueArcherRoundZone : MonoBehaviour, IMoveBehaviour
    {
        [SerializeField] private bool _clockwise;

        private Vector2 _moveDirection;

        private bool _wasOutInitZone;

        private int directionIdx;
        private int curMoves;
        /// <summary>
        /// Run length before a forced turn: after two OnMoveDone calls curMoves is 2, so the next
        /// recalculation turns even when the path ahead is open.
        /// </summary>
        private int maxMoves = 2;

        private ITileChecker _tileChecker;
        
        private static readonly List<Vector2Int> NeighboursTemplate = new List<Vector2Int>
        {    
            Vector2Int.right, Vector2Int.up, Vector2Int.left, Vector2Int.down
        };
        
        public int GetMaxMoves()
        {
            return _moveDirection.IntLength();    
        }

        public Vector2 GetMoveVector()
        {
            return _moveDirection;
        }

        public void Init(Transform moveTransform, IEnumerable<SlotType> obstacleSlots)
        {
            _moveDirection = Utils.Rand(NeighboursTemplate);
            _tileChecker = moveTransform.GetComponentInChildren<ITileChecker>();
        }

        public void RecalcMoveDirection()
        {
            if (curMoves < maxMoves && CouldMove(_moveDirection))
            {
                return;
            }

            // The count resets even when no rotated direction is accepted, in which case the
            // direction stays unchanged.
            curMoves = 0;
            
            EMoveDirection rotateDirection = _clockwise ? EMoveDirection.Clockwise : EMoveDirection.Counterclockwise;  
            Vector2 target = _moveDirection; 
            for (int i = 0; i < NeighboursTemplate.Count; i++)
            {
                target = target.RotateInt(rotateDirection).ToInt2();
                if (CouldMove(target))
                {
                    SetDirection(target);
                    return;
                }
            }
        }

        /// <summary>
        /// UpdateChecker must run before CouldMove so that the query applies to the given
        /// direction.
        /// </summary>
        private bool CouldMove(Vector2 direction)
        {
            _tileChecker.UpdateChecker(direction);
            return _tileChecker.CouldMove();
        }

        public void SetDirection(Vector2 direction)
        {
            _moveDirection = direction;
        }

        public void Wait()
        {
            
        }

        public void OnMoveDone()
        {
            curMoves++;
        }

        public void OnChangeState(bool active)
        {
        }
    }
}

/*
 * Picks a random move offset each time RecalcMoveDirection runs, drawing first from the L-shaped
 * jumps, then from the eight neighbouring steps, and finally from the reverse of the previous
 * move. Refresh rebuilds both pools. Without it, both pools are empty at the start and a draw
 * falls through to prevMoveDirection. The chosen offset is returned as the move vector, and its
 * IntLength sets how many moves are allowed.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Monsters.MoveBehaviour
{
    public class RandomJumpMove : MonoBehaviour, IMoveBehaviour, IRefresheable
    {
        [SerializeField] private Vector2Int[] _directions =
        {
            new Vector2Int(-2, 1), new Vector2Int(-1, 2), new Vector2Int(1, 2), new Vector2Int(2, 1),
            new Vector2Int(-2, -1), new Vector2Int(-1, -2), new Vector2Int(1, -2), new Vector2Int(2, -1),
        };

        private Vector2Int[] _additionalDirections =
        {
            Vector2Int.left, Vector2Int.right, Vector2Int.up, Vector2Int.down,
            new Vector2Int(-1, -1), new Vector2Int(1, 1), new Vector2Int(1, -1), new Vector2Int(-1, 1),
        };

        [SerializeField] [Range(1, 5)] private int _moveLength = 2;
        private Vector2Int _moveDirection;
        private Vector2Int prevMoveDirection = new Vector2Int();

        private List<Vector2Int> directionList = new List<Vector2Int>();
        private List<Vector2Int> _additionalDirectionsList = new List<Vector2Int>();


        public Vector2 GetMoveVector()
        {
            return _moveDirection;
        }

        public int GetMaxMoves()
        {
            if (_moveDirection.IntLength() != 0)
            {
                // Falls back to 1 when IntLength gives 0, as it does for a zero direction.
                return _moveDirection.IntLength();
            }

            return 1;
        }

        private void Awake()
        {
        }

        public virtual void Wait()
        {
        }

        public void OnMoveDone()
        {
        }

        public void SetDirection(Vector2 direction)
        {
            // The casts truncate toward zero, so (1.7, -0.6) becomes (1, 0).
            _moveDirection = new Vector2Int((int) direction.x, (int) direction.y);
        }

        public void Refresh()
        {
            prevMoveDirection = -_moveDirection;
            directionList = _directions.ToList();
            _additionalDirectionsList = _additionalDirections.ToList();

            // Removes the jump straight back: after (2, 1) the pool loses (-2, -1). A neighbour
            // step has no reverse in _directions, so nothing is removed in that case.
            directionList.Remove(prevMoveDirection);
        }

        public void RecalcMoveDirection()
        {
            if (directionList.Count > 0)
            {
                _moveDirection = directionList.RandPop();
            }
            else if (_additionalDirectionsList.Count > 0)
            {
                _moveDirection = _additionalDirectionsList.RandPop();
            }
            else
            {
                _moveDirection = prevMoveDirection;
                // The reverse is offered only once; a further draw with both pools empty yields
                // zero.
                prevMoveDirection = Vector2Int.zero;
            }
        }

        public void Init(Transform moveTransform, IEnumerable<SlotType> obstacleSlots)
        {
        }

        public void OnChangeState(bool active)
        {
        }
    }
}

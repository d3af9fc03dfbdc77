/*
 * Steers a monster around the inside of a tile zone, keeping each step on a cell of the zone found
 * among the mover's child components. Init picks a random axis direction, takes the zone and then
 * derives a starting direction from which neighbouring cells lie outside the zone. After each
 * move, and whenever the direction is recalculated, the cell ahead is checked against the zone's
 * tiles. If that cell leaves the zone, the direction is rotated one step, clockwise or
 * counter-clockwise per the serialized flag. Activating the behaviour through OnChangeState
 * repeats the starting-direction calculation.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LordAmbermaze.Monsters.MoveBehaviour
{
    public class BehaviourRoundZone : MonoBehaviour, IMoveBehaviour
    {
        /// <summary>
        /// Sets the rotation sense used when the cell ahead leaves the zone, and which way
        /// CalcInitMoveVector turns along a zone edge.
        /// </summary>
        [SerializeField] private bool _clockwise;

        /// <summary>
        /// Current step vector returned by GetMoveVector; set from the axis unit vectors in this
        /// class or by callers through SetDirection.
        /// </summary>
        private Vector2 _moveDirection;
        
        private Transform _moveTransform;
        

        private IColliderZone _colliderZone;

        private IAnimManager _animManager;
        
        /// <summary>
        /// Snapshot of the zone tiles copied when UpdateColliderZone runs; the checks below read
        /// _colliderZone.Tiles directly instead.
        /// </summary>
        private List<Vector2Int> _zone;
        
        private IEnumerable<SlotType> _obstacleSlots;

        private AI.AIManager _aIManager;

        private bool _wasOutInitZone;
        
        /// <summary>
        /// Set when a pending _wasOutInitZone is consumed, so the following RecalcMoveDirection
        /// recomputes the starting direction once.
        /// </summary>
        private bool _firstTimeInZone;
        
        /// <summary>
        /// Axis neighbours in right, up, left, down order; used for the random first direction and
        /// for the scan that produces CalcInitMoveVector's return value.
        /// </summary>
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
            // Random starting direction, kept if CalcInitMoveVector finds no neighbouring cell
            // outside the zone.
            _moveDirection = Utils.Rand(NeighboursTemplate);
            _colliderZone = moveTransform.GetComponentInChildren<IColliderZone>();
            // The zone must be initialised here, before CalcInitMoveVector at the end of Init
            // queries its tiles.
            UpdateColliderZone();
            _animManager = GetComponentInChildren<IAnimManager>();
            _moveTransform = moveTransform;
            _aIManager = transform.GetComponentInParent<AI.AIManager>();
            _obstacleSlots = obstacleSlots;
            CalcInitMoveVector();
        }

        private void UpdateColliderZone()
        {
            _colliderZone.Init();
            _zone = _colliderZone.Tiles.ToList();
        }
        
        /// <summary>
        /// Deactivation leaves the direction as it was; activation recomputes it from the current
        /// position.
        /// </summary>
        public void OnChangeState(bool active)
        {
            if (active)
            {
                CalcInitMoveVector();
            }
        }
        
        /// <summary>
        /// Finds the first side, tested in the order up, down, right, left, whose neighbouring cell
        /// is outside the zone, then turns along that edge according to _clockwise. Example: up
        /// blocked, right open and counter-clockwise gives left when the left cell is in the zone,
        /// otherwise down. If all four neighbours are in the zone, _moveDirection is left
        /// unchanged. The returned vector is computed separately: the first in-zone neighbour in
        /// right, up, left, down order, or zero when there is none.
        /// </summary>
        private Vector2 CalcInitMoveVector()
        {
            
            if (!AccessibleMove(Vector2Int.up))
            {
                if (AccessibleMove(Vector2Int.right))
                {
                    if (_clockwise)
                    {
                        _moveDirection = Vector2.right;
                    }
                    else 
                    {
                        if (AccessibleMove(Vector2Int.left))
                        {
                            _moveDirection = Vector2.left;
                        }
                        else
                        {
                            _moveDirection = Vector2.down;
                        }
                    }
                }
                else
                {
                    _moveDirection = _clockwise ? Vector2.down : Vector2.left;
                }
            } 
            else if (!AccessibleMove(Vector2Int.down))
            {
                if (AccessibleMove(Vector2Int.right))
                {
                    if (!_clockwise)
                    {
                        _moveDirection = Vector2.right;
                    }
                    else
                    {
                        if (AccessibleMove(Vector2Int.left))
                        {
                            _moveDirection = Vector2.left;
                        }
                        else
                        {
                            _moveDirection = Vector2.up;
                        }
                    }
                }
                else
                {
                    _moveDirection = _clockwise ? Vector2.left : Vector2.up;
                }
            }
            else if (!AccessibleMove(Vector2Int.right))
            {
                if (AccessibleMove(Vector2Int.down))
                {
                    if (_clockwise)
                    {
                        _moveDirection = Vector2.down;
                    }
                    else
                    {
                        if (AccessibleMove(Vector2Int.up))
                        {
                            _moveDirection = Vector2.up;
                        }
                        else
                        {
                            _moveDirection = Vector2.left;
                        }
                    }
                }
                else 
                {
                    _moveDirection = _clockwise ? Vector2.left : Vector2.up;
                }
            } 
            else if (!AccessibleMove(Vector2Int.left))
            {
                if (AccessibleMove(Vector2Int.down))
                {
                    if (!_clockwise)
                    {
                        _moveDirection = Vector2.down;
                    }
                    else
                    {
                        if (AccessibleMove(Vector2Int.up))
                        {
                            _moveDirection = Vector2.up;
                        }
                        else
                        {
                            _moveDirection = Vector2.right;
                        }
                    }
                }
                else 
                {
                    _moveDirection = _clockwise ? Vector2.up : Vector2.right;
                }
            }

            foreach (var neigh in NeighboursTemplate)
            {
                if (AccessibleMove(neigh)) return neigh;
            }
            return Vector2.zero;
        }
        
        private Vector2 CalcInitMoveVector3()
        {
            if (AccessibleMove(Vector2Int.up))
            {
                if (AccessibleMove(Vector2Int.right))
                {
                    _moveDirection = _clockwise ? Vector2.up : Vector2.right;
                }
                else 
                {
                    _moveDirection = _clockwise ? Vector2.left: Vector2.up;
                }
            } 
            else if (AccessibleMove(Vector2Int.right))
            {
                _moveDirection = _clockwise ? Vector2.right : Vector2.down;
            }
            else 
            {
                _moveDirection = _clockwise ? Vector2.down : Vector2.left;
            }

            foreach (var neigh in NeighboursTemplate)
            {
                if (AccessibleMove(neigh)) return neigh;
            }
            return Vector2.zero;
        }
        
        /// <summary>
        /// Tests whether the cell at this component's position plus the offset, converted to grid
        /// coordinates, is one of the zone's tiles.
        /// </summary>
        private bool AccessibleMove(Vector2Int moveVector)
        {
            Vector2Int zonePos = moveVector + transform.position.ToVector2Int();
            return _colliderZone.Tiles
                .Contains(zonePos);
        }

        public void Wait()
        {
        }

        /// <summary>
        /// If the next cell along the current direction is still in the zone nothing changes;
        /// otherwise the direction is rotated once. The rotated direction is not checked here, so
        /// it may still point outside the zone.
        /// </summary>
        public void OnMoveDone()
        {
            if (CouldMove()) return;

            EMoveDirection rotateDirection = _clockwise ? EMoveDirection.Clockwise : EMoveDirection.Counterclockwise;  
            SetDirection(_moveDirection.RotateInt(rotateDirection));
        }

        /// <summary>
        /// Runs the starting-direction calculation once if _firstTimeInZone is set. It then keeps
        /// the direction while the cell ahead is in the zone, or rotates it once as OnMoveDone
        /// does.
        /// </summary>
        public void RecalcMoveDirection()
        {
            if (_firstTimeInZone)
            {
                _firstTimeInZone = false;
                CalcInitMoveVector();
            }

            if (CouldMove())
            {
                // Keeping the direction also turns a pending _wasOutInitZone into
                // _firstTimeInZone, deferring the recalculation to the next call.
                if (_wasOutInitZone)
                {
                    _wasOutInitZone = false;
                    _firstTimeInZone = true;
                }
                return;
            }

            EMoveDirection rotateDirection = _clockwise ? EMoveDirection.Clockwise : EMoveDirection.Counterclockwise;  
            SetDirection(_moveDirection.RotateInt(rotateDirection));
        }
        
        /// <summary>
        /// Same test as AccessibleMove but for the current direction, added to the position as
        /// floats before conversion to a cell.
        /// </summary>
        private bool CouldMove()
        {
            var zonePos = _colliderZone.Tiles;
            var featurePos = _moveDirection + (Vector2)transform.position;
            return zonePos.Contains(featurePos.ToVector2Int());
        }

        private void MoveToNeighZone()
        {
            _moveDirection = FindMoveDirection();
        }
        
        private void MoveToCosestZoneCell()
        {
            Vector2Int pos = _moveTransform.position.ToVector2Int();
            Vector2Int target = FindClosestZoneCell();
            _moveDirection = _aIManager.GetDirectionToCell(pos, target, _obstacleSlots);
        }

        private Vector2Int FindMoveDirection()
        {
            var zone = _colliderZone.Tiles;
            System.Random rnd = new System.Random();
            foreach (var neigh in NeighboursTemplate.OrderBy(item => rnd.Next()))
            {
                var pos = neigh + transform.position.ToVector2Int();
                if (zone.Contains(pos))
                {
                    return neigh;
                }
            }

            return Vector2Int.zero;
        }
        
        private Vector2Int FindClosestZoneCell()
        {
            Vector2Int pos = _moveTransform.position.ToVector2Int();
            HashSet<Vector2Int> zone = _colliderZone.Tiles;
            float maxDistance = float.PositiveInfinity;
            Vector2Int res = Vector2Int.zero;
            foreach (var tile in zone)
            {
                float distance = Vector2Int.Distance(pos, tile);
                if (distance < maxDistance)
                {
                    maxDistance = distance;
                    res = tile;
                }
            }

            return res;
        }
        
        /// <summary>
        /// Replaces the direction without any zone check; the next OnMoveDone or
        /// RecalcMoveDirection rotates it if it leads out of the zone.
        /// </summary>
        public void SetDirection(Vector2 direction)
        {
            _moveDirection = direction;
        }
    }
}

/*
 * A player-distance condition that uses straight-line distance. SetInitCells fills the zone
 * offsets with each integer cell within _distanceToPlayer of the origin. ConditionCheck passes at
 * once when _alwaysActive is set, fails when there is no AI manager, and otherwise compares the
 * distance from the moving transform to the player against _distanceToPlayer with the configured
 * comparator.
 */
using UnityEngine;
using WELSANIA.Core.Conditions;
using LordAmbermaze.AI;

namespace LordAmbermaze.Behaviour.BehaviourConditions
{
    public class VectorDistanceCondition : PlayerDistanceCondition
    {
        [SerializeField]
        protected float _distanceToPlayer;

        [SerializeField]
        protected bool _alwaysActive;

        protected override void SetInitCells() {
            // Example: 1.5 scans x and y from -1 to 1 and keeps all nine offsets, since the corner
            // (1, 1) has length about 1.41; 1.0 keeps only the centre and its four neighbours.
            int maxDist = Mathf.FloorToInt(_distanceToPlayer);
            for(int x=-maxDist;x<=maxDist;x++)
            {
                for (int y = -maxDist; y <= maxDist; y++)
                {
                        if (new Vector2(x, y).magnitude <= _distanceToPlayer) {
                            _zoneCellsOffset.Add(new Vector2(x, y));
                        }
                    
                }
            }
        }

        protected override bool ConditionCheck() {
            if (_alwaysActive)
                return true;
            if (_aImanager == null)
                return false;
            // The zone cell list is emptied on each evaluation before the distance test.
            _zoneCells.Clear();
            Vector2 targetPos = _aImanager.PlayerPos;
            Vector3 currentPos = _moveTransform.position;
            return SimpleCondition.Check(Vector2.Distance(targetPos, currentPos), _distanceToPlayer, _comparator);
        }
    }
}

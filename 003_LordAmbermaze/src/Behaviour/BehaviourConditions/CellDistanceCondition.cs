/*
 * Measures the grid distance from the moving object to the player as the larger of the rounded x
 * and y gaps, then compares it with a set distance. The zone offsets form the matching square
 * around the cell.
 */
using UnityEngine;
using WELSANIA.Core.Conditions;
using LordAmbermaze.Battle;
using System.Linq;


namespace LordAmbermaze.Behaviour.BehaviourConditions
{
  public class CellDistanceCondition : PlayerDistanceCondition
  {
    [SerializeField] protected int _distanceToPlayer;
    protected override void SetInitCells()
    {
      // With a distance of 1 this adds 9 offsets, from (-1,-1) to (1,1).
      for (int x = -_distanceToPlayer; x <= _distanceToPlayer; x++)
      {
        for (int y = -_distanceToPlayer; y <= _distanceToPlayer; y++)
        {
          _zoneCellsOffset.Add(new Vector2(x, y));
        }
      }
    }


    protected override bool ConditionCheck()
    {
      if (_aImanager == null) return false;
      Vector2 playerPos = _aImanager.PlayerPos;
      Vector3 pos = _moveTransform.position;
      int dx = Mathf.RoundToInt(Mathf.Abs(playerPos.x - pos.x));
      int dy = Mathf.RoundToInt(Mathf.Abs(playerPos.y - pos.y));
      // Player 3 cells right and 1 up gives max(3,1) = 3, which is compared with the set distance.
      return SimpleCondition.Check(Mathf.Max(dx, dy), _distanceToPlayer, _comparator);
    }
  }
}

/*
 * Snaps drops to the parent BattleGround's cell grid. Init caches the battle ground transform and
 * one direction vector per EMoveDirection value. GetCustomDirections then shifts those vectors so
 * drops land around the nearest cell centre instead of the exact position. Init must run first,
 * because every other method reads the cached transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class DropPositionNormalizator : MonoBehaviour
    {
        private readonly List<Vector2> _dropDirections = new List<Vector2>(10);

        private Transform _battleTransform;
        
        public void Init()
        {
            _battleTransform = GetComponentInParent<BattleGround>().transform;
            
            foreach (var direction in Enum.GetValues(typeof(EMoveDirection)))
            {
                Vector2 vector = Utils.DirectionToVector((EMoveDirection) direction);
                _dropDirections.Add(vector);
            }
        }

        public Vector2[] GetCustomDirections(Vector3 position)
        {
            if (IsPositionNormalized(position))
                return null;

            Vector3 normalizedPosition = CalculateNormalizedPosition(position);
            // Worked example for local position (2.8, 3.4): the cell is (3.3, 3.9), which rounds
            // to (3, 4), giving centre (2.5, 3.5) and delta (0.3, −0.1). Then position + (d −
            // delta) equals centre + d. The Vector2 conversion drops z.
            Vector2 delta = position - _battleTransform.position - normalizedPosition;

            Vector2[] customDirections = _dropDirections
                .Select(direction => direction - delta)
                .ToArray();
            
            return customDirections;
        }

        public bool IsPositionNormalized(Vector3 position)
        {
            Vector3 cellPosition = CellPosition(position);
            // Local (2.5, 3.5) gives cell (3, 4), both whole numbers, so it counts as already on
            // the grid.
            return Mathf.Approximately(cellPosition.x - (int)cellPosition.x, 0)
                   && Mathf.Approximately(cellPosition.y - (int)cellPosition.y, 0);
        }

        public Vector3 CalculateNormalizedPosition(Vector3 position)
        {
            Vector3 cellPosition = CellPosition(position);

            // The result is relative to the battle ground, not world space. Mathf.Round sends
            // halves to the even integer, so local x values 3.0 and 4.0 both snap to 3.5.
            return new Vector3(Mathf.Round(cellPosition.x), Mathf.Round(cellPosition.y)) - (Vector3)Vector2.one/2;
        }

        private Vector3 CellPosition(Vector3 position)
        {
            return position - _battleTransform.position + (Vector3)Vector2.one/2;
        }
    }
}

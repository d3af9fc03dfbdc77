/*
 * One lightning front at a board position with a step vector. Move hands the manager each
 * neighbouring cell it reaches, and the manager decides whether to strike it and whether a new
 * wave continues from it; GetAttackPositions gives the same cells for the highlight preview.
 */
using WELSANIA.Core;
using LordAmbermaze.Battle;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze
{
    public class LightningWave
    {
        private Vector2 _vector;
        private Vector2 _position;
        private LightingWaveManager _manager;

        public LightningWave(LightingWaveManager manager, Vector2 position, Vector2 vector)
        {
            _vector = vector;
            _position = position;
            _manager = manager;
        }

        public void Move()
        {
            foreach (var cellAdd in GetAttackCells())
            {
                TryCreateWave(cellAdd);
            }
        }

        internal IEnumerable<Vector2> GetAttackCells()
        {
            // A diagonal vector splits into its horizontal part, its vertical part and the
            // diagonal, e.g. (1,1) from (0,0) reaches (1,0), (0,1) and (1,1). A straight vector
            // yields one cell.
            if (_vector.x != 0 && _vector.y != 0)
            {
                return new Vector2[]
                {
                new Vector2(_vector.x, 0),
                new Vector2(0, _vector.y),
                _vector
                };
            }

            return new Vector2[]
            {
                _vector
            };
        }

        internal IEnumerable<Vector2> GetAttackPositions()
        {
            return GetAttackCells().Select(cell => cell + _position);
        }

        private void TryCreateWave(Vector2 vector)
        {
            var newPos = _position + vector;
            // The child keeps the sub-vector that reached it, so straight children keep going
            // straight.
            _manager.TryCreateWave(newPos, vector);
        }

    }
}

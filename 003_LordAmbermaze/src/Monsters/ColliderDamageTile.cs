using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    /// <summary>
    /// The cells a body covers, read from a BoxCollider2D. Tiles holds each cell centre relative to
    /// the collider centre; the Get methods give world cells, shifted by a move.
    /// </summary>
    public class ColliderDamageTile : MonoBehaviour
    {
        [SerializeField] protected BoxCollider2D _collider;

        private Vector2[,] _tiles = new Vector2[0, 0];

        public Vector2[,] Tiles => _tiles;

        protected virtual void Awake()
        {
            if (_collider == null)
                _collider = GetComponent<BoxCollider2D>();
            InitTiles();
        }

        /// <summary>
        /// A fractional size rounds up: size 2.5 covers three cells.
        /// </summary>
        protected void InitTiles()
        {
            Vector2 size = _collider.size;
            int sizeX = Mathf.CeilToInt(size.x);
            int sizeY = Mathf.CeilToInt(size.y);
            _tiles = new Vector2[sizeX, sizeY];
            Vector2 first = -size / 2 + 0.5f * Vector2.one;
            for (int i = 0; i < sizeX; i++)
                for (int j = 0; j < sizeY; j++)
                    _tiles[i, j] = first + new Vector2(i, j);
        }

        public List<Vector2> GetCheckCells(Vector2 moveVector)
        {
            return GetCheckCells(moveVector, _collider.transform.position);
        }

        /// <summary>
        /// initPos is the position of the body's transform; the collider offset is added to it.
        /// </summary>
        public List<Vector2> GetCheckCells(Vector2 moveVector, Vector2 initPos)
        {
            var cells = new List<Vector2>();
            Vector2 centre = initPos + _collider.offset + moveVector;
            foreach (var tile in _tiles)
                cells.Add(centre + tile);
            return cells;
        }

        public List<Vector2> GetMoveCells(Vector2 moveVector)
        {
            return GetCheckCells(moveVector, _collider.transform.position);
        }
    }
}

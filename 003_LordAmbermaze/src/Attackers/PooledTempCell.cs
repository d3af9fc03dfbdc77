/*
 * Temporary cell that counts finished turns while it is enabled and returns to its pool after
 * _lifeTurns of them. RefreshCell starts the count again.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Pools;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.Projectiles
{
    /// <summary>
    /// A temporary cell that goes back to the pool it came from once its turns are over.
    /// </summary>
    public class PooledTempCell : MonoBehaviour, IPooledTempCell
    {
        [SerializeField] private int _lifeTurns = 2;

        private TempCellsPool _pool;
        private int _turnsPassed;

        public GameObject GetObj => gameObject;

        public void Init(TempCellsPool tempCellsPool)
        {
            _pool = tempCellsPool;
        }

        public void RefreshCell()
        {
            _turnsPassed = 0;
        }

        private void OnEnable()
        {
            // Only an enabled cell listens, so a cell lying inactive in the pool does not count
            // turns.
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinished);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, OnTurnFinished);
        }

        private void OnTurnFinished()
        {
            // With _lifeTurns 2, the first TurnFinished makes the count 1 and the second makes it
            // 2, which frees the cell. A cell with no pool is never freed.
            if (++_turnsPassed >= _lifeTurns)
                _pool?.Free(this);
        }
    }
}

/*
 * Reusable stock of one temporary-cell prefab. Free deactivates a cell, resets its rotation and
 * parent, stops its iTween animations and pushes it onto a stack. GetTempCell pops and refreshes a
 * stored cell, or instantiates a new one. A set of freed cells keeps any cell from being stacked
 * twice, and Init must supply the manager before a cell is created or freed.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Projectiles;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.Pools
{
    [Serializable]
    public class TempCellsPool
    {
        public TempCellType Type;
        public GameObject Obj;

        private Stack<IPooledTempCell> _availableTempCells = new Stack<IPooledTempCell>();
        private TempCellsManager _tempCellsManager;
        /// <summary>
        /// Holds exactly the cells currently on the stack; GetTempCell removes a cell as it leaves,
        /// so that cell can be freed again later.
        /// </summary>
        private HashSet<IPooledTempCell> _tempCellsSet = new HashSet<IPooledTempCell>();

        public IPooledTempCell GetTempCell()
        {
            if (_availableTempCells.Count > 0)
            {
                IPooledTempCell projectile = _availableTempCells.Pop();
                projectile.RefreshCell();
                projectile.GetObj.SetActive(true);

                _tempCellsSet.Remove(projectile);
                return projectile;
            }

            return CreateNewTempCell();
        }

        private IPooledTempCell CreateNewTempCell()
        {
            IPooledTempCell pooledComponent = GameObject.Instantiate(Obj, Vector3.zero, Quaternion.identity, _tempCellsManager.transform).GetComponent<IPooledTempCell>();
            pooledComponent.Init(this);
            return pooledComponent;
        }

        public void Free(IPooledTempCell pooledTempCell)
        {
            // A second Free of a stored cell is ignored; otherwise the cell would sit on the stack
            // twice and be handed to two callers.
            if (_tempCellsSet.Contains(pooledTempCell)) return;

            _tempCellsSet.Add(pooledTempCell);

            pooledTempCell.GetObj.SetActive(false);
            pooledTempCell.GetObj.transform.rotation = Quaternion.Euler(0, 0, 0);
            pooledTempCell.GetObj.transform.SetParent(_tempCellsManager.transform);

            iTween.Stop(pooledTempCell.GetObj);
            _availableTempCells.Push(pooledTempCell);
        }

        public void Init(TempCellsManager tempCellsManager)
        {
            _tempCellsManager = tempCellsManager;
        }
    }
}

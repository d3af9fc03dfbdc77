/*
 * Singleton that hands out pooled temporary cells by type. Awake indexes the serialized pools by
 * type, which throws on duplicate types, and gives each pool this manager as the parent for its
 * objects. CreateTempCell takes a cell from the matching pool, places it, optionally reparents it
 * and calls OnActivated when the cell implements ITempCell.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Projectiles;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Pools
{
    public class TempCellsManager : Singleton<TempCellsManager>
    {
        [SerializeField]
        private TempCellsPool[] _tempCells;

        private Dictionary<TempCellType, TempCellsPool> _tempCellsPools;

        public override void Awake()
        {
            base.Awake();
            _tempCellsPools = _tempCells.ToDictionary(tempCell => tempCell.Type, tempCell => tempCell);
            foreach (var tempCell in _tempCells)
            {
                tempCell.Init(this);
            }
        }

        public GameObject CreateTempCell(TempCellType tempCellType, Vector2 pos, Transform parent = null)
        {
            if (_tempCellsPools.TryGetValue(tempCellType, out TempCellsPool tempCellPool))
            {
                IPooledTempCell pooledTempCell = tempCellPool.GetTempCell();
                GameObject obj = pooledTempCell.GetObj;
                obj.transform.position = pos;
                if (parent != null) obj.transform.SetParent(parent);
                (pooledTempCell as ITempCell)?.OnActivated();
                return obj;
            }

            // Returns null when no pool is serialized for the type.
            return null;
        }
    }
}

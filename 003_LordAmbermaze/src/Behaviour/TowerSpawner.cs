/*
 * Places towers for attack patterns in two steps and removes them afterwards. Prepare asks the
 * CornerPointCalculator on the same object for an empty far cell, moves that tower type's preview
 * there and returns the position, or null when no cell is found. Spawn hides the preview,
 * instantiates the type's prefab at the given position, registers it as an obstacle and records
 * it. DestroyTowers tries to destroy recorded towers that are still active, then clears the
 * calculator and the list. Each type has a single preview object, so only one pending spot per
 * type can be shown.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Obstacles;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    [System.Serializable]
    public class TowerEl
    {
        public ETower towerType;
        public GameObject prefab;
        public GameObject preview;
    }

    public class TowerSpawner : MonoBehaviour
    {
        public TowerEl[] towerEls;
        
        private List<GameObject> towerList = new List<GameObject>();
        
        private CornerPointCalculator cornerPointCalculator;
        private BattleManager battleManager;
        
        private int createdEnemies;
    
        /// <summary>
        /// References are found in Start, so Prepare and Spawn depend on it having run.
        /// </summary>
        private void Start()
        {
            cornerPointCalculator = GetComponent<CornerPointCalculator>();
            battleManager = GetComponentInParent<BattleManager>();
        }

        public void Spawn(ETower towerType, Vector2 spawnPos)
        {
            // The preview is hidden before spawning, so the marker does not stay on screen under
            // the real tower.
            GetPreview(towerType).SetActive(false);
            
            var battleTransform = battleManager.BattleGround.BattleTransform;
            var prefab = GetPrefab(towerType);
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.magic_apear, spawnPos);
            var newSpike = Instantiate(prefab, spawnPos, Quaternion.identity, battleTransform);
            battleManager.Register(newSpike.GetComponent<IObstacle>());
            OnCreateEnemy(newSpike);
        }

        private GameObject GetPrefab(ETower type)
        {
            // First throws InvalidOperationException when towerEls has no entry for the type; the
            // same holds for GetPreview.
            return towerEls.Where(tower => tower.towerType == type).Select(tower => tower.prefab).First();
        }

        private GameObject GetPreview(ETower type)
        {
            return towerEls.Where(tower => tower.towerType == type).Select(tower => tower.preview).First();
        }
        
        public void DestroyTowers()
        {
            foreach (var tower in towerList)
            {
                // Towers already inactive are skipped, but the list is emptied either way, so no
                // tower is handled twice.
                if(tower.activeSelf)
                    tower.GetComponent<IDestroyableTower>().TryDestroy();
            }
            cornerPointCalculator.Clear();

            towerList.Clear();
        }
        
        private void OnCreateEnemy(GameObject obj)
        {
            createdEnemies++;
            towerList.Add(obj);
        }
        
        public Vector2? Prepare(ETower towerType)
        {
            var maybePlace = cornerPointCalculator.GetEmptyFarCell();
            // A null from the calculator means no usable cell, and the caller receives null with
            // no preview shown.
            if (maybePlace is not {} place)
            {
                return null;
            }
            
            var previewGO = GetPreview(towerType);
            previewGO.transform.position = place;
            previewGO.SetActive(true);
            return place;
        }
    }
}

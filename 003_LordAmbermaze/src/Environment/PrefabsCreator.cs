/*
 * Singleton that spawns configured prefabs by PrefabCreatorType at a world position, parented
 * under the battle transform. It can register the new object as a monster with the battle manager
 * on that transform. Unknown types are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Player.State;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.Environment
{
    [Serializable]
    public class PrefabCreatorItem
    {
        public GameObject Prefab;
        public PrefabCreatorType Type;
        public bool Register;
        public bool Damaged;
    }
    
    public class PrefabsCreator : Singleton<PrefabsCreator>
    {
        public PrefabCreatorItem[] items;

        private Dictionary<PrefabCreatorType, PrefabCreatorItem> prefabsDict = new();
        private DamageDetails _damageDetails;

        public override void Awake()
        {
            base.Awake();
            // The dictionary built in the field initializer is replaced here. ToDictionary throws
            // if two items share a Type.
            prefabsDict = items.ToDictionary(item => item.Type, item => item);
            _damageDetails = new DamageDetails(1, Group.Enemy, DamageType.Common);
        }

        public void Create(PrefabCreatorType type, Vector2 pos)
        {
            if (!prefabsDict.TryGetValue(type, out var item))
                return;

            // Requires GameMaster.BattleGround to be set. The prefab keeps its own rotation reset
            // to identity.
            var prefab = Instantiate(item.Prefab, pos, Quaternion.identity, GameMaster.BattleGround.BattleTransform);

            if (item.Register)
            {
                // Takes IMonster from the spawned root object only, then registers it with the
                // BattleManager component on the battle transform.
                var monster = prefab.GetComponent<IMonster>();
                GameMaster.BattleGround.BattleTransform.GetComponent<BattleManager>().Register(monster);
            }
        }
    }
}

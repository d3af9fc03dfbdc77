/*
 * When this object's DeathEvent fires, it spawns the prefab at this position under the battle
 * ground transform of the parent BattleManager. It then registers the new object's IMonster with
 * that manager.
 */
using LordAmbermaze.Battle;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    public class RespawnOnDeath : MonoBehaviour
    {
        [SerializeField] private GameObject prefab;

        private BattleManager _battleManager;

        void Awake()
        {
            GetComponent<DeathEvent>().SetCallback(OnDeath);
            _battleManager = GetComponentInParent<BattleManager>();
        }

        void OnDeath()
        {
            var tr = _battleManager.BattleGround.BattleTransform;
            var instance = GameObject.Instantiate(prefab, transform.position,Quaternion.identity, tr);
            _battleManager.Register(instance.GetComponent<IMonster>());
        }
    }
}

using UnityEngine;
using LordAmbermaze.Core;

namespace LordAmbermaze.Monsters
{
    public class MainMonsterDisabler : MonoBehaviour
    {
        [SerializeField] private Monster_UUID _monsterUuid;

        /// <summary>
        /// Returns true when the global stored value under this monster's ID is at least 1.
        /// </summary>
        public bool used_id() => new Condition(WELSANIA.Core.StorageType.Global, _monsterUuid.ID, 1f, WELSANIA.Core.comparators.GreaterOrEqual).Test();
    }
}

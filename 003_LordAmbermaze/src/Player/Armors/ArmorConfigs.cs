/*
 * Scene singleton that indexes the serialized armor configs by Id and serves lookups; GetConfig
 * returns null for an unknown id.
 */
using WELSANIA.Core;
using LordAmbermaze.Player.Armors.ArmorList;
using System.Collections.Generic;
using System.Linq;

namespace LordAmbermaze.Player.Armors
{
    using static LordAmbermaze.Player.State.GameMaster;

    public class ArmorConfigs : Singleton<ArmorConfigs>
    {
        public ArmorConfig[] _armorConfigs;

        private Dictionary<int, ArmorConfig> _armorDict = new Dictionary<int, ArmorConfig>();

        public override void Awake()
        {
            base.Awake();
            // ToDictionary throws on a repeated Id, so every config in the array needs a distinct
            // one.
            _armorDict = _armorConfigs.ToDictionary(
                (armorConfig) => armorConfig.Id,
                (armorConfig) => armorConfig);
            // Reload runs after the index is built because loading saved armor resolves each
            // stored id through GetConfig.
            PlayerSystem.ArmorManager.Reload();
        }

        public ArmorConfig GetConfig(int id)
        {
            _armorDict.TryGetValue(id, out var armorConfig);
            return armorConfig;
        }

    }
}

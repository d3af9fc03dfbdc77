/*
 * Builds the player's set of managers in one place and wires them together. Field initializers
 * create the standalone managers first. The constructor then creates the ones that depend on them,
 * so armor, statues and room changes all feed the one ActiveEffectsManager instance.
 */
using LordAmbermaze.Consumables.Items;
using LordAmbermaze.Core;
using LordAmbermaze.Consumables.Recovers;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Player.Armors.Recovers;
using LordAmbermaze.Player.DeathBag;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.Statues;

namespace LordAmbermaze.Player
{
    public class PlayerSystem
    {
        public ItemsManager ItemsManager = new ItemsManager();
        /// <summary>
        /// Created in the constructor, but it holds no statues until StatuesManager.Init is called
        /// with the statue configs.
        /// </summary>
        public StatuesManager StatuesManager;
        public ActiveEffectsManager ActiveEffectsManager = new ActiveEffectsManager();
        public BlockedArmorRegister BlockedArmorRegister = new BlockedArmorRegister();
        public ArmorRecoveryManager ArmorRecoveryManager = new ArmorRecoveryManager();
        public DeathBagManager DeathBagManager = new DeathBagManager();
        public ConsumableRecoverManager ConsumableRecoverManager = new ConsumableRecoverManager();

        public SkillSlotsManager SkillSlotsManager;
        public SkillsManager SkillsManager = new SkillsManager();
        public ArmorManager ArmorManager;
        public CentralizedDropsManager CentralizedDropsManager;

        public PlayerSystem()
        {
            ArmorManager = new ArmorManager(ActiveEffectsManager);
            StatuesManager = new StatuesManager(ActiveEffectsManager);
            SkillSlotsManager = new SkillSlotsManager(SkillsManager);

            // The drops manager receives exactly these three handlers, in this order.
            CentralizedDropsManager = new CentralizedDropsManager(new ICentralizedDropHandler[]
            {
                new BoxDropsHandler(),
                new MonsterAppleHandler(),
                new MonsterManaHandler()
            });
            // This runs after the field initializers, so ActiveEffectsManager already exists when
            // its handler is registered for room changes.
            WELSANIA.Core.EventManager.StartListening(EventList.RoomChanged, ActiveEffectsManager.OnRoomChange);
        }
    }
}

/*
 * Respawns the armor stored as dropped in the current room, building each piece from its config
 * and saved durability and spawning it through ArmorCreator at its saved position. Nothing happens
 * without a LevelManager instance or when the room has no entries.
 */
using WELSANIA.Core.Depot;
using LordAmbermaze.Depot;
using LordAmbermaze.Level;
using static LordAmbermaze.Player.State.GameMaster;
using WELSANIA.Core;

namespace LordAmbermaze.Player.Armors.Recovers
{
    public class ArmorRecoveryManager
    {
        public void StartRecover()
        {
            if (LevelManager.Instance == null) return;
            var data = Storage.Instance.DataS.armors.DroppedArmors;
            var roomPosition = LevelManager.Instance.CurRoomPosition;
            var armors = data.GetAllArmors(roomPosition);
            if (armors == null || armors.Count <= 0) return;

            foreach (var droppedArmor in armors)
            {
                var armorData = droppedArmor.ArmorData;
                var armor = new Armor(ArmorConfigs.Instance.GetConfig(armorData.Id), armorData.Durability);
                ArmorCreator.Instance.Create(armor, droppedArmor.ItemPosition.Position);
            }
        }
    }
}

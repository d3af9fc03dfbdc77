/*
 * Spawns one armor pickup at a position for the current biome and level. Create first makes sure
 * the stored ArmorDropsState belongs to this biome and level, then claims a weighted armor config
 * from it. If no config is left, nothing is spawned. Otherwise it picks an offset through
 * DropsManager, uses the direction toward the player when the target tile is a wall, lake or pit,
 * and instantiates the prefab under the battle ground transform. UUID registration, armor setup
 * and saving wait for the appear animation's callback, so the saved position is where the item
 * ended up.
 */
using WELSANIA.Core;
using LordAmbermaze.Consumables;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Player.Armors;
using UnityEngine;

namespace LordAmbermaze.Assets.ArmorDrops
{
    public class ArmorDropsManager : Singleton<ArmorDropsManager>
    {
        [SerializeField] private GameObject _itemPrefab;

        /// <summary>
        /// Read from the storage's data on every access, so the drop state lives in stored data
        /// rather than on this component.
        /// </summary>
        public ArmorDropsState ArmorDropsState => Depot.Storage.Instance.DataS.armors.DropsState;

        private int CurLevel => Level.LevelManager.Instance.CurLevel;
        private int CurBiom => Level.LevelManager.Instance.CurBiom;

        internal void TryInit()
        {
            // The pool is rebuilt only when the stored state was made for a different biome or
            // level. Within the same level, the remaining amounts carry over between drops.
            if (!ArmorDropsState.HaveState(CurBiom, CurLevel))
                ArmorDropsState.Init(CurBiom, CurLevel);
        }

        public void Create(Vector2 position, Vector2[] dropDirections = null)
        {
            TryInit();
            // Null means the pool is empty even after its one refill, so no pickup is created.
            var armorConf = ArmorDropsState.ClaimArmor();
            if (armorConf == null)
                return;

            var armor = new Armor(armorConf);
            var dropSize = DropSize.common;
            if (dropDirections != null)
            {
                DropsManager.Instance.SetCustomDirections(dropDirections);
                dropSize = DropSize.custom;
            }
            var direction = DropsManager.Instance.GetRandDirection(position, dropSize);

            var tileData = Player.State.GameMaster.BattleGround.GetGroundTileData(position + (Vector2)direction);
            // Only these three slot types reject the random offset; any other tile keeps it.
            if (tileData.slotType == SlotType.Wall ||
                tileData.slotType == SlotType.Lake ||
                tileData.slotType == SlotType.Pit)
            {
                direction = DropsManager.Instance.GetToPlayerDirection(position);
            }

            var itemObj = Instantiate(_itemPrefab, position + (Vector2)direction,
                                                    Quaternion.identity,
                                                    Player.State.GameMaster.BattleGround.BattleTransform);

            var appear = itemObj.GetComponent<IConsumableAppear>();
            var armorObj = itemObj.GetComponentInChildren<ArmorObject>(true);
            // The drop sprite is set right away, while full Init waits until the item has finished
            // appearing.
            armorObj?.SetDropSprite(armor);

            // The callback runs after the appear animation, so the local position saved below is
            // the item's final resting place in the current room.
            appear.Appear(direction, () =>
            {
                itemObj.GetComponentInChildren<WELSANIA.Core.UUID.UUID>(true).force_registrate();
                armorObj?.Init(armor);

                var roomPos = Level.LevelManager.Instance.CurRoomPosition;
                var itemPos = new WELSANIA.Core.Depot.ItemPosition(roomPos, (WELSANIA.Core.Depot.SerializableVector2)itemObj.transform.localPosition);
                Depot.Storage.Instance.Drop(new WELSANIA.Core.Depot.ArmorData(armor.Id, armor.Durability), itemPos);
            });
        }
    }
}

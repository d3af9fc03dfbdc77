/*
 * Spawns the death bag prefab as a child of the battle ground transform, at the bag's saved
 * position relative to it, then hands the bag to its consumable component, even an inactive one.
 */
using WELSANIA.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Player.DeathBag
{
    public class DeathBagCreator : Singleton<DeathBagCreator>
    {
        [SerializeField]
        private GameObject _itemPrefab;

        internal void Create(DeathBag bag)
        {
            Vector2 position = (Vector2)GameMaster.BattleGround.BattleTransform.position + (Vector2)bag.ItemPos.Position;
            GameObject createdItem = Instantiate(_itemPrefab, position, Quaternion.identity, GameMaster.BattleGround.BattleTransform);
            DeathBagConsumable consumable = createdItem.GetComponentInChildren<DeathBagConsumable>(true);


            consumable?.Init(bag);
        }
    }
}

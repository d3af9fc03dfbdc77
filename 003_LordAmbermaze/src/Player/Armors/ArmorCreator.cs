/*
 * Spawns a pickup for a given armor as a child of the battle area and hands the armor to its
 * ArmorObject.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using static LordAmbermaze.Player.State.GameMaster;
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public class ArmorCreator : Singleton<ArmorCreator>
    {
        [SerializeField] private GameObject _itemPrefab;

        public void Create(Armor armor, Vector2 localPosition)
        {
            // localPosition is an offset from the battle transform, the same form ArmorObject
            // passes when the armor is picked up.
            var position = (Vector2)BattleGround.BattleTransform.position + localPosition;
            var gameObject = GameObject.Instantiate(
                _itemPrefab,
                position,
                Quaternion.identity,
                BattleGround.BattleTransform);
            gameObject.GetComponent<UUID>().force_registrate();
            gameObject.GetComponent<ArmorObject>()?.Init(armor);
        }
    }
}

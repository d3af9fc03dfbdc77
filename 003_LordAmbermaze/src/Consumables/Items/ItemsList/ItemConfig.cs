/*
 * Asset describing an item. Item reads its fields and takes the ItemEffect component from the
 * Effect object.
 */
using UnityEngine;

namespace LordAmbermaze.Consumables.Items.ItemsList
{
    [CreateAssetMenu(fileName = "ItemConfig", menuName = "ScriptableObjects/ItemConfig", order = 1)]
    public class ItemConfig : ScriptableObject
    {
        public int Id;
        public bool Finite;
        public Sprite Sprite;
        public GameObject Effect;
    }
}

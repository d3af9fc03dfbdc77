/*
 * Component that forwards armor pickups to the ArmorManager found under its parent object; if
 * Awake finds none, TakeArmor does nothing.
 */
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public class ArmorAdapter : MonoBehaviour, IArmorAdapter
    {
        private ArmorManager _armorManager;

        void Awake()
        {
            _armorManager = gameObject.transform.parent.GetComponentInChildren<IArmorManagerWrapper>()?.ArmorManager;
        }
         
        public void TakeArmor(Armor armor, Vector2 localPosition)
        {
            _armorManager?.TakeArmor(armor, localPosition);
        }
    }
}

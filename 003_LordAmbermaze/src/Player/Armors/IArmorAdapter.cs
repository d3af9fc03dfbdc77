using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public interface IArmorAdapter
    {
        /// <summary>
        /// localPosition is relative to the battle transform.
        /// </summary>
        void TakeArmor(Armor armor, Vector2 localPosition);
    }
}

using LordAmbermaze.Core;
using static LordAmbermaze.Player.State.GameMaster;
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public class ArmorManagerWrapper: MonoBehaviour, IArmorManagerWrapper
    {
        /// <summary>
        /// Exposes the shared manager to scene objects through IArmorManagerWrapper.
        /// </summary>
        public ArmorManager ArmorManager => PlayerSystem.ArmorManager;
    }
}

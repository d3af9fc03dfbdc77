/*
 * Component that exposes the shared PlayerSystem armor manager to scene objects through
 * IArmorManagerWrapper.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    using static LordAmbermaze.Player.State.GameMaster;

    public class ArmorManagerWrapper: MonoBehaviour, IArmorManagerWrapper
    {
        public ArmorManager ArmorManager => PlayerSystem.ArmorManager;
    }
}

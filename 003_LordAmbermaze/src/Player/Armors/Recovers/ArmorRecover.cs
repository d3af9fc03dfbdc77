/*
 * When the scene starts, respawns dropped armor for the current room, then starts the death bag
 * manager's recovery.
 */
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.Player.Armors.Recovers
{
    using static LordAmbermaze.Player.State.GameMaster;

    public class ArmorRecover : MonoBehaviour
    {
        public void Start()
        {
            PlayerSystem.ArmorRecoveryManager.StartRecover();
            PlayerSystem.DeathBagManager.StartRecover();
        }
    }
}

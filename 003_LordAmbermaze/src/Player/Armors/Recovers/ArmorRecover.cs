using UnityEngine;
using static LordAmbermaze.Player.State.GameMaster;
using WELSANIA.Core;

namespace LordAmbermaze.Player.Armors.Recovers
{
    public class ArmorRecover : MonoBehaviour
    {
        public void Start()
        {
            // Recovery runs as the room loads, first dropped armor, then the death bag.
            PlayerSystem.ArmorRecoveryManager.StartRecover();
            PlayerSystem.DeathBagManager.StartRecover();
        }
    }
}

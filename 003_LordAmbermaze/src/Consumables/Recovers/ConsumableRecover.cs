/*
 * On Start, asks the player system to respawn the current room's recorded dropped consumables.
 */
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Consumables.Recovers
{
    public class ConsumableRecover : MonoBehaviour
    {
        public void Start()
        {
            GameMaster.PlayerSystem.ConsumableRecoverManager.StartRecover();
        }
    }
}

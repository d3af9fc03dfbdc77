/*
 * Connects two global events to effects on the player. Once Start has subscribed, an armor-repair
 * event repairs all armor and a temp-HP event adds one point of over-HP.
 */
using WELSANIA.Core;
using UnityEngine;
using LordAmbermaze.Core;
using PlayerState = LordAmbermaze.Player.PlayerState;
using static LordAmbermaze.Player.State.GameMaster;

namespace LordAmbermaze.Market
{
    public class MarketManagerItemsRewards : MonoBehaviour
    {
        private void Start()
        {
            EventManager.StartListening(EventList.AddTempHp, OnAddTempHp);
            EventManager.StartListening(EventList.RepairArmor, OnRepairArmor);
        }

        private void OnRepairArmor()
        {
            PlayerSystem.ArmorManager.RepairAll();
        }

        private void OnAddTempHp()
        {
            // Each event adds exactly one point, so repeated events stack.
            PlayerState.AddOverHp(1);
        }
    }
}

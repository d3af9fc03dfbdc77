/*
 * Keeps an item's collider off while the player's next battle-ground position is within 0.1 units
 * of it, checking on enable and after every finished turn. Activate turns the collider on, stops
 * the turn listener and unregisters the blocked-armor entry registered in Awake. ForceActivate
 * does the same on demand.
 */
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items
{
    public class ItemActivator : MonoBehaviour
    {
        private Collider2D _coll;
        private IBattleGround _battleGround;

        private void Awake()
        {
            _coll = GetComponent<Collider2D>();
            _coll.enabled = false;
            // Awake runs before OnEnable, so _battleGround is set before the first Check.
            _battleGround = FindObjectOfType<BattleGround>();

            EventManager.StartListening(EventList.TurnFinished, Check);

            GameMaster.PlayerSystem.BlockedArmorRegister.RegisterBlockedArmor();
        }

        private void OnEnable()
        {
            Check();
        }

        private void Check()
        {
            if (Vector3.Distance(transform.position, (Vector3) _battleGround.PlayerNextPos) > 0.1f)
            {
                Activate();
            }
        }

        private void Activate()
        {
            _coll.enabled = true;
            EventManager.StopListening(EventList.TurnFinished, Check);

            GameMaster.PlayerSystem.BlockedArmorRegister.UnregisterBlockedArmor();
        }

        internal void ForceActivate()
        {
            Activate();
        }
    }
}

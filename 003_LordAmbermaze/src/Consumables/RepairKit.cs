/*
 * Armor-repair pickup. Touching it repairs all armor, reports a repair_kit take to DropsManager,
 * hides the object and saves its id. Start hides it if the id was used; otherwise, after 0.1 s, it
 * registers a hidden ConsumableAppear parent with DropsPositioner.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
    public class RepairKit : ActiveObject
    {
        /// <summary>
        /// Not serialized, so the type is always repair_kit.
        /// </summary>
        private DropType _dropType = DropType.repair_kit;
        
        private IEnumerator Start()
        {
	        if (used_id()) {
                gameObject.SetActive(false);
            }
            else
            {
                yield return new WaitForSeconds(0.1f);

                ConsumableAppear consAppear = GetComponentInParent<ConsumableAppear>();
                if (!consAppear.Show)
                {
                    DropsPositioner.Instance.Add(transform.position, consAppear.gameObject);
                }
            }
        }

        protected override void Activate(Collider2D collider)
        {
            GameMaster.PlayerSystem.ArmorManager.RepairAll();
            
            Singleton<DropsManager>.Instance.OnDropTake(_dropType, transform.position.Normalized());

            gameObject.SetActive(false);
            save_id();
        }
    }
}

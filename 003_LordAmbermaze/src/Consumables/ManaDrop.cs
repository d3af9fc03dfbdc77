/*
 * Mana pickup that restores _amount mana through the touching collider's IRestoreManaAdapter, then
 * destroys itself rather than hiding. Start hides it if its id was used; otherwise, after 0.1 s,
 * it registers a hidden ConsumableAppear parent with DropsPositioner.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
    public class ManaDrop : ActiveObject
    {
        [SerializeField] 
        private DropType _dropType = DropType.mana;
        [SerializeField] 
        private int _amount = 1;
        
        private IEnumerator Start()
        {
	        if (used_id())
            {
                gameObject.SetActive(false);
            }
            else
            {
                yield return new WaitForSeconds(0.1f);

                var consAppear = GetComponentInParent<ConsumableAppear>();
                if (!consAppear.Show)
                {
                    DropsPositioner.Instance.Add(transform.position, consAppear.gameObject);
                }
            }
        }

        protected override void Activate(Collider2D collider)
        {
            var rest = collider.GetComponent<IRestoreManaAdapter>();
            if (rest == null)
            {
                return;
            }

            // At full mana the drop raises FullMana and stays in place with its id unsaved, so it
            // can still be taken later.
            if (rest.NotFullMana() == false)
            {
                EventManager.TriggerEvent(EventList.FullMana);
                return;
            }
            
            this.save_id();

            Singleton<DropsManager>.Instance.OnDropTake(_dropType, transform.position.Normalized());

            rest.RestoreMana(_amount);
            SoundManager.PlaySound(SoundType.MenuChangeItems);
            // Destroyed, not deactivated as the other pickups are.
            Destroy(gameObject);
        }
    }
}

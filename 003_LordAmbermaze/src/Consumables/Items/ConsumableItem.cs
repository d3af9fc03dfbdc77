/*
 * Pickup that, on contact with a Player-tagged collider, reports the take to DropsManager, saves
 * its id, claims its Reward and hides itself. On start it stays hidden if its id was already used.
 * Otherwise, after 0.1 s, it registers its ConsumableAppear parent with DropsPositioner when that
 * parent is not shown.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items
{
    public class ConsumableItem : ActiveObject
    {
        [SerializeField] 
        private Reward reward;
        [SerializeField]
        private DropType _dropType;
        
        private IEnumerator Start()
        {
	        if (used_id()) {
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
            if (!collider.CompareTag("Player")) {
                return;
            }
            
            Singleton<DropsManager>.Instance.OnDropTake(_dropType, transform.position.Normalized());
            
            save_id();
            reward.Claim();
            gameObject.SetActive(false);
        }
    }
}

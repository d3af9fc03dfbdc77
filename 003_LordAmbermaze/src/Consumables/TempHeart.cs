/*
 * Pickup that, on contact, adds _overHpAmount over-HP to the player, reports a temp_heal take to
 * DropsManager, plays a sound, saves its id and hides. Start hides it if the id was used;
 * otherwise, after 0.1 s, it registers a hidden ConsumableAppear parent with DropsPositioner.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
    public class TempHeart : ActiveObject
    {
        [SerializeField] 
        private int _overHpAmount = 1;
        
        /// <summary>
        /// Not serialized, so the reported type is always temp_heal.
        /// </summary>
        private DropType _dropType = DropType.temp_heal;
        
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
            PlayerState.AddOverHp(_overHpAmount);
            
            Singleton<DropsManager>.Instance.OnDropTake(_dropType, transform.position.Normalized());
            SoundManager.PlaySound(SoundType.MenuChangeItems);
            save_id();
            gameObject.SetActive(false);
        }
    }
}

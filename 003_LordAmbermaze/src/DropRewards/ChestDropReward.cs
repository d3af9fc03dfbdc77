/*
 * Base chest reward. CreateReward first spawns money worth the chest type's cost, then fires the
 * inspector UnityEvent, so listeners run after the drops exist. Subclasses change the payout by
 * overriding CreateReward or CreateDropsReward.
 */
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.DropRewards
{
    public class ChestDropReward : MonoBehaviour, IDropReward
    {
        [SerializeField] public UnityEvent _event;
        public ChestType chestType;
        public DropSource dropSource = DropSource.none;
        
        private DropPositionNormalizator _dropNormalizator;

        private void Awake()
        {
            _dropNormalizator = GetComponent<DropPositionNormalizator>();
        }

        public virtual void CreateDropsReward()
        {
            // ChestType.none yields no money, but CreateReward still invokes the event afterwards.
            if (chestType == ChestType.none)
            {
                return;
            }
            
            Vector2[] customDirections = null;
            
            if (_dropNormalizator != null)
            {
                customDirections = _dropNormalizator.GetCustomDirections(transform.position);
            }

            // customDirections stays null unless a sibling normalizator finds the chest off the
            // grid.
            int money = CostCalculator.GetCost(chestType);
            DropsManager.Instance.CreateDropsMoney(money, transform.position, customDirections);
            
        }

        public virtual void CreateReward()
        {
            CreateDropsReward();
            _event?.Invoke();
        }
    }
}

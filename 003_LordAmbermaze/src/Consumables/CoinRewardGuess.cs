/*
 * Gold pickup whose amount comes from a chest type. SetType asks CostCalculator for the cost, and
 * Activate claims that session gold, possibly multiplied, then saves the id and hides the coin.
 * Start hides an already saved coin, or otherwise registers it with DropsPositioner after 0.1 s.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Interactions;
using static LordAmbermaze.Player.State.GameMaster;
using UnityEngine;

namespace LordAmbermaze.Consumables
{
    public class CoinRewardGuess : ActiveObject, IBlocked
    {
        /// <summary>
        /// Defaults to 1 session gold until SetType overrides the value.
        /// </summary>
        public Reward _reward = new Reward(StorageType.Session, ResType.Gold, 1);

        [SerializeField]
        private bool _inPuzzle;

        bool IsBlocked()
        {
            return _inPuzzle;
        }

        public void SetType(ChestType chestType)
        {
            int cost = CostCalculator.GetCost(chestType);
            _reward.value = cost;
        }

        public void UnBLock()
        {
            _inPuzzle = false;
        }

        private System.Collections.IEnumerator Start()
        {
            if (used_id())
            {
                gameObject.SetActive(false);
                yield break;
            }

            yield return new WaitForSeconds(0.1f);
            ConsumableAppear ca = GetComponentInParent<ConsumableAppear>();
            if (!ca.Show)
            {
                DropsPositioner.Instance.Add(transform.position, ca.gameObject);
            }
        }

        /// <summary>
        /// Because OnTriggerEnter2D is not overridden, the base check stays, so no pickup happens
        /// while PlayerDeath is blocked.
        /// </summary>
        override protected void Activate(Collider2D collider)
        {
            if (IsBlocked())
            {
                return;
            }
            if (!collider.CompareTag("Player"))
            {
                return;
            }
            SoundManager.PlaySound(SoundType.Gold);
            save_id();
            float multiply = PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.GoldMultiplier, true);
            if (multiply > 0f)
            {
                // Only values under 10 get the multiplier; a chest cost of 10 or more is claimed
                // unchanged.
                if (_reward.value < 10)
                    _reward.AddMultiplier(multiply);
            }
            _reward.Claim();
            // The drop is reported at the player's position, not the coin's.
            Singleton<DropsManager>.Instance.OnDropTake(DropType.gold, collider.transform.position.Normalized());
            gameObject.SetActive(false);
        }
    }
}

/*
 * Computes melee damage in two phases. CalcEffects runs once per attack over all targets and
 * caches a flat bonus and a crit bonus. GetDamage then adds them to the base damage of 1 for each
 * target, giving crit only to targets that can take it. Crit comes from a hit-count rule or from
 * Berserk, and the two do not stack.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.State;
using LordAmbermaze.UI.Admin;
using UnityEngine;
using Storage = LordAmbermaze.Depot.Storage;

namespace LordAmbermaze.Player
{
    public class PlayerDamageCalculator : MonoBehaviour, IDamageCalculator
    {
        private int _initialDamage = 1;
        private ActiveEffectsManager _activeEffectsManager;
        private float _bonusDamage;
        private float _critDamage;
        
        private void Start()
        {
            _activeEffectsManager = GameMaster.PlayerSystem.ActiveEffectsManager;

            // God mode raises base damage to 100.
            if (AdminSettings.IsPlayerGod())
                _initialDamage = 100;
            
            // Seeds the hitsDealed counter at 1 so that the hit-count crit cycle starts from one.
            if(Depot.Storage.Instance.DataS.counters.Get("hitsDealed") <= 0)
                Depot.Storage.Instance.DataS.counters.Set("hitsDealed", 1);
        }

        /// <summary>
        /// Does condition affect damage for attackedCollider
        /// </summary>
        private bool CouldApplyCrit(IBattleCollider attackedCollider)
        {
            if (attackedCollider == null)
                return false;
            if (attackedCollider.IsObject())
                return false;
            if (attackedCollider.IsCritDamageIgnored())
                return false;
            return true;
        }

        /// <summary>
        /// Does collider should receive damage from artifacts/bonuses (one hit one target)
        /// </summary>
        private bool CouldUseArtifacts(IBattleCollider attackedCollider)
        {
            if (attackedCollider == null)
                return false;
            if (attackedCollider.IsObject())
                return false;
            return true;
        }

        /// <summary>
        /// This function is calling ones before attack
        ///  To use some dynamic effects which should:
        ///   -Apply to many colliders
        ///   -Need before hit checks (like crit by hit)
        /// </summary>
        public void CalcEffects(IEnumerable<IBattleCollider> attackedColliders)
        {
            #region Bonuses
            // The bonus is rebuilt from storage on every attack, so nothing carries over from the
            // previous one.
            _bonusDamage = Depot.Storage.Instance.get("SkillAttackDamage");

            // The artifact bonus applies only when at least one target is a non-null, non-object
            // collider; striking only objects gets no SwordDamage.
            if(attackedColliders.Any(CouldUseArtifacts))
            {
                float artifactsBonusDmg = _activeEffectsManager.UseSumEffect(ActiveEffectType.SwordDamage);
                if (artifactsBonusDmg > 0)
                    _bonusDamage += artifactsBonusDmg;
            }
            
            if (PlayerState.FullHp)
            {
                // Vigor and the last-resort bonus clamp a negative running bonus to 0 before
                // adding. Example: stored 1, SwordDamage 2 and Vigor 1 at full HP give a bonus of
                // 4, so GetDamage returns 5.
                _bonusDamage = Mathf.Max(0, _bonusDamage) + Mathf.Max(0, _activeEffectsManager.UseSumEffect(ActiveEffectType.Vigor));
            }

            if (PlayerState.CurrentHp <= 1)
            {
                _bonusDamage = Mathf.Max(0, _bonusDamage) + Mathf.Max(0, _activeEffectsManager.UseSumEffect(ActiveEffectType.LastResortAttackDefence));
            }

            #endregion

            #region Proccessing crit damage
            // Reset on every attack so a crit never lingers into the next.
            _critDamage = 0;

            if (attackedColliders.Any(CouldApplyCrit))
            {
                #region Crit per hits
                    float critPerHitsFreq = _activeEffectsManager.UseSumEffect(ActiveEffectType.CritPerHits);
                    float hitsCur = Depot.Storage.Instance.DataS.counters.Get("hitsDealed");

                    if (critPerHitsFreq > 0)
                    {
                        if (hitsCur >= critPerHitsFreq) {
                            _critDamage += 100;
                            Depot.Storage.Instance.DataS.counters.Set("hitsDealed", 0);
                        }

                        // While CritPerHits is active, the counter gains 1 on every crit-capable
                        // attack, and after a crit it drops to 0 and then back to 1. With
                        // frequency 3 the counter goes 1, 2, 3; the third attack crits and the
                        // counter is back at 1, so every third attack crits.
                        Reward reward = new Reward(StorageType.Permanent, "hitsDealed", 1);
                        reward.Claim();
                        // This return means Berserk never applies on an attack where CritPerHits fires.
                        if (_critDamage >= 100)
                            return;
                    }
                #endregion  
                #region Berserk

                //Not stacked crit damage
                if (_critDamage < 100 && new Condition(StorageType.Permanent, CommonCounters.LevelBerserkerKills, 3, comparators.GraterOrEqual).Test() &&
                    _activeEffectsManager.UseEffect(ActiveEffectType.Berserk, true) > 0)
                {
                    _critDamage += 100;

                    Depot.Storage.Instance.DataS.counters.Set(CommonCounters.LevelBerserkerKills, 0);
                }
                #endregion
            }

            #endregion
        }

        /// <summary>
        /// This function is calling for each obj under attack
        /// </summary>
        public float GetDamage(IBattleCollider attackedCollider)
        {
            float damage = _initialDamage;

            // Only a positive bonus is added; a negative stored bonus never lowers the base.
            if (_bonusDamage > 0)
                damage += _bonusDamage;

            // Objects and crit-ignoring targets get base plus bonus only.
            if (CouldApplyCrit(attackedCollider))
                damage += _critDamage;

            return damage;
        }
    }
}

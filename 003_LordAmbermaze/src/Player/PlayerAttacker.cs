/*
 * Turns melee attacks into hits. The attack area supplies colliders for one or more directions,
 * and DoDamage hits each one with damage from the IDamageCalculator on the same GameObject. Init
 * must run before any attack, since it caches the battle manager, move transform, calculator and
 * attack area. Electric, poison and shield-ignore procs are rolled once per attack, each with a
 * pity counter in permanent storage. The Expired effect adds a small poison hit behind the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using UnityEngine;
using EventManager = WELSANIA.Core.EventManager;

namespace LordAmbermaze.Player
{
    public class PlayerAttacker : MonoBehaviour, IAttacker
    {
        private float _time = .1f;
        private iTween.EaseType easeType = iTween.EaseType.linear;
        
        private Transform _moveTransform;
        private WELSANIA.Core.IBlocker _blocker;
        private IBattleManager _battleManager;
        private Action _onAttackMoment;
        private PlayerAttackEffect _attackEffect;
        private IPlayerAttackArea _attackArea;
        
        private IDamageCalculator _damageCalculator;

        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _moveTransform = moveTransform;
            _battleManager = battleManager;
            _blocker = battleManager.Blocker;
            _damageCalculator = GetComponent<IDamageCalculator>();
            _attackArea = GetComponent<IPlayerAttackArea>();
        }

        public void Attack(IBattleCollider charCollider)
        {
        }

        #region Attacks

        public void Attack(Vector2 attackDirection, Action onAttackMoment=null)
        {
            IEnumerable<IBattleCollider> attackedColliders = _attackArea.GetAttackedColliders(attackDirection);
            // The callback is kept in a field because DoDamage invokes it at its end. It is
            // cleared afterwards so that the multi-direction overload, which sets none, cannot
            // fire a stale one.
            _onAttackMoment = onAttackMoment;
            DoDamage(attackedColliders, new[] {attackDirection});
            _onAttackMoment = null;

            // With Expired active, the tile opposite the attack also takes a 1-point poison hit.
            if (GameMaster.PlayerSystem.ActiveEffectsManager.HaveEffect(ActiveEffectType.Expired))
            {
                IBattleCollider backwardCollider = GetAttackedColliders(-attackDirection);
                DoExpiredDamage(backwardCollider, -attackDirection);
            }
        }

        public void Attack(IEnumerable<Vector2> attackDirections)
        {
            // The set drops colliders reached from more than one direction, so each target is hit
            // and counted once.
            var tmpSet = new HashSet<IBattleCollider>();
            foreach (Vector2 attackDirection in attackDirections)
            {
                foreach (IBattleCollider attackedCollider in _attackArea.GetAttackedColliders(attackDirection))
                {
                    tmpSet.Add(attackedCollider);
                }
            }

            IBattleCollider[] attackedColliders = tmpSet.ToArray();
            DoDamage(attackedColliders, attackDirections);
        }

        private IBattleCollider GetAttackedColliders(Vector2 attackDirection)
        {
            // Looks up a single tile one step along the direction from the mover's position, not
            // the attack area used for normal hits.
            Vector2 attackPosition = (Vector2)_moveTransform.position + attackDirection;
            return _battleManager.BattleGround.GetTileCharCollider(attackPosition);
        }

        public void DoDamage(IEnumerable<IBattleCollider> attackedColliders, IEnumerable<Vector2> attackDirections)
        {
            // Must come before GetDamage, which reads the bonus and crit values cached here.
            _damageCalculator.CalcEffects(attackedColliders);

            // Each proc is rolled once per attack and then applied to every target.
            bool needAddPoison = NeedAddPoison(); 
            bool needAddElectricity = NeedAddElecticity(); 
            bool needIgnoreShield = NeedIgnoreShield();
            
            int willKillAmount = 0;
            foreach (IBattleCollider attackCollider in attackedColliders)
            {
                float damage = _damageCalculator.GetDamage(attackCollider);
                if (needAddElectricity)
                {
                    EventManager.TriggerEvent(EventList.Lightning);
                    // Electricity adds 1 damage per target and raises a Lightning event for each
                    // target.
                    damage = AddElectricity(damage);
                }
                
                DamageDetails dmgDetails = new DamageDetails(damage, Group.Ally, DamageType.Common, null, null, _moveTransform, needIgnoreShield);
                // The kill is predicted with the same damage details before Hit is applied.
                if (attackCollider != null && attackCollider.HitWillkill(dmgDetails))
                    willKillAmount++;
                attackCollider?.Hit(dmgDetails);

                if (needAddPoison)
                {
                    EventManager.TriggerEvent(EventList.Poison);
                    AddPoison(attackCollider);
                }
            }

            // Three or more predicted kills in one attack add 1 to the permanent
            // killed_with_wide_attack counter.
            if (willKillAmount > 2)
            {
                Reward claim = new Reward(StorageType.Permanent, "killed_with_wide_attack", 1);
                claim.Claim();
            }

            // Lightning visuals go on the tile of each attacked direction, not on each collider.
            if (needAddElectricity)
                CreateElectricityEffect(attackDirections);

            // The poison effect is used with true once per attack, after all targets.
            if (needAddPoison)
                GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.PosionMelee, true);
            
            _onAttackMoment?.Invoke();
        }

        private void AddPoison(IBattleCollider attackCollider)
        {
            if (attackCollider == null)
                return;

            var debuff = new DebuffDetails(CharacterDebuffType.Posion, 3, 2);
            if (attackCollider != null) attackCollider.AddDebuff(debuff);
        }

        /// <summary>
        /// Pity roll at 20% chance. The permanent MeleePoison counter gains 1 on each miss, and the
        /// threshold is 100/20 = 5, so after 5 misses the condition passes even if the random roll
        /// fails. A success spends a Price of 100 on the counter and still needs CheckEffect above
        /// zero to return true. If UseEffect returns zero or less, the roll is skipped and the
        /// counter is untouched.
        /// </summary>
        private bool NeedAddPoison()
        {
            float chance = 20;

            if (GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.PosionMelee) <= 0)
                return false;
            

            Condition condition = new Condition(StorageType.Permanent, CommonCounters.MeleePoison, 100f / chance, comparators.GraterOrEqual);
            if (condition.Test() || Utils.CheckRandomChance(chance / 100))
            {
                Price price = new Price(StorageType.Permanent, CommonCounters.MeleePoison, 100);
                price.Spend();

                if (GameMaster.PlayerSystem.ActiveEffectsManager.CheckEffect(ActiveEffectType.PosionMelee) > 0)
                    return true;
            }
            else
            {
                Reward reward = new Reward(StorageType.Permanent, CommonCounters.MeleePoison, 1);
                reward.Claim();
            }

            return false;
        }

        /// <summary>
        /// Same pity scheme at 10% on VulnerabilityEffect, so the threshold is 100/10 = 10 misses.
        /// A success raises Vulnerable and needs no further effect check.
        /// </summary>
        private bool NeedIgnoreShield()
        {
            float chance = 10;
            
            if (GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.VulnerabilityInRoom) <= 0)
                return false;
            

            Condition condition = new Condition(StorageType.Permanent, CommonCounters.VulnerabilityEffect, 100f / chance, comparators.GraterOrEqual);
            if (condition.Test() || Utils.CheckRandomChance(chance / 100))
            {
                EventManager.TriggerEvent(EventList.Vulnerable);
                Price price = new Price(StorageType.Permanent, CommonCounters.VulnerabilityEffect, 100);
                price.Spend();
                return true;
            }

            Reward reward = new Reward(StorageType.Permanent, CommonCounters.VulnerabilityEffect, 1);
            reward.Claim();
            return false;
        }

        private float AddElectricity(float damage)
        {
            damage += 1;
            return damage;
        }

        private void CreateElectricityEffect(IEnumerable<Vector2> attackDirections)
        {
            foreach (Vector2 attackDirection in attackDirections)
            {
                Vector2 attackPosition = (Vector2) _moveTransform.position + attackDirection;
                WELSANIA.Core.Singleton<EffectsManager>.Instance.CreateEffect(EffectType.lighting, attackPosition);
            }
        }

        /// <summary>
        /// Same pity scheme as NeedAddPoison at 20%, using the MeleeElectricity counter and the
        /// MeleeElectricDamage effect.
        /// </summary>
        private bool NeedAddElecticity()
        {
            float chance = 20;
            
            if (GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.MeleeElectricDamage) <= 0)
                return false;
            

            Condition condition = new Condition(StorageType.Permanent, CommonCounters.MeleeElectricity, 100f / chance, comparators.GraterOrEqual);
            if (condition.Test() || Utils.CheckRandomChance(chance / 100))
            {
                Price price = new Price(StorageType.Permanent, CommonCounters.MeleeElectricity, 100);
                price.Spend();

                if (GameMaster.PlayerSystem.ActiveEffectsManager.CheckEffect(ActiveEffectType.MeleeElectricDamage) > 0)
                    return true;
            }
            else
            {
                Reward reward = new Reward(StorageType.Permanent, CommonCounters.MeleeElectricity, 1);
                reward.Claim();
            }

            return false;
        }

        public void DoExpiredDamage(IBattleCollider attackedCollider, Vector2 attackDirection)
        {
            // Fixed 1 damage of Poison type; shield ignoring is not requested here.
            DamageDetails dmgDetails = new DamageDetails(1, Group.Ally, DamageType.Poison, null, null, _moveTransform);
            Vector2 attackPosition = (Vector2)_moveTransform.position + attackDirection;
            // The stink effect is spawned on the tile even when it is empty.
            WELSANIA.Core.Singleton<EffectsManager>.Instance.CreateEffect(EffectType.stink, attackPosition);
            if (attackedCollider != null)
            {
                attackedCollider.Hit(dmgDetails);
            }
            
        }
        #endregion
    }
}

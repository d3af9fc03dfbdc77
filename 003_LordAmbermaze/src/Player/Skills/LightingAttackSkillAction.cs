/*
 * Runs an aimed lightning strike. Activate blocks other player actions and highlights the cell
 * next to the player in the aim direction, and directional input can turn the aim until the skill
 * input fires or Back cancels. Firing spends mana (outside tutor mode) and builds a list of hits.
 * The list starts at the aimed cell and spreads through neighbouring monsters that provide
 * electricity. A kick animation then plays and hands the list to a coroutine that applies the hits
 * one by one. _active and _skillUseAction gate MakeUpdate, and Deactivate releases the blocks and
 * highlight that Activate set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Misc;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player.State;
using UnityEngine;
using CellSlotType = LordAmbermaze.Core.SlotType;
using Debug = System.Diagnostics.Debug;

namespace LordAmbermaze.Player.Skills
{
    /// <summary>
    /// One planned hit of the chain; Collider can be null when the aimed cell holds no collider,
    /// and such entries are skipped when hits are applied.
    /// </summary>
    public class ChainElement
    {
        public IBattleCollider Collider;
        public DamageDetails Damage;
    }
    public class LightingAttackSkillAction : MonoBehaviour, ISkillAction
    {
        /// <summary>
        /// When true, UseSkill skips the mana charge and the _onSkillActivate notification.
        /// </summary>
        [SerializeField] private bool tutor = false;
        [SerializeField] private Sprite _sprite;
        public Sprite Sprite => _sprite;
        public int Id => 14;
        public SkillType SkillType => SkillType.Common;

        private Skill _skill;
        private SpriteRenderer _previewSpriteRenderer;
        private IBattleGround _battleGround;
        private IBattleManager _battleManager;
        private IPlayerInput _playerInput;
        private IAnimManager _animManager;
        private IBlocker _blocker;
        /// <summary>
        /// Availability rule used by IsAvailable: the account-stored LightingSkill counter compared
        /// against 0 with GreaterOrEqual.
        /// </summary>
        private Condition _availableBaseCondition = new Condition(StorageType.Account, CommonCounters.LightingSkill, 0, comparators.GreaterOrEqual);

        private Damage.DamageDetails _damageDetails;
         
        private Transform _transform;
        private Vector2Int _skillUseDirection = Vector2Int.right;
        private bool _active = false;
        private bool _skillUseAction = false;
        private Action _callback;
        private Action _onSkillActivate;

        /// <summary>
        /// Damage per chain step, keyed by chain length. GoThroughChain reads entry Length - times,
        /// so a length-3 chain deals 2, then 1, then 1 as it spreads. Only lengths 3 and 4 have
        /// entries, matching LightningChain effect values 0 and 1 in UseSkill.
        /// </summary>
        private Dictionary<int, int[]> damageChainDict = new Dictionary<int, int[]>()
        {
            {3, new int[]{2,1,1}},
            {4, new int[]{3,2,1,1}}
        };
        
        /// <summary>
        /// The eight surrounding offsets, orthogonal first and then diagonal. Because a collider is
        /// added only once, this order decides which branch reaches a shared monster first.
        /// </summary>
        private Vector2[] neighCells = { Vector2.down, Vector2.up, Vector2.left, Vector2.right, new Vector2(1,1), new Vector2(1, -1), new Vector2(-1, -1), new Vector2(-1,1) };

        /// <summary>
        /// Read from shared storage on every access, so a changed chain length applies at the next
        /// use without calling Init again.
        /// </summary>
        private PermanentEffectsState _premanentEffectsState {
            get { return Depot.Storage.Instance.DataS.PermanentEffectsState; }
        }
        
        
        /// <summary>
        /// Must run before Activate or MakeUpdate: it takes the animator and input from the
        /// player's children and the battleground, manager and blocker from its parents.
        /// </summary>
        public void Init(Transform moveTransform)
        {
            _transform = moveTransform;
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _battleGround = moveTransform.GetComponentInParent<IBattleGround>();
            _battleManager = moveTransform.GetComponentInParent<IBattleManager>();
            _blocker = moveTransform.GetComponentInParent<IBlocker>();
            _playerInput = moveTransform.GetComponentInChildren<IPlayerInput>();
            _damageDetails = new DamageDetails(1, Group.Ally, DamageType.Common);
            _skill = GameMaster.PlayerSystem.SkillsManager.GetSkill(Id);
        }

        public void ClickDetected()
        {
            Deactivate();
        }

        public void MakeUpdate()
        {
            // Input is ignored while inactive and while a fired strike is still animating, so the
            // aim cannot change mid-attack.
            if (_active == false || _skillUseAction == true)
                return;

            // Only one direction is taken per frame, with left checked before right, up and down;
            // each change re-highlights the target cell.
            if(_playerInput.Left)
                SetSkillDirection(Vector2Int.left);
            else if(_playerInput.Right)
                SetSkillDirection(Vector2Int.right);
            else if(_playerInput.Up)
                SetSkillDirection(Vector2Int.up);
            else if(_playerInput.Down)
                SetSkillDirection(Vector2Int.down);
            
            if (_playerInput.ActivateSkill)
            {
               UseSkill();
            }
            
            if(_playerInput.Back)
                Deactivate();
        }

        /// <summary>
        /// True when the aimed cell's slot type is Empty and no NoDropBomb component sits at the
        /// player's own position.
        /// </summary>
        private bool IsPossibleToCreate()
        {
            var checkCell = _battleGround.GetTileData(AttackPosition);
            var checkNedDropBomb = _battleGround.CheckComponent<NoDropBomb>(_transform.position);
            return checkCell.slotType == CellSlotType.Empty && checkNedDropBomb == null;
        }

        private void UseSkill()
        {
			if(!tutor)
			{
				// The skill is fetched again so the current mana cost is used. If the mana cannot
				// be spent, the strike is abandoned and the skill stays active for another try.
				_skill = GameMaster.PlayerSystem.SkillsManager.GetSkill(Id);
                if(!PlayerState.TrySpendMana(_skill.Cooldown.ManaCost))
                    return;
                _onSkillActivate?.Invoke();
			}
            // Chain length is the LightningChain permanent effect plus 3; for example, effect 1
            // gives 4 steps dealing 3, 2, 1 and 1.
            int timesCount = (int)_premanentEffectsState.GetEffect(PermanentEffectType.LightningChain) + 3;
            int[] damageChain = damageChainDict[timesCount];
            // Targets and damage are fixed here, before the animation, so monsters that move
            // during the kick do not change who gets hit.
            List<ChainElement> damageChain1 = CalculateDamageChain(AttackPosition, timesCount, damageChain);

            var attackCollider = _battleGround.CheckComponent<IBattleCollider>(AttackPosition);
            _animManager.Turn(_skillUseDirection);
            // Set before the animation so MakeUpdate stops taking input; LightiningProcess clears
            // it when the hits are done.
            _skillUseAction = true;
            _animManager.Play(AnimTypeUtils.GetKickAnimType(_skillUseDirection), () =>
            {
                StartCoroutine(LightiningProcess(damageChain1));
            });

        }

        private IEnumerator LightiningProcess(List<ChainElement> damageChain)
        {
            SoundManager.PlaySound(SoundType.ATTACK_LIGHT_NING);
                


            // Hits are applied in list order, 0.1 seconds apart, and entries without a collider
            // add no delay; three hits take 0.3 seconds plus the closing 0.2.
            foreach (ChainElement element in damageChain)
            {
                if (element != null)
                {
                    if (element.Collider != null)
                    {
                        element.Collider.Hit(element.Damage);
                        Singleton<EffectsManager>.Instance.CreateEffect(EffectType.lighting, (Vector2)element.Collider.BattleTransform.position);
                        yield return new WaitForSeconds(0.1f);
                    }

                }
            }

            yield return new WaitForSeconds(0.2f);

            EventManager.TriggerEvent(EventList.SkillActivation);
            EventManager.TriggerEvent(EventList.DamageSkillActivation);
            // ForceDeactivate calls the stored deactivate callback before Deactivate clears it and
            // releases the blocks and highlight.
            ForceDeactivate();
            _skillUseAction = false;
        }

        private List<ChainElement> CalculateDamageChain(Vector2 attackPos, int times, int[] damageChain)
        {
            List<ChainElement> chain = new List<ChainElement>();
            // The first element is whatever collider sits at the aimed cell, or none; spreading
            // still starts from that cell either way.
            var current = _battleGround.CheckComponent<IBattleCollider>(AttackPosition);
            GoThroughChain(attackPos, chain, times, damageChain, current);
            return chain;
        }


        private void GoThroughChain(Vector2 attackPos, List<ChainElement> chain, int times, int[] damageChain,
            IBattleCollider attackCollider)
        {
            // times counts down from the full chain length, so Length - times walks the damage
            // array from its start: with length 4, successive depths read indices 0, 1, 2, 3.
            var damage = damageChain[damageChain.Length - times];
            chain.Add(new ChainElement()
            {
                Damage = new DamageDetails(damage, Group.Ally, DamageType.Electricity),
                Collider = attackCollider
            });

            // At the last step no neighbours are searched, which limits every branch's depth to
            // the chain length.
            if (times == 1)
            {
                return;
            }
            else
            {
                // Every qualifying neighbour starts its own branch, so the list can hold more
                // elements than the chain length. A branch continues only through monsters whose
                // ProvideElectricity is set and that are not already in the list.
                foreach (var neighbor in neighCells)
                {
                    var checkPos = attackPos + neighbor;
                    var collider = _battleGround.CheckComponent<IBattleCollider>(checkPos);
                    if (collider != null)
                    {
                        var monster = collider.BattleTransform.GetComponentInParent<Monster>();
                        if (monster != null && monster.ProvideElectricity == true &&
                            chain.Exists(element => element.Collider == collider) == false)
                            GoThroughChain(checkPos, chain, times - 1, damageChain, collider);
                    }
                }
            }
        }
        
        private void SetSkillDirection(Vector2Int direction)
        {
            _skillUseDirection = direction;
            UpdateSkillArea();
        }
        
        private void UpdateSkillArea() 
        {
            var instanceId = GetInstanceId();
            SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(instanceId);
            SingletonOne<CellHighlightManager>.Instance.SetCellsColor(instanceId, new []{ AttackPosition}, CellHighlightType.Green);
        }

        /// <summary>
        /// The cell directly beside the player in the aim direction; a player at (2,5) aiming up
        /// gives (2,6).
        /// </summary>
        private Vector2 AttackPosition => (Vector2)_transform.position + (Vector2)_skillUseDirection;
        
        /// <summary>
        /// The aim starts from the last direction the animator faced. The player-skill block and
        /// the all-common block stay until Deactivate or OnDisable releases them.
        /// </summary>
        public void Activate(Action deactivate, Action onSkillActivate)
        {
            _skillUseDirection = _animManager.GetLastDirection;
            _onSkillActivate = onSkillActivate;
            _callback = deactivate;
            _blocker.Block(Blocks.PlayerSkill);
            CommonBlocker.Block(CommonBlocks.All);
            _active = true;
            UpdateSkillArea();
        }

        public bool IsAvailable()
        {
            return _availableBaseCondition.Test();
        }

        private void ForceDeactivate()
        {
            // The callback is invoked first because Deactivate sets it to null.
            _callback?.Invoke();
            Deactivate();
        }

        private int GetInstanceId()
        {
            // Identity-based hash of this object, used as the highlight owner key so the same
            // cells can be cleared later.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public void Deactivate()
        {
            // Clears the callback without invoking it, so ClickDetected and Back end the skill
            // without notifying the caller.
            _callback = null;
            _blocker.Unblock(Blocks.PlayerSkill);
            CommonBlocker.Unblock(CommonBlocks.All);
            _active = false;
            SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(GetInstanceId());
        }

        private void OnDisable()
        {
            SingletonOne<CellHighlightManager>.Instance.RemoveCellsColor(GetInstanceId());
            // Blocks are released only if Activate took them and Deactivate has not run since.
            if (_active)
            {
                _blocker.Unblock(Blocks.PlayerSkill);
                CommonBlocker.Unblock(CommonBlocks.All);
            }
        }
    }
}

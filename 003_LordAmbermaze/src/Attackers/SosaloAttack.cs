/*
 * An enemy attack that hits the player only when the player lies straight ahead along the enemy's
 * current move direction with a clear line between them, and then pulls the player onto the tile
 * in front of the enemy. Init gathers the player, the animation manager, the battle ground, the
 * behaviour supplying MoveVector and a damage of 2 for the enemy group. Attack with a direction
 * does not use its argument: it checks CouldHit, plays the attack animation, damages the collider
 * on the player's current tile and calls SuckPlayer. The collider overload of Attack does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Player;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class SosaloAttack : MonoBehaviour, IAttacker
    {
        protected ICharacterEngine _characterEngine;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;
        protected bool _willBePushed;
        protected bool _needSuckPlayer;
        protected IAnimManager _animManager;
        private ICollection<Vector2> _attackCells;
        private BattleGround _battleGround;
        private MainCharacter _player;
        /// <summary>
        /// Slot types the line of sight may pass over; any other slot type ends the scan as
        /// blocked.
        /// </summary>
        private SlotType[] _ignoreSlots = new[]
        {
            SlotType.Lake, SlotType.Empty, SlotType.Projectile, SlotType.Half, SlotType.Lava, SlotType.Pit
        };
        
        private DamageDetails _damageDetails;
        private IBehaviour _behaviour;
        public Vector2 MoveVector => _behaviour.MoveVector;
        public int MovesRemain { get; private set; }

        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _player = moveTransform.parent.GetComponentInChildren<MainCharacter>();
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _battleGround = moveTransform.GetComponentInParent<BattleGround>();
            _behaviour = moveTransform.GetComponent<IBehaviour>();
            var battleCollider = moveTransform.GetComponentInChildren<IBattleCollider>();
            _damageDetails = new DamageDetails(2f, Group.Enemy, DamageType.Common, null, battleCollider, transform, false); 
        }

        /// <summary>
        /// Pulls the player only while _needSuckPlayer is set, and SuckPlayer clears it again.
        /// </summary>
        private void OnTurnFinished()
        {
            if (_needSuckPlayer)
                SuckPlayer();
        }

        public bool CouldHit()
        {
            // The player must lie on the path from this position along MoveVector, and then the
            // path up to the player must be clear.
            if (!Utils.IsOnDirectionPath((Vector2)transform.position, _battleGround.PlayerCurPos, MoveVector))
                return false;
            
            return IsOnlyTarget(MoveVector);
        }

        protected bool IsOnlyTarget(Vector2 direction)
        {
            var ownPosition = (Vector2)transform.position;
            // The index runs from 1 to 19, so at most 19 tiles ahead are checked before giving up.
            var index = 1;
            while (index < 20)
            {
                ownPosition += direction;
                // Reaching the player's tile is checked before the tile's blocking, so the
                // player's own tile never counts as an obstacle.
                if (Mathf.Approximately( Vector2.Distance(_battleGround.PlayerCurPos, ownPosition), 0))
                {
                    return true;
                }

                var tileData = _battleGround.GetTileData(ownPosition);
                var tileCollider = _battleGround.GetTileCharCollider(ownPosition);
                // A tile blocks the path if its slot type is not in the ignore list or a character
                // collider stands on it.
                if (!_ignoreSlots.Contains(tileData.slotType) || tileCollider != null) return false;
                index++;
            }
            return false;
        }
        
        private void SuckPlayer()
        {
            // The push vector goes from the player to the tile in front of the enemy: with the
            // enemy at (0,0) moving (1,0) and the player at (4,0), it is (-3,0), pulling the
            // player to (1,0).
            var vec = (Vector2)transform.position + MoveVector -
                      (Vector2)_player.transform.position;
            _player.Push(vec.ToInt2(), null, false);
            _needSuckPlayer = false;
        }
        
        public void Attack(Vector2 attakDirection, Action onAttackMoment = null)
        {
            if (!CouldHit())
                return;
            
            _animManager.Play(AnimTypes.attack);
            // The damage target is taken from the player's current tile, which CouldHit has just
            // confirmed is reachable.
            var opponentCollider = GetAttackedCollider(_battleGround.PlayerCurPos);
            DoDamage(opponentCollider);
            SuckPlayer();
        }

        public void Attack(IBattleCollider charCollider)
        {
        }
        private IBattleCollider GetAttackedCollider(Vector2 pos)
        {
            return _battleGround.GetTileCharCollider(pos);
        }

        private void DoDamage(IBattleCollider attackedCollider)
        {
            if (attackedCollider != null)
                attackedCollider.Hit(_damageDetails);
        }
    }
}

/*
 * Drives an enemy that does not step on its own and instead turns its facing a quarter turn
 * clockwise on each MakeMove, then fires along the new facing if the player's next cell lies on
 * that line with nothing solid between. Facing is kept in step with the animation manager, and a
 * red blinking cell marks where it will face after the next turn. The push callbacks shift or
 * restore that mark, and OnDisable and OnDeathEvent remove it. Init must run before any other
 * call, since it resolves the battleground, animation manager, attacker and player references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class ArcherPewBehaviour : MonoBehaviour, IBehaviour, IHaveOnDeathEvent, IChangeOnPush
    {
        [SerializeField]
        private EMoveDirection _direction;

        protected ICharacterEngine _characterEngine;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;
        protected bool _willBePushed = false;
        protected bool _needSuckPlayer = false;
        protected IAnimManager _animManager;

        private ICollection<Vector2> _attackCells;
        private BattleGround _battleGround;
        private MainCharacter _player;
        private LordAmbermaze.Damage.DamageDetails _damageDetails;
        private AnimFireAttackerArcher _attacker;


        /// <summary>
        /// Slot types a shot passes over; any other slot type, or any cell holding a character
        /// collider, stops the line of fire in IsOnlyTarget.
        /// </summary>
        private SlotType[] _ignoreSlots = new SlotType[] { SlotType.Lake, SlotType.Empty, SlotType.Projectile, SlotType.Half, SlotType.Lava, SlotType.Pit };        


        public Vector2 MoveVector { get; private set; }
        public int MovesRemain { get; private set; }

        /// <summary>
        /// Sets facing from outside, keeping the animation and the warning mark in step with
        /// MoveVector.
        /// </summary>
        public void SetDirection(EMoveDirection direction)
        {
            MoveVector = Utils.DirectionToVector(direction);
            _animManager.Turn(MoveVector);
            _animManager.SetDirection(MoveVector);
            HighlightCells();
        }

        public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            // The player is found only if it sits somewhere under moveTransform's parent.
            _player = moveTransform.parent.GetComponentInChildren<MainCharacter>();
            _characterEngine = characterEngine;
            _animManager = transform.GetComponentInChildren<IAnimManager>();
            _battleGround = moveTransform.GetComponentInParent<BattleGround>();
            MoveVector = Utils.DirectionToVector(_direction);
            _animManager.Turn(MoveVector);
            _animManager.SetDirection(MoveVector);
            var enemyCollider = moveTransform.GetComponentInChildren<IBattleCollider>();
            // A pending pull of the player is carried out on TurnFinished rather than inside
            // MakeMove.
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinished);
            // Fixed hit of 2 common damage from the enemy group, credited to this archer's
            // collider and transform.
            _damageDetails = new LordAmbermaze.Damage.DamageDetails(2, Group.Enemy, DamageType.Common, null, enemyCollider, transform, false);
            _attacker = moveTransform.GetComponentInChildren<AnimFireAttackerArcher>();
        }

        private void OnTurnFinished()
        {
            if (_needSuckPlayer)
            {
                SuckPlayer();
            }
        }

        public bool CouldHit()
        {
            // Line test first: the player's next position must lie on the path from this cell
            // along MoveVector before the cells in between are walked.
            if (!Utils.IsOnDirectionPath(transform.position, _battleGround.PlayerNextPos, MoveVector))
                return false;

            return IsOnlyTarget(MoveVector);
        }

        /// <summary>
        /// Walks outward one cell per step, for at most 19 cells. Reaching the player's next
        /// position returns true, while a blocking slot type, a character in a cell, or running out
        /// of steps returns false. Example: facing right from (0,0) with the player due at (3,0),
        /// cells (1,0) and (2,0) must both be passable and free of characters.
        /// </summary>
        protected bool IsOnlyTarget(Vector2 direction)
        {
            
            var pos = (Vector2)transform.position;
            for (int i = 1; i < 20; i++)
            {
                pos += direction;
                // Distance is compared approximately to zero because positions are floats.
                if (Mathf.Approximately(Vector2.Distance(_battleGround.PlayerNextPos, pos), 0))
                    return true;
            
                var data = _battleGround.GetTileData(pos);
                var collider = _battleGround.GetTileCharCollider(pos);
                if (!_ignoreSlots.Contains(data.slotType) || collider != null)
                    return false;
            }
            
            return false;
        }

        public virtual void MakeMove()
        {
            // A new turn starts unpushed, so OnWillUnpush may restore the mark again.
            _willBePushed = false;
            // The turn happens before the hit test, so the archer shoots along its new facing on
            // the same turn.
            Rotate();
            if (CouldHit())
            {
                Attack();
            }
        }

        public void OnAttack()
        {
            _characterEngine.UrgentAttack();
        }

        private void SuckPlayer()
        {
            // Vector from the player to the cell just in front of the archer. With the archer at
            // (0,0) facing (1,0) and the player at (4,0), it is (-3,0), pulling the player next to
            // the archer.
            var dir = (Vector2)transform.position + MoveVector - (Vector2)_player.transform.position;  
            _player.Push(dir.ToInt2());
            // Cleared so that each request pulls only once.
            _needSuckPlayer = false;
        }

        protected virtual void Attack()
        {
            _attacker.AnimAttackInDirection(MoveVector);
        }


        protected virtual void Rotate()
        {
            _animManager.Play(AnimTypes.prepare);
            MoveVector = RotateVector(MoveVector);
            _animManager.Turn(MoveVector);
            _animManager.SetDirection(MoveVector);
            HighlightCells();
            _characterEngine.Wait();
        }

        /// <summary>
        /// Quarter turn clockwise of MoveVector: (x, y) becomes (y, -x), so up (0,1) becomes right
        /// (1,0), and right becomes down (0,-1).
        /// </summary>
        private Vector2 RotateVector(Vector2 vector)
        {
            return new Vector2(MoveVector.y, -MoveVector.x);
        }

        protected void Move()
        {
        }

        public bool Wait()
        {
            _characterEngine.Wait();
            return false;
        }

        private IBattleCollider GetAttackedCollider(Vector2 pos)
        {
            return _battleGround.GetTileCharCollider(pos);
        }

        /// <summary>
        /// Applies the archer's fixed damage only when a collider was found.
        /// </summary>
        private void DoDamage(IBattleCollider attackedCollider)
        {
            if (attackedCollider != null)
            {
                attackedCollider.Hit(_damageDetails);
            }
        }

        public void OnMoveDone()
        {
        }

        public void SpendMove(bool all = false)
        {
        }

        public void RefreshMoveSteps()
        {
        }

        public void OnChangeState(bool active)
        {
        }

        /// <summary>
        /// Marks the adjacent cell in the facing the archer will take after its next rotation,
        /// keyed by instance id so that ClearCells removes only this archer's mark.
        /// </summary>
        private void HighlightCells()
        {
            ClearCells();
            CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(), new Vector2[] { (Vector2)transform.position + RotateVector(MoveVector) }, CellHighlightType.Red);
        }

        public void ClearCells()
        {
            CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
        }

        /// <summary>
        /// Previews a push by moving the mark along the push vector.
        /// </summary>
        public void OnWillPush(Vector2 pushVector)
        {
            ClearCells();
            CellHighlightManager.Instance.PermanentBlinkCells(GetInstanceID(), new Vector2[] { (Vector2)transform.position + RotateVector(MoveVector) + pushVector }, CellHighlightType.Red);
        }


        /// <summary>
        /// Set once a push is carried out, so the following OnWillUnpush keeps the shifted mark.
        /// </summary>
        public void OnPush()
        {
            _willBePushed = true;
        }


        public void OnWillUnpush()
        {
            // Only a cancelled push preview puts the mark back on the unpushed cell.
            if (!_willBePushed)
            {
                ClearCells();
                HighlightCells();
            }
        }

        private void OnDisable()
        {
            ClearCells();
        }

        public void OnDeathEvent()
        {
            ClearCells();
        }
    }
}

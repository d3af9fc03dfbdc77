/*
 * An enemy that turns a quarter clockwise each turn, marks a red warning cell, and attacks when
 * the player's next position lies in a clear line along its new facing. Init must run first,
 * because it fills in the anim manager, battle ground and starting MoveVector that the other
 * methods use. The push callbacks move the warning cell to where a push would take it, and the
 * cell is cleared on disable or death.
 */
using UnityEngine;
using LordAmbermaze.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Player;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Battle;
using LordAmbermaze.Damage;
using LordAmbermaze.Core.Interfaces;

namespace LordAmbermaze.Behaviour
{
    public class ArcherBehaviour : MonoBehaviour, IBehaviour, IHaveOnDeathEvent, IChangeOnPush
    {
        [SerializeField]
        private EMoveDirection _direction;
        public Vector2 MoveVector { get; private set; }
        public int MovesRemain { get; private set; }
        protected ICharacterEngine _characterEngine;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;
        protected bool _willBePushed;
        protected bool _needSuckPlayer;
        protected IAnimManager _animManager;
        private ICollection<Vector2> _attackCells;
        private BattleGround _battleGround;
        private BattleManager _battleManager;
        private MainCharacter _player;
        private DamageDetails _damageDetails;

        /// <summary>
        /// Tile types a shot passes over, but only when no character stands on them.
        /// </summary>
        private SlotType[] _ignoreSlots = new SlotType[] { SlotType.Lake,
            SlotType.Empty, SlotType.Projectile, SlotType.Half, SlotType.Lava, SlotType.Pit};

        public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            // The player is looked up among the children of moveTransform's parent.
            _player = moveTransform.parent.GetComponentInChildren<MainCharacter>();
            _characterEngine = characterEngine;
            _animManager = transform.GetComponentInChildren<IAnimManager>();
            _battleManager = moveTransform.GetComponentInParent<BattleManager>();
            _battleGround = moveTransform.GetComponentInParent<BattleGround>();
            MoveVector = Utils.DirectionToVector(_direction);
            _animManager.Turn(MoveVector);
            _animManager.SetDirection(MoveVector);

            IBattleCollider collider = moveTransform.GetComponentInChildren<IBattleCollider>();
            _damageDetails = new DamageDetails(2, Group.Enemy, DamageType.Common, null, collider,
                transform, false);
        }

        public void SetDirection(EMoveDirection direction)
        {
            MoveVector = Utils.DirectionToVector(direction);
            _animManager.Turn(MoveVector);
            _animManager.SetDirection(MoveVector);
            HighlightCells();
        }

        protected bool IsOnlyTarget(Vector2 direction)
        {
            Vector2 position = transform.position;
            // Checks at most 19 cells, so a player further away is never a target.
            for (int i = 1; i < 20; i++)
            {
                position += direction;
                if (Mathf.Approximately(Vector2.Distance(_battleGround.PlayerNextPos, position), 0))
                {
                    return true;
                }
                TileData tileData = _battleGround.GetTileData(position);
                IBattleCollider characterCollider = _battleGround.GetTileCharCollider(position);
                // The player's current cell does not block, since the shot aims at PlayerNextPos.
                if (characterCollider?.BattleTransform.GetComponent<PlayerCollider>() != null)
                {
                    continue;
                }
                if(_ignoreSlots.Contains(tileData.slotType)&&characterCollider==null)
                {
                    continue;
                }
                return false;
            }
            return false;
        }

        public bool CouldHit()
        {
            if (!Utils.IsOnDirectionPath(transform.position, _battleGround.PlayerNextPos, MoveVector))
            {
                return false;
            }
            return IsOnlyTarget(MoveVector);
        }

        /// <summary>
        /// The flag is cleared, and the archer turns before checking for a hit, so it only hits
        /// along its new facing.
        /// </summary>
        public virtual void MakeMove()
        {
            _willBePushed = false;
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

        protected virtual void Attack()
        {
            _characterEngine.PrepareAttack(null, true);
        }

        protected virtual void Rotate()
        {
            _animManager.Play(AnimTypes.prepare, null);
            MoveVector = RotateVector(MoveVector);
            _animManager.Turn(MoveVector);
            _animManager.SetDirection(MoveVector);
            HighlightCells();
            _characterEngine.Wait();
        }

        /// <summary>
        /// Returns MoveVector turned a quarter clockwise, so up (0,1) becomes right (1,0).
        /// </summary>
        private Vector2 RotateVector(Vector2 vector) => new Vector2(MoveVector.y, -MoveVector.x);

        protected void Move()
        {

        }

        public bool Wait()
        {
            _characterEngine.Wait();
            return false;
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

        private void HighlightCells()
        {
            ClearCells();
            // Marks the cell next to the archer in the direction it will face after its next turn,
            // keyed by instance id so only this archer's marks are replaced.
            SingletonOne<CellHighlightManager>.Instance.PermanentBlinkCells(GetInstanceID(), new Vector2[] {
                (Vector2)transform.position+RotateVector(MoveVector)}, CellHighlightType.Red); 
        }

        public void ClearCells()
        {
            SingletonOne<CellHighlightManager>.Instance.RemovePermanentBlinkCells(GetInstanceID());
        }

        public void OnWillPush(Vector2 pushVector)
        {
            ClearCells();
            // Shows the same warning cell shifted by the push, where it would be after the move.
            SingletonOne<CellHighlightManager>.Instance.PermanentBlinkCells(GetInstanceID(), new Vector2[] {
                (Vector2)transform.position+RotateVector(MoveVector)+pushVector}, CellHighlightType.Red); 
        }

        public void OnPush()
        {
            _willBePushed = true;
        }

        public void OnWillUnpush()
        {
            // Once OnPush has run, the shifted mark stays; otherwise the mark goes back to the
            // unpushed position.
            if(_willBePushed)
            {
                return;
            }
            ClearCells();
            HighlightCells();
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

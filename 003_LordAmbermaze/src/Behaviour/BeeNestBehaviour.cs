/*
 * Drives a nest that spawns bees into one of two cells two rows below it, switching sides between
 * spawns. MakeMove checks, in order, for a pending attack, a player due on either spawn cell, a
 * countdown of waiting turns, and a cap of four living bees. It then either shows a spawn preview
 * or, a turn later, plays the spawn animation and creates the bee. Each bee receives its side, a
 * kill callback that frees a slot, and the previous bee from that side. Highlights are keyed by
 * instance id, and the blocker is held while the spawn animation plays.
 */
using System;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class BeeNestBehaviour : MonoBehaviour, IBehaviour
    {
        /// <summary>
        /// Preview object placed on the chosen spawn cell when a spawn is prepared, and hidden when
        /// the bee is created or an attack is prepared.
        /// </summary>
        public GameObject _beePreviewPrefab;
        public GameObject _beePrefab;
        /// <summary>
        /// When true, picks spawnPlaces[0] and left-leaning bees; when false, spawnPlaces[1] and
        /// right-leaning bees. Flipped after each spawn and when the current side is blocked.
        /// </summary>
        private bool _spawnLeft = true;
        /// <summary>
        /// Length of the countdown between spawns; MakeMove resets the counter to this at each
        /// spawn attempt.
        /// </summary>
        private int _waitTurns = 7;

        protected ICharacterEngine _characterEngine;
        protected ITileChecker _tileChecker;
        protected IMoveBehaviour _moveBehaviour;
        /// <summary>
        /// Tile types a bee may appear on; CheckNextMovePos must also report the cell as Empty.
        /// </summary>
        private SlotType[] availableCreateSlots = new SlotType[] { SlotType.Empty, SlotType.Lake, SlotType.Pit, SlotType.Lava };
        public Vector2 MoveVector { get; private set; }
        public int MovesRemain { get; private set; }

        private IBlocker _blocker;
        private Vector2[] spawnPlaces;
        private bool _inSpawnAnim = false;


       
        /// <summary>
        /// Remaining waiting turns. Starting from 7, seven MakeMove calls count it to zero, the
        /// eighth prepares a spawn, and the ninth creates the bee.
        /// </summary>
        private int _needWaitTurns;
        /// <summary>
        /// Living bees from this nest: raised on spawn, lowered by OnBeeKilled, and capped at 4 in
        /// MakeMove.
        /// </summary>
        private int _spawnedBees = 0;
        private bool _preparedCreate;
        private bool _preparedAttack;
        private IAnimManager _animManager;
        private IBattleGround _battleGround;
        private IBattleManager _battleManager;
        private IAttacker _attacker;

        private GameObject _prevBeeLeft;
        private GameObject _prevBeeRight;

        private Vector2 getSpawnPoint()
        {
            return _spawnLeft ? spawnPlaces[0] : spawnPlaces[1];
        }

        private Vector2 getMovePriority()
        {
            return _spawnLeft ? Vector2.left : Vector2.right;
        }

        /// <summary>
        /// Previous bee on the current side, or null once it is inactive in the hierarchy, so a new
        /// bee is not linked to one that is gone.
        /// </summary>
        private GameObject getPrevBee()
        {
            var prevBee = _spawnLeft ? _prevBeeLeft : _prevBeeRight;
            if (prevBee != null && !prevBee.activeInHierarchy)
                return null;

            return prevBee;
        }

        private AnimTypes getAnimType()
        {
            return _spawnLeft ? AnimTypes.spawn_left : AnimTypes.spawn_right;
        }

        private void setPrevBee(GameObject prevBee)
        {
            if (_spawnLeft)
                _prevBeeLeft = prevBee;
            else
                _prevBeeRight = prevBee;
        }

        public void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _characterEngine = characterEngine;
            _needWaitTurns = _waitTurns;
            _animManager = transform.GetComponentInChildren<IAnimManager>();
            _battleGround = moveTransform.GetComponentInParent<IBattleGround>();
            _battleManager = moveTransform.GetComponentInParent<IBattleManager>();
            _blocker = _battleManager.Blocker;
            _attacker = moveTransform.GetComponentInParent<IAttacker>();

            MoveVector = Vector2.down;
            // Two spawn cells two rows below the nest: one directly under it and one a cell to the
            // right of that.
            spawnPlaces = new []{ (Vector2)transform.position + Vector2.down * 2, (Vector2)transform.position + Vector2.down * 2 + Vector2.right };
        }

        private bool CouldAttack()
        {
            // True when the player is due on either spawn cell.
            return spawnPlaces.Any(spawnPlace => _battleManager.BattleGround.CheckNextMovePos(spawnPlace) == SlotType.Player);
        }
        
        public virtual void MakeMove()
        {
            // The attack fires on the turn after the player was seen on a spawn cell, giving one
            // turn of red warning.
            if (_preparedAttack)
            {
                Attack();
            }
            else if (CouldAttack())
            {
                PrepareAttack();
            }
            else if (_needWaitTurns > 0)
                _needWaitTurns--;
            else if (_spawnedBees < 4)
            {
                if (_preparedCreate)
                {
                    // The countdown restarts even if no side is free, so a blocked spawn waits a
                    // full cycle with the preparation still pending.
                    _needWaitTurns = _waitTurns;
                    
                    if (CheckSpawnPoint())
                    {
                        _preparedCreate = false;
                        CreateBee();
                    }
                }
                else if (CheckSpawnPoint())
                {
                    Prepare();
                }
            }
        }

        private void PrepareAttack()
        {
            // A threatened attack hides the bee preview; Attack later drops the pending spawn as
            // well.
            _beePreviewPrefab.SetActive(false);
            CreateAttackHighlightCells();
            _preparedAttack = true;
        }

        private bool IsPossibleToCreate()
        {
            var place = getSpawnPoint();
            var data = _battleGround.GetTileData(place);
            var empty = _battleManager.BattleGround.CheckNextMovePos(place);
            
            // The tile must be of an allowed type, and its next-move state must also be Empty.
            return availableCreateSlots.Contains(data.slotType) && empty == SlotType.Empty;
        }

        private bool CheckSpawnPoint()
        {
            // Tries the other side when the current one is blocked; the flip stays even if both
            // sides fail.
            if (!IsPossibleToCreate())
            {
                ChangeSpawnPoint();
                if (!IsPossibleToCreate())
                {
                    return false;
                }
            }

            return true;
        }

        private void ChangeSpawnPoint()
        {
            _spawnLeft = !_spawnLeft;
        }
        

        private void CreateBee()
        {
            ClearCells();
            _beePreviewPrefab.SetActive(false);
            // Holds the blocker for the length of the animation; _inSpawnAnim lets OnDisable
            // release it if the nest is disabled mid-animation.
            _blocker.Block(Blocks.Other);
            _inSpawnAnim = true;
            _animManager.Play(getAnimType(), () =>
            {
                _inSpawnAnim = false;
                _blocker.Unblock(Blocks.Other);
                
                // Rechecked because the cell may have been taken while the animation played; the
                // bee is then skipped without changing the count.
                if (!IsPossibleToCreate())
                {
                    return;
                }
                
                var prevBee = getPrevBee();
                    
                var bee = Instantiate(_beePrefab, getSpawnPoint(), Quaternion.identity, _battleGround.BattleTransform);
                
                var moveBehaviour = bee.GetComponent<IMonster>();
                _battleManager.Register(moveBehaviour);
                // The bee receives its sideways priority, the kill callback that frees a slot
                // under the cap, and its predecessor from the same side.
                bee.GetComponentInChildren<BeeMoveBehaviour>().Init(getMovePriority(), OnBeeKilled, prevBee);
                setPrevBee(bee);
                
                // The next spawn uses the other side.
                ChangeSpawnPoint();
                _spawnedBees++;
            });
        }


        private void OnBeeKilled()
        {
            _spawnedBees--;
        }


        protected virtual void Attack()
        {
            ClearCells();
            _characterEngine.PrepareAttack(null, true);
            _preparedAttack = false;
            // Clearing both flags cancels any prepared spawn, so it must be prepared again.
            _preparedCreate = false;
        }


        protected virtual void Prepare()
        {
            _beePreviewPrefab.transform.position = getSpawnPoint();
            _beePreviewPrefab.SetActive(true);
            CreateSpawnHighlightCells();
            _preparedCreate = true;
            // Preparing ends the nest's action with Wait.
            _characterEngine.Wait();
        }
        


        protected void Move()
        {
        }

        public bool Wait()
        {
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


        private void CreateAttackHighlightCells()
        {
            ClearCells();
            CellHighlightManager.Instance.SetCellsColor(GetInstanceID(), spawnPlaces, CellHighlightType.Red);
        }
        
        private void CreateSpawnHighlightCells()
        {
            ClearCells();
            CellHighlightManager.Instance.SetCellsColor(GetInstanceID(), new []{ getSpawnPoint() }, CellHighlightType.Yellow);
        }
        
        
        private void ClearCells()
        {
            CellHighlightManager.Instance.RemovePermanentBlinkCells(GetInstanceID());
        }


        private void OnDisable()
        {
            _beePreviewPrefab.SetActive(true);
            ClearCells();
            // Releases the blocker if the nest is disabled before the spawn callback could do so.
            if (_inSpawnAnim)
            {
                _blocker.Unblock(Blocks.Other);
            }
        }
    }
}

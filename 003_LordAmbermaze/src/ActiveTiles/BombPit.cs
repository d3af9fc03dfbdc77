/*
 * Spawns a bomb monster at its own position when a BombButton calls OnButtonActivate, provided
 * nothing tracked is standing on the pit and the battle ground does not report an enemy there. The
 * new bomb is parented to the battle ground's transform, registered with the battle manager and
 * hidden at once. OnBombCreate shows it again, so it must run after CreateBomb has stored the
 * hider. Occupancy counts Player, Enemy and Obstacle tags.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze;
using LordAmbermaze.Battle;
using LordAmbermaze.Core.Interfaces;

namespace LordAmbermaze.ActiveTiles
{
    public class BombPit : MonoBehaviour
    {
        [SerializeField]
        private GameObject bombPrefab;
        private bool _activated;
        private bool _lastActivated;
        private int _charactersOn;
        private IBlocker _blocker;
        private Animator _animator;
        private IBattleManager battleManager;
        private IMonster lastBomb;
        /// <summary>
        /// Holds the hider of the most recently created bomb only; OnBombCreate acts on that one.
        /// </summary>
        private ICharHider _hider; 
        private void Start()
        {
            _blocker = GetComponentInParent<IBlocker>();
            _animator = GetComponentInChildren<Animator>();
            battleManager = GetComponentInParent<IBattleManager>();
        }

        public void OnButtonActivate() {
            // The battle ground is asked about the pit's own position; a SlotType.Enemy result
            // blocks spawning just as an occupant on the pit does.
            var mediumType = battleManager.BattleGround.CheckNextMovePos(transform.position);
            if (!_activated&&mediumType !=SlotType.Enemy)
            {
                _animator.SetTrigger("create");
                CreateBomb();
            }
        }

        private void CreateBomb() {
            // Parented under BattleTransform rather than the pit, so the bomb sits with the other
            // battle units.
            GameObject bomb = Instantiate(bombPrefab, transform.position, Quaternion.identity, battleManager.BattleGround.BattleTransform);
            lastBomb = bomb.GetComponent<IMonster>();
            _hider = bomb.GetComponent<ICharHider>();
            // Registered while still hidden, so the bomb takes part in battle before it is made
            // visible.
            battleManager.Register(lastBomb);
            _hider.Hide();
            SoundManager.PlaySound(SoundType.CreatingBomb, 0f, true, 0f, 0f, SoundGroup.Both);
        }

        public void OnBombCreate(){
            _hider.Show();
        }

        /// <summary>
        /// Check only copies _activated into _lastActivated; spawning is driven by
        /// OnButtonActivate, not by this.
        /// </summary>
        private void Check()
        {
            if (_activated != _lastActivated)
            {
            }
            _lastActivated = _activated;
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            // Obstacle-tagged colliders count too, so a block standing on the pit prevents a bomb
            // from spawning.
            if (collider.CompareTag("Player") || collider.CompareTag("Enemy")||collider.CompareTag(Tags.Obstacle))
            {
                OnEnter();
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.CompareTag("Player") || collider.CompareTag("Enemy")|| collider.CompareTag(Tags.Obstacle))
            {
                OnExit();
                if (!_blocker.IsBlocked(Blocks.HighLevel))
                {
                    Check();
                }
            }
        }

        private void OnEnter()
        {
            _charactersOn++;
            _activated = true;
        }

        private void OnExit()
        {
            _charactersOn--;
            if (_charactersOn <= 0)
            {
                _activated = false;
            }
        }
    }
}

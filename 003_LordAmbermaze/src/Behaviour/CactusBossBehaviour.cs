/*
 * Spawns a minion and lets a boss spend its turns waiting. Init stores the move transform and
 * character engine, finds the battle ground among the transform's parents, and registers
 * PrepareCarrot as the one entry in the action list. PrepareCarrot spawns the minion prefab at a
 * fixed point under the battle ground's transform. MakeMove only tells the engine to wait, and the
 * trigger callbacks only log.
 */
using System;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Interactions;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class CactusBossBehaviour : MonoBehaviour, IBehaviour
    {
        public Vector2 MoveVector { get; private set; }
        public int MovesRemain { get; private set; }
        public GameObject _minionPrefab;

        /// <summary>
        /// Fixed world position where PrepareCarrot places the minion, whatever the boss's own
        /// position.
        /// </summary>
        Vector2 spawnPoint = new Vector2(6.5f, -0.5f);

        private Action[] actions;
        protected Transform _moveTransform;
        private int _nextPhase;

        private ICharacterEngine _characterEngine;
        private IBattleGround _battleGround;

        public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _moveTransform = moveTransform;
            _characterEngine = characterEngine;
            // Init needs moveTransform to sit under an IBattleGround, since PrepareCarrot parents
            // the spawned minion to its BattleTransform.
            _battleGround = moveTransform.GetComponentInParent<IBattleGround>();

            actions = new Action[] { PrepareCarrot };
        }

        private void PrepareCarrot()
        {
            var c = Instantiate(_minionPrefab, spawnPoint, Quaternion.identity, _battleGround.BattleTransform)
                .GetComponent<CorruptedCactus>();
        }

        public void MakeMove()
        {
            Wait();
        }

        public bool Wait()
        {
            _characterEngine.Wait();
            return true;
        }

        protected void MetObstacle()
        {
        }

        protected virtual void Connect()
        {
        }

        public virtual void OnMoveDone()
        {
        }

        public void SpendMove(bool all = false)
        {
            // With all set, the whole remaining budget is spent: MovesRemain 1 becomes 0; without
            // it, exactly one move is taken.
            var movesSpended = all ? MovesRemain : 1;

            MovesRemain -= movesSpended;
        }

        public void RefreshMoveSteps()
        {
            // The budget is reset to one move, not added to.
            MovesRemain = 1;
        }

        public void OnChangeState(bool active)
        {
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            Debug.Log("enter");
        }
        void OnTriggerExit2D(Collider2D collision)
        {
            Debug.Log("exit");
        }
    }
}

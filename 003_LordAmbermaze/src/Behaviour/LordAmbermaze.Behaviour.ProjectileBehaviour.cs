/*
 * Moves a projectile one step each turn along MoveVector, or attacks at once when the tile checker
 * allows it. When a move ends far enough from the arena centre, it destroys itself and deactivates
 * its object.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using System;
using UnityEngine;

namespace LordAmbermaze.Behaviour {
    public class ProjectileBehaviour : MoveAttackBehaviour {
        IDestructible destructible;
        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker) {
            base.Init(moveTransform, characterEngine, tileChecker);
            destructible = moveTransform.GetComponent<IDestructible>();
        }

        public override void MakeMove() {
            if (MovesRemain < 1) {
                return;
            }

            // The checker looks along the normalised travel direction before choosing between
            // attacking and moving.
            _tileChecker.UpdateChecker(MoveVector.Direction());
            if (_tileChecker.CouldAttack()) {
                Attack();
            } else {
                Move();
            }
        }
        protected override void Move() {
            _characterEngine.Move(OnMoveFinish, noAccelerate: true);
        }

        protected override void Attack(Action onAttack = null) {
            _characterEngine.UrgentAttack();
        }
        void OnMoveFinish() {
            // Limits are asymmetric: x beyond ±10, y above 5 or below -6; a local x of -10.5, for
            // example, triggers destruction.
            if (Mathf.Abs(_characterTransform.localPosition.x) > 10 || _characterTransform.localPosition.y > 5 || _characterTransform.localPosition.y < -6) {
                destructible.MakeDestroy();
                _characterTransform.gameObject.SetActive(false);
            }
        }
    }
}

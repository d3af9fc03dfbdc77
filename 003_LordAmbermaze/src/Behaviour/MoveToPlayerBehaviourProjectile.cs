/*
 * A projectile that chases the player like MoveToPlayerBehaviour but only for a limited number of
 * moves. Each MakeMove counts one agro move. Once the count passes maxAgroMoves, it calls
 * Destruction on the DestructionAttacker found under the moving transform instead of moving.
 * OnActivateEvent resets the count, and attacks go through UrgentAttack.
 */
using LordAmbermaze.Attackers;
using LordAmbermaze.Core;
using UnityEngine;
// ReSharper disable InconsistentNaming

namespace LordAmbermaze.Behaviour
{
    public class MoveToPlayerBehaviourProjectile : MoveToPlayerBehaviour, IHaveOnActivateEvent
    {
        [SerializeField]
        int maxAgroMoves = 4;
        int curAgroMoves;
        DestructionAttacker _attacker;

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            base.Init(moveTransform, characterEngine, tileChecker);
            _attacker = moveTransform.GetComponentInChildren<DestructionAttacker>();
        }

        public override void MakeMove()
        {
            curAgroMoves++;
            // The counter is raised before the check, so with the default of 4, calls one to four
            // move normally and the fifth destroys the projectile.
            if (curAgroMoves > maxAgroMoves)
                Destruction();
            else
                base.MakeMove();
        }

        public void OnActivateEvent()
        {
            curAgroMoves = 0;
        }

        protected override void Attack()
        {
            _characterEngine.UrgentAttack();
        }
        void Destruction()
        {
            _attacker.Destruction();
        }
    }
}

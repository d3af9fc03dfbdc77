/*
 * Lets the player kick a cone: on activation it computes the grid direction from the player to the
 * cone, hands it to the MoveOnHit found in a parent, and plays a stone clash sound. Start must run
 * before Activate, since it resolves both the mover and the battleground.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.Player.State;
using WELSANIA.Core;
using UnityEngine;
using LordAmbermaze.Battle;
using LordAmbermaze.Depot;

namespace LordAmbermaze.Interactions
{
    public class ConeItteract : MonoBehaviour, IInteractable
    {
        /// <summary>
        /// In tutorial scenes the battleground is taken from the parent hierarchy instead of
        /// GameMaster.
        /// </summary>
        public bool isTutor;

        private MoveOnHit moveOnHit;
        private IBattleGround _battleGround;

        public InteractibleType InteractType => InteractibleType.kickable;
        public Vector2 Pos => transform.position;
        public bool Available { get; protected set; } = true;

        protected virtual void Start()
        {
            moveOnHit = GetComponentInParent<MoveOnHit>();
            if (isTutor) _battleGround = transform.GetComponentInParent<IBattleGround>();
            else _battleGround = GameMaster.BattleGround;
        }

        public virtual void Activate()
        {
            // Example: a cone at (4, 2) and the player at (3, 2) give offset (1, 0), the direction
            // pointing away from the player.
            var offset = ((Vector2)transform.position - _battleGround.PlayerCurPos).ToInt2();
            moveOnHit.SetDirection(offset);
            SoundManager.PlaySound(SoundType.CLASH_STONE_1);
        }
    }
}

/*
 * Sets up a mini flower whose idle movement depends on a controlling monster. Init adds a
 * DependentMove pointed at ControlMonster and a MoveToPlayerBehaviourInstant for aggro, then
 * initialises both and links the condition component to OnChangeState.
 */
using UnityEngine;
using LordAmbermaze.Core;

namespace LordAmbermaze.Behaviour
{
    public class MTP_T_MiniFlower : MoveToPlayerOnTrigger, IDependencyBehaviour
    {
        /// <summary>
        /// Set in the inspector or through SetControlMonster; within this class it is read only in
        /// Init.
        /// </summary>
        [SerializeField] GameObject ControlMonster;

        public override void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _monster =
                moveTransform.GetComponentInChildren<Monsters.Monster>() ??
                moveTransform.GetComponentInParent<Monsters.Monster>();

            // Receives the current ControlMonster value before its own Init runs.
            var commonBehaviour = gameObject.AddComponent<DependentMove>();
            commonBehaviour.ControlMonster = ControlMonster;
            _commonBehaviour = commonBehaviour;

            // Added directly as a concrete type; this class does not override GetAgroType.
            _agroBehaviour = gameObject.AddComponent<MoveToPlayerBehaviourInstant>();
            _animManager = moveTransform.GetComponentInChildren<Animations.AnimationManager>();
            _iBehaviourCondition = GetComponent<BehaviourConditions.IBehaviourCondition>();

            if (_detectEffectObj != null)
            {
                DetectEffect = _detectEffectObj.GetComponent<Effects.IPooledEffect>();
            }

            if (_missEffectObj != null)
            {
                MissEffect = _missEffectObj.GetComponent<Effects.IPooledEffect>();
            }

            _commonBehaviour.Init(moveTransform, characterEngine, tileChecker);
            _agroBehaviour.Init(moveTransform, characterEngine, tileChecker);
            _iBehaviourCondition.Init(moveTransform);
            _iBehaviourCondition.OnChangeState += OnChangeState;
        }

        /// <summary>
        /// Only replaces this field. Init hands the value to DependentMove once, so calling this
        /// afterwards does not reassign it on that behaviour.
        /// </summary>
        public void SetControlMonster(GameObject monsterObj)
        {
            ControlMonster = monsterObj;
        }
    }
}

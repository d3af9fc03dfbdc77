/*
 * Sets up a boss flower's trigger behaviour. Init adds BossFlowerMoveBehaviour with the minion and
 * preview prefabs plus the boss aggro behaviour, resolves the monster, animation manager and
 * optional effects, and finally initialises everything and subscribes to condition state changes.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class MTP_T_FlowerBoss : MoveToPlayerOnTrigger
    {
        [SerializeField] private GameObject prefab;
        [SerializeField] private GameObject previewPrefab;

        public override Type GetAgroType()
        {
            return typeof(BossAgroFlowerBehaviour);
        }

        public override Type GetCommonType()
        {
            return typeof(BossFlowerMoveBehaviour);
        }

        public override void Init(Transform moveTransform, Core.ICharacterEngine characterEngine, Core.ITileChecker tileChecker)
        {
            // Created as its concrete type so the prefab fields can be assigned before its Init
            // call below.
            var commonBehaviour = gameObject.AddComponent<BossFlowerMoveBehaviour>();
            commonBehaviour._minionPrefab = prefab;
            commonBehaviour._minionPreviewPrefab = previewPrefab;
            _commonBehaviour = commonBehaviour;
            
            _agroBehaviour = (IBehaviour)gameObject.AddComponent(GetAgroType());
            // Searches children first; if none is found there, it searches the parent chain.
            _monster =
                moveTransform.GetComponentInChildren<Monsters.Monster>() ??
                moveTransform.GetComponentInParent<Monsters.Monster>();
            _animManager = moveTransform.GetComponentInChildren<Animations.AnimationManager>();
            _iBehaviourCondition = GetComponent<BehaviourConditions.IBehaviourCondition>();

            // Each effect is fetched only when its object is set, so either may stay unassigned.
            if (_detectEffectObj != null)
            {
                DetectEffect = _detectEffectObj.GetComponent<Effects.IPooledEffect>();
            }

            if (_missEffectObj != null)
            {
                MissEffect = _missEffectObj.GetComponent<Effects.IPooledEffect>();
            }

            // The order is idle behaviour, aggro behaviour, then the condition component, which is
            // subscribed to last.
            _commonBehaviour.Init(moveTransform, characterEngine, tileChecker);
            _agroBehaviour.Init(moveTransform, characterEngine, tileChecker);
            _iBehaviourCondition.Init(moveTransform);
            _iBehaviourCondition.OnChangeState += OnChangeState;
        }
    }
}

/*
 * Sets up a flower monster's trigger behaviour. Init adds the idle and aggro behaviours as
 * components and hands the idle one its minion and preview prefabs. It then initialises both
 * behaviours and links the condition component, so state changes reach OnChangeState.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class MTP_T_Flower : MoveToPlayerOnTrigger
    {
        [SerializeField] private GameObject prefab;
        [SerializeField] private GameObject previewPrefab;

        public override Type GetAgroType()
        {
            return typeof(AgroFlowerBehaviour);
        }

        public override Type GetCommonType()
        {
            return typeof(FlowerMoveBehaviour);
        }

        public override void Init(Transform moveTransform, Core.ICharacterEngine characterEngine, Core.ITileChecker tileChecker)
        {
            // Added as its concrete type so the two prefab fields are set before Init runs.
            var commonBehaviour =gameObject.AddComponent<FlowerMoveBehaviour>();
            commonBehaviour._minionPrefab = prefab;
            commonBehaviour._minionPreviewPrefab = previewPrefab;
            _commonBehaviour = commonBehaviour;

            _agroBehaviour = (IBehaviour)gameObject.AddComponent(GetAgroType());
            // Looks in children first, then up the parent chain.
            _monster =
                moveTransform.GetComponentInChildren<Monsters.Monster>() ??
                moveTransform.GetComponentInParent<Monsters.Monster>();
            _animManager = moveTransform.GetComponentInChildren<Animations.AnimationManager>();
            _iBehaviourCondition = GetComponent<BehaviourConditions.IBehaviourCondition>();

            // The detect and miss effects are optional; each is only looked up when its object is
            // assigned.
            if(_detectEffectObj != null)
            {
                DetectEffect = _detectEffectObj.GetComponent<Effects.IPooledEffect>();
            }

            if(_missEffectObj != null)
            {
                MissEffect = _missEffectObj.GetComponent<Effects.IPooledEffect>();
            }

            // Both behaviours are initialised before the condition component, and its state-change
            // event is subscribed last.
            _commonBehaviour.Init(moveTransform, characterEngine, tileChecker);
            _agroBehaviour.Init(moveTransform, characterEngine, tileChecker);
            _iBehaviourCondition.Init(moveTransform);
            _iBehaviourCondition.OnChangeState += OnChangeState;
        }
    }
}

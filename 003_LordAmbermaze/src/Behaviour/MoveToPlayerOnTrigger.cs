using System;
using LordAmbermaze.Behaviour.BehaviourConditions;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// Holds a calm and an aggro behaviour, added as components of the types the subclass names
    /// (by default a walker that chases the hero once triggered), and hands every turn call to the
    /// one its condition selects. The detect effect plays on turning aggro and the miss effect on
    /// calming down; a monster about to die keeps its mode.
    /// </summary>
    public class MoveToPlayerOnTrigger : MonoBehaviour, IBehaviour
    {
        [SerializeField] protected GameObject _detectEffectObj;
        [SerializeField] protected GameObject _missEffectObj;

        protected IBehaviour _commonBehaviour;
        protected IBehaviour _agroBehaviour;
        protected Monsters.Monster _monster;
        protected Animations.AnimationManager _animManager;
        protected IBehaviourCondition _iBehaviourCondition;

        private bool? _agro;

        public IPooledEffect DetectEffect { get; set; }
        public IPooledEffect MissEffect { get; set; }

        public Vector2 MoveVector => Current.MoveVector;
        public int MovesRemain => Current.MovesRemain;

        private IBehaviour Current
        {
            get
            {
                SyncState(false);
                return _agro == true ? _agroBehaviour : _commonBehaviour;
            }
        }

        public virtual Type GetAgroType()
        {
            return typeof(MoveToPlayerBehaviour);
        }

        public virtual Type GetCommonType()
        {
            return typeof(MoveAttackBehaviour);
        }

        public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _commonBehaviour = (IBehaviour)gameObject.AddComponent(GetCommonType());
            _agroBehaviour = (IBehaviour)gameObject.AddComponent(GetAgroType());
            _monster =
                moveTransform.GetComponentInChildren<Monsters.Monster>() ??
                moveTransform.GetComponentInParent<Monsters.Monster>();
            _animManager = moveTransform.GetComponentInChildren<Animations.AnimationManager>();
            _iBehaviourCondition = GetComponent<IBehaviourCondition>();

            if (_detectEffectObj != null)
            {
                DetectEffect = _detectEffectObj.GetComponent<IPooledEffect>();
            }

            if (_missEffectObj != null)
            {
                MissEffect = _missEffectObj.GetComponent<IPooledEffect>();
            }

            _commonBehaviour.Init(moveTransform, characterEngine, tileChecker);
            _agroBehaviour.Init(moveTransform, characterEngine, tileChecker);
            _iBehaviourCondition.Init(moveTransform);
            _iBehaviourCondition.OnChangeState += OnChangeState;
        }

        protected virtual void OnChangeState(DamageDetails damageDetails)
        {
            if (_monster != null && _monster.WillBeKilled)
                return;
            SyncState(true);
        }

        /// <summary>
        /// Switches to the behaviour the condition selects. The first switch, made when the
        /// monster first acts, shows no effect.
        /// </summary>
        private void SyncState(bool showEffect)
        {
            if (_iBehaviourCondition == null)
                return;
            bool agro = _iBehaviourCondition.Active;
            if (_agro == agro)
                return;

            bool first = _agro == null;
            _agro = agro;
            (agro ? _commonBehaviour : _agroBehaviour).OnChangeState(false);
            (agro ? _agroBehaviour : _commonBehaviour).OnChangeState(true);
            if (_animManager != null)
                _animManager.SetParameter(AnimParam.agro, agro);

            if (showEffect && !first)
                (agro ? DetectEffect : MissEffect)?.Execute();
        }

        public void MakeMove()
        {
            Current.MakeMove();
        }

        public bool Wait()
        {
            return Current.Wait();
        }

        public void OnMoveDone()
        {
            Current.OnMoveDone();
        }

        public void SpendMove(bool all)
        {
            Current.SpendMove(all);
        }

        /// <summary>
        /// Both behaviours are refreshed, so the one switched to during the turn starts with its
        /// full moves.
        /// </summary>
        public void RefreshMoveSteps()
        {
            _commonBehaviour?.RefreshMoveSteps();
            _agroBehaviour?.RefreshMoveSteps();
        }

        public void OnChangeState(bool active)
        {
            Current.OnChangeState(active);
        }
    }
}

using System;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Behaviour.BehaviourConditions
{
  /// <summary>
  /// Active while ConditionCheck holds for the figure's health, re-checked on every hit and health
  /// change. The state change carries the details of the last hit. Turning active alerts the agro
  /// group, and a forced agro stays on for good.
  /// </summary>
  public abstract class HpCondition : MonoBehaviour, IBehaviourCondition
  {
    private IHaveDamageEvent _damageEventHolder;
    private DamageDetails _lastDamage;
    private IAgroGroup _agroGroup;
    private bool _forced;

    public event Action<DamageDetails> OnChangeState;
    public bool Active { get; private set; }

    protected IHealth Health { get; private set; }

    public void Init(Transform moveTransform)
    {
      Health = moveTransform.GetComponentInChildren<IHealth>();
      Health.OnChangeHp += Check;
      _damageEventHolder = moveTransform.GetComponentInChildren<IHaveDamageEvent>();
      if (_damageEventHolder != null)
        _damageEventHolder.OnHit += OnHit;
      Active = ConditionCheck();
    }

    protected abstract bool ConditionCheck();

    private void OnHit(DamageDetails damageDetails)
    {
      _lastDamage = damageDetails;
      Check();
    }

    private void Check()
    {
      bool active = _forced || ConditionCheck();
      if (Active == active) return;
      Active = active;
      OnChangeState?.Invoke(_lastDamage);
      if (active)
        _agroGroup?.OnAgro();
    }

    private void OnDestroy()
    {
      if (Health != null)
        Health.OnChangeHp -= Check;
      if (_damageEventHolder != null)
        _damageEventHolder.OnHit -= OnHit;
      _agroGroup?.Unregister(this);
    }

    public void SetAgroGroup(IAgroGroup agroGroup)
    {
      _agroGroup = agroGroup;
    }

    public void ForceAgro()
    {
      _forced = true;
      if (Active) return;
      Active = true;
      OnChangeState?.Invoke(_lastDamage);
    }
  }
}

using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.AI;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Behaviour.BehaviourConditions
{
  /// <summary>
  /// Active while the hero is near, re-checked at the end of every turn. The zone is the figure's
  /// position plus each offset from SetInitCells; by default the hero must stand on a zone cell.
  /// Turning active alerts the agro group, and a forced agro stays on for good.
  /// </summary>
  public class PlayerDistanceCondition : MonoBehaviour, IBehaviourCondition
  {
    [SerializeField] protected comparators _comparator;

    protected AIManager _aImanager;
    protected Transform _moveTransform;
    protected List<Vector2> _zoneCells = new List<Vector2>();
    protected List<Vector2> _zoneCellsOffset = new List<Vector2>();

    private IAgroGroup _agroGroup;
    private bool _forced;

    public event Action<DamageDetails> OnChangeState;
    public bool Active { get; private set; }

    public virtual void Init(Transform moveTransform)
    {
      _moveTransform = moveTransform;
      _aImanager = moveTransform.GetComponentInParent<AIManager>();
      _zoneCellsOffset.Clear();
      SetInitCells();
      UpdateZone();
      Active = ConditionCheck();
    }

    private void OnEnable()
    {
      EventManager.StartListening(EventList.TurnFinished, OnTurnFinished);
    }

    private void OnDisable()
    {
      EventManager.StopListening(EventList.TurnFinished, OnTurnFinished);
    }

    private void OnDestroy()
    {
      _agroGroup?.Unregister(this);
    }

    protected virtual void SetInitCells()
    {
    }

    protected virtual void UpdateZone()
    {
      _zoneCells.Clear();
      Vector2 pos = _moveTransform.position;
      foreach (var offset in _zoneCellsOffset)
        _zoneCells.Add(pos + offset);
    }

    protected virtual bool ConditionCheck()
    {
      if (_aImanager == null) return false;
      Vector2 playerPos = _aImanager.PlayerPos;
      return _zoneCells.Any(cell => Vector2.Distance(cell, playerPos) < 0.1f);
    }

    private void OnTurnFinished()
    {
      if (_moveTransform == null) return;
      UpdateZone();
      SetActive(_forced || ConditionCheck());
    }

    private void SetActive(bool active)
    {
      if (Active == active) return;
      Active = active;
      OnChangeState?.Invoke(default);
      if (active)
        _agroGroup?.OnAgro();
    }

    public void SetAgroGroup(IAgroGroup agroGroup)
    {
      _agroGroup = agroGroup;
    }

    /// <summary>
    /// Does not alert the group again, since the group is what forces it.
    /// </summary>
    public void ForceAgro()
    {
      _forced = true;
      if (Active) return;
      Active = true;
      OnChangeState?.Invoke(default);
    }
  }
}

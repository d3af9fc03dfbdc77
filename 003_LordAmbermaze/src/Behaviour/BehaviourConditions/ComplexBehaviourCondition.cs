/*
 * Merges every IBehaviourCondition found under a container into one condition. It is active when
 * any child is active, and it passes on each child's OnChangeState event. Until Init runs, the
 * array is empty and Active is false.
 */
using System;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Behaviour.BehaviourConditions
{
  public class ComplexBehaviourCondition : MonoBehaviour, IBehaviourCondition
  {
    [SerializeField] protected GameObject _conditionsContainer;
    private IBehaviourCondition[] _conditions = new IBehaviourCondition[0];
    public event Action<DamageDetails> OnChangeState;

    public bool Active
    {
      get { return _conditions.Any(condition => condition.Active);
      }
    }

    public virtual void Init(Transform moveTransform)
    {
      // Unity's GetComponentsInChildren also returns components on the container object itself.
      _conditions = _conditionsContainer.GetComponentsInChildren<IBehaviourCondition>();
      foreach (IBehaviourCondition IBehaviourCondition in _conditions)
      {
        IBehaviourCondition.Init(moveTransform);
        // Each child is initialised with the same move transform before its event is relayed.
        IBehaviourCondition.OnChangeState += OnChange;
      }
    }

    private void OnChange(DamageDetails damageDetails)
    {
      OnChangeState?.Invoke(damageDetails);
    }

    public void SetAgroGroup(IAgroGroup agroGroup)
    {

    }

    public void ForceAgro()
    {
      
    }
  }
}

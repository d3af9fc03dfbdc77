/*
 * Compares the set HP amount with current health using the chosen comparator. The set amount is
 * the first argument.
 */
using WELSANIA.Core;
using WELSANIA.Core.Conditions;
using UnityEngine;


namespace LordAmbermaze.Behaviour.BehaviourConditions
{
  public class HpAmountCondition : HpCondition
  {
    [SerializeField] private int _hpAmount;
    [SerializeField] private comparators _comparator;

    protected override bool ConditionCheck()
    {
      return SimpleCondition.Check(_hpAmount, Health.CurrentHealth, _comparator);
    }
  }
}

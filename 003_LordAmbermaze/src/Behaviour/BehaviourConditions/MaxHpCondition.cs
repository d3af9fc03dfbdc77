/*
 * Holds only while current health differs from maximum health.
 */
using LordAmbermaze.Damage;

namespace LordAmbermaze.Behaviour.BehaviourConditions
{
  public class MaxHpCondition : HpCondition
  {

    protected override bool ConditionCheck()
    {
      return !(Health.CurrentHealth == Health.MaxHealth);
    }
  }
}

/*
 * Forwards heal and mana-restore calls to the IHealable and IManaRestorable components found on
 * this object or its parents.
 */
using LordAmbermaze.Player.State;
using LordAmbermaze.Core;
using UnityEngine;

public class HealAdapter : MonoBehaviour, IHealAdapter, IRestoreManaAdapter
{
    IHealable _healable;
    IManaRestorable _manaRestorable;

    private void Awake()
    {
        // Both lookups run once in Awake, so calls made before Awake, or with no matching
        // component, hit a null reference.
        _healable = GetComponentInParent<IHealable>();
        _manaRestorable = GetComponentInParent<IManaRestorable>();
    }

    public void Heal(int amount)
    {
        _healable.Heal(amount);
    }

    public bool IsDamaged()
    {
        return _healable.IsDamaged();
    }

    public void RestoreMana(int amount)
    {
        _manaRestorable.RestoreMana(amount);
    }

    public bool NotFullMana()
    {
        return _manaRestorable.IsNotFullMana();
    }
}

/*
 * Effect that heals the main character by Amount and then invokes the callback synchronously,
 * before Activate returns.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Consumables.Items.Effects
{
    public class HealEffect : ItemEffect
    {
        public int Amount;
        
        public override void Activate(System.Action callback)
        {
            base.Activate(callback);
            
            IHealable healable = GameMaster.MainCharacter;
            healable.Heal(Amount);
            callback?.Invoke();
        }
    }
}

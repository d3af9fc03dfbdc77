/*
 * An effect usable once per room. The constructor appends a handler to OnUse, after any
 * caller-given action, that marks the effect spent, and GetAmount then returns -1 so
 * ActiveEffectsManager treats it as absent. RefreshSkill, called from OnRoomChange, re-arms it.
 */
using System;
using EffectConfig = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList.EffectConfig;

namespace LordAmbermaze.Player.ActiveEffects
{
    public class ActiveEffectPerRoom : ActiveEffect
    {
        private bool _active = true;
        public ActiveEffectPerRoom(EffectConfig effectConfig, Action onUse = null) : base(effectConfig, onUse)
        {
            OnUse += ActionOnUse;
        }

        private void ActionOnUse()
        {
            _active = false;
        }

        public void RefreshSkill()
        {
            _active = true;
        }

        public override float GetAmount()
        {
            if (_active) return base.GetAmount();
            return -1f;
        }
    }
}

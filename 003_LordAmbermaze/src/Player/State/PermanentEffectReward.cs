/*
 * A serializable reward whose Claim adds its configured amount of one permanent effect type to the
 * stored permanent effects state, on top of any existing total.
 */
using System;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Depot;
using UnityEngine;

namespace LordAmbermaze.Player.State {
    [Serializable]
    public class PermanentEffectReward {
        [SerializeField]
        private PermanentEffectType _effectType;
        [SerializeField]
        private float _amount;

        public void Claim() {
            Storage.Instance.DataS.PermanentEffectsState.AddEffect(_effectType, _amount);
        }
    }
}

/*
 * Dispatches cell effects to the IEffectHandler components on this object and its children, keyed
 * by each handler's CellEffectType.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.EffectHandler
{
    public class EffectHandlingManager : MonoBehaviour, IEffectHandlingManager
    {
        private IEffectHandler[] _effectHandlers;

        private Dictionary<CellEffect, IEffectHandler> _effectDict = new Dictionary<CellEffect, IEffectHandler>();

        private void Awake()
        {
            _effectHandlers = GetComponentsInChildren<IEffectHandler>();
            // ToDictionary throws during Awake if two handlers report the same CellEffect. Handle
            // ignores any effect that has no handler.
            _effectDict = _effectHandlers.ToDictionary(effect => effect.CellEffectType, effect => effect);
        }

        public void Handle(CellEffect cellEffect)
        {
            if(_effectDict.TryGetValue(cellEffect, out var handler))
                handler.Handle();
        }
    }
}

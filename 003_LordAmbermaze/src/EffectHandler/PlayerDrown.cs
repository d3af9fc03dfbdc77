/*
 * Handler keyed to CellEffect.drown; its Handle method contains no statements.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.EffectHandler
{
    public class PlayerDrown:MonoBehaviour,IEffectHandler
    {
        public void Handle()
        {
        }

        public CellEffect CellEffectType => CellEffect.drown;
    }
}

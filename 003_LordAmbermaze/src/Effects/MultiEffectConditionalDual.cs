/*
 * Directional multi-effect that picks between two effect types per fire vector, based on what
 * occupies the target cell.
 */
using LordAmbermaze.Core;
using UnityEngine;
using WELSANIA.Core;
using System.Linq;
using Random = UnityEngine.Random;

namespace LordAmbermaze.Effects
{
    public class MultiEffectConditionalDual : MultiEffectConditional
    {
        [SerializeField] private EffectType onCharEffect;
        [SerializeField] protected SlotType[] charTargetSlots;
        
        /// <summary>
        /// Reads the slot at this object's position plus fireVector and tests it against
        /// charTargetSlots.
        /// </summary>
        private bool CheckCharacterFireVector(Vector2 fireVector)
        {
            var finalPos = fireVector + (Vector2)transform.position;
            var checkNextMovePos = _battleGround.CheckNextMovePos(finalPos);
            return charTargetSlots.Contains(checkNextMovePos);
        }

        protected override void CallEffect(Vector2 pos, Vector2 fireVector)
        {
            // Vector2.Angle is unsigned (0–180). Negating it for positive x turns (1,0) into -90
            // and (-1,0) into +90 about z.
            var angle = Vector2.Angle(Vector2.up, fireVector);
            if (fireVector.x > 0)
                angle *= -1;
            
            // Cells holding a listed slot type get onCharEffect, and all other cells get the
            // default type.
            var effect = CheckCharacterFireVector(fireVector) ? onCharEffect : effectType;
            EffectsManager.Instance.CreateEffect(effect, pos, null, new Vector3(0, 0, _setAngle ? angle : 0));
        }
    }
}

/*
 * Makes the conditional multi-effect fire at twelve fixed cells that surround the origin, and
 * spawn every effect with a serialized material override.
 */
using LordAmbermaze.Battle;
using UnityEngine;

namespace LordAmbermaze.Effects
{
    public class BigMultiEffectConditional : MultiEffectConditional
    {
        [SerializeField]
        private Material _material;
        
        protected override void Awake()
        {
            _battleGround = GetComponentInParent<IBattleGround>();
            // Twelve offsets ring a 4x4 block: x = ±1.5 with y from -1.5 to 1.5, plus y = ±1.5
            // with x = ±0.5.
            _fireVectors = new[]
            {
                new Vector2(-1.5f,-1.5f), //1
                new Vector2(-1.5f, -.5f), //2
                new Vector2(-1.5f, .5f), //3
                new Vector2(-1.5f, 1.5f), //4
                new Vector2(1.5f,-1.5f), //5
                new Vector2(1.5f, -.5f), //6
                new Vector2(1.5f, .5f), //7
                new Vector2(1.5f, 1.5f), //8
                new Vector2(-.5f,1.5f), //9
                new Vector2(.5f, 1.5f), //10
                new Vector2(-.5f, -1.5f), //11
                new Vector2(.5f, -1.5f) //12
            };
        }

        /// <summary>
        /// The fire vector is ignored, so every effect spawns unrotated, and it gets _material
        /// instead of the prefab's own.
        /// </summary>
        protected override void CallEffect(Vector2 pos, Vector2 fireVector)
        {
            EffectsManager.Instance.CreateEffect(effectType, pos, _material);
        }
    }
}

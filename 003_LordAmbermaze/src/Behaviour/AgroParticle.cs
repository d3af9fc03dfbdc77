/*
 * Swaps the sprite's material for the inspector-assigned agro material when MakeAgro is called.
 */
using UnityEngine;
using TMPro;
namespace LordAmbermaze.Behaviour
{
    public class AgroParticle : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer _spriteRenderer;
        [SerializeField]
        private Material _agroMaterial;

        public void MakeAgro()
        {
            _spriteRenderer.material = _agroMaterial;
        }
    }
}

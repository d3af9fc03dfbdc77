/*
 * Base item effect; its Activate is empty and never invokes the callback.
 */
using UnityEngine;

namespace LordAmbermaze.Consumables.Items.Effects
{
    public class ItemEffect : MonoBehaviour
    {
        public virtual void Activate(System.Action callback)
        {
            
        }
    }
}

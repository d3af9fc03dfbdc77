/*
 * Component with an empty Start; adding it changes no behavior.
 */
using UnityEngine;

namespace LordAmbermaze.UI.Inventory
{
    public class InventoryManager : MonoBehaviour
    {
        private void Start()
        {
        }
    }
}

using LordAmbermaze.ActiveTiles;
using UnityEngine;

namespace LordAmbermaze
{
    /// <summary>
    /// Target tile of the cone puzzle: reports to Sokoban when a cone covers or leaves it, only
    /// after Sokoban has called Init.
    /// </summary>
    public class SokobanSlot : MonoBehaviour, IButtonTrigger
    {
        Sokoban _manager;

        internal void Init(Sokoban manager)
        {
            _manager = manager;
        }

        public void OnTrigger()
        {
            if (_manager != null)
                _manager.OnSlotActivate(this);
        }

        public void OffTrigger()
        {
            if (_manager != null)
                _manager.OnSlotDeactivate(this);
        }
    }
}

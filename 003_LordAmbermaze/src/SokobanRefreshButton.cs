/*
 * Defines a tile trigger that resets the Sokoban puzzle when pressed, once Sokoban.Start has
 * called Init. Releasing it does nothing.
 */
using LordAmbermaze.ActiveTiles;
using UnityEngine;

namespace LordAmbermaze
{
    public class SokobanRefreshButton: MonoBehaviour, IButtonTrigger
    {
        Sokoban _manager;


        internal void Init(Sokoban manager)
        {
            _manager = manager;
        }

        public void OnTrigger()
        {
            // Presses before Init are ignored.
            if (_manager != null)
                _manager.RefreshPuzzle();

        }

        public void OffTrigger()
        {

        }

    }
}

/*
 * Lights FormPuzzle's solution while its tile is held, and on release hides it and clears the
 * player's partial progress.
 */
using LordAmbermaze.ActiveTiles;
using UnityEngine;
using WELSANIA.Core.UUID;

namespace LordAmbermaze
{
    public class FormPuzzleStarter : UUID, IButtonTrigger
    {
        public FormPuzzle _manager;
    
        private int maxShow = 3;
        private int curShow = 0;

        public void OnTrigger()
        {
            _manager.ShowSolution();

        }

        public void OffTrigger()
        {
            _manager.HideSolution();
        }
    }
}

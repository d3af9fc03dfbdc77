/*
 * Forwards its tile's press to ColorPuzzle to play the sequence, and the release to stop playback
 * and clear highlights.
 */
using LordAmbermaze.ActiveTiles;
using UnityEngine;

namespace LordAmbermaze
{
    public class ColorPuzzleStarter : MonoBehaviour, IButtonTrigger
    {
        public ColorPuzzle _manager;

        public void OnTrigger()
        {
            _manager.ShowSequence();
        }

        public void OffTrigger()
        {
            _manager.StopPrevSequnce();
        }


    }
}

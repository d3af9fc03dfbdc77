/*
 * On Start, tells LevelManager to begin a new lava level.
 */
using WELSANIA.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Level
{
    public class LavaLevelStarter : MonoBehaviour
    {
        void Start()
        {
            LevelManager.Instance.StartNewLava();
        }
    }
}

/*
 * On Start, tells LevelManager to begin a new level.
 */
using WELSANIA.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Level
{
    public class LevelStarter : MonoBehaviour
    {
        void Start()
        {
            LevelManager.Instance.StartNew();
        }
    }
}

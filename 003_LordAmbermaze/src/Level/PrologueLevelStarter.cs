/*
 * On Start, tells LevelManager to begin a new prologue level.
 */
using WELSANIA.Core;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.Level
{
    public class PrologueLevelStarter : MonoBehaviour
    {
        void Start()
        {
            LevelManager.Instance.StartNewPrologue();
        }
    }
}

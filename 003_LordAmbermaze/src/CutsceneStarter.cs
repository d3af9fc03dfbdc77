/*
 * Starts a cutscene the first time its tile is pressed and tells each listed object to unblock
 * through IBlocked.
 */
using WELSANIA.Core.UUID;
using LordAmbermaze.ActiveTiles;
using LordAmbermaze.Cutscenes;
using LordAmbermaze.Interactions;
using UnityEngine;

namespace LordAmbermaze
{
    public class CutsceneStarter : MonoBehaviour, IButtonTrigger
    {
        public UUID uuid;
        public CutsceneManager _manager;
        public GameObject[] _blockedObjs;
        /// <summary>
        /// Stops repeat presses within this scene load, while uuid.used_id covers a cutscene
        /// already marked used in storage.
        /// </summary>
        bool _used = false;

        public void OffTrigger()
        {
            
        }

        public void OnTrigger()
        {
            if (uuid.used_id() || _used)
                return;

            _used = true;
            _manager.Execute();
            foreach (var item in _blockedObjs)
            {
                item.GetComponent<IBlocked>()?.UnBLock();
            }
        }

   
    }
}

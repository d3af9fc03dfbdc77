/*
 * Controls the Cinemachine brain's blending around teleports and reports when a camera blend ends.
 * Teleport events switch the default blend to an instant cut and back to ease-in-out. A blend
 * check blocks CamBlend, waits half a second, polls until the brain stops blending, then raises
 * "BlenFinished", unblocks and runs the optional callback.
 */
using System;
using System.Collections;
using WELSANIA.Core;
using Cinemachine;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Camera
{
    public class CameraManager : MonoBehaviour
    {
        private CinemachineBrain _brain;

        void Awake()
        {
            _brain = GetComponent<CinemachineBrain>();
        }
        
        void Start()
        {
            EventManager.StartListening("CheckBlend", CheckBlend);
            EventManager.StartListening(EventList.TeleportStart, TeleportStart);
            EventManager.StartListening(EventList.TeleportFinish, TeleportFinish);
        }

        void TeleportStart()
        {
            _brain.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;
        }

        void TeleportFinish()
        {
            _brain.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.EaseInOut;
        }

        void CheckBlend()
        {
            OnCameraBlendFinish();
        }

        public void OnCameraBlendFinish(Action callback = null)
        {
            CommonBlocker.Block(CommonBlocks.CamBlend);
            StartCoroutine(WaitForCameraBlendProcess(callback));
        }

        public IEnumerator WaitForCameraBlendProcess(Action callback)
        {
            if (_brain == null) yield break;
            // Polling starts only after half a second, so a blend that begins within that delay is
            // still waited for.
            yield return new WaitForSeconds(0.5f);
            while (_brain.IsBlending)
            {
                yield return null;
            }

            EventManager.TriggerEvent("BlenFinished");
            CommonBlocker.Unblock(CommonBlocks.CamBlend);
            callback?.Invoke();
        }
    }
}

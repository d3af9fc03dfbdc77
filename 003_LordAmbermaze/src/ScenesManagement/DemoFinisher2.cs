/*
 * Finishes the demo without a trigger or a walk. StartTransition is the public entry point: it
 * opens LevelFinishStat with HideScreen as its callback, and HideScreen runs a coroutine that
 * hides the screen for one second and then calls LevelManager.FinishDemo.
 */
using System.Collections;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player.State;
using LordAmbermaze.Stats;
using LordAmbermaze.UI.Level;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LordAmbermaze.ScenesManagement
{
    public class DemoFinisher2 : MonoBehaviour
    {
        [SerializeField]
        private LevelStatConfig _levelStatConfig;

        public void StartTransition()
        {
            LevelFinishStat.OpenS(HideScreen, _levelStatConfig);
        }

        public void HideScreen()
        {
            StartCoroutine(TransitionProcess());
        }
        
        private IEnumerator TransitionProcess()
        {
            // This class never blocks REGION_CHANGED itself; this unblock only clears a block set
            // elsewhere.
            CommonBlocker.Unblock(CommonBlocks.REGION_CHANGED);
            CommonBlocker.Block(CommonBlocks.SCREEN);
            
            EventManager.TriggerEvent(EventList.ScreenHide);
            GameMaster.LastTransitionType = SceneTransitionType.UndergroundPass;
            yield return new WaitForSeconds(1f);

            CommonBlocker.Unblock(CommonBlocks.SCREEN);
            LevelManager.Instance.FinishDemo();
        }

    }
}

/*
 * Ends the demo with the same sequence as a level exit. After the player enters the trigger and
 * the current cell move finishes, region changes are blocked, the steps sound plays and
 * SceneTransition walks the player along _moveDirection. The finished walk opens LevelFinishStat
 * with StartTransition as the continue callback. That coroutine swaps the region block for a
 * screen block, raises ScreenHide, waits one second of scaled time and then calls
 * LevelManager.FinishDemo. Start looks up the SceneTransition and its IBlocker, so both must exist
 * under the same root.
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
    public class DemoFinisher : MonoBehaviour
    {
        [SerializeField] 
        private Vector2Int _moveDirection;
        
        [SerializeField]
        private LevelStatConfig _levelStatConfig;
        
        SceneTransition _sceneTransition;
        private bool _used;
        private IBlocker _blocker;
        
        private void Start()
        {
            _sceneTransition = transform.root.GetComponentInChildren<SceneTransition>();
            _blocker = _sceneTransition.gameObject.GetComponent<IBlocker>();
        }
        #region UNITY
        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (_used || !collider.CompareTag("Player") || CommonBlocker.IsBlocked(CommonBlocks.REGION_CHANGED)) return;

            WaitForMoveFinished();
        }
        #endregion
        private void WaitForMoveFinished()
        {
            _blocker.StartListeningUnblock(Blocks.CELL_MOVE_DONE, PrepareChangeLocation);
        }
        private void PrepareChangeLocation()
        {
            // Later trigger entries see _used and return, so the trigger starts the walk only
            // once.
            _used = true;        
            CommonBlocker.Block(CommonBlocks.REGION_CHANGED);
            SoundManager.PlaySound(SoundType.Steps);
            _sceneTransition.WalkToLevelDungeon(_moveDirection, OnWalkFinish);      
        }

        private void OnWalkFinish()
        {
            LevelFinishStat.OpenS(StartTransition, _levelStatConfig);
        }

        public void StartTransition()
        {
            StartCoroutine(TransitionProcess());
        }
        
        private IEnumerator TransitionProcess()
        {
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

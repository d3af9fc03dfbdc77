/*
 * Sets which exits of a room are open at Start. Each Pass pairs a gate object with a blocking
 * object and a room link. The gate is shown and the block hidden when the link is among the
 * current room's links, and the reverse otherwise. While the boss blocker is active, the links
 * come from the room matched to the scene id of the other-scene shower instead of the current
 * room. Without a level manager or links, the objects keep their scene state.
 */
using System;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Assets.Scripts.ScenesManagement;
using LordAmbermaze.Interactions;
using LordAmbermaze.Level;
using UnityEngine;

namespace LordAmbermaze.Environment
{
    /// <summary>
    /// Serialized pairing of an exit's open gate, its closed blocker, and the room link that
    /// decides between them.
    /// </summary>
    [Serializable]
    public class Pass
    {
        public GameObject Gate;
        public GameObject GateBlock;
        public RoomLink Link;
    }
    
    public class PassManager : MonoBehaviour
    {
        [SerializeField] private Pass[] _passes;
        
        /// <summary>
        /// Runs once, so later changes to room links are not reflected.
        /// </summary>
        private void Start()
        {
            if (CommonBlocker.IsBlocked(CommonBlocks.Boss))
            {
                InitOtherPasses();
                return;
            }

            InitCommonPasses();
        }

        private void InitOtherPasses()
        {
            var levelManager = LevelManager.Instance;
            if (levelManager == null)
                return;
            
            // Looks up the room by the scene id that OtherSceneShower currently reports.
            var roomDataBySceneId = levelManager.GetRoomDataBySceneId(OtherSceneShower.Instance.SceneId);

            var curLinks = roomDataBySceneId.RoomsLinks;
            if (curLinks == null)
                return;

            foreach (var pass in _passes)
            {
                var isActive = curLinks.Contains(pass.Link);
                pass.Gate.SetActive(isActive);
                pass.GateBlock.SetActive(!isActive);
            }
        }

        private void InitCommonPasses()
        {
            var levelManager = LevelManager.Instance;
            if (levelManager == null)
                return;

            var curLinks = levelManager.GetCurRoomLinks();
            if (curLinks == null)
                return;

            foreach (var pass in _passes)
            {
                var isActive = curLinks.Contains(pass.Link);
                pass.Gate.SetActive(isActive);
                pass.GateBlock.SetActive(!isActive);
            }
        }
    }
}

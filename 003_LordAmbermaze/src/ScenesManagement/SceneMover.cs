/*
 * Places its object at Awake. It uses the stored scene grid position scaled by the scene size, or
 * moves the object far aside while an Ambush block is active.
 */
using UnityEngine;
using WELSANIA.Core;
using LordAmbermaze.Player.State;

namespace LordAmbermaze.ScenesManagement
{
    public class SceneMover : MonoBehaviour
    {
        void Awake()
        {
            if (CommonBlocker.IsBlocked(CommonBlocks.Ambush))
            {
                MoveToOtherScenePlace();
                return;
            }
            CommonMove();
        }

        private void CommonMove()
        {
            var pos = GameMaster.ScenePos;
            var delta = GameMaster.ScenesDeltaPos;
            // For example, ScenePos (2,-1) with ScenesDeltaPos (20,12) gives (40,-12,0).
            transform.position = new Vector3(pos.x * delta.x, pos.y * delta.y);
        }

        private void MoveToOtherScenePlace()
        {
            // This fixed offset is used instead of the grid position while Ambush is blocked.
            transform.position = new Vector3(1000, 1000);
        }
    }
}

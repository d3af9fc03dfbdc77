/*
 * Kept only during the prologue. Start places the object at the scene's offset from the saved room
 * position, scaled per axis by the scene spacing.
 */
using UnityEngine;
using WELSANIA.Core.Depot;

namespace LordAmbermaze
{
    public class PrologueWalls : MonoBehaviour
    {
        void Awake()
        {
            if (!UI.Admin.AdminSettings.IsPrologue)
            {
                gameObject.SetActive(false);
            }
        }
        void Start()
        {
            SerializableVector2 globalRoomPos = Depot.Storage.Instance.DataS.roomPos;
            var scenePos = Player.State.GameMaster.ScenePos - globalRoomPos;
            var scenesDeltaPos = Player.State.GameMaster.ScenesDeltaPos;
            // For example, an offset of (2, -1) with a spacing of (20, 12) gives (40, -12).
            transform.position = new Vector3(scenePos.x * scenesDeltaPos.x, scenePos.y * scenesDeltaPos.y);
        }
    }
}

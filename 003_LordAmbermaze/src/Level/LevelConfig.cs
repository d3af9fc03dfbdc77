/*
 * ScriptableObject assets and serializable records that describe the game's map layout. A
 * GameBiomsConfig asset lists biomes, each BiomConfig lists its levels, and each LevelConfig holds
 * placement vectors, a marks config and one RoomData entry per room. Rooms record their scene,
 * grid position, links to neighbouring rooms and caves, cave connections and flags. RoomLock pairs
 * a link direction with a lock string and lock type.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Level
{
    [CreateAssetMenu(fileName = "BiomConfig", menuName = "ScriptableObjects/BiomConfig", order = 1)]
    public class BiomConfig : ScriptableObject
    {
        public int BiomId;
        public LevelConfig[] Levels;
    }

    [CreateAssetMenu(fileName = "GameBiomsConfig", menuName = "ScriptableObjects/GameBiomsConfig", order = 1)]
    public class GameBiomsConfig : ScriptableObject
    {
        public BiomConfig[] Bioms;
    }

    [System.Serializable]
    public class RoomLock
    {
        public RoomLink Direction;
        public string LockStr;
        public LockType LockType;

        public RoomLock(RoomLink direction, string lockStr, LockType lockType)
        {
            Direction = direction;
            LockStr = lockStr;
            LockType = lockType;
        }
    }

    [System.Serializable]
    public class RoomData
    {
        public int SceneId;
        public Vector2Int Pos;
        public RoomLink[] RoomsLinks;
        public RoomLink[] CaveLinks;
        public DiagramConnectionData[] CavesConnections;
        public string Name;
        public bool Danger;
        public bool Dark;
        public bool Boss;
    }

    [CreateAssetMenu(fileName = "LevelConfig", menuName = "ScriptableObjects/LevelConfig", order = 1)]
    public class LevelConfig : ScriptableObject
    {
        public string Name;
        public int LevelId;
        /// <summary>
        /// These initial values apply only to newly created assets; values serialized on an
        /// existing asset override them.
        /// </summary>
        public Vector2 StartPos = new Vector2(-91, -27);
        public Vector2 MiniMapStartPos = new Vector2(-325.132f, -54.525f);
        public Vector2 ScenesDeltaPos = new Vector2(19.28f, 12.42f);
        public Vector2 LeftBottomCorner = new Vector2(-240, -250); 
        public Vector2 RightTopCorner = new Vector2(-20, 320); 

        public MarksConfig MarksConfig;
        /// <summary>
        /// Per-room records for this level, edited in the asset.
        /// </summary>
        public RoomData[] Data;
    }
}

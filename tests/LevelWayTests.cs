using System.Linq;
using System.Reflection;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player.State;
using LordAmbermaze.ScenesManagement;
using LordAmbermaze.UI.Map;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelWayTests : RoomTest
{
    private const string Right = "MoveHorizontal+", Left = "MoveHorizontal-", Up = "MoveVertical+";

    /// <summary>The start's level, in room 1; roomExtra adds to room 2 as it loads.</summary>
    private static void StartLevel(System.Action<Transform> roomExtra = null)
    {
        // DontDestroyOnLoad keeps the Rewired input manager alive through the Init load and the
        // room loads, so Press still reaches the hero afterwards.
        Object.DontDestroyOnLoad(new GameObject("Input").AddComponent<Rewired.InputManager>().gameObject);
        GameScenes.Register();
        // Room is static and non-public, so reflection is the only way to build room 2 inside the
        // wrapped registration below.
        var build = typeof(GameScenes).GetMethod("Room", BindingFlags.Static | BindingFlags.NonPublic);
        // This is registered after GameScenes.Register so that loading Room2 builds the room first
        // and then lets roomExtra add to it.
        Host.RegisterScene("Room2", () =>
        {
            build.Invoke(null, new object[] { LevelManager.Instance.GetRoomDataBySceneId(2) });
            // roomExtra receives the built room's "Room" transform, so anything it places is
            // parented under it.
            roomExtra?.Invoke(GameObject.Find("Room").transform);
        });
        SceneManager.LoadScene("Init");
        Host.Run(1f);
        // Settle lets the Init start finish loading before a test presses anything.
        Settle();
    }

    /// <summary>Up, then Right six times: through room 1's right gate into room 2.</summary>
    private static void WalkIntoRoom2()
    {
        Press(Up, Right, Right, Right, Right, Right, Right);
        Host.Run(1f);
    }

    [Fact]
    public void AnEnteredRoomCountsAsOpenedOnTheMap()
    {
        StartLevel();
        // On the map, a room counts as opened when it is visible. Map rooms are named "Room" plus
        // the scene id.
        bool Opened(int sceneId) => MapManager.Instance._rooms.Single(room => room.name == "Room" + sceneId).IsVisible();
        Assert.Equal((true, false), (Opened(1), Opened(2)));
        WalkIntoRoom2();
        Assert.Equal((2, true), (LevelManager.Instance.CurRoom, Opened(2)));
    }

    [Fact]
    public void TheHeroComesInOneCellInsideTheGateHeCameThroughAndOutOfTheCaveHeFellTo()
    {
        StartLevel(room =>
        {
            var cave = Place("Cave", room, new Vector2Int(5, 5), Tags.Untagged);
            cave.AddComponent<Animator>();
            var portal = cave.AddComponent<CavePortal>();
            (portal.Id, portal._exitDirection) = (7, Vector2Int.down);
        });
        WalkIntoRoom2();
        // Room 2's left gate is at x 0, and the hero enters one cell inside it, at (1, 3).
        Assert.Equal(new Vector2Int(1, 3), Cell(GameObject.Find("Room/Hero")));
        // Stepping left from (1, 3) leads back through the gate. Room 1 puts him one cell inside
        // its right gate, at (5, 3).
        Press(Left);
        Host.Run(1f);
        Assert.Equal((1, new Vector2Int(5, 3)), (LevelManager.Instance.CurRoom, Cell(GameObject.Find("Room/Hero"))));

        // A fall into room 2 through a cave that leads to its cave 7: the hero steps out of it.
        (GameMaster.LastTransitionType, GameMaster.exitToId) = (SceneTransitionType.Cave, 7);
        // With a Cave transition to exit 7, he appears at the cave's cell plus its exit direction:
        // (5, 5) + (0, -1) = (5, 4).
        LevelManager.Instance.InstantTeleport(Vector2Int.right);
        Settle();
        Assert.Equal(new Vector2Int(5, 4), Cell(GameObject.Find("Room/Hero")));
    }
}

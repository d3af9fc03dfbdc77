/*
 * Checks the room-level systems: exits and moving between rooms through LevelManager, the cave
 * portal, the player detectors, the cell highlights and the AIManager's searches. Each test builds
 * its rooms with the helpers at the end of this class, through Host.Build or scenes registered on
 * the host, then lets a few frames run. The hero is driven with Step, which presses an input axis
 * and runs a second of play. Results are read from scene objects found by name, event counts,
 * sprite colours or the values the AIManager returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LordAmbermaze.AI;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Behaviour;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Detectors;
using LordAmbermaze.Environment;
using LordAmbermaze.Level;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player;
using LordAmbermaze.ScenesManagement;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using WELSANIA.Core;
using Xunit;
using PathType = AI.A_Star.PathType;

/// <summary>Room exits, the player detectors, cell highlights and the AI manager's searches, in rooms built as the start builds them.</summary>
public class RoomSystemsTests : RoomTest
{
    /// <summary>
    /// Every test gets an input manager object named "Input" before it builds a room; the hero
    /// built by Hero carries PlayerInput, and Step drives it through Host.Press.
    /// </summary>
    public RoomSystemsTests()
    {
        new GameObject("Input").AddComponent<Rewired.InputManager>();
    }

    [Fact]
    public void ExitsOpenOnTheRoomsLinksAndTheHeroWalksThroughOneIntoTheNextRoom()
    {
        // Two rooms side by side, room 1 at (0, 0) with a link to the right and room 2 at (1, 0)
        // with a link to the left. With ScenesDeltaPos (20, 20), room 2 sits at (1 × 20, 0 × 20) =
        // (20, 0).
        var level = ScriptableObject.CreateInstance<LevelConfig>();
        level.ScenesDeltaPos = new Vector2(20, 20);
        level.Data = new[]
        {
            new RoomData { SceneId = 1, Pos = Vector2Int.zero, RoomsLinks = new[] { RoomLink.Right } },
            new RoomData { SceneId = 2, Pos = Vector2Int.right, RoomsLinks = new[] { RoomLink.Left } },
        };
        var bioms = ScriptableObject.CreateInstance<GameBiomsConfig>();
        bioms.Bioms = new[] { ScriptableObject.CreateInstance<BiomConfig>() };
        bioms.Bioms[0].Levels = new[] { level };
        // Room 1 puts the hero on (5, 3), one cell left of its right gate at (6, 3). Room 2 puts
        // him on (1, 3), just inside its left gate at (0, 3).
        Host.RegisterScene("Room1", () => ExitRoom(new Vector2Int(5, 3)));
        Host.RegisterScene("Room2", () => ExitRoom(new Vector2Int(1, 3)));
        var levels = new GameObject("LevelManager").AddComponent<LevelManager>();
        Set(levels, "_gameBiomsConfig", bioms);
        Set(levels, "_scenesManager", new GameObject("ScenesManager").AddComponent<ScenesManager>());
        int gatesChanged = 0;
        UnityAction count = () => gatesChanged++;
        EventManager.StartListening(EventList.GatesChanged, count);

        // After the start, room 1 is current and GatesChanged has fired once. Room 1 only links to
        // the right, so its right gate is open and its left one is blocked.
        levels.StartNew();
        Host.Frames(5);
        Assert.Equal((1, 1), (levels.CurRoom, gatesChanged));
        Assert.Equal("Right open, Left closed", Exits());

        Step(InputAxis.MoveHorizontal + "+"); // onto the open gate: after the turn the hero walks out
        Host.Run(1f);
        // After the walk, room 2 is current, room 1 is unloaded and the new room stands at (20,
        // 0). A second GatesChanged has opened the left gate instead, and no blocker is left on.
        Assert.Equal((2, 2), (levels.CurRoom, gatesChanged));
        Assert.False(SceneManager.GetSceneByName("Room1").isLoaded);
        Assert.Equal(new Vector3(20, 0), GameObject.Find("Room").transform.position);
        Assert.Equal("Right closed, Left open", Exits());
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.Main) || CommonBlocker.IsBlocked(CommonBlocks.ScriptedMove));
        EventManager.StopListening(EventList.GatesChanged, count);
    }

    /// <summary>A room with a gate on the right (6, 3) and on the left (0, 3): each a way out or a wall, as PassManager shows it.</summary>
    private static void ExitRoom(Vector2Int heroCell)
    {
        // The gate cells are passed to Room as openings, so no border wall is built on them.
        var exits = new[] { (RoomLink.Right, new Vector2Int(6, 3)), (RoomLink.Left, new Vector2Int(0, 3)) };
        var room = Room(7, exits.Select(e => e.Item2).ToArray());
        room.AddComponent<SceneMover>();
        room.AddComponent<SceneTransition>();
        Hero(room, heroCell);
        var passes = new List<Pass>();
        foreach (var (link, cell) in exits)
        {
            // Each gate is a trigger collider tagged Entrance with a PortalWithCutscene. The
            // portal's direction is taken from the link, and its condition reads the
            // "gate-cutscene" counter, which this test never sets.
            var gate = Solid(link + "Gate", room.transform, cell, Tags.Entrance);
            gate.GetComponent<BoxCollider2D>().isTrigger = true;
            var portal = gate.AddComponent<PortalWithCutscene>();
            Set(portal, "delta", link == RoomLink.Right ? Vector2Int.right : Vector2Int.left);
            Set(portal, "_condition", new BaseCondition(StorageType.Counters, "gate-cutscene"));
            // A wall on the same cell is the gate's block. Exits below expects PassManager to keep
            // exactly one of the two per link.
            var block = Solid(link + "Block", room.transform, cell, Tags.Wall);
            passes.Add(new Pass { Gate = gate, GateBlock = block, Link = link });
        }
        Set(room.AddComponent<PassManager>(), "_passes", passes.ToArray());
    }

    /// <summary>
    /// A link reads "open" when only its gate is found and "closed" when only its block is. It
    /// reads "both" otherwise, including when neither is found.
    /// </summary>
    private static string Exits() => string.Join(", ", new[] { "Right", "Left" }.Select(link =>
        link + (GameObject.Find(link + "Gate") != null && GameObject.Find(link + "Block") == null ? " open" :
            GameObject.Find(link + "Gate") == null && GameObject.Find(link + "Block") != null ? " closed" : " both")));

    [Fact]
    public void ACavePortalIsAWallUntilTheRoomIsClearedThenAVisibleEntrance()
    {
        // A 1-health monster stands right of the hero, so the step to the right becomes a strike
        // that kills it. The portal is expected to be tagged "wall" and hidden until the room is
        // clear, then tagged Entrance with its "visible" flag on.
        GameObject portal = null;
        Host.Build(() =>
        {
            var room = Room(7);
            Hero(room, new Vector2Int(2, 2));
            Monster(room, new Vector2Int(3, 2), 1);
            portal = Place("Portal", room.transform, new Vector2Int(5, 5), Tags.Untagged);
            portal.AddComponent<Animator>();
            portal.AddComponent<CavePortal>();
        });
        Host.Frames(3);
        var anim = portal.GetComponent<Animator>();
        Assert.Equal(("wall", false), (portal.tag, anim.GetBool("visible")));

        Step(InputAxis.MoveHorizontal + "+"); // the hero strikes the last monster
        Assert.Equal((Tags.Entrance, true), (portal.tag, anim.GetBool("visible")));

        // CavePortal never stops listening (see the report): drop its listener so it does not outlive the test.
        EventManager.StopListening(EventList.RoomCleared,
            (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), portal.GetComponent<CavePortal>(), "TrySetState"));
    }

    [Fact]
    public void DetectorsTellWhenTheHeroComesNearAndWhenHeLeaves()
    {
        // Both detectors sit on (4, 3). The distance one reacts within 1.5 cells; the trigger box
        // is 3 × 3 cells, covering x 3..5 and y 2..4.
        GameObject near = null, touch = null;
        Host.Build(() =>
        {
            var room = Room(7);
            Hero(room, new Vector2Int(2, 2));
            near = Place("Near", room.transform, new Vector2Int(4, 3), Tags.Untagged);
            near.AddComponent<PlayerDistanceDetector>(); // within 1.5 cells, after each turn
            touch = Place("Touch", room.transform, new Vector2Int(4, 3), Tags.Untagged);
            touch.AddComponent<BoxCollider2D>().size = new Vector2(3, 3); // the cells around (4, 3)
            touch.GetComponent<BoxCollider2D>().isTrigger = true;
            touch.AddComponent<PlayerColliderDetector>();
        });
        var log = new List<string>();
        near.GetComponent<IDetector>().Init(() => log.Add("near+"), () => log.Add("near-"));
        touch.GetComponent<IDetector>().Init(() => log.Add("touch+"), () => log.Add("touch-"));
        Host.Frames(3);
        Assert.Empty(log); // (2, 2): 2.2 cells away, outside the area

        Step(InputAxis.MoveHorizontal + "+"); // (3, 2): diagonal to the detector
        Assert.Equal("near+ touch+", Sorted(log));
        // At (4, 2) the hero is 1 cell from the detectors, and back at (3, 2) he is 1.41 away, so
        // he stays inside both and no new entries are logged.
        Step(InputAxis.MoveHorizontal + "+");
        Step(InputAxis.MoveHorizontal + "-");
        Assert.Equal("near+ touch+", Sorted(log));
        Step(InputAxis.MoveHorizontal + "-");
        // Back at (2, 2), 2.24 cells away and outside the box, so both detectors report his
        // leaving.
        Assert.Equal("near+ near- touch+ touch-", Sorted(log));
    }

    /// <summary>
    /// The log is sorted because the two detectors may report in either order within a turn.
    /// </summary>
    private static string Sorted(IEnumerable<string> log) => string.Join(" ", log.OrderBy(s => s, StringComparer.Ordinal));

    [Fact]
    public void HighlightedCellsKeepTheirColourBlinkingOnesFadeEvenPausedAndTilesGoBackToThePool()
    {
        var manager = new GameObject("Highlights").AddComponent<CellHighlightManager>();
        var highlights = CellHighlightManager.Instance;
        // Cells turns each x into the centre of that cell on row 1, so x = 1 gives (1.5, 1.5).
        Vector2[] Cells(params int[] xs) => xs.Select(x => new Vector2(x + 0.5f, 1.5f)).ToArray();
        SpriteRenderer[] Shown() => manager.GetComponentsInChildren<SpriteRenderer>().Where(t => t.gameObject.activeSelf).ToArray();

        // Id 1 gets steady yellow on cells 1 and 2 and a permanent red blink on cell 3.
        // PermanentBlinkCells returns the tiles it shows, here one.
        highlights.SetCellsColor(1, Cells(1, 2), CellHighlightType.Yellow);
        var blinking = highlights.PermanentBlinkCells(1, Cells(3), CellHighlightType.Red).Single();
        // With time scale 0, a quarter second is run. The steady tiles keep their colour, and the
        // blink is expected to be mid-fade because it runs on unscaled time.
        Time.timeScale = 0f;
        Host.Run(0.25f);
        var steady = Shown().Where(t => t != blinking).ToArray();
        Assert.Equal(new[] { 1.5f, 2.5f }, steady.Select(t => t.transform.position.x).OrderBy(x => x));
        Assert.All(steady, t => Assert.Equal(new Color(1f, 0.85f, 0.2f, 0.6f), t.color));
        Assert.InRange(blinking.color.a, 0.3f, 0.7f); // half way through a fade from 1 on unscaled time

        highlights.SetCellsColor(1, Cells(4), CellHighlightType.Green); // replaces the id's coloured cells only
        Assert.Equal(new[] { 3.5f, 4.5f }, Shown().Select(t => t.transform.position.x).OrderBy(x => x));
        // Clearing the id's colours leaves its blinking tile. Clearing its highlights hides that
        // tile too and sets its alpha back to 1.
        highlights.RemoveCellsColor(1);
        Assert.Same(blinking, Shown().Single());
        highlights.RemoveHighlightCells(1);
        Assert.Empty(Shown());
        Assert.Equal(1f, blinking.color.a);

        // Three tiles have been made so far (two yellow and one blinking). Three green cells reuse
        // them, so the child count stays 3.
        highlights.SetCellsColor(2, Cells(1, 2, 3), CellHighlightType.Green);
        Host.Run(0.25f);
        Assert.Equal(3, manager.transform.childCount); // the three tiles made so far, none new
        Assert.All(Shown(), t => Assert.Equal(new Color(0.3f, 1f, 0.3f, 0.6f), t.color));
    }

    /// <summary>Floor 1..5 with a wall at x = 3 from y = 1 to 4 and a half wall above it at (3, 5); the hero at (2, 2).</summary>
    private static AIManager WalledRoom()
    {
        // The 7-cell room has floor cells 1..5. The inner column at x = 3 leaves the left and
        // right halves joined only over the half wall at (3, 5).
        GameObject room = null;
        Host.Build(() =>
        {
            room = Room(7);
            for (int y = 1; y <= 5; y++)
                Solid("Inner", room.transform, new Vector2Int(3, y), y < 5 ? Tags.Wall : Tags.Half);
            Hero(room, new Vector2Int(2, 2));
        });
        Host.Frames(3);
        return room.GetComponent<AIManager>();
    }

    [Fact]
    public void TheAIManagerFindsCellsAWayOfSoManyStepsFromTheHeroNotThroughWalls()
    {
        var ai = WalledRoom();
        var walls = new[] { SlotType.Wall };
        var twoSteps = new[] { new Vector2Int(1, 1), new Vector2Int(1, 3), new Vector2Int(2, 4) }; // not (4, 2) behind the wall
        // From (2, 2), cells two steps away on the hero's side are (1, 1), (1, 3) and (2, 4). (2,
        // 0) and (0, 2) are border walls, and (4, 2) is only two steps away through the wall. With
        // 5 as the second argument, all three come back.
        Assert.Equal(twoSteps, ai.GetPointsInSteps(2, 5, walls).OrderBy(c => c.x).ThenBy(c => c.y));
        // With 2 as the second argument, the second cell returned is as far from the first as any
        // of the three cells.
        var spread = ai.GetPointsInSteps(2, 2, walls);
        Assert.Equal(2, spread.Count);
        Assert.Equal(twoSteps.Max(c => Vector2Int.Distance(c, spread[0])), Vector2Int.Distance(spread[0], spread[1])); // far apart

        var used = new HashSet<Vector2Int> { new Vector2Int(1, 3) };
        // The single 1-step cell may be any neighbour of the hero. The two 2-step cells are the
        // ones left once (1, 3) is excluded, so the third 2-step request adds nothing. The passed
        // set is expected to stay unchanged.
        var points = ai.GetPointsInMultipleSteps(new[] { 1, 2, 2, 2 }, walls, used);
        Assert.Equal(3, points.Count); // the last 2 finds no cell left
        Assert.Contains(points[0], new[] { new Vector2Int(2, 3), new Vector2Int(2, 1), new Vector2Int(1, 2) });
        Assert.Equal(new[] { new Vector2Int(1, 1), new Vector2Int(2, 4) }, points.Skip(1).OrderBy(c => c.x));
        Assert.Single(used);
    }

    [Fact]
    public void TheAIManagerLeadsAroundWallsToTheHeroAndAwayFromHim()
    {
        var ai = WalledRoom();
        // The search starts at (4, 1), right of the wall and below the half wall. (4, 1) is on the
        // right side, the hero on the left at (2, 2).
        Vector2 from = new Vector2Int(4, 1).ToPosition(), hero = new Vector2Int(2, 2).ToPosition();
        var walls = new[] { SlotType.Wall };

        Assert.Equal(Vector2.up, ai.GetMoveDirectionToPlayer(from, walls)); // not left into the wall
        var path = ai.GetPathToPlayerDiagonal(from, walls, PathType.Plus);
        Assert.Equal(9, path.Count); // up to (4, 5), over the half wall, down to the hero
        Assert.Equal(hero, path.Last());
        Assert.Contains(new Vector2Int(3, 5).ToPosition(), path);
        // Diagonal moves shorten the route: (4, 2), (4, 3), (4, 4), (3, 5), (2, 4), (2, 3), (2, 2)
        // makes 7 cells.
        Assert.Equal(7, ai.GetPathToPlayerDiagonal(from, walls, PathType.Diagonal).Count);

        // When half walls count as blocked too, no route exists: the path is null and the
        // direction falls back to straight left at the hero.
        var closed = new[] { SlotType.Wall, SlotType.Half };
        Assert.Null(ai.GetPathToPlayerDiagonal(from, closed, PathType.Plus));
        Assert.Equal(Vector2.left, ai.GetMoveDirectionToPlayer(from, closed)); // no way: straight at him

        // From (1, 2), moving away from the hero at (2, 2) is expected to go up, not into the
        // border wall at (0, 2).
        Assert.Equal(Vector2.up, ai.GetMoveDirectionFromPlayer(new Vector2Int(1, 2).ToPosition(), walls));
    }

    // ---- rooms as GameScenes builds them ----

    /// <summary>Root (blocker, tile map, turns, way finder) and a wall border around floor cells 1..size-2, less the openings.</summary>
    private static GameObject Room(int size, params Vector2Int[] openings)
    {
        // The root carries the blocker, the battle ground, the battle manager and the AIManager.
        // The walls are its children, placed by cell.
        var root = new GameObject("Room", typeof(Blocker), typeof(BattleGround), typeof(BattleManager), typeof(AIManager));
        for (int x = 0; x < size; x++)
            for (int y = 0; y < size; y++)
                if ((x == 0 || y == 0 || x == size - 1 || y == size - 1) && !openings.Contains(new Vector2Int(x, y)))
                    Solid("Wall", root.transform, new Vector2Int(x, y), Tags.Wall);
        return root;
    }

    /// <summary>
    /// The hero's player parts are added in this order after Unit's sprite, animator and animation
    /// manager.
    /// </summary>
    private static void Hero(GameObject room, Vector2Int at) => Unit(room, "Hero", at, Tags.Player, typeof(PlayerDamageHandler),
        typeof(PlayerDamageCalculator), typeof(PlayerAttackArea), typeof(PlayerAttacker), typeof(PlayerInput), typeof(MainCharacter), typeof(PlayerBehaviour));

    /// <summary>
    /// The monster's health is set through reflection on its Health's private "_maxHealth" field
    /// after all its parts are added.
    /// </summary>
    private static void Monster(GameObject room, Vector2Int at, int health) => Set(Unit(room, "Monster", at, Tags.Enemy, typeof(AnimColorDamageHandler),
        typeof(Health), typeof(SimpleAttacker), typeof(MoveToPlayerBehaviour), typeof(CharacterEngine), typeof(LordAmbermaze.Monsters.Monster))
        .GetComponent<Health>(), "_maxHealth", health);

    /// <summary>A unit: blank sprite, animator and animation manager, its parts, and its battle collider on a child.</summary>
    private static GameObject Unit(GameObject room, string name, Vector2Int at, string tag, params Type[] parts)
    {
        var unit = Place(name, room.transform, at, tag);
        // A 1 × 1 texture with its pivot in the centre gives each unit a sprite.
        unit.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2f);
        unit.AddComponent<Animator>();
        unit.AddComponent<LordAmbermaze.Animations.AnimationManager>();
        foreach (var part in parts)
            unit.AddComponent(part);
        // The battle collider is a child trigger with the unit's own tag.
        var collider = new GameObject("BattleCollider") { tag = tag };
        collider.transform.SetParent(unit.transform, false);
        collider.AddComponent<BoxCollider2D>().isTrigger = true;
        collider.AddComponent<BattleCollider>();
        return unit;
    }

    /// <summary>A tagged collider over one cell.</summary>
    private static GameObject Solid(string name, Transform parent, Vector2Int cell, string tag)
    {
        // The box collider keeps its default size, which is one cell when the cells are one unit
        // wide.
        var go = Place(name, parent, cell, tag);
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    /// <summary>One press, then the turn it starts plays out.</summary>
    private static void Step(string axis)
    {
        // A second of play after the press lets the whole turn, the hero's and the room's, play
        // out before the caller checks.
        Host.Press(axis);
        Host.Run(1f);
    }

}

/*
 * Tests the turn loop in rooms. A room is loaded by name or built with RoomTest's Arena, input
 * presses move the hero, and listeners on TurnFinished and RoomCleared record what each turn left
 * behind. Listen keeps each listener so Dispose can remove it, re-enable the arrow skills, and
 * deactivate the room before the base cleanup runs. Tests that load the same room again check that
 * kills recorded through Monster_UUID stay in effect on the next visit.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.AI;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.Obstacles;
using LordAmbermaze.Player;
using LordAmbermaze.Player.ActiveEffects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using WELSANIA.Core;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The turn loop in a room, monsters' move patterns, breakable obstacles and towers.</summary>
public class TurnLoopTests : RoomTest, System.IDisposable
{
    private const string Right = "MoveHorizontal+", Left = "MoveHorizontal-", Up = "MoveVertical+", Down = "MoveVertical-";
    /// <summary>
    /// Each listener added by Listen, paired with its event name, so Dispose can remove exactly
    /// that delegate.
    /// </summary>
    private readonly List<(string, UnityAction)> _listeners = new List<(string, UnityAction)>();

    void System.IDisposable.Dispose()
    {
        foreach (var (name, listener) in _listeners)
            EventManager.StopListening(name, listener);
        // Arrow skills are switched back on, since the tower test changes
        // PlayerState.CouldUseArrows.
        PlayerState.EnableArrowsSkills();
        // The room is left before the player is reset: the towers read the save as they go, and a save made
        // while Host.Reset runs would outlive it.
        GameObject.Find("Room")?.SetActive(false);
        Dispose();
    }

    private int[] Listen(string eventName, UnityAction then = null)
    {
        // A one-element array, so the count is shared between the listener and the caller, who
        // reads count[0] after the presses. A returned int would only be a copy.
        var count = new int[1];
        // The listener counts first, then runs the optional callback, which callers use to record
        // cells at every turn end.
        UnityAction listener = () => { count[0]++; then?.Invoke(); };
        EventManager.StartListening(eventName, listener);
        _listeners.Add((eventName, listener));
        return count;
    }

    /// <summary>Runs frames until nothing waits any more, as the start does after each command.</summary>
    private static void Load(string scene)
    {
        // The input manager is created only once and kept across the scene loads that follow.
        if (GameObject.Find("Input") == null)
            Object.DontDestroyOnLoad(new GameObject("Input").AddComponent<Rewired.InputManager>().gameObject);
        SceneManager.LoadScene(scene);
        Settle();
    }

    /// <summary>Hit points and a damage handler that hides the unit when it dies.</summary>
    private static GameObject Mortal(GameObject unit, int health)
    {
        unit.AddComponent<AnimColorDamageHandler>();
        // Sets the private maximum health. AnimColorDamageHandler is the handler added with it.
        Set(unit.AddComponent<Health>(), "_maxHealth", health);
        return unit;
    }

    private static Vector2Int V(int x, int y) => new Vector2Int(x, y);

    /// <summary>
    /// Room 1 starts with the hero at (2, 2) and the monster at (4, 3). Steps, a wall, a strike and
    /// a kill show one monster turn per hero move, and exactly one RoomCleared.
    /// </summary>
    [Fact]
    public void EachStepOfTheHeroIsOneTurnOfTheMonstersAndTheLastKillClearsTheRoom()
    {
        GameScenes.Register();
        Load("Room1");
        var battle = Object.FindObjectOfType<BattleManager>();
        var hero = GameObject.Find("Room/Hero");
        var monster = GameObject.Find("Room/Monster");
        var turnEnds = new List<(Vector2Int hero, Vector2Int monster)>();
        // Records the hero's and the monster's cells each time a turn finishes.
        Listen(EventList.TurnFinished, () => turnEnds.Add((Cell(hero), Cell(monster))));
        var cleared = Listen(EventList.RoomCleared);
        float hp = PlayerState.CurrentHp;
        Assert.Equal((V(2, 2), V(4, 3)), (Cell(hero), Cell(monster)));

        // A step: the monster moves after the hero, and the turn ends once both stand on their new cells.
        Press(Down);
        Assert.Equal(new[] { (V(2, 1), V(4, 2)) }, turnEnds);

        // The wall stops the hero: no turn, the monster stays.
        Press(Down);
        Assert.Equal(1, turnEnds.Count);
        Assert.Equal((V(2, 1), V(4, 2)), (Cell(hero), Cell(monster)));

        Press(Right);
        Assert.Equal((V(3, 1), V(4, 1)), turnEnds[1]);
        // The monster stops the hero: struck, it strikes back in the same turn.
        Press(Right);
        Assert.Equal((V(3, 1), V(4, 1)), turnEnds[2]);
        Assert.Equal((1f, hp - 1), (monster.GetComponent<Health>().CurrentHealth, PlayerState.CurrentHp));
        Assert.Equal(0, cleared[0]);
        // The battle is not saved while the monster still lives.
        Assert.False(battle.IsSave());

        Press(Right);
        // The third strike kills the monster. This is the fourth turn, and it raises RoomCleared
        // once and marks the battle saved.
        Assert.Equal((4, 1), (turnEnds.Count, cleared[0]));
        Assert.True(battle.IsSave());
        Assert.False(monster.activeSelf);
        // The hero now steps into the monster's freed cell at (4, 1), and no second RoomCleared
        // follows.
        Press(Right);
        Assert.Equal(V(4, 1), Cell(hero));
        Assert.Equal(1, cleared[0]);
    }

    /// <summary>
    /// In a 7×5 arena the hero at (1, 1) kills a one-hit guard at (2, 1), then waits while two
    /// walkers that start moving right show their patterns. The room is then loaded again.
    /// </summary>
    [Fact]
    public void WalkersTurnOrStopAtAWallAndAKilledMonsterStaysDeadOnTheNextVisit()
    {
        GameObject twoWays = null, oneWay = null, guard = null;
        void Walker(GameObject unit, System.Type pattern)
        {
            // Writes the pattern's private _direction so both walkers start moving right.
            Set(unit.AddComponent(pattern), "_direction", EMoveDirection.Right);
            unit.AddComponent<MoveAttackBehaviour>();
            unit.AddComponent<Monster>();
        }
        Arena(7, 5, V(1, 1), room =>
        {
            Walker(twoWays = Unit("TwoWays", room, V(4, 3), Tags.Enemy), typeof(BehaviourTwoWays));
            Walker(oneWay = Unit("OneWay", room, V(4, 2), Tags.Enemy), typeof(BehaviourOneWay));
            guard = Mortal(Unit("Guard", room, V(2, 1), Tags.Enemy), 1);
            guard.AddComponent<Monster_UUID>();
            guard.AddComponent<Monster>();
        });
        var hero = GameObject.Find("Room/Hero");
        var cleared = Listen(EventList.RoomCleared);
        var cells = new List<(Vector2Int, Vector2Int)>();
        Listen(EventList.TurnFinished, () => cells.Add((Cell(twoWays), Cell(oneWay))));

        Press(Right);
        for (int i = 0; i < 3; i++)
        {
            // Wait spends a turn without moving, and Settle lets the monsters finish theirs.
            hero.GetComponent<PlayerBehaviour>().Wait();
            Settle();
        }
        // Turn by turn, TwoWays goes to (5, 3), holds there once, then turns back through (4, 3)
        // to (3, 3). OneWay reaches (5, 2) and stays.
        Assert.Equal(new[] { (V(5, 3), V(5, 2)), (V(5, 3), V(5, 2)), (V(4, 3), V(5, 2)), (V(3, 3), V(5, 2)) }, cells);
        Assert.False(guard.activeSelf);
        Assert.Equal(1, cleared[0]);

        Load("Arena");
        Assert.False(GameObject.Find("Room").transform.Find("Guard").gameObject.activeSelf);
        // On the reload the guard stays inactive, and the room reports cleared again because no
        // monster remains.
        Assert.Equal(2, cleared[0]);
        Press(Right);
        // The guard's cell at (2, 1) is free, so the hero moves into it.
        Assert.Equal(V(2, 1), Cell(GameObject.Find("Room/Hero")));
    }

    /// <summary>An obstacle of the given kind with one hit point, its kill saved, filling the cell of its collider.</summary>
    private static GameObject Breakable<T>(Transform room, string name, Vector2Int cell) where T : Component
    {
        // The obstacle gets one hit point, sounds, a UUID for its saved kill, and ColliderBodyTile
        // on its BattleCollider.
        var go = Mortal(Unit(name, room, cell, Tags.Obstacle), 1);
        go.AddComponent<LordAmbermaze.Sounds.Sounds>();
        go.AddComponent<Monster_UUID>();
        go.AddComponent<T>();
        go.transform.Find("BattleCollider").gameObject.AddComponent<ColliderBodyTile>();
        return go;
    }

    /// <summary>
    /// With the hero at (3, 3), three strikes break the box to the left, the wall above and the
    /// cone to the right. A crate below is pushed once and breaks on the next hit. After a reload
    /// every broken cell is walkable.
    /// </summary>
    [Fact]
    public void TheHeroBreaksBoxesWallsAndConesAndPushesACrateOneCellBeforeItBreaks()
    {
        GameObject box = null, wall = null, cone = null, moss = null, crate = null;
        Arena(7, 6, V(3, 3), room =>
        {
            box = Breakable<Box>(room, "Box", V(2, 3));
            wall = Breakable<DestroyableWall>(room, "DestroyableWall", V(3, 4));
            cone = Breakable<SokoCone>(room, "SokoCone", V(4, 3));
            // Moss shares the wall's cell, with a trigger collider and a FadeDestroyConnector on
            // its renderer. It is expected to vanish together with the wall.
            moss = Place("Moss", room, V(3, 4), "Untagged");
            moss.AddComponent<BoxCollider2D>().isTrigger = true;
            Set(moss.AddComponent<FadeDestroyConnector>(), "_renderer", moss.AddComponent<SpriteRenderer>());
            crate = Mortal(Unit("Crate", room, V(3, 2), Tags.Obstacle), 2);
            crate.AddComponent<MoveOnHit>();
            crate.AddComponent<MoveAttackBehaviour>();
            crate.AddComponent<DestructibleObject>();
        });
        var hero = GameObject.Find("Room/Hero");
        var turns = Listen(EventList.TurnFinished);

        Press(Left);
        Press(Up);
        Press(Right);
        // Each strike is a turn, so three turns pass and the hero stays at (3, 3).
        Assert.Equal(3, turns[0]);
        Assert.Equal(V(3, 3), Cell(hero));
        Assert.Equal(new[] { false, false, false, false }, new[] { box.activeSelf, wall.activeSelf, cone.activeSelf, moss.activeSelf });

        Press(Down);
        // The crate has 2 hit points. The first strike moves it from (3, 2) to (3, 1) and leaves
        // it with 1.
        Assert.Equal((V(3, 1), 1f), (Cell(crate), crate.GetComponent<Health>().CurrentHealth));
        Press(Down);
        // With the crate pushed away, the hero walks into (3, 2). The next Down strikes and breaks
        // the crate.
        Assert.Equal(V(3, 2), Cell(hero));
        Press(Down);
        Assert.False(crate.activeSelf);

        Load("Arena");
        var room2 = GameObject.Find("Room").transform;
        Assert.Equal(new[] { false, false, false }, new[] { "Box", "DestroyableWall", "SokoCone" }.Select(n => room2.Find(n).gameObject.activeSelf));
        hero = GameObject.Find("Room/Hero");
        // Each pair is a move and the cell the hero must reach, walking over the broken box, wall
        // and cone cells in turn.
        foreach (var (axis, cell) in new[] { (Left, V(2, 3)), (Right, V(3, 3)), (Up, V(3, 4)), (Down, V(3, 3)), (Right, V(4, 3)) })
        {
            Press(axis);
            Assert.Equal(cell, Cell(hero));
        }
    }

    /// <summary>
    /// Beating a bow tower makes arrows usable, and beating an attack tower hides the brute's sword
    /// icon. Building the arena again restores both results.
    /// </summary>
    [Fact]
    public void TowersActOnTheirRegistrationUntilBeatenAndStayBeatenOnTheNextVisit()
    {
        GameObject brute = null;
        // Each tower has one hit point, an Animator, and its private _collider2 set to the box
        // collider of its BattleCollider.
        GameObject Tower<T>(Transform room, string name, Vector2Int cell) where T : Component
        {
            var go = Mortal(Unit(name, room, cell, Tags.Obstacle), 1);
            go.AddComponent<Animator>();
            Set(go.AddComponent<T>(), "_collider2", go.transform.Find("BattleCollider").GetComponent<BoxCollider2D>());
            return go;
        }
        void Build(Transform room)
        {
            Tower<TowerBow>(room, "TowerBow", V(1, 1));
            Tower<TowerAttack>(room, "TowerAttack", V(3, 1));
            brute = Mortal(Unit("Brute", room, V(5, 2), Tags.Enemy), 3);
            var icon = new GameObject("SwordIcon");
            icon.transform.SetParent(brute.transform, false);
            icon.SetActive(false);
            // The brute's sword icon starts inactive, and the effects manager holds a reference to
            // it.
            brute.AddComponent<CharEffectsManager>().swordIcon = icon;
            brute.AddComponent<Monster>();
        }
        Arena(7, 4, V(2, 1), Build);
        var hero = GameObject.Find("Room/Hero");
        var turns = Listen(EventList.TurnFinished);
        Assert.False(PlayerState.CouldUseArrows);
        // Arrows are unusable while the bow tower stands, and the brute's sword icon shows while
        // the attack tower stands.
        Assert.True(brute.transform.Find("SwordIcon").gameObject.activeSelf);

        // Striking the bow tower at (1, 1) makes arrows usable. Striking the attack tower at (3,
        // 1) hides the icon.
        Press(Left);
        Assert.True(PlayerState.CouldUseArrows);
        Press(Right);
        Assert.False(brute.transform.Find("SwordIcon").gameObject.activeSelf);
        Assert.Equal(2, turns[0]);
        Press(Left);
        Press(Right);
        // Further presses toward the beaten towers add no turn and leave the hero at (2, 1).
        Assert.Equal((2, V(2, 1)), (turns[0], Cell(hero)));

        // The same layout built again starts with arrows usable and the icon hidden.
        Arena(7, 4, V(2, 1), Build);
        Assert.True(PlayerState.CouldUseArrows);
        Assert.False(brute.transform.Find("SwordIcon").gameObject.activeSelf);
    }
}

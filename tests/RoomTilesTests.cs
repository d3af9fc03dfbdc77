/*
 * Builds a walled 7x7 room in the engine host and walks the hero across active floor pieces,
 * checking what each piece does as turns end. Room sets the shared _room field before anything
 * else, and the Cell, Tile, Unit and Collider helpers all parent their objects under it, so a test
 * must call Room before it uses them or the Hero, Ground and Wait members. The hero moves through
 * simulated axis input, or stands a turn through Wait, and each of these is followed by a second
 * of run time so the turn can finish. Assertions then read object states, animator parameters, the
 * battle ground's slot data and the player's hit points.
 */
using System;
using System.Collections.Generic;
using LordAmbermaze;
using LordAmbermaze.ActiveTiles;
using LordAmbermaze.AI;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Depot;
using LordAmbermaze.Environment;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.ObjectEffects;
using LordAmbermaze.Obstacles;
using LordAmbermaze.Player;
using LordAmbermaze.TurnableObjects.Spikes;
using UnityEngine;
using UnityEngine.Tilemaps;
using WELSANIA.Core;
using Xunit;
using SpikeTrap = LordAmbermaze.TurnableObjects.Spikes.Spikes;

/// <summary>The room's active floor: buttons, pits, hazards, secrets, spikes and crystal switches, under the hero's steps.</summary>
public class RoomTilesTests : EngineTest
{
    /// <summary>
    /// Move axis names that Host.Press tilts; the sign picks the direction along the axis.
    /// </summary>
    private const string Right = "MoveHorizontal+", Left = "MoveHorizontal-", Up = "MoveVertical+";
    private Transform _room;

    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own input manager and a
    /// freshly started storage before its room is built.
    /// </summary>
    public RoomTilesTests()
    {
        new GameObject("Input").AddComponent<Rewired.InputManager>();
        Storage.Instance.StartNew();
    }

    /// <summary>A 7x7 room walled round with the hero, built as GameScenes builds it, plus what fill adds.</summary>
    private void Room(Vector2Int heroCell, Action fill)
    {
        Host.Build(() =>
        {
            // The room root carries the blocker, battle ground, battle manager and AI manager, and
            // every cell object is its child, so cell positions are local to it.
            _room = new GameObject("Room", typeof(Blocker), typeof(BattleGround), typeof(BattleManager), typeof(AIManager)).transform;
            // Only the border ring, where x or y is 0 or 6, gets walls with solid colliders, which
            // leaves cells 1 to 5 on each axis to walk on.
            for (int x = 0; x < 7; x++)
                for (int y = 0; y < 7; y++)
                    if (x == 0 || y == 0 || x == 6 || y == 6)
                        Cell("Wall", new Vector2Int(x, y), Tags.Wall).AddComponent<BoxCollider2D>();
            var hero = Cell("Hero", heroCell, Tags.Player);
            Body(hero);
            Parts(hero, typeof(PlayerDamageHandler), typeof(PlayerDamageCalculator), typeof(PlayerAttackArea), typeof(PlayerAttacker),
                typeof(PlayerInput), typeof(MainCharacter), typeof(PlayerBehaviour));
            // On the collider, where both the hero's own check and the floor's CheckComponent find it.
            Collider(hero, Tags.Player).AddComponent<CellEffector>();
            // fill runs last inside the same build, so its pieces are created with the walls and
            // the hero already in the room.
            fill();
        });
        // Three frames let the new components run their start-up before a test presses anything.
        Host.Frames(3);
    }

    private GameObject Cell(string name, Vector2Int cell, string tag = Tags.Untagged)
    {
        // Each cell object is created active with its tag under the room, and its local position
        // comes from ToPosition, the same mapping Pos uses in assertions.
        var go = Child(_room.gameObject, name, true, tag);
        go.transform.localPosition = cell.ToPosition();
        return go;
    }

    /// <summary>A floor tile: a trigger collider over the cell.</summary>
    private GameObject Tile(string name, Vector2Int cell, string tag = Tags.Untagged)
    {
        var go = Cell(name, cell, tag);
        // A trigger collider only reports overlaps and does not block movement.
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        return go;
    }

    private static void Body(GameObject unit)
    {
        // Gives a unit a one-pixel sprite, an Animator and the animation manager.
        unit.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2f);
        unit.AddComponent<Animator>();
        unit.AddComponent<LordAmbermaze.Animations.AnimationManager>();
    }

    private static GameObject Collider(GameObject unit, string tag)
    {
        // The battle collider is a separate tagged child with a trigger box, and the tag passed in
        // decides whether it counts as player, enemy or obstacle.
        var go = Child(unit, "BattleCollider", true, tag);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        go.AddComponent<BattleCollider>();
        return go;
    }

    /// <summary>A monster of the room (no behaviour unless parts adds one) with an enemy collider.</summary>
    private GameObject Unit<T>(string name, Vector2Int cell, Action<GameObject> parts) where T : Monster
    {
        // The order is tagged cell, body, the caller's parts, CharacterEngine, the monster type
        // and the enemy collider last, so what parts adds is already on the object when the engine
        // and monster components are added.
        var monster = Cell(name, cell, Tags.Enemy);
        Body(monster);
        parts(monster);
        monster.AddComponent<CharacterEngine>();
        monster.AddComponent<T>();
        Collider(monster, Tags.Enemy);
        return monster;
    }

    private static GameObject Parts(GameObject go, params Type[] parts)
    {
        foreach (var part in parts)
            go.AddComponent(part);
        return go;
    }

    private static GameObject Child(GameObject parent, string name, bool active, string tag = Tags.Untagged)
    {
        // SetParent with false keeps the child's local position at zero, so it sits on its
        // parent's cell.
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>Tilts a move axis for a frame and lets the turn run out.</summary>
    private static void Step(string axis) { Host.Press(axis); Host.Run(1f); }

    /// <summary>The hero spends a turn standing, as a used skill makes it.</summary>
    private void Wait() { _room.Find("Hero").GetComponent<PlayerBehaviour>().Wait(); Host.Run(1f); }

    /// <summary>
    /// Hero and the other accessors look the hero up by name each time, so they follow whatever
    /// room was built last.
    /// </summary>
    private MainCharacter Hero => _room.Find("Hero").GetComponent<MainCharacter>();
    private static float Hp => PlayerState.CurrentHp;
    /// <summary>
    /// Ground reads the ground layer of a cell from the room's BattleGround, which is where pits
    /// and restored floor show up.
    /// </summary>
    private SlotType Ground(int x, int y) => _room.GetComponent<BattleGround>().GetGroundTileData(Pos(x, y)).slotType;
    private static Vector2 Pos(int x, int y) => new Vector2Int(x, y).ToPosition();

    /// <summary>
    /// Records every call in order, "on" for OnTrigger and "off" for OffTrigger, so a test can
    /// count how often a button fired and check the sequence.
    /// </summary>
    private class TriggerLog : MonoBehaviour, IButtonTrigger
    {
        public readonly List<string> Calls = new List<string>();
        public void OnTrigger() => Calls.Add("on");
        public void OffTrigger() => Calls.Add("off");
    }

    [Fact]
    public void ButtonsPressUnderTheHeroOrAConeWhenTheTurnEndsFireOncePerPressAndLiftWhenLeft()
    {
        GameObject pressed = null, unpressed = null;
        var logs = new List<TriggerLog>();
        // The hero starts at (1,2) on a sokoban button, and row 2 also holds the floor button at
        // (2,2), the tile button at (3,2), the cone at (4,2) and a second sokoban button at (5,2),
        // with a fire unit at (2,3) aimed down at the floor button.
        Room(new Vector2Int(1, 2), () =>
        {
            var floor = Tile("FloorButton", new Vector2Int(2, 2));
            pressed = Child(floor, "Pressed", false);
            unpressed = Child(floor, "Unpressed", true);
            // Set fills the button's pressed and unpressed children, and the assertions expect
            // exactly one of them to be active.
            Set(Set(floor.AddComponent<FloorButton>(), "_pressed", pressed), "_unpressed", unpressed);
            Unit<Monster>("Fire", new Vector2Int(2, 3), fire =>
            {
                fire.AddComponent<SimpleAttacker>();
                Set(fire.AddComponent<FireOnTrigger>(), "_direction", EMoveDirection.Down);
            });
            // logs[0] belongs to the tile button at cell 3, logs[1] to the sokoban button at cell
            // 1 under the hero's start, and logs[2] to the sokoban button at cell 5.
            foreach (var (cell, type) in new[] { (3, typeof(TileButton)), (1, typeof(SokobanTileButton)), (5, typeof(SokobanTileButton)) })
            {
                var button = Tile(type.Name, new Vector2Int(cell, 2));
                logs.Add(button.AddComponent<TriggerLog>());
                button.AddComponent(type);
            }
            var cone = Unit<ConeBall>("Cone", new Vector2Int(4, 2), parts => Parts(parts, typeof(AnimColorDamageHandler), typeof(MoveOnHit), typeof(MoveAttackBehaviour)));
            // The cone gets 3 health and a cone collider on its battle collider, and a later step
            // pushes it from (4,2) to (5,2).
            Set(cone.AddComponent<Health>(), "_maxHealth", 3).transform.Find("BattleCollider").gameObject.AddComponent<ConeCollider>();
        });

        // Stepping onto the floor button presses it, and the fire above strikes down once, so hp
        // reads 2 afterwards.
        Step(Right);
        Assert.Equal((true, false, 2f), (pressed.activeSelf, unpressed.activeSelf, Hp));
        // Standing a second turn on the held button does not fire it again, because hp is still 2
        // after the next step.
        Wait();
        // Moving on to the tile button lifts the floor button and sets off the tile button exactly
        // once.
        Step(Right);
        Assert.Equal((false, true, 2f), (pressed.activeSelf, unpressed.activeSelf, Hp));
        Assert.Equal(new[] { "on" }, logs[0].Calls);
        // The hero bumps the cone instead of moving, and the cone slides onto the sokoban button
        // at cell 5, which logs an "on".
        Step(Right);
        Assert.Equal(Pos(5, 2), (Vector2)_room.Find("Cone").position);
        Assert.Equal(new[] { "on" }, logs[2].Calls);
        // Back on the floor button it presses again, the fire hits again (hp 2 to 1) and the tile
        // button logs its "off", while the sokoban button the hero left at the start logged
        // nothing.
        Step(Left);
        Assert.Equal((true, 1f), (pressed.activeSelf, Hp));
        Assert.Equal(new[] { "on", "off" }, logs[0].Calls);
        Assert.Empty(logs[1].Calls);
    }

    [Fact]
    public void ABombButtonMakesAHiddenRegisteredBombInEachPitNoBoxOrUnitStandsOn()
    {
        // The bomb prefab gets a hider over its own sprite, an engine, a monster component and an
        // enemy collider.
        var bomb = Host.CreatePrefab("Bomb");
        Body(bomb);
        Set(bomb.AddComponent<CharHider>(), "sprites", new[] { bomb.GetComponent<SpriteRenderer>() }).gameObject.AddComponent<CharacterEngine>();
        Collider(bomb.AddComponent<Monster>().gameObject, Tags.Enemy);
        var pits = new List<BombPit>();
        Room(new Vector2Int(2, 2), () =>
        {
            var button = Tile("BombButton", new Vector2Int(3, 2));
            Set(Set(button.AddComponent<BombButton>(), "_pressed", Child(button, "Pressed", false)), "_unpressed", Child(button, "Unpressed", true));
            // There are two pits: (4,4) is free and (2,4) has a box on it, so pressing the button
            // must make only one bomb.
            foreach (var cell in new[] { new Vector2Int(4, 4), new Vector2Int(2, 4) })
                pits.Add(Set(Parts(Tile("BombPit", cell), typeof(Animator)).AddComponent<BombPit>(), "bombPrefab", bomb));
            var box = Cell("Box", new Vector2Int(2, 4));
            Body(box);
            // The box's collider is obstacle-tagged and carries a body tile.
            Collider(Parts(box, typeof(Monster_UUID), typeof(AnimColorDamageHandler), typeof(Box)), Tags.Obstacle).AddComponent<ColliderBodyTile>();
        });

        // The step onto the button at (3,2) presses it.
        Step(Right);
        var bombs = _room.GetComponentsInChildren<CharHider>();
        Assert.Single(bombs);
        Assert.Equal(Pos(4, 4), (Vector2)bombs[0].transform.position);
        // The new bomb is registered on the battle ground as an enemy in its pit's cell.
        Assert.Equal(SlotType.Enemy, _room.GetComponent<BattleGround>().GetTileData(Pos(4, 4)).slotType);
        // The pit's create trigger is set, and the bomb stays hidden until OnBombCreate is called,
        // which the test does by hand.
        Assert.True(pits[0].GetComponent<Animator>().IsTriggerSet("create"));
        Assert.False(bombs[0].GetComponent<SpriteRenderer>().enabled);
        pits[0].OnBombCreate();
        Assert.True(bombs[0].GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void TheHeroDrownsInALakeUnlessAPlatformHoldsItUp()
    {
        // A platform covers the lake at (2,3), and the lake at (3,3) is bare.
        Room(new Vector2Int(2, 2), () =>
        {
            Tile("Lake", new Vector2Int(2, 3), Tags.Lake);
            Tile("Platform", new Vector2Int(2, 3), "Platform");
            Tile("Lake", new Vector2Int(3, 3), Tags.Lake);
        });

        Step(Up);
        Assert.False(Hero.IsDead);
        // Moving onto the bare lake kills the hero and leaves hp at 0.
        Step(Right);
        Assert.Equal((true, 0f), (Hero.IsDead, Hp));
    }

    [Fact]
    public void AFallingPlatformTremblesThenFallsIntoAPitEvenWhenLeftRestoresAndDropsTheHeroStandingOnIt()
    {
        Room(new Vector2Int(2, 2), () =>
        {
            // An effects manager with a fall effect child is in the scene for the fall.
            Child(new GameObject("Effects").AddComponent<ObjectsEffectManager>().gameObject, "Fall", true).AddComponent<FallEffect>();
            Parts(Tile("Platform", new Vector2Int(3, 2)), typeof(Animator), typeof(FallingPlatform));
        });
        var platform = _room.Find("Platform");
        var anim = platform.GetComponent<Animator>();

        // Standing on the platform sets stage 1, and at the end of the next turn it reaches stage
        // 2 and becomes a pit, even though the hero has moved on to (4,2).
        Step(Right);
        Assert.Equal(1, anim.GetInteger("stage"));
        Step(Right);
        Assert.Equal((2, Tags.Pit, SlotType.Pit), (anim.GetInteger("stage"), platform.tag, Ground(3, 2)));
        // Two more turns restore it to stage 0, an untagged object and empty ground.
        Wait();
        Wait();
        Assert.Equal((0, Tags.Untagged, SlotType.Empty), (anim.GetInteger("stage"), platform.tag, Ground(3, 2)));

        // Back on it, the hero stands one turn, the platform falls again, and the hero dies in the
        // pit.
        Step(Left);
        Wait();
        Assert.Equal((SlotType.Pit, true), (Ground(3, 2), Hero.IsDead));
    }

    [Fact]
    public void ASecretFadesLavaBurnsAndAToothStrikesAsTheHeroEndsTurnsOnThem()
    {
        Room(new Vector2Int(1, 2), () =>
        {
            // The secret's Hide child holds both the sprite renderer and the tilemap that the fade
            // checks.
            var secret = Tile("Secret", new Vector2Int(2, 2));
            secret.AddComponent<Animator>();
            var hide = Child(secret, "Hide", true);
            hide.AddComponent<SpriteRenderer>();
            Set(Set(secret.AddComponent<HiddenSecret>(), "hideTransform", hide.transform), "tilemap", hide.AddComponent<Tilemap>());
            Tile("Lava", new Vector2Int(3, 2), Tags.Lava).AddComponent<Animator>().gameObject.AddComponent<LavaTile>();
            var tooth = Tile("Tooth", new Vector2Int(4, 2));
            // The tooth's animator is handed in through Set before Init is called.
            Set(tooth.AddComponent<BossEyeTooth>(), "_anim", tooth.AddComponent<Animator>()).Init(null, 5);
        });
        var secret = _room.Find("Secret").gameObject;
        var tooth = _room.Find("Tooth").GetComponent<Animator>();

        // The extra second lets the fade finish, after which the secret is deactivated and both
        // alphas are 0.
        Step(Right);
        Host.Run(1f);
        Assert.False(secret.activeSelf);
        Assert.Equal(0f, secret.GetComponentInChildren<SpriteRenderer>(true).color.a);
        Assert.Equal(0f, secret.GetComponentInChildren<Tilemap>(true).color.a);
        // Lava does not hurt on the step that lands on it; hp drops from 3 to 2 only when the hero
        // ends a turn standing there.
        Step(Right);
        Assert.Equal(3f, Hp);
        Wait();
        Assert.Equal(2f, Hp);
        // Stepping onto the tooth raises it to stage 1 without harm, and leaving it moves it to
        // stage 2, which turns its cell into a pit.
        Step(Right);
        Assert.Equal((1, 2f), (tooth.GetInteger("stage"), Hp));
        Step(Left);
        Assert.Equal((2, SlotType.Pit, 2f), (tooth.GetInteger("stage"), Ground(4, 2), Hp));
    }

    [Fact]
    public void SpikesStepWithTheTurnsAndHurtWhoStandsOnThemWhenUpAndAStruckCrystalTogglesEveryCrystal()
    {
        Room(new Vector2Int(2, 2), () =>
        {
            var trap = Parts(Cell("Spikes", new Vector2Int(3, 2)), typeof(Animator), typeof(SpikesAnimGraphic), typeof(SpikeTrap));
            // The blades child is created active, but it reads inactive once the room is up.
            Parts(Child(trap, "Blades", true), typeof(SpikesCollider)).AddComponent<BoxCollider2D>().isTrigger = true;
            // The crystals at (2,3) and (4,4) are obstacle-tagged, with battle colliders the hero
            // can strike.
            foreach (var cell in new[] { new Vector2Int(2, 3), new Vector2Int(4, 4) })
                Collider(Parts(Cell("Crystal", cell), typeof(Animator), typeof(AnimStateDamageHandler), typeof(CrystalButton)), Tags.Obstacle);
        });
        var spikes = _room.Find("Spikes").GetComponent<SpikeTrap>();
        var blades = spikes.transform.Find("Blades").gameObject;
        var crystals = _room.GetComponentsInChildren<CrystalButton>();
        Assert.False(blades.activeSelf);

        // The trap moves one phase per turn: on the first turn with the hero on it, it goes to
        // phase 1 with the "prepare" trigger, the blades stay down and hp stays 3.
        Step(Right);
        Assert.Equal((1, false, 3f), (spikes.phase, blades.activeSelf, Hp));
        Assert.True(spikes.GetComponent<Animator>().IsTriggerSet("prepare"));
        // In phase 2 the blades come up and hurt the hero standing on them, from 3 to 1.
        Wait();
        Assert.Equal((2, true, 1f), (spikes.phase, blades.activeSelf, Hp));
        // Phase 0 lowers the blades again as the hero steps back to (2,2).
        Step(Left);
        Assert.Equal((0, false, 1f), (spikes.phase, blades.activeSelf, Hp));
        // Bumping the crystal at (2,3) strikes it instead of moving, and both crystals, the
        // distant one at (4,4) too, turn active; a second strike turns both off, and the hero
        // never leaves (2,2).
        Step(Up);
        Assert.All(crystals, c => Assert.True(c.GetComponent<Animator>().GetBool("active")));
        Step(Up);
        Assert.All(crystals, c => Assert.False(c.GetComponent<Animator>().GetBool("active")));
        Assert.Equal((Pos(2, 2), 1f), ((Vector2)Hero.transform.position, Hp));
    }
}

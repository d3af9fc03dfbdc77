using System.Linq;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Behaviour.BehaviourAttackTarget;
using LordAmbermaze.Behaviour.BehaviourConditions;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Core;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.Physics;
using LordAmbermaze.Player;
using LordAmbermaze.Pools;
using LordAmbermaze.Projectiles;
using UnityEngine;
using WELSANIA.Core;
using Xunit;

/// <summary>Shooters, fire traps and turrets with their pooled projectiles and temporary cells, the blue
/// bomber; the bee nest and the explosive cactus; a monster creator.</summary>
public class MonsterShootersTests : RoomTest
{
    /// <summary>A trap that prepares a turn, then fires to the given sides, then rests a turn.</summary>
    private static void Trap(GameObject unit, EMoveDirection direction, params EMoveDirection[] sides)
    {
        var trap = unit.AddComponent<StayPrepareFireBehaviour>();
        Set(trap, "_direction", direction);
        Set(trap, "_fireDirections", sides);
        Set(trap, "targetSlots", new[] { SlotType.Empty, SlotType.Player });
        Set(trap, "phase", 1);
    }

    private static GameObject Pool<TManager>(Transform room, string field, object pools) where TManager : Component
    {
        var go = new GameObject(typeof(TManager).Name);
        go.SetActive(false);
        go.transform.SetParent(room, false);
        Set(go.AddComponent<TManager>(), field, pools);
        go.SetActive(true);
        return go;
    }

    /// <summary>A fireball as a projectile prefab holds it: a one-way flying unit that strikes once and is gone.</summary>
    private static GameObject Fireball()
    {
        var ball = Host.CreatePrefab("Fireball");
        ball.AddComponent<BehaviourOneWay>();
        ball.AddComponent<ProjectileBehaviour>();
        ball.AddComponent<DestructionAttacker>();
        ball.AddComponent<ProjectileEngine>();
        ball.AddComponent<Projectile>();
        ball.AddComponent<ProjectileGraphic>();
        ball.AddComponent<Monster>();
        var collider = new GameObject("Collider") { tag = Tags.Projectile };
        collider.transform.SetParent(ball.transform, false);
        collider.AddComponent<BoxCollider2D>().isTrigger = true;
        collider.AddComponent<ProjectileCollider>();
        return ball;
    }

    [Fact]
    public void ATurretShootsAPooledFireballAndATrapLaysPooledCellsBothReusedForTheNextShot()
    {
        var slime = Host.CreatePrefab("Slime");
        slime.AddComponent<PooledTempCell>();
        var fireball = Fireball();
        Arena(7, 6, new Vector2Int(2, 2), room =>
        {
            Pool<ProjectilesManager>(room, "_projectiles", new[] { new ProjectilePool { Type = ProjectileType.fireball, Obj = fireball } });
            Pool<TempCellsManager>(room, "_tempCells", new[] { new TempCellsPool { Obj = slime } });
            Stander<StayPrepareFireBehaviour>("Turret", room, new Vector2Int(5, 2), unit =>
            {
                Trap(unit, EMoveDirection.Left, EMoveDirection.Left);
                unit.AddComponent<ProjectileFactory>();
                Set(unit.AddComponent<AnimFireAttackerMulti>(), "_fireDirections", new[] { EMoveDirection.Left });
            });
            Stander<StayPrepareFireBehaviour>("Spreader", room, new Vector2Int(4, 4), unit =>
            {
                Trap(unit, EMoveDirection.Left, EMoveDirection.Left, EMoveDirection.Down);
                unit.AddComponent<TempCellFactory>();
                Set(unit.AddComponent<MultiCellCreator>(), "_fireDirections", new[] { EMoveDirection.Left, EMoveDirection.Down });
            });
        });
        var room = GameObject.Find("Room").transform;
        var projectiles = Object.FindObjectOfType<ProjectilesManager>().transform;
        float hp = PlayerState.CurrentHp;
        System.Func<Vector2Int[]> cells = () => room.GetComponentsInChildren<PooledTempCell>().Select(c => Cell(c.gameObject)).OrderBy(c => c.y).ToArray();

        // A turn of preparing, then the shot: the fireball leaves the turret's cell, the trap lays its two cells.
        HeroWaits();
        HeroWaits();
        var ball = room.GetComponentInChildren<Projectile>();
        Assert.Equal(new Vector2Int(4, 2), Cell(ball.gameObject));
        Assert.Equal(new[] { new Vector2Int(4, 3), new Vector2Int(3, 4) }, cells());
        var laid = room.GetComponentsInChildren<PooledTempCell>();

        // It flies one cell a turn and strikes the hero once; spent, it is back in the pool, and the cells are gone.
        HeroWaits();
        Assert.Equal(new Vector2Int(3, 2), Cell(ball.gameObject));
        HeroWaits();
        Assert.Equal(hp - 1, PlayerState.CurrentHp);
        Assert.False(ball.gameObject.activeSelf);
        Assert.Same(projectiles, ball.transform.parent);
        Assert.Empty(cells());

        // The next shot and the next cells come from the pools.
        HeroWaits();
        Assert.Same(ball, room.GetComponentInChildren<Projectile>());
        Assert.Equal(new Vector2Int(4, 2), Cell(ball.gameObject));
        Assert.Equal(laid.OrderBy(c => c.GetInstanceID()), room.GetComponentsInChildren<PooledTempCell>().OrderBy(c => c.GetInstanceID()));
        Assert.Equal(hp - 1, PlayerState.CurrentHp);
    }

    [Fact]
    public void TheBlueBombersSecondAttackDropsPooledFireballsOnCellsFourStepsFromTheHero()
    {
        var fireball = Fireball();
        var bomb = MonsterPrefab<StayBehaviour>("Bomb", unit => unit.AddComponent<SimpleAttacker>());
        Arena(9, 7, new Vector2Int(4, 3), room =>
        {
            Pool<ProjectilesManager>(room, "_projectiles", new[] { new ProjectilePool { Type = ProjectileType.fireball, Obj = fireball } });
            Stander<StayPrepareFireBehaviour>("BlueBomber", room, new Vector2Int(7, 5), unit =>
            {
                Trap(unit, EMoveDirection.Left, EMoveDirection.Left);
                unit.AddComponent<ProjectileFactory>();
                System.Func<string, GameObject[]> droppers = name => Enumerable.Range(0, 3).Select(i =>
                {
                    var dropper = Place(name, unit.transform, Vector2Int.zero, Tags.Untagged);
                    dropper.SetActive(false);
                    return dropper;
                }).ToArray();
                var bomber = unit.AddComponent<BlueBomberAttacker>();
                Set(bomber, "_bombPrefab", bomb);
                Set(bomber, "_bombDroppers", droppers("BombDropper"));
                Set(bomber, "_fireDroppers", droppers("FireDropper"));
            });
        });
        var room = GameObject.Find("Room").transform;

        // The first attack drops bombs two steps from the hero; the second drops fireballs four steps from him.
        for (int i = 0; i < 5; i++)
            HeroWaits();
        Assert.Equal(3, room.GetComponentsInChildren<Monster>().Count(m => m.name == "Bomb(Clone)"));
        var balls = room.GetComponentsInChildren<Projectile>().Select(b => Cell(b.gameObject)).ToArray();
        Assert.Equal(3, balls.Length);
        Assert.All(balls, c => Assert.Equal(4, Mathf.Abs(c.x - 4) + Mathf.Abs(c.y - 3)));
    }

    [Fact]
    public void TheBeeNestCountsDownShowsTheSpawnCellThenLetsOutABeeThatFliesSideThenDown()
    {
        var bee = MonsterPrefab<MoveAttackBehaviour>("Bee", unit => { unit.AddComponent<SimpleAttacker>(); unit.AddComponent<BeeMoveBehaviour>(); });
        GameObject preview = null;
        Arena(7, 8, new Vector2Int(1, 1), room => Stander<BeeNestBehaviour>("Nest", room, new Vector2Int(3, 6), unit =>
        {
            preview = Place("Preview", unit.transform, Vector2Int.zero, Tags.Untagged);
            preview.SetActive(false);
            var nest = unit.AddComponent<BeeNestBehaviour>();
            nest._beePrefab = bee;
            nest._beePreviewPrefab = preview;
        }));
        var room = GameObject.Find("Room").transform;

        // Seven turns of waiting, then the spawn cell two rows below is shown; the bee comes out there the turn after.
        for (int i = 0; i < 8; i++)
            HeroWaits();
        Assert.True(preview.activeSelf);
        Assert.Equal(new Vector2Int(3, 4), Cell(preview));
        Assert.Null(room.Find("Bee(Clone)"));
        HeroWaits();
        Assert.False(preview.activeSelf);
        var spawned = room.Find("Bee(Clone)").gameObject;
        Assert.Equal(new Vector2Int(3, 4), Cell(spawned));

        // Registered with the turns, it flies to its side, then down.
        HeroWaits();
        Assert.Equal(new Vector2Int(2, 4), Cell(spawned));
        HeroWaits();
        Assert.Equal(new Vector2Int(2, 3), Cell(spawned));
    }

    /// <summary>A cactus as a room holds one: it blows up on the four cells around it when a hit wakes its condition.</summary>
    private static GameObject Cactus<TBehaviour>(Transform room, Vector2Int cell) where TBehaviour : Component =>
        Stander<TBehaviour>(typeof(TBehaviour).Name, room, cell, unit =>
        {
            Set(unit.GetComponent<Health>(), "_maxHealth", 5);
            CactusParts(unit);
        });

    [Fact]
    public void AHitCactusExplodesAroundItAndIsArmedAgainAfterThreeTurnsOfRestOrDiesIfForOneUse()
    {
        GameObject cactus = null, once = null;
        Arena(7, 5, new Vector2Int(2, 2), room =>
        {
            cactus = Cactus<ExplosiveCactusBehaviour>(room, new Vector2Int(3, 2));
            once = Cactus<ExplosiveCactusBehaviour2>(room, new Vector2Int(2, 3));
            Set(once.GetComponent<ExplosiveCactusBehaviour2>(), "singleTimeUse", true);
            // A monster left in the room, so the room stays uncleared and the cacti armed.
            Stander<StayBehaviour>("Stone", room, new Vector2Int(5, 3), unit => unit.AddComponent<SimpleAttacker>());
        });
        var collider = cactus.transform.Find("BattleCollider");
        var ground = Object.FindObjectOfType<BattleGround>();
        float hp = PlayerState.CurrentHp;

        // Struck, it blows up on the cells around it, hero included, and goes inert, off the tile map.
        Host.Press("MoveHorizontal+");
        Settle();
        Assert.Equal(hp - 1, PlayerState.CurrentHp);
        Assert.Equal(Tags.Obstacle, collider.tag);
        Assert.False(ground.IsRegistered(cactus.GetComponent<Monster>()));

        // The one-use cactus blows up the same way and is gone.
        Host.Press("MoveVertical+");
        Settle();
        Assert.Equal(hp - 2, PlayerState.CurrentHp);
        Assert.True(once.GetComponent<Monster>().IsDead);

        // The turn of the blast counts as its first turn of rest.
        Assert.Equal(Tags.Obstacle, collider.tag);
        HeroWaits();
        Assert.Equal(Tags.Enemy, collider.tag);
        Assert.True(ground.IsRegistered(cactus.GetComponent<Monster>()));
        Assert.Equal(hp - 2, PlayerState.CurrentHp);
    }

    [Fact]
    public void ThePlumpCreatorRingsTheHerosNextCellWithRegisteredMinionsAndIsDoneWhenTheyAllDie()
    {
        var plump = MonsterPrefab<MoveToPlayerBehaviour>("Plump", unit => { unit.AddComponent<SimpleAttacker>(); unit.AddComponent<DeathEvent>(); });
        var preview = Host.CreatePrefab("PlumpPreview");
        PlumpCreator creator = null;
        Arena(9, 7, new Vector2Int(4, 3), room =>
        {
            var boss = Place("Boss", room, new Vector2Int(7, 5), Tags.Untagged);
            creator = boss.AddComponent<PlumpCreator>();
            Set(creator, "plumpPrefab", plump);
            Set(creator, "plumpPreviewPrefab", preview);
        });
        var room = GameObject.Find("Room").transform;
        float hp = PlayerState.CurrentHp;
        System.Func<string, Vector2Int[]> cells = name => room.GetComponentsInChildren<Transform>()
            .Where(t => t.name == name).Select(t => Cell(t.gameObject)).OrderBy(c => c.x).ThenBy(c => c.y).ToArray();
        creator.Init();

        // First the four cells around the hero are shown; the minions come around the cell he goes to.
        Assert.False(creator.Attack());
        Assert.Equal(new[] { new Vector2Int(3, 3), new Vector2Int(4, 2), new Vector2Int(4, 4), new Vector2Int(5, 3) }, cells("PlumpPreview(Clone)"));
        Host.Press("MoveHorizontal+");
        Settle();
        Assert.False(creator.Attack());
        Settle();
        Assert.Empty(cells("PlumpPreview(Clone)"));
        Assert.Equal(new[] { new Vector2Int(4, 3), new Vector2Int(5, 2), new Vector2Int(5, 4), new Vector2Int(6, 3) }, cells("Plump(Clone)"));

        // Registered, they take turns: the one left alive strikes the hero; the pattern holds while one lives.
        var plumps = room.GetComponentsInChildren<Monster>().Where(m => m.name == "Plump(Clone)").ToArray();
        foreach (var minion in plumps.Skip(1))
            minion.Death(true);
        Assert.False(creator.Attack());
        HeroWaits();
        Assert.Equal(hp - 1, PlayerState.CurrentHp);
        Assert.False(creator.Attack());
        plumps[0].Death(true);
        Assert.True(creator.Attack());
    }
}

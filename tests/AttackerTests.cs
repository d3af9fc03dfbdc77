/*
 * Checks, in rooms built through the RoomTest helpers, that an enemy's area attack and a beam each
 * take one hit point from the hero, that the projectile manager hands out and takes back pooled
 * arrows, and that a monster spawned by the prefab creator joins the room's turns. Each test
 * builds its room with Arena, whose callback places units and managers, then acts through the
 * hero's Wait, a direct Attack or a Create call, and runs Settle before reading cells, parents or
 * hit points. Components get their settings through Set by field name, several on objects held
 * inactive until those settings are in. Hit points are asserted relative to PlayerState.CurrentHp
 * read before the first action.
 */
using System.Collections.Generic;
using System.Reflection;
using LordAmbermaze.AI;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Effects;
using LordAmbermaze.Environment;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player;
using LordAmbermaze.Player.State;
using LordAmbermaze.Pools;
using LordAmbermaze.Projectiles;
using UnityEngine;
using UnityEngine.SceneManagement;
using WELSANIA.Core;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Enemy area attacks and beams, projectiles from their pool, the prefab creator's monsters.</summary>
public class AttackerTests : RoomTest
{
    [Fact]
    public void AnAroundAttackAndABeamHitTheHerosCellOnce()
    {
        GameObject bomber = null, laser = null;
        // With the hero at (2, 2), the bomber at (3, 2) is one cell to its right and the laser at
        // (2, 4) is two cells above it in the same column.
        Arena(7, 6, new Vector2Int(2, 2), room =>
        {
            bomber = Walker(Unit("Bomber", room, new Vector2Int(3, 2), Tags.Enemy), unit =>
            {
                var around = unit.AddComponent<AroundAttacker>();
                // Left is the direction that reaches the hero, one cell left of the bomber.
                Set(around, "_fireDirections", new[] { EMoveDirection.Left, EMoveDirection.Right, EMoveDirection.Up, EMoveDirection.Down });
                Set(around, "_attackGroup", Group.Enemy);
            });
            laser = Place("Laser", room, new Vector2Int(2, 4), Tags.Enemy);
            // Held inactive while the beam component is set up, so Awake and OnEnable, which Unity
            // defers on an inactive object, run with these fields already in place.
            laser.SetActive(false);
            var beam = laser.AddComponent<BeamAttacker>();
            Set(beam, "_attackGroup", Group.Enemy);
            Set(beam, "direction", Vector2.down);
            Set(beam, "beamObstacles", new[] { SlotType.Player, SlotType.Wall });
            Set(beam, "couldBreak", false);
            laser.SetActive(true);
        });
        var hero = GameObject.Find("Room/Hero");
        float hp = PlayerState.CurrentHp;

        // The walker stands by the hero: its turn is the area attack, which reaches the hero's cell.
        hero.GetComponent<PlayerBehaviour>().Wait();
        Settle();
        Assert.Equal(new Vector2Int(3, 2), Cell(bomber));
        Assert.Equal(hp - 1, PlayerState.CurrentHp);

        // The beam down the hero's column passes the hero and ends on the wall: the hero alone is hit, once.
        var beamAttacker = laser.GetComponent<BeamAttacker>();
        // The beam is fired directly, not on the laser's turn, with Init handing it the
        // BattleManager and the laser's transform first.
        beamAttacker.Init(Object.FindObjectOfType<BattleManager>(), laser.transform);
        beamAttacker.Attack(Vector2.down);
        Settle();
        Assert.Equal(hp - 2, PlayerState.CurrentHp);
        // The bomber, in column 3, is off the beam's column 2; its health is checked after both
        // attacks.
        Assert.Equal(2f, bomber.GetComponent<Health>().CurrentHealth);
    }

    [Fact]
    public void TheProjectilePoolHandsOutItsArrowAndTakesItBackForTheNextShot()
    {
        Arena(7, 5, new Vector2Int(2, 2), room =>
        {
            var arrow = Host.CreatePrefab("Arrow");
            arrow.AddComponent<PooledProjectile>();
            arrow.AddComponent<ProjectileGraphic>();
            var projectiles = new GameObject("Projectiles");
            // Inactive while _projectiles is set, so the manager first wakes with its arrow pool
            // already given.
            projectiles.SetActive(false);
            projectiles.transform.SetParent(room, false);
            Set(projectiles.AddComponent<ProjectilesManager>(), "_projectiles", new[] { new ProjectilePool { Type = ProjectileType.arrow, Obj = arrow } });
            projectiles.SetActive(true);
        });
        var manager = Object.FindObjectOfType<ProjectilesManager>();
        var hero = GameObject.Find("Room/Hero");

        var first = manager.CreateProjectile(ProjectileType.arrow, new Vector2(3.5f, 2.5f), hero.transform);
        Assert.True(first.activeSelf);
        Assert.Equal(new Vector3(3.5f, 2.5f, 0), first.transform.position);
        // The optional third argument becomes the parent, while the position is still the given
        // world point.
        Assert.Same(hero.transform, first.transform.parent);
        // A type with no pool entry, fireball here, yields null.
        Assert.Null(manager.CreateProjectile(ProjectileType.fireball, Vector2.zero));

        // A finished flight returns the arrow under the pool, hidden; the next shot reuses it.
        first.GetComponent<PooledProjectile>().OnFinish();
        Assert.False(first.activeSelf);
        Assert.Same(manager.transform, first.transform.parent);
        var second = manager.CreateProjectile(ProjectileType.arrow, new Vector2(1.5f, 1.5f));
        Assert.Same(first, second);
        Assert.True(second.activeSelf);
        // With that arrow handed out again, a further request gets a different object, never the
        // one in use.
        Assert.NotSame(first, manager.CreateProjectile(ProjectileType.arrow, Vector2.zero));
    }

    [Fact]
    public void ACreatedMonsterIsRegisteredAndTakesTurns()
    {
        // Built before the room: an Enemy-tagged root with a sprite, a trigger BoxCollider2D child
        // carrying the BattleCollider, and the walking setup from Walker.
        var prefab = Host.CreatePrefab("Mucus");
        prefab.tag = Tags.Enemy;
        prefab.AddComponent<SpriteRenderer>();
        var body = new GameObject("BattleCollider") { tag = Tags.Enemy };
        body.transform.SetParent(prefab.transform, false);
        body.AddComponent<BoxCollider2D>().isTrigger = true;
        body.AddComponent<BattleCollider>();
        Walker(prefab, unit => unit.AddComponent<SimpleAttacker>());
        Arena(7, 5, new Vector2Int(1, 1), room =>
        {
            var creator = new GameObject("PrefabsCreator");
            creator.SetActive(false);
            creator.transform.SetParent(room, false);
            // Register = true is what the turn checks below rely on; the creator is inactive while
            // items is set.
            creator.AddComponent<PrefabsCreator>().items = new[] { new PrefabCreatorItem { Prefab = prefab, Type = PrefabCreatorType.mucus, Register = true } };
            creator.SetActive(true);
        });
        var room = GameObject.Find("Room");
        var hero = GameObject.Find("Room/Hero");

        // Create takes a world point: the room's position plus cell (5, 1) converted by
        // ToPosition.
        PrefabsCreator.Instance.Create(PrefabCreatorType.mucus, (Vector2)room.transform.position + new Vector2Int(5, 1).ToPosition());
        Settle();
        // Instantiate names the copy with a (Clone) suffix, and it is looked up as a child of the
        // room.
        var mucus = room.transform.Find("Mucus(Clone)").gameObject;
        Assert.Equal(new Vector2Int(5, 1), Cell(mucus));

        // Registered with the room's turns, it walks toward the hero on each of the hero's turns.
        hero.GetComponent<PlayerBehaviour>().Wait();
        Settle();
        // One cell per hero turn: x goes 5, then 4, then 3 along row 1.
        Assert.Equal(new Vector2Int(4, 1), Cell(mucus));
        hero.GetComponent<PlayerBehaviour>().Wait();
        Settle();
        Assert.Equal(new Vector2Int(3, 1), Cell(mucus));
    }
}

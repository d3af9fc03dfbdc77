using System.Collections.Generic;
using LordAmbermaze.AI;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Behaviour.BehaviourConditions;
using LordAmbermaze.Core;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.Player;
using LordAmbermaze.Player.State;
using UnityEngine;
using UnityEngine.SceneManagement;
using WELSANIA.Core;
using WELSANIA.Core.Conditions;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Walking and attacking monsters, calm/aggro monsters and their triggers, push mechanics,
/// in a room built as the start builds its room.</summary>
public class MonsterBehaviourTests : RoomTest
{
    private const string Right = "MoveHorizontal+", Up = "MoveVertical+", Down = "MoveVertical-";

    private static Vector2Int V(int x, int y) => new Vector2Int(x, y);

    /// <summary>The room as the start builds it (RoomTest.Arena), the hero animated, then the monsters fill adds.</summary>
    private static GameObject Room(int width, int height, Vector2Int heroCell, System.Action<Transform> fill)
    {
        Arena(width, height, heroCell, room =>
        {
            var hero = room.Find("Hero").gameObject;
            hero.AddComponent<Animator>();
            hero.AddComponent<LordAmbermaze.Animations.AnimationManager>();
            fill(room);
        });
        return GameObject.Find("Room/Hero");
    }

    /// <summary>A monster as GameScenes.Monster builds one; the parts (move pattern, condition) come before the behaviour.</summary>
    private static GameObject Monster<TBehaviour>(string name, Transform room, Vector2Int cell, int health, System.Action<GameObject> parts)
        where TBehaviour : Component
    {
        var monster = Place(name, room, cell, Tags.Enemy);
        Body(monster);
        monster.AddComponent<AnimColorDamageHandler>();
        Set(monster.AddComponent<Health>(), "_maxHealth", health);
        monster.AddComponent<SimpleAttacker>();
        parts?.Invoke(monster);
        monster.AddComponent<TBehaviour>();
        monster.AddComponent<CharacterEngine>();
        monster.AddComponent<Monster>();
        Collider(monster, Tags.Enemy);
        return monster;
    }

    private static void Pattern<T>(GameObject monster, EMoveDirection direction) where T : Component =>
        Set(monster.AddComponent<T>(), "_direction", direction);

    private static void Body(GameObject unit)
    {
        unit.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2f);
        unit.AddComponent<Animator>();
        unit.AddComponent<LordAmbermaze.Animations.AnimationManager>();
    }

    private static void Collider(GameObject unit, string tag)
    {
        var go = new GameObject("BattleCollider") { tag = tag };
        go.transform.SetParent(unit.transform, false);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        go.AddComponent<BattleCollider>();
    }

    [Fact]
    public void AWalkerFollowsItsPatternAndStrikesTheHeroInFrontOfIt()
    {
        GameObject walker = null;
        var hero = Room(7, 5, V(2, 2), room =>
            walker = Monster<MoveAttackBehaviour>("Walker", room, V(5, 1), 2, m => Pattern<BehaviourOneWay>(m, EMoveDirection.Left)));
        float hp = PlayerState.CurrentHp;

        Press(Right);
        Assert.Equal((V(3, 2), V(4, 1)), (Cell(hero), Cell(walker)));
        // The hero steps in front of it: it strikes instead of walking on.
        Press(Down);
        Assert.Equal((V(3, 1), V(4, 1)), (Cell(hero), Cell(walker)));
        Assert.Equal(hp - 1, PlayerState.CurrentHp);
    }

    [Fact]
    public void CalmMonstersTurnOnTheHeroWhenHitOrWhenHeComesNear()
    {
        GameObject sleeper = null, watcher = null;
        // Both calm ones walk up into the wall, so calm they stay on their cells.
        var hero = Room(9, 5, V(1, 2), room =>
        {
            sleeper = Monster<MoveToPlayerOnTrigger>("Sleeper", room, V(1, 3), 2, m =>
            {
                Pattern<BehaviourOneWay>(m, EMoveDirection.Up);
                m.AddComponent<MaxHpCondition>();
            });
            watcher = Monster<MoveToPlayerOnTrigger>("Watcher", room, V(7, 3), 2, m =>
            {
                Pattern<BehaviourOneWay>(m, EMoveDirection.Up);
                var near = m.AddComponent<CellDistanceCondition>();
                Set(near, "_distanceToPlayer", 2);
                Set(near, "_comparator", comparators.lte);
            });
        });
        float hp = PlayerState.CurrentHp;

        // Hit, the sleeper wakes and strikes back in the same turn; the second hit kills it.
        Press(Up);
        Assert.Equal(hp - 1, PlayerState.CurrentHp);
        Press(Up);
        Assert.False(sleeper.activeSelf);

        // The watcher keeps still while the hero is farther than two cells, and heads for him once he is near.
        Press(Right);
        Press(Right);
        Press(Right);
        Assert.Equal(V(7, 3), Cell(watcher));
        Press(Right);
        Assert.Equal((V(5, 2), V(7, 3)), (Cell(hero), Cell(watcher)));
        Press(Down);
        Assert.Equal(V(5, 1), Cell(hero));
        // One step along the hero's way, from four steps off to three.
        var gap = Cell(hero) - Cell(watcher);
        Assert.Equal(3, Mathf.Abs(gap.x) + Mathf.Abs(gap.y));
        Assert.Equal(hp - 1, PlayerState.CurrentHp);
    }

    [Fact]
    public void APushedMonsterSlidesUntilBlockedAndABumpHurtsItAndWhatItHits()
    {
        GameObject crate = null;
        var hero = Room(7, 5, V(1, 3), room =>
            crate = Monster<MoveAttackBehaviour>("Pushed", room, V(3, 3), 3, m => Pattern<BehaviourOneWay>(m, EMoveDirection.Up)));
        var engine = crate.GetComponent<CharacterEngine>();
        var health = crate.GetComponent<Health>();
        float hp = PlayerState.CurrentHp;
        int done = 0;

        engine.Push(V(2, 0), () => done++, false);
        Settle();
        Assert.Equal((V(5, 3), 3f, 1), (Cell(crate), health.CurrentHealth, done));

        // Into the wall: it bumps, stays on its cell and takes one hit.
        engine.Push(V(2, 0), () => done++, false);
        Settle();
        Assert.Equal((V(5, 3), 2f, 2), (Cell(crate), health.CurrentHealth, done));

        // Into the hero: it stops on the cell before him and both take one hit.
        engine.Push(V(-4, 0), () => done++, false);
        Settle();
        Assert.Equal((V(2, 3), 1f, 3), (Cell(crate), health.CurrentHealth, done));
        Assert.Equal((hp - 1, V(1, 3)), (PlayerState.CurrentHp, Cell(hero)));
    }
}

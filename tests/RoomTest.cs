using System.Collections.Generic;
using System.Reflection;
using LordAmbermaze.AI;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Behaviour.BehaviourAttackTarget;
using LordAmbermaze.Behaviour.BehaviourConditions;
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

/// <summary>A test that builds its room the way the start builds its room: the turns, the tile map, the way finder, a wall
/// border and the hero; the monsters and things the test adds.</summary>
public abstract class RoomTest : EngineTest, System.IDisposable
{
    // The room goes down first, as a scene unloads, so its parts unhook before the reset.
    void System.IDisposable.Dispose()
    {
        GameObject.Find("Room")?.SetActive(false);
        Dispose();
    }

    protected static Vector2Int Cell(GameObject go) => ((Vector2)(go.transform.position - go.transform.root.position)).ToVector2Int();

    /// <summary>A room built as the start builds its room: root with the turns, the tile map and the way finder,
    /// a wall border, the hero on heroCell, then what fill adds.</summary>
    protected static void Arena(int width, int height, Vector2Int heroCell, System.Action<Transform> fill)
    {
        Host.RegisterScene("Arena", () =>
        {
            var root = new GameObject("Room", typeof(Blocker), typeof(BattleGround), typeof(BattleManager), typeof(AIManager));
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    if (x == 0 || y == 0 || x == width - 1 || y == height - 1)
                        Place("Wall", root.transform, new Vector2Int(x, y), Tags.Wall).AddComponent<BoxCollider2D>();
            var hero = Unit("Hero", root.transform, heroCell, Tags.Player);
            foreach (var part in new[] { typeof(PlayerDamageHandler), typeof(PlayerDamageCalculator), typeof(PlayerAttackArea),
                         typeof(PlayerAttacker), typeof(MainCharacter), typeof(PlayerBehaviour) })
                hero.AddComponent(part);
            // The effects the attacks show, with no effect configured.
            var effects = new GameObject("Effects");
            effects.SetActive(false);
            effects.transform.SetParent(root.transform, false);
            Set(effects.AddComponent<EffectsManager>(), "_effects", new EffectPool[0]);
            effects.SetActive(true);
            var highlight = new GameObject("CellHighlight");
            highlight.transform.SetParent(root.transform, false);
            highlight.AddComponent<LordAmbermaze.CellHighlight.CellHighlightManager>();
            fill(root.transform);
        });
        if (GameObject.Find("Input") == null)
            Object.DontDestroyOnLoad(new GameObject("Input").AddComponent<Rewired.InputManager>().gameObject);
        SceneManager.LoadScene("Arena");
        Settle();
    }

    protected static GameObject Place(string name, Transform parent, Vector2Int cell, string tag)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent, false);
        go.transform.localPosition = cell.ToPosition();
        return go;
    }

    protected static GameObject Unit(string name, Transform room, Vector2Int cell, string tag)
    {
        var unit = Place(name, room, cell, tag);
        unit.AddComponent<SpriteRenderer>();
        var collider = new GameObject("BattleCollider") { tag = tag };
        collider.transform.SetParent(unit.transform, false);
        collider.AddComponent<BoxCollider2D>().isTrigger = true;
        collider.AddComponent<BattleCollider>();
        return unit;
    }

    /// <summary>A monster as the start's room holds one: it walks to the hero and strikes with the given attacker,
    /// filled before it wakes.</summary>
    protected static GameObject Walker(GameObject unit, System.Action<GameObject> attacker)
    {
        unit.SetActive(false);
        unit.AddComponent<Animator>();
        unit.AddComponent<LordAmbermaze.Animations.AnimationManager>();
        unit.AddComponent<AnimColorDamageHandler>();
        Set(unit.AddComponent<Health>(), "_maxHealth", 2);
        attacker(unit);
        unit.AddComponent<MoveToPlayerBehaviour>();
        unit.AddComponent<CharacterEngine>();
        unit.AddComponent<Monster>();
        unit.SetActive(true);
        return unit;
    }

    /// <summary>The hero spends his turn standing, and the room plays its turn.</summary>
    protected static void HeroWaits()
    {
        GameObject.Find("Room/Hero").GetComponent<PlayerBehaviour>().Wait();
        Settle();
    }

    /// <summary>A standing unit of the room, its parts added before it wakes.</summary>
    protected static GameObject Stander<TBehaviour>(string name, Transform room, Vector2Int cell, System.Action<GameObject> parts)
        where TBehaviour : Component => FillUnit<TBehaviour>(Unit(name, room, cell, Tags.Enemy), parts);

    /// <summary>A monster's standard parts around its behaviour (which parts may add, to set it up), added while it
    /// sleeps.</summary>
    protected static GameObject FillUnit<TBehaviour>(GameObject unit, System.Action<GameObject> parts) where TBehaviour : Component
    {
        unit.SetActive(false);
        unit.AddComponent<Animator>();
        unit.AddComponent<LordAmbermaze.Animations.AnimationManager>();
        unit.AddComponent<AnimColorDamageHandler>();
        Set(unit.AddComponent<Health>(), "_maxHealth", 2);
        parts(unit);
        if (unit.GetComponent<TBehaviour>() == null)
            unit.AddComponent<TBehaviour>();
        unit.AddComponent<CharacterEngine>();
        unit.AddComponent<Monster>();
        unit.SetActive(true);
        return unit;
    }

    /// <summary>A monster prefab, as spawners and creators hold one.</summary>
    protected static GameObject MonsterPrefab<TBehaviour>(string name, System.Action<GameObject> parts) where TBehaviour : Component
    {
        var prefab = Host.CreatePrefab(name);
        prefab.tag = Tags.Enemy;
        prefab.AddComponent<SpriteRenderer>();
        var body = new GameObject("BattleCollider") { tag = Tags.Enemy };
        body.transform.SetParent(prefab.transform, false);
        body.AddComponent<BoxCollider2D>().isTrigger = true;
        body.AddComponent<BattleCollider>();
        return FillUnit<TBehaviour>(prefab, parts);
    }

    /// <summary>What makes a unit an explosive cactus: the blast on the four cells around it, woken by a hit.</summary>
    protected static void CactusParts(GameObject unit)
    {
        var around = unit.AddComponent<AroundAttacker>();
        Set(around, "_fireDirections", new[] { EMoveDirection.Left, EMoveDirection.Right, EMoveDirection.Up, EMoveDirection.Down });
        Set(around, "_attackGroup", Group.Enemy);
        unit.AddComponent<MaxHpCondition>();
        unit.AddComponent<Monster_UUID>();
        Set(unit.AddComponent<AttackTarget>(), "_colliderTransform", unit.transform.Find("BattleCollider"));
    }
}

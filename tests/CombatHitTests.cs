/*
 * Exercises the combat code in a small built room: Room lays out walls, a hero and one monster,
 * then each test hits BattleCollider gates with DamageDetails and advances simulated time with
 * Host.Run, Host.Frame or Turn before checking health, animator triggers, effects and positions.
 * Exceptions logged while a test runs are gathered through the static
 * Application.logMessageReceived event and fail the test when it is disposed. Room resets the save
 * with Storage.StartNew, so every test begins from a new game, and the effect managers are built
 * inactive and filled before they are switched on.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LordAmbermaze.AI;
using LordAmbermaze.Animations;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.EffectHandler;
using LordAmbermaze.Effects;
using LordAmbermaze.Monsters;
using LordAmbermaze.ObjectEffects;
using LordAmbermaze.Player;
using UnityEngine;
using WELSANIA.Core;
using Xunit;

/// <summary>The hit gate, damage and its animations, visual and object effects, drowning.</summary>
public class CombatHitTests : EngineTest, IDisposable
{
    /// <summary>Exceptions that the host catches in frames, timers and coroutines fail the test.</summary>
    private readonly List<string> _exceptions = new List<string>();

    /// <summary>
    /// Subscribes to a static engine event, so the matching unsubscription in Dispose keeps
    /// finished test instances from still collecting log lines.
    /// </summary>
    public CombatHitTests() => Application.logMessageReceived += OnLog;

    /// <summary>
    /// Only LogType.Exception is collected; errors and warnings pass. The message and its stack
    /// trace are kept together, joined by a newline, for the failure report.
    /// </summary>
    private void OnLog(string text, string trace, LogType type) { if (type == LogType.Exception) _exceptions.Add(text + "\n" + trace); }

    void IDisposable.Dispose()
    {
        Application.logMessageReceived -= OnLog;
        // The inherited Dispose runs before the assertion, so cleanup still happens when the
        // assertion throws. Unsubscribing first means nothing logged during that cleanup is
        // counted.
        Dispose();
        Assert.True(_exceptions.Count == 0, string.Join("\n", _exceptions));
    }

    private static GameObject Child(string name, Transform parent, Vector2Int? cell = null, string tag = null)
    {
        var go = new GameObject(name);
        // Passing false keeps the local transform, so the new object starts at the parent's origin
        // and a given cell is placed relative to the parent.
        go.transform.SetParent(parent, false);
        // With no cell, the object stays at the parent's origin, which is how the battle collider
        // child ends up centred on its unit.
        if (cell != null)
            go.transform.localPosition = cell.Value.ToPosition();
        if (tag != null)
            go.tag = tag;
        return go;
    }

    /// <summary>A unit of the room with its parts: a sprite, an animator whose controller has the damage and death
    /// triggers, and its battle collider on a child, as GameScenes builds them.</summary>
    private static GameObject Unit(string name, Transform room, Vector2Int cell, string tag, params Type[] parts)
    {
        var unit = Child(name, room, cell, tag);
        unit.AddComponent<SpriteRenderer>();
        var anim = unit.AddComponent<Animator>();
        // Each trigger is set and then reset, so the animator knows the damage and death triggers
        // but starts with neither pending. The Still monster in the damage test is built without
        // this step, which gives it an animator with no such states.
        foreach (var trigger in new[] { AnimName.Damage, AnimName.Death }) { anim.SetTrigger(trigger); anim.ResetTrigger(trigger); }
        unit.AddComponent<AnimationManager>();
        // Parts are added in the given order, all before the battle collider child exists.
        foreach (var part in parts)
            unit.AddComponent(part);
        // The collider child carries the unit's own tag, and its trigger collider is the gate that
        // Hit is called on.
        var collider = Child("BattleCollider", unit.transform, null, tag);
        collider.AddComponent<BoxCollider2D>().isTrigger = true;
        collider.AddComponent<BattleCollider>();
        return unit;
    }

    /// <summary>A prefab of an effect: an animator (or a particle system) and the effect component.</summary>
    private static GameObject Prefab<T>(string name, bool particles = false) where T : Component
    {
        var prefab = Host.CreatePrefab(name);
        // With particles set, a ParticleSystem takes the place of the Animator, matching
        // OneTimeParticleEffect rather than the animated effects.
        prefab.AddComponent(particles ? typeof(ParticleSystem) : typeof(Animator));
        prefab.AddComponent<T>();
        return prefab;
    }

    /// <summary>A new game's room as the start builds it (GameScenes.Room): walls round a 5x5 floor, the hero at (2, 2),
    /// a monster; fill adds parts before they wake.</summary>
    private static (GameObject hero, GameObject monster) Room(Vector2Int monsterCell, int monsterHp, Action<GameObject, GameObject> fill = null)
    {
        GameObject hero = null, monster = null;
        // Resets the save before the room is built, so player state such as PlayerState.CurrentHp
        // starts fresh in each test.
        LordAmbermaze.Depot.Storage.Instance.StartNew();
        Host.Build(() =>
        {
            new GameObject("Systems").AddComponent<Rewired.InputManager>();
            var root = new GameObject("Room");
            root.AddComponent<Blocker>();
            root.AddComponent<BattleGround>();
            root.AddComponent<BattleManager>();
            root.AddComponent<AIManager>();
            // Over the 7x7 grid, cells with x or y equal to 0 or 6 become walls: 49 - 25 = 24 wall
            // cells enclosing the floor from (1, 1) to (5, 5).
            for (int x = 0; x < 7; x++)
                for (int y = 0; y < 7; y++)
                    if (x == 0 || y == 0 || x == 6 || y == 6)
                        Child("Wall", root.transform, new Vector2Int(x, y), Tags.Wall).AddComponent<BoxCollider2D>();
            hero = Unit("Hero", root.transform, new Vector2Int(2, 2), Tags.Player, typeof(PlayerDamageHandler), typeof(PlayerDamageCalculator),
                typeof(PlayerAttackArea), typeof(PlayerAttacker), typeof(PlayerInput), typeof(MainCharacter), typeof(PlayerBehaviour));
            monster = Unit("Monster", root.transform, monsterCell, Tags.Enemy, typeof(AnimColorDamageHandler), typeof(Health),
                typeof(SimpleAttacker), typeof(MoveToPlayerBehaviour), typeof(CharacterEngine), typeof(Monster));
            // Max health is written through the Set helper before the build finishes, so the unit
            // starts at monsterHp; the first test starts at 6 and expects 6 until a hit lands.
            Set(monster.GetComponent<Health>(), "_maxHealth", monsterHp);
            fill?.Invoke(hero, monster);
        });
        // Lets the built room run three frames before the caller touches it.
        Host.Frames(3);
        return (hero, monster);
    }

    /// <summary>The hero stands still for a turn: the monsters move, the turn ends.</summary>
    private static void Turn(GameObject hero)
    {
        // After the hero waits, one simulated second is run so that the monsters act and the turn
        // ends.
        hero.GetComponent<PlayerBehaviour>().Wait();
        Host.Run(1f);
    }

    /// <summary>
    /// With no targets given, the array is empty; such a hit still lands on the enemy in the debuff
    /// part of the first test.
    /// </summary>
    private static DamageDetails Damage(float amount, Group from = Group.Ally, params Group[] targets) =>
        new DamageDetails(amount, from, DamageType.Common, targets);

    [Fact]
    public void AHitLandsPastGroupsTargetsAndShieldsAndDebuffsChangeItOverTurns()
    {
        var visuals = new Dictionary<string, GameObject>();
        var shieldPrefab = Prefab<OneTimeEffect>("Shield");
        var (hero, monster) = Room(new Vector2Int(4, 4), 6, (_, unit) =>
        {
            // The resistance manager sits on the collider object, the gate that hits pass through,
            // and it holds the single full-resistance shield prefab.
            var gate = unit.GetComponentInChildren<BattleCollider>().gameObject;
            Set(gate.AddComponent<ResistanceManager>(), "shields", new[] { new ShieldPrefabs { ShieldType = ShieldType.TurnsFullResistance, Shield = shieldPrefab } });
            unit.AddComponent<OnceFullResistanceActivator>();
            var debuffs = Child("Debuffs", unit.transform);
            debuffs.AddComponent<CharacterDebuffManager>();
            foreach (var (name, type) in new[] { ("Poison", typeof(PoisonDebuff)), ("Stun", typeof(StunDebuff)), ("Vulnerable", typeof(VulnerablePermanentDebuff)) })
            {
                var debuff = Child(name, debuffs.transform);
                visuals[name] = Child(name + "Look", debuff.transform);
                visuals[name].SetActive(false);
                // All three debuff types get their look object through a field named stunEffect.
                // Each look starts inactive, so its being active later shows that the debuff was
                // applied.
                Set(debuff.AddComponent(type), "stunEffect", visuals[name]);
            }
        });
        var gate = monster.GetComponentInChildren<BattleCollider>();
        var health = monster.GetComponent<Health>();
        var shield = gate.GetComponentInChildren<OneTimeEffect>().gameObject;
        // Straight after the build, the monster is already invincible and its shield is showing.
        Assert.True(gate.IsInvincible() && shield.activeSelf);

        // Hits of its own group, hits aimed at other groups, hits while invincible and asking whether a hit would land
        // never reach the shield.
        gate.Hit(Damage(1, Group.Enemy));
        gate.Hit(Damage(1, Group.Ally, Group.Ally));
        // The invincible flag is cleared again at once, so only the hit between these lines meets
        // it.
        gate.invincible = true;
        gate.Hit(Damage(1));
        gate.invincible = false;
        // This query must not consume the once-shield, or the shield would be gone before the real
        // hit below.
        Assert.False(gate.HitWilDoDamage(Damage(1)));
        Turn(hero);
        Assert.Equal((true, 6f), (gate.IsInvincible(), health.CurrentHealth));

        // The once-shield takes the first hit that passes and goes at the end of that turn.
        gate.Hit(Damage(1, Group.Ally, Group.Enemy));
        Assert.Equal(6, health.CurrentHealth);
        Turn(hero);
        // The show trigger on the shield's animator is checked after the turn, alongside the
        // shield object being hidden.
        Assert.True(!gate.IsInvincible() && !shield.activeSelf && shield.GetComponent<Animator>().IsTriggerSet("show"));

        // Vulnerable adds one to every hit; stun holds the monster one turn; poison hits once, on expiry.
        var unit = monster.GetComponent<Monster>();
        unit.AddDebuff(new DebuffDetails(CharacterDebuffType.Vulnerable, 1));
        unit.AddDebuff(new DebuffDetails(CharacterDebuffType.Stun, 1, 1));
        unit.AddDebuff(new DebuffDetails(CharacterDebuffType.Posion, 1, 1));
        Assert.True(visuals["Vulnerable"].activeSelf && visuals["Stun"].activeSelf && visuals["Poison"].activeSelf);
        // Vulnerable adds one, so this hit of 1 takes 2: health goes from 6 to 4.
        gate.Hit(Damage(1));
        // The position is captured before the turn, so the stunned turn can be shown to leave the
        // monster in place.
        var cell = monster.transform.position;
        Assert.Equal(4, health.CurrentHealth);
        Turn(hero);
        Assert.Equal((cell, 4f), (monster.transform.position, health.CurrentHealth));
        Turn(hero);
        Assert.True(cell != monster.transform.position && !visuals["Stun"].activeSelf && !visuals["Poison"].activeSelf);
        // Poison's 1 plus Vulnerable's 1 takes 4 down to 2 as the debuffs expire on the second
        // turn.
        Assert.Equal(2, health.CurrentHealth);
    }

    [Fact]
    public void DamageTakesHealthPlaysTheHitFlashAndTheDeathThenHidesTheUnit()
    {
        ParticleSystem bleed = null;
        Animator crystalLook = null;
        GameObject still = null;
        var (hero, monster) = Room(new Vector2Int(4, 4), 2, (unit, _) =>
        {
            bleed = Child("Bleed", unit.transform).AddComponent<ParticleSystem>();
            Set(unit.GetComponent<PlayerDamageHandler>(), "_particle", bleed);
            // The crystal has no Health component, so its AnimStateDamageHandler only toggles an
            // animator bool.
            crystalLook = Unit("Crystal", unit.transform.parent, new Vector2Int(4, 1), Tags.Obstacle,
                typeof(AnimStateDamageHandler), typeof(LordAmbermaze.Obstacles.CrystalButton)).GetComponent<Animator>();
            // A monster whose animator has no damage or death state.
            still = Child("Still", unit.transform.parent, new Vector2Int(1, 4), Tags.Enemy);
            // No triggers are primed on this animator, so the damage handler finds no death state
            // to play.
            foreach (var part in new[] { typeof(SpriteRenderer), typeof(Animator), typeof(AnimationManager), typeof(AnimDamageHandler),
                         typeof(Health), typeof(StayBehaviour), typeof(CharacterEngine), typeof(Monster) })
                still.AddComponent(part);
            var stillGate = Child("BattleCollider", still.transform, null, Tags.Enemy);
            stillGate.AddComponent<BoxCollider2D>().isTrigger = true;
            stillGate.AddComponent<BattleCollider>();
        });
        var gate = monster.GetComponentInChildren<BattleCollider>();
        var (look, anim) = (monster.GetComponent<SpriteRenderer>(), monster.GetComponent<Animator>());

        gate.Hit(Damage(1));
        Assert.True(monster.GetComponent<Health>().CurrentHealth == 1 && anim.IsTriggerSet(AnimName.Damage));
        Host.Run(0.1f);
        // Just after the hit, the material is tinted red; by 0.25 s in total it is back to white.
        Assert.Equal(Color.red, look.material.color);
        Host.Run(0.15f);
        Assert.Equal(Color.white, look.material.color);

        gate.Hit(Damage(1));
        Assert.True(monster.GetComponent<Monster>().IsDead && anim.IsTriggerSet(AnimName.Death));
        // On death, the collider child goes inactive at once, so no further hits can reach the
        // unit while its death plays.
        Assert.True(monster.activeSelf && !gate.gameObject.activeSelf);
        // The unit itself stays visible for the death animation and is hidden within 0.35 s.
        Host.Run(0.35f);
        Assert.False(monster.activeSelf);

        // With no death state to play, a monster killed is hidden at once.
        still.GetComponentInChildren<BattleCollider>().Hit(Damage(3));
        Assert.True(still.GetComponent<Monster>().IsDead);
        Assert.False(still.activeSelf);

        // The hero's own health: a hit plays its bleeding particles; its own group cannot hurt it.
        float hp = PlayerState.CurrentHp;
        var heroGate = hero.GetComponentInChildren<BattleCollider>();
        heroGate.Hit(Damage(1, Group.Ally));
        heroGate.Hit(Damage(1, Group.Enemy));
        // Of the two hits, only the enemy one counts, taking the hero from hp to hp - 1.
        Assert.Equal(hp - 1, PlayerState.CurrentHp);
        Assert.True(bleed.isPlaying && hero.GetComponent<Animator>().IsTriggerSet(AnimName.Damage));

        // A unit without health (a crystal switch) only flips its animation state, once a turn.
        var crystalGate = crystalLook.GetComponentInChildren<BattleCollider>();
        crystalGate.Hit(Damage(1));
        // A second hit in the same turn is ignored, so the bool ends true rather than flipping
        // back to false.
        crystalGate.Hit(Damage(1));
        Assert.True(crystalLook.GetBool("active"));
        Turn(hero);
        // After a turn, the gate accepts a hit again and the state flips back.
        crystalGate.Hit(Damage(1));
        Assert.False(crystalLook.GetBool("active"));
    }

    /// <summary>An effects manager with one pool per effect kind, as the gameplay scene holds it.</summary>
    private static EffectsManager Effects(params EffectPool[] pools)
    {
        // Built inactive so that the pools are set before the component's start-up code runs on
        // activation.
        var manager = Inactive("Effects").AddComponent<EffectsManager>();
        Set(manager, "_effects", pools);
        manager.gameObject.SetActive(true);
        return manager;
    }

    [Fact]
    public void PooledEffectsArePlacedPlayedAndReturnedForReuse()
    {
        var (hero, _) = Room(new Vector2Int(5, 5), 1);
        var cloud = Prefab<LongEffect>("Cloud");
        Set(cloud.GetComponent<LongEffect>(), "_renderer", cloud.AddComponent<SpriteRenderer>());
        var manager = Effects(new EffectPool { Type = EffectType.explosion, Obj = Prefab<OneTimeEffect>("Blast") },
            new EffectPool { Type = EffectType.waterSplash, Obj = Prefab<OneTimeParticleEffect>("Splash", true) },
            new EffectPool { Type = EffectType.poison, Obj = cloud });

        // The arguments are type, position, material (none here), Euler rotation and parent.
        var blast = EffectsManager.Instance.CreateEffect(EffectType.explosion, new Vector2(3.5f, 2.5f), null, new Vector3(0, 0, 90), hero.transform);
        var go = blast.GetObj;
        // The angle is rounded because the read-back Euler z is a float that may not be exactly
        // 90.
        Assert.Equal((new Vector3(3.5f, 2.5f, 0), 90f), (go.transform.position, Mathf.Round(go.transform.eulerAngles.z)));
        Assert.True(go.transform.parent == hero.transform && go.GetComponent<Animator>().IsTriggerSet("show"));
        ((OneTimeEffect)blast).OnEffectFinish();
        // Finishing returns the effect to the pool: it is deactivated and moved back under the
        // manager.
        Assert.True(!go.activeSelf && go.transform.parent == manager.transform);
        // The next request for the same type hands back the very object returned above.
        Assert.Same(blast, manager.CreateEffect(EffectType.explosion, Vector2.zero));
        // A type with no pool in _effects yields null.
        Assert.True(go.activeSelf && manager.CreateEffect(EffectType.toxicSplash, Vector2.zero) == null);

        var splash = manager.CreateEffect(EffectType.waterSplash, Vector2.zero).GetObj;
        Assert.True(splash.GetComponent<ParticleSystem>().isPlaying);
        // The particle splash hides itself by 0.55 s without any call from the test.
        Host.Run(0.55f);
        Assert.False(splash.activeSelf);

        var green = new Material { name = "Green" };
        var poison = manager.CreateEffect(EffectType.poison, Vector2.zero, green);
        var look = poison.GetObj.GetComponent<SpriteRenderer>();
        Assert.Same(green, look.material);
        ((IForceFinishEffect)poison).ForceFinish();
        // Force-finishing also swaps out the material that was passed at creation.
        Assert.True(!poison.GetObj.activeSelf && look.material != green);
    }

    [Fact]
    public void ObjectEffectsMaskSinkAndRestoreAUnit()
    {
        var (_, monster) = Room(new Vector2Int(4, 4), 1);
        var mask = Host.CreatePrefab("Mask").AddComponent<Animator>().gameObject;
        // Kept inactive until its three effect children are configured, then switched on and read
        // back through Instance.
        var manager = Inactive("ObjectEffects").AddComponent<ObjectsEffectManager>().transform;
        Set(Child("Teleport", manager).AddComponent<TeleportEffect>(), "maskPrefab", mask);
        var fall = Child("Fall", manager).AddComponent<FallEffect>();
        Set(fall, "maskPrefab", mask);
        Set(fall, "_scale", new Vector2(0.2f, 0.2f));
        Child("Restore", manager).AddComponent<RestoreAfterFallEffect>();
        manager.gameObject.SetActive(true);
        var effects = ObjectsEffectManager.Instance;
        var look = monster.GetComponent<SpriteRenderer>();
        int done = 0, restored = 0;
        UnityEngine.Events.UnityAction onRestored = () => restored++;
        EventManager.StartListening(EventList.OnRestoreAfterFall, onRestored);

        effects.AddEffect(monster, ObjectEffectType.teleport, () => done++);
        Assert.True(monster.transform.Find("Mask(Clone)").GetComponent<Animator>().IsTriggerSet("show"));
        // The teleport starts by masking the sprite, with a mask clone under the unit playing
        // show.
        Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, look.maskInteraction);
        Host.Run(0.6f);
        Assert.Equal(0, done);
        // The callback has not fired at 0.6 s and has fired by 0.75 s.
        Host.Run(0.15f);
        Assert.Equal(1, done);

        var start = monster.transform.position;
        effects.AddEffect(monster, ObjectEffectType.fall, () => done++);
        Host.Run(0.75f);
        // After 0.75 s the fall has completed its callback (done is now 2), moved the unit one
        // unit down and scaled it to _scale, with z kept at 1.
        Assert.Equal((2, start + Vector3.down, new Vector3(0.2f, 0.2f, 1)), (done, monster.transform.position, monster.transform.localScale));
        Assert.Null(monster.transform.parent.Find("Mask(Clone)"));

        // Restoring back to the fall's starting point undoes the move, the scale and the mask
        // interaction.
        effects.AddEffectPos(monster, ObjectEffectType.restore_after_fall, start);
        Host.Frame();
        Assert.Equal((start, Vector3.one, SpriteMaskInteraction.None), (monster.transform.position, monster.transform.localScale, look.maskInteraction));
        // Blinking is attached during restore, and the sprite is half transparent while it runs.
        Assert.True(monster.GetComponent<Blinking>() != null && look.material.color.a == 0.5f);
        Host.Run(0.1f);
        Assert.Equal(1, restored);
        Host.Run(1.3f);
        // After a further 1.3 s, Blinking has removed itself and the colour is fully opaque white.
        Assert.True(monster.GetComponent<Blinking>() == null && look.material.color == Color.white);
        // Stops the counter listener so it does not outlive the test.
        EventManager.StopListening(EventList.OnRestoreAfterFall, onRestored);
    }

    [Fact]
    public void TheHeroStandsOnAPlatformOverWaterAndDrownsInOpenWater()
    {
        var (hero, _) = Room(new Vector2Int(1, 5), 1, (unit, _) =>
        {
            // CellEffector on the hero's gate and the PlayerDrown child are the parts that react
            // to the lake cells placed next.
            unit.GetComponentInChildren<BattleCollider>().gameObject.AddComponent<CellEffector>();
            Child("Drown", unit.transform).AddComponent<PlayerDrown>();
            // Cell (3, 2) holds both a lake and a platform; (4, 2) is open lake. The hero starts
            // at (2, 2) and the monster waits at (1, 5), away from this path.
            foreach (var (cell, tag) in new[] { (3, Tags.Lake), (3, "Platform"), (4, Tags.Lake) })
                Child(tag, unit.transform.parent, new Vector2Int(cell, 2), tag).AddComponent<BoxCollider2D>().isTrigger = true;
        });
        Effects(new EffectPool { Type = EffectType.waterSplash, Obj = Prefab<OneTimeParticleEffect>("Splash", true) });
        var character = hero.GetComponent<MainCharacter>();

        Host.Press("MoveHorizontal+");
        Host.Run(1f);
        // Standing on the platform cell over water, the hero is still alive after the first step.
        Assert.Equal((new Vector2(2.5f, 1.5f), false), ((Vector2)hero.transform.position, character.IsDead));

        Host.Press("MoveHorizontal+");
        // The loop stops at the first frame the hero is dead, and at most after 60 frames, so a
        // hero who never drowns fails the assertion instead of looping.
        for (int i = 0; i < 60 && !character.IsDead; i++)
            Host.Frame();
        // Drowning takes all of the hero's health, down to 0.
        Assert.Equal((new Vector2(3.5f, 1.5f), true, 0f), ((Vector2)hero.transform.position, character.IsDead, PlayerState.CurrentHp));
        Assert.True(hero.GetComponent<Animator>().IsTriggerSet(AnimName.Death));
        var effect = UnityEngine.Object.FindObjectOfType<OneTimeParticleEffect>();
        // The water splash is played at the spot where the hero drowned.
        Assert.True(effect.transform.position == hero.transform.position && effect.GetComponent<ParticleSystem>().isPlaying);
    }
}

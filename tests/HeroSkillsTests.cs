/*
 * Drives the loaded Room1 scene with simulated presses (Host.Press) and frame runs, then checks
 * the hero's and the monster's cells and the hero's hp, mana and arrows through PlayerState,
 * Storage and GameMaster.PlayerSystem. The constructor and Dispose clear static singletons by
 * reflection, so each test starts from empty stores. Room loads the scene and adds the parts the
 * hero's skills need: projectile pool, skill configs, highlight manager, and one child object per
 * skill action. Every test builds its SkillConfig objects, then calls Room, and only then reads
 * skills, adds effects or presses buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LordAmbermaze;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Player;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using LordAmbermaze.Pools;
using LordAmbermaze.Projectiles;
using UnityEngine;
using UnityEngine.SceneManagement;
using WELSANIA.Core;
using Xunit;
using EffectConfig = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList.EffectConfig;
using Storage = LordAmbermaze.Depot.Storage;

/// <summary>The hero's melee strike, its skills from the slot buttons, and skill ownership, upgrades, slots and cooldowns.</summary>
public class HeroSkillsTests : EngineTest, IDisposable
{
    /// <summary>
    /// Instance, static, public and non-public together, so GetField finds private static fields
    /// such as _instance.
    /// </summary>
    private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    private GameObject _hero, _monster;
    private Transform _room;

    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test.
    /// </summary>
    public HeroSkillsTests()
    {
        // GameMaster and the stores keep their state for the whole process (a store made while
        // the last test was torn down outlives the reset): start as a fresh one does.
        typeof(Storage).GetField("_instance", Any).SetValue(null, null);
        typeof(WELSANIA.Core.Depot.BaseStorage).GetField("_instance", Any).SetValue(null, null);
        typeof(GameMaster).GetField("_playerSystem", Any).SetValue(null, null);
    }

    /// <summary>
    /// Explicit interface implementation: the Dispose() inside calls the inherited cleanup, not
    /// this method, so there is no recursion.
    /// </summary>
    void IDisposable.Dispose()
    {
        typeof(GameMaster).GetField("_playerSystem", Any).SetValue(null, null);
        Dispose();
    }

    /// <summary>
    /// Every skill is bought for 5 gold coins. NeedMana and NeedArrows are true only when their
    /// cost is above zero. For example, Config(9, Common, mana: 2, cooldown: 2) gives ManaCost 2,
    /// MaxUsesInRoom 1 and TurnsToCooldown 2.
    /// </summary>
    private static SkillConfig Config(int id, SkillType type, int mana = 0, int arrows = 0, int charges = 1, int cooldown = 0)
    {
        var config = ScriptableObject.CreateInstance<SkillConfig>();
        config.Id = id;
        config.SkillType = type;
        config.SkillObtainType = SkillObtainType.Bought;
        config.Price = new Price(StorageType.Coins, ResType.Gold, 5);
        config.SkillCooldownConfig = new SkillCooldownConfig { NeedMana = mana > 0, ManaCost = mana, NeedArrows = arrows > 0, ArrowsCost = arrows, MaxUsesInRoom = charges, TurnsToCooldown = cooldown };
        return config;
    }

    /// <summary>
    /// The effect stays active until RemoveEffect is called, so tests remove it before an assertion
    /// that must not see it.
    /// </summary>
    private static ActiveEffect Effect(ActiveEffectType type, float amount)
    {
        var config = ScriptableObject.CreateInstance<EffectConfig>();
        config.EffectType = type;
        config.Amount = amount;
        var effect = new ActiveEffect(config);
        GameMaster.PlayerSystem.ActiveEffectsManager.AddEffect(effect);
        return effect;
    }

    /// <summary>The start's room (hero at (2, 2), monster at (4, 3)) with the hero's skill kit as a scene holds it.</summary>
    private void Room(int monsterHp, params SkillConfig[] configs)
    {
        // The Rewired input manager is created before the scene loads and kept across loads.
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("Input").AddComponent<Rewired.InputManager>().gameObject);
        GameScenes.Register();
        SceneManager.LoadScene("Room1");
        // The room's position is the origin for Cell, so cells stay room-relative.
        _room = GameObject.Find("Room").transform;
        _hero = GameObject.Find("Hero");
        _monster = GameObject.Find("Monster");
        Set(_monster.GetComponent<Health>(), "_maxHealth", monsterHp);
        // The hero's battle collider gets a ResistanceManager next to it.
        _hero.GetComponentInChildren<BattleCollider>().gameObject.AddComponent<ResistanceManager>();
        new GameObject("CellHighlight").AddComponent<CellHighlightManager>();
        var arrow = Host.CreatePrefab("Arrow");
        arrow.AddComponent<PooledProjectile>();
        arrow.AddComponent<ProjectileGraphic>();
        // The object is created inactive, so the component's Awake waits until SetActive(true). By
        // then the pool and the config fields set with Set are in place.
        var projectiles = Inactive("Projectiles").AddComponent<ProjectilesManager>();
        Set(projectiles, "_projectiles", new[] { new ProjectilePool { Type = ProjectileType.arrow, Obj = arrow } });
        projectiles.gameObject.SetActive(true);
        var skills = Inactive("SkillConfigs").AddComponent<SkillConfigs>();
        Set(skills, "_skillConfig", configs);
        skills.gameObject.SetActive(true);

        var actions = new GameObject("Skills");
        actions.transform.SetParent(_hero.transform, false);
        actions.AddComponent<SkillActionsManager>();
        // Each skill action sits on its own child of the hero's "Skills" object, where
        // GetComponentInChildren finds it.
        foreach (var type in new[] { typeof(ShieldSkillAction), typeof(TimeStopSkillAction), typeof(BowStrikeSkillAction), typeof(LightingAttackSkillAction), typeof(WideAttackSkillAction), typeof(AroundAttackSkillAction) })
            new GameObject(type.Name).AddComponent(type).transform.SetParent(actions.transform, false);
        Set(actions.GetComponentInChildren<WideAttackSkillAction>(), "_playerAttacker", _hero.GetComponent<PlayerAttacker>());
        var around = Inactive("AroundAttacker").AddComponent<AroundAttacker>();
        around.transform.SetParent(actions.GetComponentInChildren<AroundAttackSkillAction>().transform, false);
        // The around attacker fires along the first eight EMoveDirection values, as an ally.
        Set(around, "_fireDirections", Enum.GetValues<EMoveDirection>().Take(8).ToArray());
        Set(around, "_attackGroup", Group.Ally);
        around.gameObject.SetActive(true);
        // Lets the freshly loaded scene finish starting up before the test acts.
        Settle();
    }

    /// <summary>Runs a second (tweens do not count as waiting), then until nothing waits.</summary>
    private new static void Settle()
    {
        Host.Run(1f);
        // Capped at 600 frames so a host that never goes idle cannot hang the test.
        for (int i = 0; i < 600 && !Host.Idle; i++)
            Host.Frame();
    }

    /// <summary>
    /// Settles after each action, so the next press only comes once the last turn has played out.
    /// </summary>
    private new static void Press(params string[] actions)
    {
        foreach (var action in actions)
        {
            Host.Press(action);
            Settle();
        }
    }

    private static Skill Skill(int id) => GameMaster.PlayerSystem.SkillsManager.GetSkill(id);
    /// <summary>The cell in the room, wherever the room was placed on the level's grid.</summary>
    private Vector2Int Cell(GameObject go) => ((Vector2)(go.transform.position - _room.position)).ToVector2Int();
    private float MonsterHp => _monster.GetComponent<Health>().CurrentHealth;
    private static Vector2Int[] Cells(params (int x, int y)[] cells) => cells.Select(c => new Vector2Int(c.x, c.y)).ToArray();

    /// <summary>The cells the highlight manager shows, by x then y.</summary>
    private Vector2Int[] Highlighted() => UnityEngine.Object.FindObjectsOfType<SpriteRenderer>()
        .Where(r => r.name == "cell" && r.gameObject.activeSelf).Select(r => Cell(r.gameObject)).OrderBy(c => c.x).ThenBy(c => c.y).ToArray();

    [Fact]
    public void MeleeShapesFaceTheStrikeAndSwordRangeReachesTwoCells()
    {
        Room(2);
        var area = _hero.GetComponent<PlayerAttackArea>();
        // Offsets are rounded to whole cells so Vector2Int equality works.
        Vector2Int[] Shape(Vector2 direction) => area.GetAttackArea(direction).Select(v => new Vector2Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y))).ToArray();

        Assert.Equal(new[] { new Vector2Int(0, 1) }, Shape(Vector2.up));
        var range = Effect(ActiveEffectType.SwordRange, 1);
        // With SwordRange 1 the strike reaches a second cell along its direction: (-1, 0) and then
        // (-2, 0).
        Assert.Equal(new[] { new Vector2Int(-1, 0), new Vector2Int(-2, 0) }, Shape(Vector2.left));
        GameMaster.PlayerSystem.ActiveEffectsManager.RemoveEffect(range);
        // The tutor flags force a shape: Wide gives three cells across the strike, and Circular
        // gives the eight neighbours.
        Set(area, "_tutor", true);
        Set(area, "_tutorAttackArea", PlayerAttackType.Wide);
        Assert.Equal(new[] { new Vector2Int(0, -1), new Vector2Int(1, -1), new Vector2Int(-1, -1) }, Shape(Vector2.down));
        Set(area, "_tutorAttackArea", PlayerAttackType.Circular);
        // Counts distinct neighbouring cells only, leaving out the origin.
        Assert.Equal(8, Shape(Vector2.right).Distinct().Count(c => c != Vector2Int.zero && Math.Abs(c.x) <= 1 && Math.Abs(c.y) <= 1));
    }

    [Fact]
    public void StrikeDamageAddsStoredAndEffectBonusesAndCritsEveryNthHit()
    {
        Room(2);
        Press("MoveHorizontal+");
        // The hero steps to (3, 2) and the monster comes to (4, 2), right in front of him.
        Assert.Equal((new Vector2Int(3, 2), new Vector2Int(4, 2)), (Cell(_hero), Cell(_monster)));
        var calculator = _hero.GetComponent<PlayerDamageCalculator>();
        var target = new IBattleCollider[] { _monster.GetComponentInChildren<BattleCollider>() };
        float Damage()
        {
            // CalcEffects runs before each GetDamage, so every call counts as a hit for per-hit
            // effects.
            calculator.CalcEffects(target);
            return calculator.GetDamage(target[0]);
        }

        Assert.Equal(1, Damage());
        Storage.Instance.Assign(StorageType.Counters, "SkillAttackDamage", 1);
        var vigor = Effect(ActiveEffectType.Vigor, 1);
        // Base 1, plus 1 from the stored SkillAttackDamage counter, plus 1 from Vigor, gives 3.
        Assert.Equal(3, Damage());
        GameMaster.PlayerSystem.ActiveEffectsManager.RemoveEffect(vigor);
        var crit = Effect(ActiveEffectType.CritPerHits, 3);
        // Without Vigor each hit is 2, and with CritPerHits 3 every third call reaches 102.
        Assert.Equal(new float[] { 2, 2, 102, 2, 2, 102 }, Enumerable.Range(0, 6).Select(_ => Damage()).ToArray());
        GameMaster.PlayerSystem.ActiveEffectsManager.RemoveEffect(crit);

        Press("MoveHorizontal+");
        // The second step strikes the 2-hp monster down to 0 before it can hit back, so the hero's
        // hp stays at 3.
        Assert.Equal(0, MonsterHp);
        Assert.Equal(3, PlayerState.CurrentHp);
    }

    [Fact]
    public void TimeStopAndShieldSpendManaFromTheirSlots()
    {
        Room(2, Config(9, SkillType.Common, mana: 1), Config(15, SkillType.Common, mana: 1));
        var timeStop = _hero.GetComponentInChildren<TimeStopSkillAction>();
        Assert.False(timeStop.IsAvailable());
        Skill(9).Obtain();
        Skill(15).Obtain();
        Assert.True(timeStop.IsAvailable());
        // Skill 9 sits in slot 2 (Skill2, the shield) and skill 15 in slot 3 (Skill3, time stop).
        Assert.Equal(new[] { 9, 15 }, new[] { 2, 3 }.Select(Storage.Instance.DataS.SlotsState.GetSkill));

        Press("Skill3");
        Assert.NotNull(_hero.GetComponentInParent<BattleManager>().GetComponent<TimeStop>());
        Press("MoveHorizontal+");
        // Under time stop the monster stays at (4, 3) while the hero moves, and the time stop ends
        // after that one move. Mana goes from 2 to 1.
        Assert.Equal((new Vector2Int(3, 2), new Vector2Int(4, 3), 1), (Cell(_hero), Cell(_monster), PlayerState.CurrentMana));
        Assert.Null(_hero.GetComponentInParent<BattleManager>().GetComponent<TimeStop>());

        Press("Skill2", "MoveHorizontal+");
        // The shield takes the monster's hit, so hp stays 3 and the last mana point is spent.
        Assert.Equal((new Vector2Int(4, 2), 3f, 0), (Cell(_hero), PlayerState.CurrentHp, PlayerState.CurrentMana));
        Press("Skill2", "MoveVertical+");
        // With 0 mana the shield does not come up, and the hit lands, bringing hp to 2.
        Assert.Equal((2f, 0), (PlayerState.CurrentHp, PlayerState.CurrentMana));
    }

    [Fact]
    public void BowAimsAlongTheFreeCellsAndItsArrowCostsOneArrow()
    {
        Room(3, Config(11, SkillType.Bow, arrows: 1, charges: 3));
        Skill(11).Obtain();
        Effect(ActiveEffectType.BowDamage, 1);

        Press("Skill5");
        // The aim shows the three cells to the right of the hero; Back clears them.
        Assert.Equal(Cells((3, 2), (4, 2), (5, 2)), Highlighted());
        Press("Back");
        Assert.Empty(Highlighted());

        // A shot cut short by the bow's object switching off leaves the hero free to move.
        Press("Skill5");
        Host.Press("SkillActivate");
        // Waits up to 60 frames for the arrow's graphic, so the bow is switched off mid-shot.
        for (var i = 0; i < 60 && UnityEngine.Object.FindObjectOfType<ProjectileGraphic>() == null; i++)
            Host.Frame();
        var bow = _hero.GetComponentInChildren<BowStrikeSkillAction>().gameObject;
        bow.SetActive(false);
        bow.SetActive(true);
        Press("MoveHorizontal+");
        Assert.Equal(new Vector2Int(3, 2), Cell(_hero));
        Press("Skill5", "SkillActivate");
        // The arrow brings the monster from 3 hp to 1, and the arrow count reaches 0.
        Assert.Equal((2f, 1f, 0), (PlayerState.CurrentHp, MonsterHp, PlayerState.CurrentArrows));
        Press("Skill5");
        // With no arrows left, Skill5 shows no aim.
        Assert.Empty(Highlighted());
    }

    [Fact]
    public void SwordLightningAndAroundSkillsStrikeWhereTheyAim()
    {
        Room(4, Config(16, SkillType.Sword), Config(14, SkillType.Common, mana: 1), Config(10, SkillType.Common, mana: 1));
        foreach (var id in new[] { 16, 14, 10 })
            Skill(id).Obtain();
        Press("MoveHorizontal+", "Skill1");
        // The sword skill aims at the column in front of the hero, at y 1 to 3.
        Assert.Equal(Cells((4, 1), (4, 2), (4, 3)), Highlighted());
        Press("SkillActivate");
        // The sword skill spends no mana: mana is 2 and the monster drops from 4 to 3.
        Assert.Equal((3f, 2f, 2), (MonsterHp, PlayerState.CurrentHp, PlayerState.CurrentMana));

        Press("Skill3");
        // Skill3 strikes at once, with no aim step, for one mana.
        Assert.Equal((2f, 1f, 1), (MonsterHp, PlayerState.CurrentHp, PlayerState.CurrentMana));

        Press("Skill2");
        Assert.Equal(Cells((4, 2)), Highlighted());
        Press("SkillActivate");
        Assert.Equal((0f, 1f, 0), (MonsterHp, PlayerState.CurrentHp, PlayerState.CurrentMana));
    }

    /// <summary>
    /// Buying needs 5 gold, so it fails with none. With 10 gold it succeeds, leaving 5 and putting
    /// skill 9 in slot 2. The single upgrade costs 3, leaving 2, cuts ManaCost from 2 to 1 and
    /// raises charges to 2; a second upgrade fails.
    /// </summary>
    [Fact]
    public void SkillsAreBoughtUpgradedSlottedSwitchedAndCooledDown()
    {
        var shieldLength = new PermanentEffectReward();
        Set(shieldLength, "_effectType", PermanentEffectType.ShieldLength);
        Set(shieldLength, "_amount", 1f);
        var shield = Config(9, SkillType.Common, mana: 2, cooldown: 2);
        shield.Upgrades = new[]
        {
            new SkillUpgradeConfig
            {
                Id = 1, Price = new Price(StorageType.Coins, ResType.Gold, 3), Reward = new Reward("P::shield_upgraded"), PermanentEffectReward = shieldLength,
                SkillUpgradeEffect = new SkillUpgradeEffect { AddCharges = 1, ReduceManaCost = 1 }
            }
        };
        Room(9, shield, Config(10, SkillType.Common, mana: 1));
        var cooldown = Skill(9).Cooldown;
        float Gold() => Storage.Instance.get(StorageType.Coins, ResType.Gold);

        Assert.False(Skill(9).Buy());
        Storage.Instance.Assign(StorageType.Coins, ResType.Gold, 10);
        Assert.True(Skill(9).Buy());
        Assert.Equal((5f, true, false, 9), (Gold(), Skill(9).IsUnlocked, Skill(9).IsAvailableToPurchase(), Storage.Instance.DataS.SlotsState.GetSkill(2)));
        Assert.True(Skill(9).BuyUpgrade());
        Assert.False(Skill(9).BuyUpgrade());
        Assert.Equal((2f, 1f, 1, 2), (Gold(), Storage.Instance.Get("P::shield_upgraded"), cooldown.ManaCost, cooldown.ChargesInRoom));

        // Two shielded turns (the upgrade's ShieldLength), then the monster's hit lands; the cooldown runs three turn ends.
        Press("Skill2", "MoveHorizontal+", "MoveHorizontal+");
        // After the cast one charge is left but CouldUse is false while the cooldown runs.
        Assert.Equal((3f, 1, false, 1), (PlayerState.CurrentHp, PlayerState.CurrentMana, Skill(9).CouldUse, cooldown.ChargesInRoom));
        Press("MoveHorizontal+");
        Assert.Equal((2f, true), (PlayerState.CurrentHp, Skill(9).CouldUse));
        // A room change restores the per-room charges to 2.
        EventManager.TriggerEvent(EventList.RoomChanged);
        Assert.Equal(2, cooldown.ChargesInRoom);

        Storage.Instance.DataS.SkillsState.OnBought(10);
        Press("SwitchSlots");
        // Bought but not yet counted, skill 10 is not swapped in by SwitchSlots.
        Assert.Equal(9, Storage.Instance.DataS.SlotsState.GetSkill(2));
        Storage.Instance.Assign(StorageType.PermanentCounter, "10", 1);
        Press("SwitchSlots", "Skill2");
        // Once the PermanentCounter "10" is 1, the switch puts skill 10 in slot 2. Casting it
        // spends the last mana and brings the monster from 9 to 6.
        Assert.Equal((10, 0, 6f), (Storage.Instance.DataS.SlotsState.GetSkill(2), PlayerState.CurrentMana, MonsterHp));
    }
}

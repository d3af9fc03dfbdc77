/*
 * Exercises the hero's gear and related systems through the engine host. Each test builds its
 * configs as in-memory ScriptableObjects and its scene components in code, drives the hero with
 * steps, waits, deaths or presses, and asserts on the effect registry, armour categories, storage
 * and spawned objects. Asset, Effect, Armour and Statue make and fill configs. Scene builds an
 * inactive object, writes its serialized fields and only then activates it, so its wake-up code
 * sees the filled values. The GameMaster player-system static is cleared on construction and
 * unhooked and cleared again on disposal, so the first Hero read in a test works on a system no
 * earlier test touched. Tests that need a level call LoadRoom first; the rest work on the systems
 * or bare objects directly.
 */
using System;
using System.Linq;
using System.Reflection;
using LordAmbermaze.ActiveTiles;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Depot;
using LordAmbermaze.Detectors;
using LordAmbermaze.Environment;
using LordAmbermaze.Interactions;
using LordAmbermaze.Player;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Player.Armors.ArmorList;
using LordAmbermaze.Player.Armors.Recovers;
using LordAmbermaze.Player.DeathBag;
using LordAmbermaze.Player.InputMode;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using LordAmbermaze.Player.Statues;
using LordAmbermaze.Player.Triggers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using WELSANIA.Core;
using WELSANIA.Core.Depot;
using Xunit;
using EffectConfig = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList.EffectConfig;
using Object = UnityEngine.Object;

/// <summary>The hero's effects, armour, statues and death; gold counter, input modes, kick and poke, tutor hero, shield pips, mucus.</summary>
public class HeroGearTests : EngineTest, IDisposable
{
    /// <summary>
    /// Reflection handle on GameMaster's private static that holds the hero systems; the
    /// constructor and Dispose both go through it.
    /// </summary>
    private static readonly FieldInfo SystemField = typeof(GameMaster).GetField("_playerSystem", BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>The hero's systems live in a static; each test starts with its own.</summary>
    public HeroGearTests() => SystemField.SetValue(null, null);

    /// <summary>The armour manager listens to saves and deaths for good: it is silenced so it writes no later test's save.</summary>
    void IDisposable.Dispose()
    {
        // Only when this test built a system is there anything to unhook; the pattern also gives
        // typed access to its ArmorManager.
        if (SystemField.GetValue(null) is PlayerSystem system)
        {
            // Each removal passes a delegate over the same manager instance and method that it
            // listens with, so the event manager can match and drop it.
            EventManager.StopListening(CommonEventList.BeforeSave, system.ArmorManager.Save);
            EventManager.StopListening(CommonEventList.ReloadAfterDeath, system.ArmorManager.Reload);
            EventManager.StopListening(EventList.ChangeMaxDurability, system.ArmorManager.ChangeMaxDurability);
            // With the static cleared, no later test reads this system.
            SystemField.SetValue(null, null);
        }
        // The class re-lists IDisposable, so this explicit method is the one the test runner
        // calls; this line then runs the base Dispose, which resets the host and deletes the data
        // folder.
        Dispose();
    }

    /// <summary>
    /// Each read goes through GameMaster.PlayerSystem, so after the static is cleared it follows
    /// whatever system GameMaster holds next.
    /// </summary>
    private static PlayerSystem Hero => GameMaster.PlayerSystem;
    private static LordAmbermaze.Player.ActiveEffects.ActiveEffectsManager Effects => Hero.ActiveEffectsManager;
    /// <summary>
    /// Session gold as a float, which is why the gold asserts compare against literals such as 75f.
    /// </summary>
    private static float Gold => Storage.Instance.get(StorageType.Session, ResType.Gold);

    /// <summary>
    /// Creates the ScriptableObject in memory and lets the caller fill its fields in one lambda,
    /// with no asset file behind it.
    /// </summary>
    private static T Asset<T>(Action<T> fill) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        fill(asset);
        return asset;
    }

    /// <summary>
    /// The tuple assignment sets all three fields at once; Effect(SwordDamage, 2) gives an effect
    /// of 2 that is not once per room.
    /// </summary>
    private static EffectConfig Effect(ActiveEffectType type, float amount, bool perRoom = false) =>
        Asset<EffectConfig>(c => (c.EffectType, c.Amount, c.OncePerRoom) = (type, amount, perRoom));

    /// <summary>
    /// The name is "armour" plus the id, so id 1 gives "armour1", the text the pickup test looks
    /// for in the description panel.
    /// </summary>
    private static ArmorConfig Armour(int id, ArmorType type, int durability, EffectConfig effect) =>
        Asset<ArmorConfig>(c => (c.Id, c.Name, c.ArmorType, c.Durability, c.EffectConfig) = (id, "armour" + id, type, durability, effect));

    private static StatueConfig Statue(int id, EffectConfig effect, bool needFind = false) =>
        Asset<StatueConfig>(c => (c.Id, c.PassiveEffect, c.NeedFind) = (id, effect, needFind));

    /// <summary>A scene object filled before it wakes; kept over room restarts when asked.</summary>
    private static T Scene<T>(bool keep, params (string field, object value)[] fields) where T : Component
    {
        // Built inactive so Awake and OnEnable do not run before the fields below are set.
        var go = Inactive(typeof(T).Name);
        if (keep)
            Object.DontDestroyOnLoad(go);
        var component = go.AddComponent<T>();
        foreach (var (field, value) in fields)
            Set(component, field, value);
        // Activation is what wakes the component, now with its fields filled.
        go.SetActive(true);
        return component;
    }

    /// <summary>
    /// Single-field shorthand for a scene object that is not kept over room restarts.
    /// </summary>
    private static T Scene<T>(string field, object value) where T : Component => Scene<T>(false, (field, value));

    private static void Step(GameObject hero) // its own step, without a turn of the monsters
    {
        // One cell to the right; the half second of host time lets the move play out. In the death
        // test two such steps from the start leave the hero at (2.5, 1.5).
        hero.GetComponent<MainCharacter>().Move(Vector2.right);
        Host.Run(0.5f);
    }

    /// <summary>The hero takes armour through its collider; the configs stay over room restarts.</summary>
    private static void Wear(GameObject hero, params ArmorConfig[] configs)
    {
        // Kept over room restarts, so the death test's reload still has these configs.
        Scene<ArmorConfigs>(true, ("_armorConfigs", configs));
        // The wrapper lives on the hero; the adapter goes on its BattleCollider child, which Find
        // must find or the line throws.
        hero.AddComponent<ArmorManagerWrapper>();
        hero.transform.Find("BattleCollider").gameObject.AddComponent<ArmorAdapter>();
    }

    /// <summary>An armour pickup; with reach, its label's detector sees the hero one cell around it.</summary>
    private static GameObject PickupPrefab(bool reach)
    {
        // The label is a prefab handed to the armour object as _descriptionPrefab.
        var label = Host.CreatePrefab("Label");
        if (reach)
            (label.AddComponent<BoxCollider2D>().isTrigger, label.GetComponent<BoxCollider2D>().size) = (true, new Vector2(2f, 2f));
        label.AddComponent<PlayerColliderDetector>();
        label.AddComponent<ObjectDescription>();
        var item = Host.CreatePrefab("ArmourPickup");
        item.AddComponent<SpriteRenderer>();
        // A trigger collider, so the hero touching it raises trigger events rather than a block.
        item.AddComponent<BoxCollider2D>().isTrigger = true;
        Set(item.AddComponent<ArmorObject>(), "_descriptionPrefab", label);
        return item;
    }

    /// <summary>
    /// Effects from armour, statues and skills are all read through the same ActiveEffectsManager,
    /// and skill upgrades also write permanent effects into the session data.
    /// </summary>
    [Fact]
    public void ArmourStatueAndSkillEffectsMeetInTheHerosRegistryAndUpgradesAddPermanentEffects()
    {
        var amulet = new Armor(Armour(4, ArmorType.amulet, 3, Effect(ActiveEffectType.BlockPerRoom, 1, perRoom: true)));
        Hero.ArmorManager.TakeArmor(amulet, Vector2.zero);
        // The amulet is registered, yet CheckEffect gives -1, the value the other asserts expect
        // for an absent effect, and its durability has gone from 3 to 2.
        Assert.Equal((true, -1f, 2), (Effects.HaveEffect(ActiveEffectType.BlockPerRoom), Effects.CheckEffect(ActiveEffectType.BlockPerRoom), amulet.Durability));
        // Left out (fault): the next room should re-arm it, but nothing calls ActiveEffectsManager.OnRoomChange.
        var ring = new Armor(Armour(5, ArmorType.ring, 3, Effect(ActiveEffectType.SwordDamage, 2)));
        Hero.ArmorManager.TakeArmor(ring, Vector2.zero);
        Scene<StatuesConfig>("StatuesConfigs", new[] { Statue(1, Effect(ActiveEffectType.SwordDamage, 1)) });
        Hero.StatuesManager.AddStatue(Hero.StatuesManager.GetStatue(1));
        // The ring gives 2 and the statue 1: CheckEffect reports the ring's 2, UseSumEffect adds
        // them to 3, and using it wears the ring from 3 to 2.
        Assert.Equal((2f, 3f, 2), (Effects.CheckEffect(ActiveEffectType.SwordDamage), Effects.UseSumEffect(ActiveEffectType.SwordDamage), ring.Durability));
        // Boots that raise the others' durability are not worn down when another piece reads that bonus.
        var boots = new Armor(Armour(6, ArmorType.boots, 3, Effect(ActiveEffectType.MaxArtifactsDurability, 2)));
        Hero.ArmorManager.TakeArmor(boots, Vector2.zero);
        // A fresh ring of base durability 3 gets a maximum of 5 (3 plus the boots' 2), while the
        // boots stay at 3.
        Assert.Equal((5, 3), (new Armor(Armour(7, ArmorType.ring, 3, Effect(ActiveEffectType.SwordDamage, 1))).MaxDurability, boots.Durability));

        // Skill 9 goes to slot 2; its passive effect, raised by its upgrades, counts while it is there.
        var permanent = new PermanentEffectReward();
        // Both upgrades share this reward, each granting ShieldLength 1.
        Set(permanent, "_effectType", PermanentEffectType.ShieldLength);
        Set(permanent, "_amount", 1f);
        // Two upgrades, ids 1 and 2, each adding DamageResistance 1 on top of the skill's own 1.
        var skillConfig = Asset<SkillConfig>(c => (c.Id, c.SkillType, c.PassiveEffect, c.SkillCooldownConfig, c.Upgrades) = (9, SkillType.Common,
            Effect(ActiveEffectType.DamageResistance, 1), new SkillCooldownConfig(), new[] { 1, 2 }.Select(id => new SkillUpgradeConfig { Id = id,
                Effect = Effect(ActiveEffectType.DamageResistance, 1), Reward = new Reward("upgrade" + id), PermanentEffectReward = permanent, SkillUpgradeEffect = new SkillUpgradeEffect() }).ToArray()));
        Scene<SkillConfigs>("_skillConfig", new[] { skillConfig });
        var skill = Hero.SkillsManager.GetSkill(9);
        // Before Obtain the skill's passive counts for nothing.
        Assert.Equal(-1f, Effects.CheckEffect(ActiveEffectType.DamageResistance));
        skill.Obtain();
        Assert.Equal(1f, Effects.CheckEffect(ActiveEffectType.DamageResistance));
        skill.AddUpgrade(1);
        // The base 1 plus upgrade 1's 1 gives 2.
        Assert.Equal(2f, Effects.CheckEffect(ActiveEffectType.DamageResistance));
        Hero.SkillSlotsManager.GetSlot(2).SetSkill(null);
        // Emptying slot 2 takes the whole passive, upgrades included, out of the registry.
        Assert.Equal(-1f, Effects.CheckEffect(ActiveEffectType.DamageResistance));
        // Left out (fault): an upgrade bought while the skill is out of its slot switches its passive effect on.
        skill.AddUpgrade(2);
        var permanents = Storage.Instance.DataS.PermanentEffectsState;
        // Two upgrades at 1 each leave a permanent ShieldLength of 2 in the session data, even
        // though the second was bought with the skill out of its slot.
        Assert.Equal((true, 2f), (permanents.HaveEffect(PermanentEffectType.ShieldLength), permanents.GetEffect(PermanentEffectType.ShieldLength)));
    }

    [Fact]
    public void ASkillSetIntoAnotherSlotLeavesItsFirstSlotAndStaysUsedWithItsPassiveEffectCountedOnce()
    {
        // The same skill as above, without upgrades.
        Scene<SkillConfigs>("_skillConfig", new[] { Asset<SkillConfig>(c => (c.Id, c.SkillType, c.PassiveEffect, c.SkillCooldownConfig) =
            (9, SkillType.Common, Effect(ActiveEffectType.DamageResistance, 1), new SkillCooldownConfig())) });
        var skill = Hero.SkillsManager.GetSkill(9);
        // Obtained, it takes the first free common slot (2); then it is set into slot 3.
        skill.Obtain();
        Hero.SkillSlotsManager.GetSlot(3).SetSkill(skill);
        // Slot 2 is emptied when the skill moves to slot 3.
        Assert.Equal((null, skill), (Hero.SkillSlotsManager.GetSlot(2).Skill, Hero.SkillSlotsManager.GetSlot(3).Skill));
        // The sum is 1, not 2, so the move did not register the passive twice.
        Assert.Equal((true, 1f), (skill.IsUsed, Effects.UseSumEffect(ActiveEffectType.DamageResistance)));
    }

    [Fact]
    public void ArmourIsPickedUpUnderItsLabelWornDownBrokenAndRepaired()
    {
        // The pickup is created under the loaded level's Room object and the hero walks into it.
        var hero = LoadRoom();
        var ring = Armour(1, ArmorType.ring, 2, Effect(ActiveEffectType.SwordDamage, 2));
        Wear(hero, ring, Armour(2, ArmorType.ring, 3, Effect(ActiveEffectType.SwordDamage, 1)));
        var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
        var panel = new GameObject("Panel", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(DescriptionUIPanel));
        panel.transform.SetParent(canvas.transform, false);
        Set(panel.GetComponent<DescriptionUIPanel>(), "_text", panel.GetComponent<TextMeshProUGUI>());
        // The description manager gets one panel, a canvas and a camera, which is enough for it to
        // show the label's text.
        Scene<DescriptionUIManager>(false, ("_canvas", canvas), ("_mainCamera", new GameObject("Camera").AddComponent<Camera>()),
            ("_panels", new System.Collections.Generic.List<DescriptionUIPanel> { panel.GetComponent<DescriptionUIPanel>() }));
        var pickup = Object.Instantiate(PickupPrefab(reach: true), new Vector3(3.5f, 1.5f), Quaternion.identity, GameObject.Find("Room").transform);
        Set(pickup.GetComponent<ArmorObject>(), "_armorConfig", ring);
        // One frame lets the new pickup wake with its config set.
        Host.Frame();
        // The hero is not yet near, so no panel shows.
        Assert.False(panel.activeSelf);
        Step(hero);
        Assert.Equal((true, true), (panel.activeSelf, panel.GetComponent<TextMeshProUGUI>().text.Contains("armour1")));
        Step(hero);
        // Unity's equality makes a destroyed object compare equal to null, so this checks the
        // pickup was taken and its panel closed.
        Assert.True(pickup == null && !panel.activeSelf);

        var rings = Hero.ArmorManager.GetCategory(ArmorType.ring);
        // Taking ring 2 by id keeps ring 1 worn and stores ring 2, giving two rings in the
        // category.
        Hero.ArmorManager.TakeArmor(2);
        Assert.Equal((1, 2), (rings.WearedArmor.Id, rings.ArmorsList.Count));
        // Ring 1 gives 2 and wears from 2 to 1.
        Assert.Equal((2f, 1), (Effects.UseEffect(ActiveEffectType.SwordDamage), rings.WearedArmor.Durability));
        // The second use breaks ring 1 at 0 durability.
        Assert.Equal(2f, Effects.UseEffect(ActiveEffectType.SwordDamage));
        // The broken ring leaves the list and ring 2 becomes the worn one.
        Assert.Equal((2, 1), (rings.WearedArmor.Id, rings.ArmorsList.Count));
        // Ring 2 gives its 1 and wears from 3 to 2.
        Assert.Equal((1f, 2), (Effects.UseEffect(ActiveEffectType.SwordDamage), rings.WearedArmor.Durability));
        Hero.ArmorManager.RepairAll();
        // RepairAll brings ring 2 back to its maximum of 3.
        Assert.Equal(3, rings.WearedArmor.Durability);
    }

    [Fact]
    public void ARingPickedInTheArmourTabIsTheCurrentOneAndStaysWornAloneWhenTheStoredRingBreaks()
    {
        // The level is needed for the armour tab that the presses below open.
        LoadRoom();
        var first = new Armor(Armour(1, ArmorType.ring, 1, Effect(ActiveEffectType.SwordDamage, 2)));
        var second = new Armor(Armour(2, ArmorType.ring, 3, Effect(ActiveEffectType.SwordDamage, 1)));
        Hero.ArmorManager.TakeArmor(first, Vector2.zero);
        Hero.ArmorManager.TakeArmor(second, Vector2.zero);
        // The tab's ring panel pages to the second ring, which is worn in place of the first.
        Press("UseItem", "MoveHorizontal+", "Back");
        Assert.Same(second, Hero.ArmorManager.Get(ArmorType.ring));
        // Ring 1 has durability 1, so one use breaks it.
        first.OnUse();
        // Ring 2 stays worn and the sum is its amount of 1 alone.
        Assert.Equal((second, 1f), (Hero.ArmorManager.GetCategory(ArmorType.ring).WearedArmor, Effects.UseSumEffect(ActiveEffectType.SwordDamage)));
    }

    [Fact]
    public void DroppedArmourComesBackInItsRoomUntilTakenAndTheWornPieceIsReloadedAfterDeath()
    {
        var hero = LoadRoom();
        Wear(hero, Armour(3, ArmorType.boots, 4, Effect(ActiveEffectType.Evasion, 1)));
        // The pickup prefab needs no reach, as the hero walks straight onto the dropped piece; the
        // creator is kept over the restart.
        Scene<ArmorCreator>(true, ("_itemPrefab", PickupPrefab(reach: false)));
        var room = LordAmbermaze.Level.LevelManager.Instance.CurRoomPosition;
        // ArmorData(3, 2) is boots id 3 with durability 2, dropped at (2.5, 1.5) in the current
        // room.
        Storage.Instance.Drop(new ArmorData(3, 2), new ItemPosition(room, new SerializableVector2(2.5f, 1.5f)));
        new GameObject("ArmorRecover").AddComponent<ArmorRecover>();
        Host.Frame();
        var dropped = Object.FindObjectOfType<ArmorObject>();
        // The spawned piece keeps its dropped durability 2 while its maximum comes from the
        // config's 4.
        Assert.Equal((new Vector3(2.5f, 1.5f), 3, 2, 4), (dropped.transform.position, dropped.Armor.Id, dropped.Armor.Durability, dropped.Armor.MaxDurability));
        Step(hero);
        var boots = Hero.ArmorManager.GetCategory(ArmorType.boots);
        // Taking it removes it from the room's dropped list.
        Assert.Equal((2, 0), (boots.WearedArmor.Durability, Storage.Instance.DataS.armors.DroppedArmors.GetAllArmors(room).Count));
        // Saving before the use below is what lets the death reload restore durability 2 rather
        // than 1.
        Storage.Instance.Save("save0");
        // The boots give Evasion 1 and wear from 2 to 1.
        Assert.Equal((1f, 1), (Effects.UseEffect(ActiveEffectType.Evasion), boots.WearedArmor.Durability));

        hero.GetComponent<MainCharacter>().InstantDeath();
        Host.Run(2f);
        // After the death and restart the worn boots come back from the save at durability 2 with
        // their effect.
        Assert.Equal((3, 2, 1f), (boots.WearedArmor.Id, boots.WearedArmor.Durability, Effects.CheckEffect(ActiveEffectType.Evasion)));
        new GameObject("ArmorRecover").AddComponent<ArmorRecover>();
        Host.Frame();
        // The saved dropped list is empty, so a new recover spawns nothing.
        Assert.Null(Object.FindObjectOfType<ArmorObject>());
    }

    [Fact]
    public void StatuesBoughtBeforeOrNowGiveTheirEffectsAndFoundOnesAreListedFirst()
    {
        // Marked bought in the session data before the statue configs exist.
        Storage.Instance.DataS.StatuesState.OnBought(2);
        Scene<StatuesConfig>("StatuesConfigs", new[] { Statue(1, Effect(ActiveEffectType.Evasion, 1), needFind: true), Statue(2, Effect(ActiveEffectType.MaxArtifactsDurability, 2)), Statue(3, null) });
        var statues = Hero.StatuesManager;
        // Statue 2 counts as bought and owned from that earlier mark; statue 1 does not.
        Assert.True(statues.GetStatue(2).Bought && statues.HaveStatue(2) && !statues.GetStatue(1).Bought);
        // Statue 2's MaxArtifactsDurability 2 lifts boots from 3 to 5, while the potion stays at
        // 1.
        Assert.Equal((5, 1), (new Armor(Armour(6, ArmorType.boots, 3, Effect(ActiveEffectType.Evasion, 1))).MaxDurability, new Armor(Armour(7, ArmorType.potion, 1, Effect(ActiveEffectType.Evasion, 1))).MaxDurability));
        // Statue 1 is not owned yet, so its Evasion is absent.
        Assert.Equal(-1f, Effects.CheckEffect(ActiveEffectType.Evasion));
        statues.AddStatue(statues.GetStatue(1));
        Assert.Equal((true, true, 1f), (statues.GetStatue(1).Bought, statues.HaveStatue(1), Effects.CheckEffect(ActiveEffectType.Evasion)));
        // Added statue 1 still needs its lock opened.
        Assert.False(statues.GetStatue(1).IsStatueOpened());
        // While unopened, statue 1 is listed after 2 and 3.
        Assert.Equal(new[] { 2, 3, 1 }, statues.GetStatues().Select(statue => statue.Id));
        // Claiming the lock reward "Statue:lock:1" opens statue 1.
        new Reward(StorageType.Locks, "Statue:lock:1").Claim();
        Assert.True(statues.GetStatue(1).IsStatueOpened());
        // Once opened, statue 1 comes first.
        Assert.Equal(new[] { 1, 2, 3 }, statues.GetStatues().Select(statue => statue.Id));
    }

    [Fact]
    public void TheHeroDiesLeavesAQuarterOfHisGoldInABagAndTakesItBackInTheRestartedRoom()
    {
        var hero = LoadRoom();
        Storage.Instance.Assign(StorageType.Session, ResType.Gold, 100);
        // The restart after death reloads this save.
        Storage.Instance.Save("save0");
        Step(hero);
        Step(hero);
        hero.GetComponent<MainCharacter>().InstantDeath();
        Host.Frame();
        var bag = Storage.Instance.DataS.DroppedDeathBag;
        // A quarter of 100 is 25, dropped at the death cell (2.5, 1.5); the hero object is
        // deactivated and GameMaster reports death.
        Assert.Equal((true, false, 25, new Vector2(2.5f, 1.5f)), (GameMaster.Dead, hero.activeSelf, bag.Get().GoldAmount, (Vector2)bag.Get().ItemPos.Position));
        Host.Run(2f);
        // The restarted room has 100 minus 25, so 75 gold, and the hero at 1 hp.
        Assert.Equal((false, 75f, 1f), (GameMaster.Dead, Gold, PlayerState.CurrentHp));

        var item = Host.CreatePrefab("Bag");
        item.AddComponent<BoxCollider2D>().isTrigger = true;
        item.AddComponent<DeathBagConsumable>();
        Scene<DeathBagCreator>("_itemPrefab", item);
        new GameObject("ArmorRecover").AddComponent<ArmorRecover>();
        Host.Frame();
        // The bag is spawned where the hero died.
        Assert.Equal(new Vector3(2.5f, 1.5f), Object.FindObjectOfType<DeathBagConsumable>().transform.position);
        // The hero is found again by name because the restart reloaded the level.
        Step(GameObject.Find("Hero"));
        // Walking onto the bag restores 100 gold and clears the dropped bag.
        Assert.Equal((100f, 25, null), (Gold, Storage.Instance.DeathBagGold(), bag.Get()));
    }

    [Fact]
    public void GoldGainsCloseTogetherFloatAsOneTextAndALossOnlyMovesTheBase()
    {
        var text = Host.CreatePrefab("Coins");
        text.AddComponent<TextMeshPro>();
        text.AddComponent<FlyingText>();
        var counter = Scene<CoinsCounter>("textPrefab", text);
        (counter.fadeInTime, counter.fadeOutTime, counter.distance) = (0.1f, 0.5f, 1f);
        Host.Frame();
        Storage.Instance.Assign(StorageType.Session, ResType.Gold, 10);
        Host.Run(0.3f);
        // This gain comes 0.3 s after the first, so it joins the floating text instead of starting
        // a new one.
        Storage.Instance.Assign(StorageType.Session, ResType.Gold, 5);
        var flying = Object.FindObjectOfType<FlyingText>();
        Host.Run(0.4f);
        // 10 plus 5 shows as "15", still parented to the counter.
        Assert.Equal(("15", counter.transform), (flying.GetComponent<TextMeshPro>().text, flying.transform.parent));
        Host.Run(0.2f);
        // After fading in and holding, the text leaves the counter.
        Assert.Null(flying.transform.parent);
        Host.Run(0.6f);
        // It has risen the full distance of 1 and gone inactive; rounding to three places absorbs
        // float drift.
        Assert.Equal((false, 1f), (flying.gameObject.activeSelf, Mathf.Round(flying.transform.position.y * 1000) / 1000));

        // 15 minus 12 leaves 3 without showing a text.
        Storage.Instance.Subtract(StorageType.Session, ResType.Gold, 12);
        Host.Run(1f);
        Storage.Instance.Assign(StorageType.Session, ResType.Gold, 4);
        // The next gain reuses the same text object and shows only the new 4.
        Assert.Equal((true, "4"), (flying.gameObject.activeSelf, flying.GetComponent<TextMeshPro>().text));
        // The counter never stops listening (a fault): drop its listener so no later gold change reaches it dead.
        EventManager.StopListening("resource:" + ResType.Gold, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), counter, "OnAddGold"));
    }

    [Fact]
    public void AHeldDirectionFiresOnceThenRepeatsAfterAPauseAndANewDirectionRepeatsAtOnce()
    {
        var input = new InputModeState();
        // The first push fires at once and sets the Push mode.
        Assert.Equal((true, InputModeType.Push), (input.HandleDirection(1f, true, EMoveDirection.Right), input.InputType));
        Host.Run(0.2f);
        // 0.2 s into the hold is still inside the pause, so nothing fires.
        Assert.False(input.HandleDirection(1f, true, EMoveDirection.Right));
        Host.Run(0.2f);
        // At 0.4 s the hold repeats on every call.
        Assert.True(input.HandleDirection(1f, true, EMoveDirection.Right) && input.HandleDirection(1f, true, EMoveDirection.Right));
        Assert.Equal(InputModeType.Hold, input.InputType);
        // An input of 0.05 is too small to count as a direction.
        Assert.False(input.HandleDirection(0.05f, true, EMoveDirection.Right));
        // A different direction during Hold fires at once and keeps repeating.
        Assert.True(input.HandleDirection(-1f, false, EMoveDirection.Down) && input.HandleDirection(-1f, false, EMoveDirection.Down));
        Assert.Equal(InputModeType.Hold, input.InputType);
        Assert.False(input.HandleDirection(1f, false, EMoveDirection.Left));
    }

    [Fact]
    public void KickPlaysTheKickTowardsTheTargetAndPokeStepsHalfACellThereAndBack()
    {
        var hero = new GameObject("Hero", typeof(Animator), typeof(LordAmbermaze.Animations.AnimationManager), typeof(LordAmbermaze.Monsters.Mover));
        var actions = new GameObject("Interactions", typeof(InteractionsManager), typeof(KickInteractionAction), typeof(PokeInteractionAction)).GetComponent<InteractionsManager>();
        actions.transform.SetParent(hero.transform);
        actions.Init(hero.transform);
        var quiver = new GameObject("Quiver", typeof(Animator)).AddComponent<Quiver>();
        quiver.transform.position = Vector3.left;
        int done = 0;
        // The kick must leave the arrow count at 2, the value asserted below.
        PlayerState.TrySpendArrows(2);
        actions.GetComponent<KickInteractionAction>().Interact(quiver, () => done++);
        Host.Run(0.4f);
        // After 0.4 s the kick animation is triggered towards the quiver on the left, but the
        // callback has not run yet.
        Assert.Equal((true, 2, 0), (hero.GetComponent<Animator>().IsTriggerSet("kick_left"), Storage.Instance.DataS.CurArrows, done));
        Host.Run(0.2f);
        // The callback runs once the kick finishes.
        Assert.Equal(1, done);

        PlayerState.TrySpendArrows(2);
        quiver.transform.position = Vector3.up;
        // Going through the manager with the quiver above selects the poke.
        actions.Interact(quiver, () => done++);
        float highest = 0;
        // The increment runs a frame after each read, so highest records the peak of the hero's
        // movement over 60 frames.
        for (int i = 0; i < 60; i++, Host.Frame())
            highest = Mathf.Max(highest, hero.transform.position.y);
        // The poke peaks at half a cell and returns to the origin, and the callback has run a
        // second time.
        Assert.Equal((0.5f, Vector3.zero, 2, 2), (highest, hero.transform.position, Storage.Instance.DataS.CurArrows, done));
    }

    [Fact]
    public void TheTutorHeroDrownsWithoutTheDeathPenalty()
    {
        new GameObject("Ground").AddComponent<LordAmbermaze.Battle.BattleGround>();
        var splash = new LordAmbermaze.Effects.EffectPool { Type = EffectType.waterSplash, Obj = Host.CreatePrefab("Splash") };
        splash.Obj.AddComponent<Animator>();
        splash.Obj.AddComponent<LordAmbermaze.Effects.OneTimeEffect>();
        // The splash pool lets the drown show its water effect.
        Scene<LordAmbermaze.Effects.EffectsManager>("_effects", new[] { splash });
        Storage.Instance.Assign(StorageType.Session, ResType.Gold, 100);
        var tutor = new GameObject("TutorHero").AddComponent<TutorMainCharacter>();
        tutor.transform.position = new Vector3(2.5f, 0.5f);
        // Drowning at (2.5, 0.5) with 100 gold in the session.
        tutor.OnEffect(CellEffect.drown);
        // The tutor dies and hides but GameMaster is not dead.
        Assert.True(tutor.IsDead && !tutor.gameObject.activeSelf && !GameMaster.Dead);
        var shown = Object.FindObjectOfType<LordAmbermaze.Effects.OneTimeEffect>();
        Assert.Equal((new Vector3(2.5f, 0.5f), true), (shown.transform.position, shown.GetComponent<Animator>().IsTriggerSet("show")));
        Host.Run(2f);
        // Two seconds later gold is untouched and no bag was dropped.
        Assert.Equal((100f, null), (Gold, Storage.Instance.DataS.DroppedDeathBag.Get()));
    }

    [Fact]
    public void ShieldPipsTakeHitsBeforeHealthAndCrackOneByOne()
    {
        var pip = Host.CreatePrefab("Pip");
        pip.AddComponent<Animator>();
        pip.AddComponent<AnimatedShield>();
        var unit = new GameObject("Unit");
        var health = unit.AddComponent<Health>();
        // The pip UI is built under the unit before the shield and before Health.Init, so it sees
        // them when they are set up.
        var pips = Scene<SimpleShieldUI>("shieldPrefab", pip);
        pips.transform.SetParent(unit.transform);
        var shield = pips.gameObject.AddComponent<Shield>();
        health.Init(unit.transform);
        var shown = pips.GetComponentsInChildren<Animator>();
        // Two pips, the first offset to x -0.455.
        Assert.Equal((2, -0.455f), (shown.Length, Mathf.Round(shown[0].transform.localPosition.x * 1000) / 1000));
        // The hit takes a pip, so health stays at 3 and the shield drops to 1.
        Assert.Equal((3f, 1), (health.ChangeHealth(-1), shield.CurrentShield));
        // The last pip cracks first.
        Assert.True(shown[1].IsTriggerSet("crush") && !shown[0].IsTriggerSet("crush"));
        Assert.Equal((3f, true), (health.ChangeHealth(-1), shown[0].IsTriggerSet("crush")));
        // With no shield left, the hit reaches health: 3 to 2.
        Assert.Equal(2f, health.ChangeHealth(-1));
        // Adding 5 stops at the two pips.
        Assert.Equal(2, shield.ChangeShield(5));
        // ignoreShield takes health from 2 to 1 and leaves both pips.
        Assert.Equal((1f, 2), (health.ChangeHealth(-1, ignoreShield: true), shield.CurrentShield));
    }

    [Fact]
    public void TheMucusArtifactLeavesOneSlimePerCellWhenTheHeroWaitsWhileItLasts()
    {
        var hero = LoadRoom();
        // Without the monster no other turn moves or hits the hero.
        Object.Destroy(GameObject.Find("Monster"));
        Scene<PrefabsCreator>("items", new[] { new PrefabCreatorItem { Type = PrefabCreatorType.mucus, Prefab = Host.CreatePrefab("Slime") } });
        var mucus = hero.AddComponent<MucusOnWait>();
        var flask = new Armor(Armour(8, ArmorType.potion, 2, Effect(ActiveEffectType.MucusOnWait, 1)));
        Hero.ArmorManager.TakeArmor(flask, Vector2.zero);
        // Counts every object whose name starts with "Slime", spawned clones included.
        int Slimes() => Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Slime"));
        void Wait() { hero.GetComponent<PlayerBehaviour>().Wait(); Host.Run(1f); }
        Wait();
        Wait();
        // The first wait leaves a slime and wears the flask from 2 to 1; the second, on the same
        // cell, leaves none and wears nothing.
        Assert.Equal((1, 1), (Slimes(), flask.Durability));
        // Tells the artifact the cell's slime is gone, freeing that cell.
        mucus.OnSlimeDestroy(hero.transform.position);
        Wait();
        // A new slime on the freed cell uses the last durability.
        Assert.Equal((2, 0), (Slimes(), flask.Durability));
        mucus.OnSlimeDestroy(hero.transform.position);
        Wait();
        // With the flask at 0, waiting on a freed cell leaves no slime.
        Assert.Equal(2, Slimes());
    }

    [Fact]
    public void ASlimeHitsTheMonsterThatWalksOntoItOnceAndNoLaterTurnHitsItAgain()
    {
        var hero = LoadRoom();
        var slime = Host.CreatePrefab("Slime");
        slime.AddComponent<BoxCollider2D>().isTrigger = true;
        slime.AddComponent<MucusArtifact>();
        Scene<PrefabsCreator>("items", new[] { new PrefabCreatorItem { Type = PrefabCreatorType.mucus, Prefab = slime } });
        hero.AddComponent<MucusOnWait>();
        // A flask of durability 1 allows one slime.
        Hero.ArmorManager.TakeArmor(new Armor(Armour(8, ArmorType.potion, 1, Effect(ActiveEffectType.MucusOnWait, 1))), Vector2.zero);
        // The monster starts at 2 hp.
        var monster = GameObject.Find("Monster").GetComponent<Health>();
        void Wait() { hero.GetComponent<PlayerBehaviour>().Wait(); Host.Run(1f); }
        // The hero leaves a slime one cell right and steps back; the monster (2 hp) walks onto it.
        Step(hero);
        Wait();
        hero.GetComponent<MainCharacter>().Move(Vector2.left);
        Host.Run(0.5f);
        Wait();
        // Walking onto the slime costs the monster 1 hp and removes the slime.
        Assert.Equal((1f, true), (monster.CurrentHealth, Object.FindObjectOfType<MucusArtifact>() == null));
        Wait();
        // With the slime gone, later turns do no more harm.
        Assert.Equal(1f, monster.CurrentHealth);
    }
}

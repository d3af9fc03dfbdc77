/*
 * Exercises the game's interface screens against live scene objects: the HUD counters and skill
 * bar, the level statistics, the tabbed window, the skill and statue shops, the danger banner, the
 * admin panel and the floating indicators. Each fact either loads a room or assembles a screen
 * from code, drives it with events, input presses and simulated time, then reads back texts,
 * images, activity flags, animator bools, blockers and stored values. Screens are mostly built
 * inactive so that their private fields are filled before Unity wakes the components. Small
 * helpers create RectTransform objects, find children by path, read texts and flags, and reach
 * private fields by reflection. Disposal restores the time scale and admin switches, which are
 * statics and would otherwise carry into the next test.
 */
using System;
using System.Linq;
using System.Reflection;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Depot;
using LordAmbermaze.Level;
using LordAmbermaze.Player;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Player.Armors.ArmorList;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using LordAmbermaze.Player.Statues;
using LordAmbermaze.Stats;
using LordAmbermaze.UI.Admin;
using LordAmbermaze.UI.Armors;
using LordAmbermaze.UI.FinishStat;
using LordAmbermaze.UI.FinishStat.MedalCalculator;
using LordAmbermaze.UI.FinishStat.MedalStats;
using LordAmbermaze.UI.FinishStat.Summary;
using LordAmbermaze.UI.Indicators;
using LordAmbermaze.UI.Level;
using LordAmbermaze.UI.Map;
using LordAmbermaze.UI.Skills;
using LordAmbermaze.UI.Statues;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WELSANIA.Core;
using Xunit;
using Condition = LordAmbermaze.Core.Condition;
using EffectConfig = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList.EffectConfig;
using Object = UnityEngine.Object;

/// <summary>The HUD, the skill and statue shops, the tabbed window, the end-of-level statistics, the danger banner,
/// the admin panel and the small UI helpers.</summary>
public class ScreensHudTests : EngineTest, IDisposable
{
    /// <summary>
    /// Instance fields of any visibility; static fields are left out, so Get reads only per-object
    /// state.
    /// </summary>
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// xUnit builds a new instance of this class for each test and disposes it afterwards, so these
    /// resets run after every fact, whether it passed or failed.
    /// </summary>
    void IDisposable.Dispose()
    {
        // Several facts end with a shop or window open, or pause the game by hand, which leaves
        // the scale at 0. The scale is engine-wide state, so it goes back to 1 here, and the admin
        // switches return to their defaults before the inherited teardown runs.
        Time.timeScale = 1f;
        (AdminSettings.IS_FOR_TESTERS, AdminSettings.LoadCustomLevel, AdminSettings.SkipStartComics) = (false, false, false);
        (AdminSettings.BiomNum, AdminSettings.LevelNum, AdminSettings.RoomScene) = (0, 0, 0);
        Dispose();
    }

    /// <summary>
    /// Reads a field of any visibility by name, starting at the runtime type and stepping to the
    /// base type each time the lookup misses. A private field declared on a base class cannot be
    /// found through the derived Type, so the walk is what lets tests read such fields. The field
    /// is expected to be declared somewhere in the chain.
    /// </summary>
    private static object Get(object target, string field)
    {
        var type = target.GetType();
        while (type.GetField(field, Fields) == null)
            type = type.BaseType;
        return type.GetField(field, Fields).GetValue(target);
    }

    /// <summary>
    /// Creates a UI object with a RectTransform from the start, sets its active flag, then parents
    /// it without moving it, so local values stay as created. Passing active false lets a caller
    /// add components and fill their fields before Awake and OnEnable run. A null parent leaves the
    /// object at the scene root.
    /// </summary>
    private static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(active);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Takes a GameObject or any Component and finds a descendant by a slash-separated path. Find
    /// returns null when no child matches, and an argument of any other type fails the cast.
    /// </summary>
    private static Transform Child(object parent, string path) => (parent is GameObject go ? go.transform : ((Component)parent).transform).Find(path);

    /// <summary>
    /// TMP_Text is the base of both the world-space TextMeshPro and the UI TextMeshProUGUI, so this
    /// helper reads either kind.
    /// </summary>
    private static string TextOf(object parent, string path) => Child(parent, path).GetComponent<TMP_Text>().text;

    /// <summary>
    /// Reads activeSelf, the object's own flag, so a child that is switched on counts as on even
    /// while its parent is inactive.
    /// </summary>
    private static bool On(object parent, string path) => Child(parent, path).gameObject.activeSelf;

    private static TextMeshProUGUI Text(string name, Transform parent) => Ui(name, parent).AddComponent<TextMeshProUGUI>();

    /// <summary>
    /// Each call makes a new texture and sprite, so sprites from separate calls are distinct
    /// objects. Tests rely on this when they use Assert.Same to check which sprite an image is
    /// holding.
    /// </summary>
    private static Sprite Blank() => Sprite.Create(new Texture2D(8, 12), new Rect(0, 0, 8, 12), Vector2.one / 2f);

    /// <summary>How the HUD draws each heart or pip under a row: "1" full, a fill, or "off".</summary>
    internal static string[] Pips(string row) => GameObject.Find("Canvas/HUD/" + row).GetComponentsInChildren<Image>()
        .Select(i => i.enabled ? i.fillAmount.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) : "off").ToArray();

    /// <summary>
    /// GameObject.Find returns only active objects, so every step of the path under the HUD must be
    /// active for this lookup to succeed.
    /// </summary>
    private static string HudText(string path) => GameObject.Find("Canvas/HUD/" + path).GetComponent<TMP_Text>().text;

    [Fact]
    public void HudCountersFollowTheHeroState()
    {
        // Once the room is loaded the HUD shows three full hearts and two full mana pips.
        LoadRoom();
        Assert.Equal(new[] { "1", "1", "1" }, Pips("Hearts"));
        Assert.Equal(new[] { "1", "1" }, Pips("Mana"));

        // Traced heart by heart for 1.5 hp: the first heart is full ("1"), the second takes the
        // remaining half ("0.5"), and the third has nothing left, so its image is disabled and
        // reads "off".
        PlayerState.CurrentHp = 1.5f;
        Assert.Equal(new[] { "1", "0.5", "off" }, Pips("Hearts"));
        // Spending one of the two mana points disables the second pip rather than drawing it at
        // zero fill.
        Assert.True(PlayerState.TrySpendMana(1));
        Assert.Equal(new[] { "1", "off" }, Pips("Mana"));

        // The arrows show from the bow's first strike on, the estus from its unlock on (sliding in).
        var arrows = GameObject.Find("Canvas/HUD/Arrows").transform.Find("Panel").gameObject;
        var estus = GameObject.Find("Canvas/HUD/Estus").transform.Find("Panel").gameObject;
        // Both panels start hidden: the arrow count waits for the bow strike counter and the estus
        // count waits for its unlock.
        Assert.False(arrows.activeSelf || estus.activeSelf);
        // One recorded bow strike lets the arrow panel appear. Spending an arrow leaves 1, and
        // restoring the arrows brings the count back to 2.
        Storage.Instance.Assign(StorageType.Counters, CommonCounters.BowStrike, 1);
        Assert.True(PlayerState.TrySpendArrows(1));
        Assert.Equal("1", HudText("Arrows/Panel/Count"));
        PlayerState.RestoreArrows();
        Assert.Equal("2", HudText("Arrows/Panel/Count"));
        // Claiming the global estus flag unlocks the flask. The Settle lets the slide-in finish,
        // so the panel ends at anchored x 0.
        new Reward(StorageType.Global, "P::estus_active", 1f).Claim();
        Settle();
        Assert.True(estus.activeSelf);
        Assert.Equal(0f, ((RectTransform)estus.transform).anchoredPosition.x);
        // One flask is spent and then restored, so the count reads 1, and the Full image is on
        // while the Empty image is off.
        Assert.True(PlayerState.TrySpendEstus());
        PlayerState.RestoreEstus(true);
        Assert.Equal("1", HudText("Estus/Panel/Count"));
        Assert.True(On(estus, "Full") && !On(estus, "Empty"));

        // The gold counter reads 7 right after the claim, without a Settle in between, so the
        // update happens within the claim itself.
        new Reward(StorageType.Session, ResType.Gold, 7).Claim();
        Assert.Equal("7", HudText("Gold"));
        // A resource counter hides its icon and number while there is none.
        var res = Ui("Crystals", GameObject.Find("Canvas/HUD").transform, false);
        // The crystal counter is created inactive so that its text, image and resource kind are
        // set before it wakes. With no crystals stored, waking it hides the icon.
        var icon = res.AddComponent<Image>();
        // Each pair names a private field and gives its value: the count text, the icon image and
        // the resource the counter follows.
        Set(res.AddComponent<LordAmbermaze.UI.Resources.ResUI>(), ("_textMesh", Text("Count", res.transform)), ("image", icon), ("resType", ResType.Crystal));
        res.SetActive(true);
        Settle();
        Assert.False(icon.enabled);
        // Claiming 2 crystals turns the icon on and writes the count at once, again without a
        // frame passing.
        new Reward(StorageType.Session, ResType.Crystal, 2).Claim();
        Assert.True(icon.enabled);
        Assert.Equal("2", HudText("Crystals/Count"));
    }

    /// <summary>A skill slot of the HUD bar: its images, hotkey, and the cooldown's fill, charges, mana pips and overlay.</summary>
    private static SlotCooldown Slot(Transform bar, int pos)
    {
        // The slot starts inactive so that every child it references exists before SlotCooldown
        // and SkillSlotUI wake. The shield test shows slot 2 holding skill 9.
        var slot = Ui("Slot" + pos, bar, false);
        var fill = Ui("Fill", slot.transform).AddComponent<Image>();
        var uses = Ui("Uses", slot.transform);
        Text("Count", uses.transform);
        var mana = Ui("Mana", slot.transform);
        // Two mana pips, each with an Icon image. For a skill that costs one mana, Pip0 is active
        // and Pip1 is not.
        var pips = Enumerable.Range(0, 2).Select(i => Ui("Pip" + i, mana.transform)).ToArray();
        foreach (var pip in pips)
            Ui("Icon", pip.transform).AddComponent<Image>();
        var flash = Ui("Flash", slot.transform).AddComponent<Image>();
        Set(slot.AddComponent<FinishFillEffect>(), ("_effectImage", flash));
        // The cooldown gets the uses group, an infinity marker, the mana group and its pips, the
        // fill image, and a Disabled overlay that starts off. The test reads that overlay to see
        // whether mana has been disabled.
        var cooldown = Set(slot.AddComponent<SlotCooldown>(), ("_usesObj", uses), ("_infinityObj", Ui("Infinity", slot.transform)),
            ("_manaObj", mana), ("_manaSlots", pips), ("_fillImage", fill), ("_disabledObj", Ui("Disabled", slot.transform, false)));
        // SlotPos decides which slotted skill this slot shows. Its single Icon image and Hotkey
        // object are hidden when the slot is empty.
        Set(slot.AddComponent<SkillSlotUI>(), ("SlotPos", pos), ("_images", new[] { Ui("Icon", slot.transform).AddComponent<Image>() }),
            ("_hotkey", Ui("Hotkey", slot.transform)));
        slot.SetActive(true);
        // Returns the cooldown component, whose transform the test uses to reach the slot's
        // children by path.
        return cooldown;
    }

    [Fact]
    public void SkillBarShowsTheSlottedSkillsAndTheirCooldowns()
    {
        LoadRoom();
        // The bar is built inactive and its three slots are filled first. Turning the bar on then
        // wakes the slot components together, since they were not active in the hierarchy before.
        var bar = Ui("SkillBar", GameObject.Find("Canvas/HUD").transform, false);
        bar.AddComponent<SkillSlotsUI>();
        var sword = Slot(bar.transform, 1);
        var shield = Slot(bar.transform, 2);
        var empty = Slot(bar.transform, 3);
        bar.SetActive(true);
        Settle();

        // Slot 2 takes its icon sprite from skill 9 in the skills manager and sizes the icon to 16
        // by 16. Its hotkey is shown.
        var icon = shield.transform.Find("Icon");
        Assert.True(icon.gameObject.activeSelf && On(shield, "Hotkey"));
        Assert.Same(GameMaster.PlayerSystem.SkillsManager.GetSkill(9).Sprite, icon.GetComponent<Image>().sprite);
        Assert.Equal(new Vector2(16, 16), ((RectTransform)icon).sizeDelta);
        // Slot 3 has no skill assigned, so both its icon and its hotkey stay hidden.
        Assert.False(On(empty, "Icon") || On(empty, "Hotkey"));
        // The shield costs one mana: one pip, white while the hero has it; one charge in the room.
        Assert.Equal(new[] { true, false }, new[] { "Mana/Pip0", "Mana/Pip1" }.Select(p => shield.transform.Find(p).gameObject.activeSelf));
        Assert.Equal("1", TextOf(shield, "Uses/Count"));
        Assert.False(On(sword, "Mana"));

        // The shield's use, as its action spends it.
        Assert.True(PlayerState.TrySpendMana(1));
        // The mana is spent first and then the cooldown's OnUse is called. The shield has one use
        // per room, so its count drops to 0 and its fill image is switched off.
        GameMaster.PlayerSystem.SkillsManager.GetSkill(9).Cooldown.OnUse();
        Settle();
        Assert.Equal("0", TextOf(shield, "Uses/Count"));
        Assert.False(shield.transform.Find("Fill").GetComponent<Image>().enabled);
        // With mana at 0, the pip icon turns red. Disabling mana shows the Disabled overlay, and
        // EnableMana afterwards undoes that switch.
        PlayerState.CurrentMana = 0;
        Assert.Equal(Color.red, shield.transform.Find("Mana/Pip0/Icon").GetComponent<Image>().color);
        PlayerState.DisableMana();
        Assert.True(On(shield, "Disabled"));
        PlayerState.EnableMana();
    }

    /// <summary>A stat line: icon, name, the number and the medal that reads the line's medal calculator.</summary>
    private static StatLineUi StatLine(string name, Transform parent, MedalImage[] medals)
    {
        // The medal object is built inactive so that MedalStat receives its image and the medal
        // list before it wakes. The Animator sits on the same medal object.
        var line = Ui(name, parent).AddComponent<StatLineUi>();
        line.Icon = Ui("Icon", line.transform).AddComponent<Image>();
        line.Name = Text("Name", line.transform);
        line.Stat = Text("Stat", line.transform);
        var medal = Ui("Medal", line.transform, false);
        line.Medal = medal.AddComponent<Image>();
        medal.AddComponent<Animator>();
        // The medal list is shared by every line and ordered bronze, silver, gold, which the test
        // below reads as indices 0, 1 and 2.
        Set(medal.AddComponent<MedalStat>(), ("_medal", line.Medal), ("_medals", medals));
        medal.SetActive(true);
        return line;
    }

    [Fact]
    public void LevelStatisticsCountUpTheGoldAndPayItOnClose()
    {
        // This fact loads no room, so the input object is created here for the Use presses later
        // on.
        new GameObject("Input").AddComponent<Rewired.InputManager>();
        var particles = Inactive("FinishParticles");
        particles.AddComponent<ParticleSystem>();
        particles.AddComponent<LordAmbermaze.FinishParticles>();
        particles.SetActive(true);
        // Each medal has its own blank sprite so the asserts can tell which tier a line is
        // showing.
        var medals = new[] { MedalType.Bronze, MedalType.Silver, MedalType.Gold }.Select(m => new MedalImage { MedalType = m, Sprite = Blank() }).ToArray();
        var screen = Ui("LevelFinish", null, false);
        screen.AddComponent<Animator>();
        // Each tuple pairs a LevelFinishStat field name with the line built for it. The list later
        // gains the no-damage line, the summary, the press prompt and the timer, and all of them
        // are applied in one Set call.
        var lines = new[] { "deathsLine", "killsLine", "treasuresLine", "challengeLine", "puzzleLine", "dangeLine" }
            .Select(field => (field, (object)StatLine(field, screen.transform, medals))).ToList();
        var noDamage = Ui("NoDamage", screen.transform).AddComponent<StatLineUi2>();
        (noDamage.textActive, noDamage.textInActive) = (Text("Success", noDamage.transform), Text("Fail", noDamage.transform));
        (noDamage.crossBar, noDamage.diamond1, noDamage.diamond2) = (Ui("Cross", noDamage.transform).AddComponent<Image>(),
            Ui("Diamond1", noDamage.transform).AddComponent<Image>(), Ui("Diamond2", noDamage.transform).AddComponent<Image>());
        var summary = Ui("Summary", screen.transform).AddComponent<SummaryLineUi>();
        summary.GoldReward = Text("Gold", summary.transform);
        var time = Ui("Time", screen.transform).AddComponent<TimeResult>();
        Set(time, ("_text", Text("Text", time.transform)));
        lines.AddRange(new (string, object)[] { ("noDamageLine", noDamage), ("_summaryLine", summary), ("_pressButton", Ui("Press", screen.transform)), ("_timeResult", time) });
        // Every field is assigned while the screen is inactive, and the screen is activated only
        // afterwards.
        Set(screen.AddComponent<LevelFinishStat>(), lines.ToArray());
        screen.SetActive(true);
        Settle();

        // Limits 1, 2, 3 (fewer deaths are better: 3, 2, 1); 80 gold makes 10 a line, 20 for no damage.
        var config = ScriptableObject.CreateInstance<LevelStatConfig>();
        // 80 gold spread as 10 for each of the six medal lines plus 20 for no damage adds up to
        // exactly 80.
        config.maxGold = 80;
        // Every stat type gets limits. Deaths use reversed limits, so fewer deaths earn a better
        // medal: 1 or fewer reaches gold, so this run's 0 deaths gets gold.
        config.Stats = ((StatType[])Enum.GetValues(typeof(StatType))).Select(type => type == StatType.Death
            ? new StatOption { StatType = type, BronzeLimit = 3, SilverLimit = 2, GoldLimit = 1 }
            : new StatOption { StatType = type, BronzeLimit = 1, SilverLimit = 2, GoldLimit = 3 }).ToArray();
        // The no-damage option has all three limits set to 0.
        config.Stats.First(o => o.StatType == StatType.NoDamage).BronzeLimit = config.Stats.First(o => o.StatType == StatType.NoDamage).SilverLimit =
            config.Stats.First(o => o.StatType == StatType.NoDamage).GoldLimit = 0;
        // Level counters: 3 kills reach the gold limit, 1 secret reaches bronze, and 2 challenges
        // reach silver. Deaths and puzzles stay unset.
        Storage.Instance.Assign(StorageType.Counters, CommonCounters.LevelKills, 3);
        Storage.Instance.Assign(StorageType.Counters, CommonCounters.LevelSecretFound, 1);
        Storage.Instance.Assign(StorageType.Counters, CommonCounters.LevelChallengePass, 2);
        var closed = 0;
        // OpenS receives a close callback, counted here, and the config. Opening takes the
        // ScreenFade block.
        LevelFinishStat.OpenS(() => closed++, config);
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.ScreenFade));
        // The screen's opening animation ends in its event, which starts the reveal, a line every 2.5 s.
        screen.GetComponent<LevelFinishStat>().OnOpened();
        // OnOpened is called directly, as the animation event would call it. After 2.6 s the first
        // line, deaths, is revealed: 0 deaths, the gold medal, and +10 gold.
        Host.Run(2.6f);
        Assert.Equal("0", TextOf(screen, "deathsLine/Stat"));
        Assert.Same(medals[2].Sprite, screen.transform.Find("deathsLine/Medal").GetComponent<Image>().sprite);
        Assert.Equal("+10", summary.GoldReward.text);
        // Another 2.5 s reveals kills, showing 3, and the running gold rises to +20.
        Host.Run(2.5f);
        Assert.Equal("3", TextOf(screen, "killsLine/Stat"));
        Assert.Equal("+20", summary.GoldReward.text);

        // Use shows the rest and the level's time at once: 1 secret (bronze, ceil(10/3)), 2 challenges (silver, ceil(20/3)), no damage (20); then Use closes.
        LevelTimer.RestartTimer(3725);
        // The timer was set to 3725 s, which reads as 1h 02m 05s (3600 + 2 × 60 + 5). The first
        // Use reveals every remaining line at once.
        Host.Press("Use");
        Settle();
        Assert.Equal("1h 02m 05s", TextOf(time, "Text"));
        Assert.Same(medals[0].Sprite, screen.transform.Find("treasuresLine/Medal").GetComponent<Image>().sprite);
        Assert.Same(medals[1].Sprite, screen.transform.Find("challengeLine/Medal").GetComponent<Image>().sprite);
        // Puzzles were never counted, so the puzzle line shows no medal.
        Assert.False(On(screen, "puzzleLine/Medal"));
        // No damage was taken, so the first diamond is fully opaque and the fail text is hidden at
        // alpha 0.
        Assert.Equal((1f, 0f), (noDamage.diamond1.color.a, noDamage.textInActive.color.a));
        // Gold adds up to 51: 10 deaths + 10 kills + 4 for the secret (ceil of 10/3) + 7 for
        // challenges (ceil of 20/3) + 20 for no damage.
        Assert.Equal("51", summary.GoldReward.text);
        // Nothing has closed yet. The second Use closes the screen, calls the callback once, moves
        // the 51 into session gold and lifts the fade block.
        Assert.Equal(0, closed);
        Host.Press("Use");
        Settle();
        Assert.Equal((1, 51f), (closed, Storage.Instance.get(StorageType.Session, ResType.Gold)));
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.ScreenFade));
    }

    /// <summary>
    /// A ring with durability 3 and a sword damage effect. Its name and description are both "ring"
    /// plus the id, and the armour tab test finds that text as the last line of the description.
    /// </summary>
    private static ArmorConfig RingConfig(int id) => Asset<ArmorConfig>(c => (c.Id, c.Name, c.ArmorType, c.Durability, c.Sprite, c.Description, c.EffectConfig) =
        (id, "ring" + id, ArmorType.ring, 3, Blank(), "ring" + id, Asset<EffectConfig>(e => e.EffectType = ActiveEffectType.SwordDamage)));

    /// <summary>
    /// Each call wraps a freshly created config in a new Armor.
    /// </summary>
    private static Armor Ring(int id) => new Armor(RingConfig(id));

    /// <summary>
    /// The object is created in memory and filled through the callback; nothing is written to disk
    /// as an asset.
    /// </summary>
    private static T Asset<T>(Action<T> fill) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        fill(asset);
        return asset;
    }

    [Fact]
    public void TabbedWindowOpensOnUseItemAndShowsArmourRomanceMapAndSkillsTabs()
    {
        LoadRoom();
        // Room 1 (the portal room) is open on the map; room 2 (a chest) is not.
        ((LevelConfig)Get(LevelManager.Instance, "_levelConfig")).MarksConfig = Asset<MarksConfig>(m => m.Data = new[]
        {
            new RoomMark(1, new[] { new MarkInfo(MarkType.Portal) }, new RoomLock[0], new Condition[0]),
            new RoomMark(2, new[] { new MarkInfo(MarkType.Chest) }, new RoomLock[0], new Condition[0]),
        });
        // A single prefs entry is set to 1 for position (0, 0) of biome 0, level 0. The map later
        // shows the portal hint and not the chest hint.
        Storage.Instance.Assign(StorageType.Prefs, "P::biom-0level-0-pos-(0, 0)", 1);
        // Blum was given one present of the two found; Varion is not met yet.
        foreach (var (key, value) in new[] { ("Blum:found", 2), ("Blum:given", 1) })
            Storage.Instance.Assign(StorageType.Counters, key, value);
        // Finds a tab under the window by name and returns its Animator, whose show and open bools
        // the asserts check.
        Animator Tab(string name) => GameObject.Find("Canvas/Window").transform.Find(name).GetComponent<Animator>();
        var (armour, romance, mapTab) = (Tab("Armor"), Tab("Romance"), Tab("Map"));

        // UseItem opens the window on the armour tab, pauses time at 0 and blocks the player.
        Press("UseItem");
        Assert.Equal((0f, true, true), (Time.timeScale, armour.GetBool("show") && armour.GetBool("open"), CommonBlocker.IsBlocked(CommonBlocks.Player)));
        Assert.True(On(armour, "Highlight"));

        // Each TabRight moves show to the next tab in the order armour, romance, map, skills, and
        // then back to armour.
        Press("TabRight");
        Assert.Equal((false, true), (armour.GetBool("show"), romance.GetBool("show")));
        Assert.True(On(romance, "Highlight") && !On(armour, "Highlight"));
        // The romance tab names Blum both in the present prompt and in its title.
        Assert.Equal(("Give <color=#aaab13>Blum</color> a present", "Blum"), (TextOf(romance, "Present"), TextOf(romance, "Name")));
        // Found but not given: the second item blinks; one heart for the present given; the one not met shows a question.
        Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(i => romance.transform.Find("Item" + i).GetComponent<LordAmbermaze.CellHighlight.BlinkUIElement>().enabled));
        // Of the two presents found, one was given, so one heart is lit and the second is off. The
        // exclamation marks the present still waiting.
        Assert.Equal((true, false, true), (On(romance, "Blum/Heart0"), On(romance, "Blum/Heart1"),
            On(romance, "Blum/Exclamation")));
        // Varion has no counters, so a question mark is shown in place of the character.
        Assert.True(On(romance, "Varion/Question") && !On(romance, "Varion/Char"));

        Press("TabRight");
        Assert.True(mapTab.GetBool("show"));
        // Only the portal room is open, so only the portal hint shows.
        Assert.Equal((true, false), (On(mapTab, "PortalHint"), On(mapTab, "ChestHint")));
        // The skills tab: the skills' cards by kind (the lightning the shop sells among the common ones), each showing its skill.
        Press("TabRight");
        var skills = Tab("Skills");
        Assert.True(skills.GetBool("show") && !mapTab.GetBool("show"));
        // The tab counts one card under Sword, one under Bow and three under Common.
        Assert.Equal((1, 1, 3), (skills.transform.Find("Sword").childCount, skills.transform.Find("Bow").childCount, skills.transform.Find("Common").childCount));
        var wide = skills.transform.Find("Sword").GetChild(0).Find("Card");
        // The sword card shows skill 16's sprite and is selected when the tab is entered.
        Assert.Same(GameMaster.PlayerSystem.SkillsManager.GetSkill(16).Sprite, wide.GetComponent<Image>().sprite);
        Assert.True(On(wide, "Selected"));
        Press("TabRight");
        Assert.True(armour.GetBool("show"));

        // Back closes the window, sets time back to 1 and lifts the player block.
        Press("Back");
        Assert.Equal((1f, false, false), (Time.timeScale, armour.GetBool("show"), CommonBlocker.IsBlocked(CommonBlocks.Player)));
        // Map opens the window on its map tab.
        Press("Map");
        // The map key opens the same window directly on its map tab, leaving the armour tab
        // hidden.
        Assert.True(mapTab.GetBool("show") && !armour.GetBool("show"));
    }

    /// <summary>
    /// Every skill built here is bought for 5 coin gold and can be used once per room. Any upgrades
    /// are attached in the order given.
    /// </summary>
    private static SkillConfig SkillConfig(int id, SkillType type, params SkillUpgradeConfig[] upgrades)
    {
        var config = ScriptableObject.CreateInstance<SkillConfig>();
        (config.Id, config.SkillType, config.SkillObtainType, config.Sprite) = (id, type, SkillObtainType.Bought, Blank());
        config.Price = new Price(StorageType.Coins, ResType.Gold, 5);
        config.SkillCooldownConfig = new SkillCooldownConfig { MaxUsesInRoom = 1 };
        config.Upgrades = upgrades;
        return config;
    }

    [Fact]
    public void SkillShopBuysAndUpgradesAfterAConfirm()
    {
        // The input object is kept across scene loads.
        Object.DontDestroyOnLoad(new GameObject("Input").AddComponent<Rewired.InputManager>().gameObject);
        // One shield upgrade that costs 3 and adds a charge; later the room charges go from 1 to
        // 2.
        var upgrade = new SkillUpgradeConfig { Id = 1, Price = new Price(StorageType.Coins, ResType.Gold, 3), UpgradeDescription = "ShieldUpgrade", Reward = new Reward("P::shield_upgraded"), PermanentEffectReward = new PermanentEffectReward(),
            SkillUpgradeEffect = new SkillUpgradeEffect { AddCharges = 1 } };
        var configs = Inactive("SkillConfigs");
        // Three skills: sword 16, bow 11, and common shield 9, which carries the upgrade.
        Set(configs.AddComponent<SkillConfigs>(), ("_skillConfig", new[] { SkillConfig(16, SkillType.Sword), SkillConfig(11, SkillType.Bow), SkillConfig(9, SkillType.Common, upgrade) }));
        configs.SetActive(true);
        // The sword and the bow are owned from the start, so the shield is the only skill left to
        // buy.
        Storage.Instance.DataS.SkillsState.OnBought(16);
        Storage.Instance.DataS.SkillsState.OnBought(11);
        var shop = Ui("SkillsShop", null, false);
        shop.AddComponent<Animator>();
        // The card and button prefabs come from the scene-building helpers. For the buttons, the
        // first child of the built prefab is what the shop receives.
        var cardPrefab = Host.CreatePrefab("Skill");
        cardPrefab.AddComponent<RectTransform>();
        GameScenes.SkillCard<SkillSetupEl>(cardPrefab.transform);
        var buttonsPrefab = Host.CreatePrefab("SkillButtons");
        buttonsPrefab.AddComponent<RectTransform>();
        GameScenes.SkillButtons(buttonsPrefab.transform);
        // A separate card on the shop is used as the approve card during the confirm step.
        var approve = GameScenes.SkillCard<SkillSetupEl>(shop.transform);
        var approveObj = Ui("Approve", shop.transform, false);
        Set(shop.AddComponent<SkillsSetup2>(), ("_skillPrefab", cardPrefab), ("_skillButtonsPrefab", buttonsPrefab.transform.GetChild(0).gameObject),
            ("_swordSection", Ui("Sword", shop.transform).transform), ("_bowSection", Ui("Bow", shop.transform).transform), ("_commonSection", Ui("Common", shop.transform).transform),
            ("_slotsGroup", new SkillSlotGroup[0]), ("butonTransform", Ui("ButtonsPanel", shop.transform).transform), ("approveObjs", new[] { approveObj }),
            ("approveCardTransform", approve.transform), ("approveSkillSetupEl", approve.GetComponent<SkillSetupEl>()),
            ("approvedButtons", GameScenes.SkillButtons(shop.transform)), ("monologText", Text("Monolog", shop.transform)));
        shop.SetActive(true);
        Settle();

        // The merchant's event opens the shop; its animation ends in OnOpened, which hands it the input.
        EventManager.TriggerEvent(EventList.OpenSkillsShop);
        // OnOpened is called by hand after the open event, and from then on the shop keeps time
        // paused.
        shop.GetComponent<SkillsSetup2>().OnOpened();
        Settle();
        Assert.Equal(0f, Time.timeScale);
        // The shield is the first card in the common section, and two presses to the right bring
        // the selection onto it.
        var shield = shop.transform.Find("Common").GetChild(0).Find("Card");
        Press("MoveHorizontal+");
        Press("MoveHorizontal+");
        Assert.True(On(shield, "Selected"));
        // One of the button rows under ButtonsPanel has its Buy button active.
        Assert.Contains(shop.transform.Find("ButtonsPanel").Cast<Transform>(), b => On(b, "BuyButton"));

        // Without the gold the confirmed buy is refused (a wrong operation); Back drops the confirm.
        var refused = 0;
        // Counts WrongOperation events, which are raised when a confirmed buy cannot be paid.
        EventManager.StartListening(EventList.WrongOperation, () => refused++);
        // The first Use opens the confirm. The second tries to pay 5 gold with none in store, is
        // refused, and closes the confirm.
        Press("Use");
        Assert.True(approveObj.activeSelf);
        Press("Use");
        Assert.False(approveObj.activeSelf || GameMaster.PlayerSystem.SkillsManager.GetSkill(9).IsUnlocked);
        Assert.Equal(1, refused);
        // With 10 gold, Use opens the confirm and Back dismisses it, so nothing is bought.
        Storage.Instance.Assign(StorageType.Coins, ResType.Gold, 10);
        Press("Use");
        Press("Back");
        Assert.False(approveObj.activeSelf || GameMaster.PlayerSystem.SkillsManager.GetSkill(9).IsUnlocked);

        // Two Uses confirm the buy: the shield is unlocked and 10 − 5 = 5 gold remains. The first
        // upgrade marker appears, but its Romb stays off.
        Press("Use");
        Press("Use");
        Assert.True(GameMaster.PlayerSystem.SkillsManager.GetSkill(9).IsUnlocked);
        Assert.Equal(5f, Storage.Instance.get(StorageType.Coins, ResType.Gold));
        Assert.Equal(new[] { true, false, false }, Enumerable.Range(0, 3).Select(i => shield.Find("Upgrade" + i).gameObject.activeSelf));
        Assert.False(On(shield, "Upgrade0/Romb"));
        // The next confirmed pair buys upgrade 1, leaving 5 − 3 = 2 gold and raising the room
        // charges to 1 + 1 = 2. The marker's Romb then turns on.
        Press("Use");
        Press("Use");
        Assert.Equal((2f, 2), (Storage.Instance.get(StorageType.Coins, ResType.Gold), GameMaster.PlayerSystem.SkillsManager.GetSkill(9).Cooldown.ChargesInRoom));
        Assert.True(On(shield, "Upgrade0/Romb"));
        // Nothing left to buy: Use asks no confirm; Back closes the shop.
        Press("Use");
        Assert.False(approveObj.activeSelf);
        // Closing restores the time scale to 1 and lifts the player block taken when the shop
        // opened.
        Press("Back");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.Player));
    }

    [Fact]
    public void TheSkillsMenuShowsEachSkillUnderItsKindAndClosesWithBack()
    {
        Object.DontDestroyOnLoad(new GameObject("Input").AddComponent<Rewired.InputManager>().gameObject);
        var configs = Inactive("SkillConfigs");
        Set(configs.AddComponent<SkillConfigs>(), ("_skillConfig", new[] { SkillConfig(16, SkillType.Sword), SkillConfig(9, SkillType.Common) }));
        configs.SetActive(true);
        // The prefab is the buttons object with a card built inside it. In the menu each card
        // therefore sits two levels below its section, which is what the parent.parent check
        // reads.
        var prefab = Host.CreatePrefab("Skill");
        prefab.AddComponent<RectTransform>();
        var buttons = GameScenes.SkillButtons(prefab.transform);
        GameScenes.SkillCard<SkillSetupEl>(buttons.transform);
        var menu = Ui("Skills", null, false);
        menu.AddComponent<Animator>();
        // One slot entry with id 2 and its image.
        var slot = Ui("Slot", menu.transform).AddComponent<SkillSlotSetupUI>();
        Set(slot, ("_slotId", 2), ("_image", Ui("Image", slot.transform).AddComponent<Image>()));
        Set(menu.AddComponent<SkillsSetup>(), ("_skillPrefab", buttons), ("_swordSection", Ui("Sword", menu.transform).transform),
            ("_bowSection", Ui("Bow", menu.transform).transform), ("_commonSection", Ui("Common", menu.transform).transform), ("_skillSlotsUI", new[] { slot }));
        menu.SetActive(true);
        Settle();

        // The admin panel's skills button raises OpenSkills.
        EventManager.TriggerEvent(EventList.OpenSkills);
        var setup = menu.GetComponent<SkillsSetup>();
        // GetSkill finds a card by skill id, and each card holds its skill's type.
        Assert.Equal((SkillType.Sword, SkillType.Common), (setup.GetSkill(16).SkillType, setup.GetSkill(9).SkillType));
        Assert.Equal(("Sword", "Common"), (setup.GetSkill(16).transform.parent.parent.name, setup.GetSkill(9).transform.parent.parent.name));
        // Opening the menu blocks the player, and Back lifts the block.
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.Player));
        Press("Back");
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.Player));
        // Once the menu is gone the event blocks nothing.
        Object.Destroy(menu);
        // One frame lets the destroy complete. The event raised after that no longer blocks the
        // player.
        Host.Frame();
        EventManager.TriggerEvent(EventList.OpenSkills);
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.Player));
    }

    /// <summary>The statue cards' panel as the shop and the tab hold it: five cards in a row, the approve card, the page dots and the
    /// carousel's sliding strip.</summary>
    private static StatueCardsPanel StatuePanel(Transform window)
    {
        // The prefab card is the template for every card in the row.
        var card = Host.CreatePrefab("StatueCard");
        card.AddComponent<RectTransform>();
        var statueCard = card.AddComponent<StatueCard>();
        // Every toggled child the StatueCard needs is created with the leading underscore stripped
        // from its field name. That is how the _boughtObj field becomes the child named boughtObj
        // that the tests read.
        Set(statueCard, new[] { "highlight", "_actionButton", "_actionButtonActive", "_actionButtonBuilded", "_approveObj", "_boughtObj", "_blockedObj" }
            .Select(f => (f, (object)Ui(f.TrimStart('_'), card.transform))).Append(("_defaultSrpite", Blank())).ToArray());
        (statueCard.Description, statueCard.Image) = (Text("Description", card.transform), Ui("Image", card.transform).AddComponent<Image>());
        var panel = Ui("Cards", window, false);
        // The approve card is a copy of the prefab inside the panel. Instantiate names it
        // StatueCard(Clone), and the tests look it up by that name.
        var approve = Object.Instantiate(card, panel.transform).GetComponent<StatueCard>();
        // Pagination makes its page dots from this prefab, each with an On and an Off child.
        var page = Host.CreatePrefab("Page");
        Set(page.AddComponent<LordAmbermaze.PaginationElement>(), ("activeObj", Ui("On", page.transform)), ("inactiveObj", Ui("Off", page.transform)));
        var pages = Ui("Pages", panel.transform).AddComponent<LordAmbermaze.Pagination>();
        pages.pagePrefab = page;
        // The transition's Strip child is the carousel's sliding part.
        var strip = Ui("Transition", panel.transform);
        Set(strip.AddComponent<StatuesTransition>(), ("panel", Ui("Strip", strip.transform).transform));
        // The panel gets the card prefab, the approve card, the pages, the Row that holds the
        // visible cards and the transition, and it is activated only after all of these are set.
        var cards = panel.AddComponent<StatueCardsPanel>();
        cards.cardPrefab = card;
        Set(cards, ("approveObjs", new[] { approve.gameObject }), ("approveCard", approve), ("pagination", pages), ("_panel", Ui("Row", panel.transform).transform),
            ("_statuesTransition", strip.GetComponent<StatuesTransition>()));
        panel.SetActive(true);
        return cards;
    }

    [Fact]
    public void StatueCarouselLoopsAndBuyingSpendsThePriceAndClaimsTheReward()
    {
        Object.DontDestroyOnLoad(new GameObject("Input").AddComponent<Rewired.InputManager>().gameObject);
        var configs = Inactive("StatuesConfigs");
        // Six statues, ids 1 to 6. Each costs 2 coin gold, rewards a counter named after its id,
        // and has no block conditions.
        Set(configs.AddComponent<StatuesConfig>(), ("StatuesConfigs", Enumerable.Range(1, 6).Select(id => Asset<StatueConfig>(c =>
            (c.Id, c.Sprite, c.Description, c.Prices, c.Rewards, c.BlockCondition) = (id, Blank(), "statue" + id, new[] { new Price(StorageType.Coins, ResType.Gold, 2) },
                new[] { new Reward(StorageType.Counters, "statue-reward-" + id, 1) }, new Condition[0]))).ToArray()));
        configs.SetActive(true);
        var shop = Ui("StatuesShop", null, false);
        shop.AddComponent<Animator>();
        var panel = StatuePanel(shop.transform);
        shop.AddComponent<StatuesWindowShop>();
        shop.SetActive(true);
        Settle();
        // Shown lists the descriptions of the cards in the Row, in order.
        string[] Shown() => panel.transform.Find("Row").Cast<Transform>().Select(c => TextOf(c, "Description")).ToArray();
        // Selected returns the one card whose highlight is on; Single throws if there is none or
        // more than one.
        Transform Selected() => panel.transform.Find("Row").Cast<Transform>().Single(c => On(c, "highlight"));

        // The merchant's event opens the shop on the first statue, between the last and the second; the animation's end hands it the input.
        EventManager.TriggerEvent(EventList.OpenStatuesShop);
        // OnShow is called in place of the animation end. The shop pauses time and blocks the HUD.
        shop.GetComponent<StatuesWindowShop>().OnShow();
        Assert.Equal((0f, true), (Time.timeScale, CommonBlocker.IsBlocked(CommonBlocks.HUD)));
        // Five cards around the selection, with the slot before statue1 wrapping round to statue6.
        Assert.Equal(new[] { "statue6", "statue1", "statue2", "statue3", "statue4" }, Shown());
        Assert.Equal("statue1", TextOf(Selected(), "Description"));
        // Of the six page dots, the first three read as on.
        Assert.Equal(new[] { true, true, true, false, false, false }, panel.transform.Find("Pages").Cast<Transform>().Select(p => On(p, "On")));
        // Left of the first slides the strip round to the end: the last statue is selected.
        Press("MoveHorizontal-");
        // After one step left the strip slides to show statues 3 to 6 and then 1, and statue6 is
        // selected.
        Assert.Equal(new[] { "statue3", "statue4", "statue5", "statue6", "statue1" }, Shown());
        Assert.Equal("statue6", TextOf(Selected(), "Description"));

        // A confirmed buy without the gold is refused; with it the price is spent, the statue owned, its reward claimed.
        var refused = 0;
        // Counts the refusals.
        EventManager.StartListening(EventList.WrongOperation, () => refused++);
        // With no gold, Use then Use is refused once, and statue 6 is not owned.
        Press("Use");
        Press("Use");
        Assert.Equal((1, false), (refused, GameMaster.PlayerSystem.StatuesManager.HaveStatue(6)));
        // With 5 gold, the first Use shows the approve copy. The second pays 2, leaving 3, records
        // statue 6 as owned and sets its reward counter to 1.
        Storage.Instance.Assign(StorageType.Coins, ResType.Gold, 5);
        Press("Use");
        Assert.True(On(panel, "StatueCard(Clone)"));
        Press("Use");
        Assert.Equal((3f, true, 1f), (Storage.Instance.get(StorageType.Coins, ResType.Gold), GameMaster.PlayerSystem.StatuesManager.HaveStatue(6), Storage.Instance.get("statue-reward-6")));
        Assert.True(On(Selected(), "boughtObj"));
        // A further Use on the bought card opens no confirm, so the approve copy stays off.
        Press("Use");
        Assert.False(On(panel, "StatueCard(Clone)"));
        // Back unpauses time and lifts the HUD block.
        Press("Back");
        Assert.Equal((1f, false), (Time.timeScale, CommonBlocker.IsBlocked(CommonBlocks.HUD)));

        // The tab shows the same cards in the tabbed window.
        var window = Ui("Window", null, false);
        // The tab lives under a window that holds ComplexWindow, and its panel is built the same
        // way as the shop's.
        var tab = Ui("Statues", window.transform);
        tab.AddComponent<Animator>();
        var tabPanel = StatuePanel(tab.transform);
        Set(tab.AddComponent<StatuesWindow>(), ("moveTransform", tab.transform), ("highlight", Ui("Highlight", tab.transform)));
        window.AddComponent<AZ.ComplexWindow>();
        window.SetActive(true);
        Settle();
        // UseItem opens the window on this tab, which lists statue6 as bought from the same
        // ownership state.
        Press("UseItem");
        Assert.True(tab.GetComponent<Animator>().GetBool("show"));
        Assert.Contains(tabPanel.transform.Find("Row").Cast<Transform>(), c => TextOf(c, "Description") == "statue6" && On(c, "boughtObj"));
    }

    [Fact]
    public void DangerBannerShowsOnceOnEnteringADangerRoom()
    {
        LoadRoom();
        ((LevelConfig)Get(LevelManager.Instance, "_levelConfig")).MarksConfig = Asset<MarksConfig>(m => m.Data = new[]
            { new RoomMark(1, new[] { new MarkInfo(MarkType.Danger) }, new RoomLock[0], new Condition[0]) });
        // The cutscene queue and the header are both kept across scene loads.
        var queue = new GameObject("StartCutscenes").AddComponent<LordAmbermaze.UI.Tutor.StartCutscenesManager>();
        Object.DontDestroyOnLoad(queue.gameObject);
        var header = Ui("LevelHeader", null, false);
        var text = Text("Danger", header.transform);
        Set(header.AddComponent<LordAmbermaze.UI.LevelHeaders.LevelHeader>(), ("_textMeshDanger", text));
        Object.DontDestroyOnLoad(header);
        header.SetActive(true);
        Settle();
        // Before any room has been entered, the danger text is hidden.
        Assert.False(text.gameObject.activeSelf);

        // Entering room 1 (a danger room) queues the banner: it pops in holding the screen, then fades and is marked as met.
        LevelManager.Instance.InstantTeleport(Vector2Int.zero);
        // 0.8 s after teleporting into the danger room, the text is showing at nearly full alpha
        // and the ScreenFade block holds the screen.
        Host.Run(0.8f);
        Assert.True(text.gameObject.activeSelf && text.color.a > 0.9f);
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.ScreenFade));
        // After another 3 s and a Settle, the text has faded to alpha 0 and the block is lifted.
        Host.Run(3f);
        Settle();
        Assert.Equal((0f, false), (text.color.a, CommonBlocker.IsBlocked(CommonBlocks.ScreenFade)));
        // The stored key is the room's reward prefix with "danger" appended, and its value is 1.
        Assert.Equal(1f, Storage.Instance.get(StorageType.Shared, LevelManager.Instance.RoomRewardStr + "danger"));
        // A second entry into the same room shows nothing, because the stored entry stops the
        // banner from repeating.
        LevelManager.Instance.InstantTeleport(Vector2Int.zero);
        Host.Run(0.8f);
        Assert.Equal((0f, false), (text.color.a, CommonBlocker.IsBlocked(CommonBlocks.ScreenFade)));
    }

    [Fact]
    public void AdminPanelOpensForTestersAndItsDropdownsSetTheAdminSettings()
    {
        Object.DontDestroyOnLoad(new GameObject("Input").AddComponent<Rewired.InputManager>().gameObject);
        // Tester mode is switched on here, and Dispose switches it back off.
        AdminSettings.IS_FOR_TESTERS = true;
        var armours = Inactive("ArmorConfigs");
        // Two rings for the artifact dropdown, named ring1 and ring2.
        armours.AddComponent<ArmorConfigs>()._armorConfigs = new[] { RingConfig(1), RingConfig(2) };
        Object.DontDestroyOnLoad(armours);
        armours.SetActive(true);
        var admin = Ui("Admin", null, false);
        Object.DontDestroyOnLoad(admin);
        var panel = Ui("Panel", admin.transform);
        Set(admin.AddComponent<AdminWindow>(), ("panel", panel));
        var levels = Ui("Levels", panel.transform, false);
        var dropdown = levels.AddComponent<TMP_Dropdown>();
        var presets = levels.AddComponent<BiomDropdown>();
        // Option 0 is a plain new game. Option 1 loads custom room 2 of biome 0, level 0.
        presets.dropdownOptions = new[]
        {
            new DropdownOption { Name = "New game", LoadCustomLevel = false },
            new DropdownOption { Name = "Room 2", Biom = 0, Level = 0, Room = 2, LoadCustomLevel = true, LoadCustomRoom2 = true },
        };
        presets.customRoomInputs = Ui("CustomRoom", levels.transform, false);
        // The dropdown's change event is forwarded to the preset handler, so setting the value
        // runs OnChange.
        dropdown.onValueChanged.AddListener(_ => presets.OnChange());
        levels.SetActive(true);
        var artifacts = Ui("Artifacts", panel.transform, false);
        artifacts.AddComponent<TMP_Dropdown>();
        artifacts.AddComponent<ArtifactDropdown>();
        artifacts.SetActive(true);
        admin.SetActive(true);
        Settle();
        // Before opening: the panel is closed, the cursor is locked and no custom level is set.
        Assert.Equal((false, CursorLockMode.Locked, false), (panel.activeSelf, Cursor.lockState, AdminSettings.LoadCustomLevel));

        // The panel's lists fill when it first opens.
        Press("OpenAdmin");
        // OpenAdmin shows the panel and frees the cursor. The artifact list is filled from the
        // armour configs on this first opening.
        Assert.Equal((true, CursorLockMode.None, true), (panel.activeSelf, Cursor.lockState, Cursor.visible));
        Assert.Equal(new[] { "ring1", "ring2" }, artifacts.GetComponent<TMP_Dropdown>().options.Select(o => o.text));
        // Choosing option 1 copies biome 0, level 0 and room 2 into the admin settings, turns on
        // custom loading and comic skipping, and shows the custom room inputs.
        dropdown.value = 1;
        Assert.Equal((0, 0, 2, true, true, true), (AdminSettings.BiomNum, AdminSettings.LevelNum, AdminSettings.RoomScene, AdminSettings.LoadCustomLevel,
            AdminSettings.SkipStartComics, presets.customRoomInputs.activeSelf));

        // A new game starts in the chosen room.
        GameScenes.Register();
        // Loading Init with these settings starts in room 2, which has a checkpoint.
        SceneManager.LoadScene("Init");
        Host.Run(1f);
        Assert.Equal(2, LevelManager.Instance.CurRoom);
        Assert.NotNull(GameObject.Find("Room/Checkpoint"));

        // Index 1 is ring2, and claiming it makes it the worn ring.
        artifacts.GetComponent<TMP_Dropdown>().value = 1;
        artifacts.GetComponent<ArtifactDropdown>().ClaimArmor();
        Assert.Equal(2, GameMaster.PlayerSystem.ArmorManager.GetCategory(ArmorType.ring).WearedArmor.Id);
        var window = admin.GetComponent<AdminWindow>();
        // AddGold puts 4 into session gold, and ActivateEstus unlocks the flask.
        window.AddGold(4);
        window.ActivateEstus();
        Assert.Equal((4f, true), (Storage.Instance.get(StorageType.Session, ResType.Gold), PlayerState.IsEstusActive()));
        var shops = 0;
        EventManager.StartListening(EventList.OpenSkillsShop, () => shops++);
        // SetSkillsShop raises OpenSkillsShop once, closes the panel and locks the cursor again.
        window.SetSkillsShop();
        Assert.Equal((1, false, CursorLockMode.Locked), (shops, panel.activeSelf, Cursor.lockState));
    }

    [Fact]
    public void HudShowsTheWornArmourWithItsDurabilityAndTheHeldItem()
    {
        LoadRoom();
        // The list of worn pieces: a card per piece with its durability bar.
        var element = Host.CreatePrefab("Armor");
        element.AddComponent<RectTransform>();
        var piece = Ui("Piece", element.transform);
        Set(element.AddComponent<ArmorUiElement>(), ("_highlightImage", Ui("Highlight", element.transform).AddComponent<Image>()), ("_armorTransform", piece.transform),
            ("_button", Ui("Button", element.transform)), ("_image", Ui("Image", piece.transform).AddComponent<Image>()), ("_textMesh", Text("Description", element.transform)));
        Set(element.AddComponent<LordAmbermaze.UI.Toggles.ImageToggle>(), ("_image", Ui("Selected", element.transform).AddComponent<Image>()));
        GameScenes.DurabilityBar(element.transform);
        // ArmorManagerUI fills this container with one card for each worn piece.
        var worn = Ui("Armors", GameObject.Find("Canvas/HUD").transform, false);
        Set(worn.AddComponent<ArmorManagerUI>(), ("_armorUiElementPrefab", element), ("_armorsContainer", worn.transform));
        worn.SetActive(true);
        Settle();
        // The HUD's ring icon starts with its image disabled and no durability bar.
        var icon = GameObject.Find("Canvas/HUD/ringIcon");
        Assert.False(icon.GetComponent<Image>().enabled || On(icon, "Durability/Bar"));

        var ring = Ring(1);
        // Taking the ring puts its sprite on the icon and on a card named "Created Armor - 1",
        // with the card's button on.
        GameMaster.PlayerSystem.ArmorManager.TakeArmor(ring, Vector2.zero);
        Assert.True(icon.GetComponent<Image>().enabled && On(icon, "Durability/Bar"));
        Assert.Same(ring.Sprite, icon.GetComponent<Image>().sprite);
        var card = GameObject.Find("Canvas/HUD/Armors/Created Armor - 1").transform;
        Assert.Same(ring.Sprite, card.Find("Piece/Image").GetComponent<Image>().sprite);
        Assert.True(On(card, "Button"));
        // Three uses: two delimiters, the bar full; each use shakes the card and shortens both bars; the last use turns them red.
        var bars = new[] { icon.transform, card }.Select(t => t.Find("Durability/Bar/Fill").GetComponent<Image>()).ToArray();
        // A durability of 3 draws two delimiters on the bar.
        Assert.Equal(2, icon.transform.Find("Durability/Bar").Cast<Transform>().Count(t => t.name.StartsWith("Delimiter") && t.gameObject.activeSelf));
        Assert.All(bars, bar => Assert.Equal(1f, bar.fillAmount));
        // After one use, 2 of 3 remain, so both bars fill to 2/3 and stay white. The second use
        // leaves 1 and turns both bars red.
        ring.OnUse();
        Settle();
        Assert.All(bars, bar => Assert.Equal(2f / 3f, bar.fillAmount, 3));
        Assert.All(bars, bar => Assert.Equal(Color.white, bar.color));
        ring.OnUse();
        Assert.All(bars, bar => Assert.Equal(Color.red, bar.color));

        // The held item's icon follows the item in hand.
        var item = GameObject.Find("Canvas/HUD/Item").GetComponent<Image>();
        Assert.False(item.enabled);
        // An item config with id 1, a blank sprite and an effect prefab.
        var config = Asset<LordAmbermaze.Consumables.Items.ItemsList.ItemConfig>(c => (c.Id, c.Sprite, c.Effect) = (1, Blank(), Host.CreatePrefab("Effect")));
        // Taking the item shows its sprite on the HUD item icon.
        GameMaster.PlayerSystem.ItemsManager.TakeItem(new LordAmbermaze.Consumables.Items.Item(config), Vector2.zero);
        Assert.True(item.enabled);
        Assert.Same(config.Sprite, item.sprite);
    }

    /// <summary>
    /// Builds the indicator on an inactive object, fills the listed fields, and activates it only
    /// afterwards.
    /// </summary>
    private static T Indicator<T>(string name, params (string, object)[] fields) where T : MonoBehaviour
    {
        var go = Inactive(name);
        var indicator = Set(go.AddComponent<T>(), fields);
        go.SetActive(true);
        return indicator;
    }

    [Fact]
    public void FloatingTextsAndFlashesShowOnTheirEvents()
    {
        // A prefab label that the text indicator draws its words from.
        var label = Host.CreatePrefab("Label");
        label.AddComponent<TextMeshPro>();
        label.AddComponent<SpriteRenderer>();
        var texts = Indicator<PlayerTextIndicator>("PlayerText", ("_textMeshObj", label));
        var fullHp = Indicator<FullHpIndicator>("FullHp", ("_textMesh", new GameObject("Text").AddComponent<TextMeshPro>()));
        var estus = Indicator<EstusRestoreIndicator>("Estus", ("_textMesh", new GameObject("Text").AddComponent<TextMeshPro>()));
        var goldText = Text("Gold", null);
        // The gold flash turns the text red, with each transition lasting 0.2 s.
        Indicator<GoldColorIndicator>("GoldFlash", ("_image", Ui("Icon").AddComponent<Image>()), ("_textMesh", goldText),
            ("_indicatorColor", Color.red), ("_transitionDuration", 0.2f));
        Settle();
        // Reads an indicator's private _textMesh through Get.
        TextMeshPro Shown(MonoBehaviour indicator) => (TextMeshPro)Get(indicator, "_textMesh");

        // A hero's event lifts its word over the hero from the pool, which takes it back when it has faded.
        EventManager.TriggerEvent(EventList.Miss);
        // 0.4 s after Miss, the word shows under the text indicator at full alpha.
        Host.Run(0.4f);
        var word = texts.transform.GetChild(0);
        Assert.Equal(("Miss", 1f), (word.GetComponent<TextMeshPro>().text, word.GetComponent<TextMeshPro>().color.a));
        // Once it has faded the word goes inactive. Vulnerable then reuses the same object, so the
        // indicator still has exactly one child.
        Settle();
        Assert.False(word.gameObject.activeSelf);
        EventManager.TriggerEvent(EventList.Vulnerable);
        Host.Run(0.4f);
        Assert.Equal("Vulnerable", word.GetComponent<TextMeshPro>().text);
        Assert.Equal(1, texts.transform.childCount);

        // FullHp shows its text at alpha 1, and after a Settle the text is back at 0.
        EventManager.TriggerEvent(EventList.FullHp);
        Host.Run(0.4f);
        Assert.Equal(1f, Shown(fullHp).color.a);
        Settle();
        Assert.Equal(0f, Shown(fullHp).color.a);
        // The estus flask's text shows only once the flasks are unlocked.
        EventManager.TriggerEvent(EventList.EstusRestored);
        // Before the flask is unlocked, the estus text stays at alpha 0.
        Host.Run(0.4f);
        Assert.Equal(0f, Shown(estus).color.a);
        // Once the estus flag is claimed, the same event brings the text up to 1.
        new Reward(StorageType.Global, "P::estus_active", 1f).Claim();
        EventManager.TriggerEvent(EventList.EstusRestored);
        Host.Run(0.4f);
        Assert.Equal(1f, Shown(estus).color.a);

        // A refused purchase flashes the gold counter twice, also while the game is paused.
        Time.timeScale = 0f;
        // With time paused, WrongOperation still flashes the gold text, checked at 0.2 s steps:
        // red, then normal, then red.
        EventManager.TriggerEvent(EventList.WrongOperation);
        foreach (var red in new[] { true, false, true })
        {
            Host.Run(0.2f);
            Assert.Equal(red, goldText.color.g < 0.05f && goldText.color.r > 0.95f);
        }
    }

    [Fact]
    public void ArmourTabSelectorsPagesAndEmptyPanelsFollowTheWornArmour()
    {
        // One ring is taken before the tab is opened.
        LoadRoom();
        var rings = GameMaster.PlayerSystem.ArmorManager;
        rings.TakeArmor(Ring(1), Vector2.zero);
        var tab = GameObject.Find("Canvas/Window").transform.Find("Armor");
        // Dots reads the active page dots under the ring panel, and Framed names the panels whose
        // Frame is on.
        bool[] Dots() => tab.Find("ring/Pages").Cast<Transform>().Where(p => p.gameObject.activeSelf).Select(p => On(p, "On")).ToArray();
        string Framed() => string.Join(",", tab.Cast<Transform>().Where(p => p.Find("Frame")?.gameObject.activeSelf == true).Select(p => p.name));

        // Opening the tab frames the ring panel and shows a single page dot.
        Press("UseItem");
        Assert.Equal(new[] { true }, Dots());
        Assert.Equal("ring", Framed());
        // A kind with nothing worn shows its empty panel.
        Assert.Equal((true, false), (On(tab, "amulet/Dummy"), On(tab, "amulet/Icon")));
        // Moving right with only one ring keeps ring 1 worn.
        Press("MoveHorizontal+");
        Assert.Equal(1, rings.GetCategory(ArmorType.ring).WearedArmor.Id);
        // MoveVertical- moves the frame to amulet, and two MoveVertical+ presses from there reach
        // potion.
        Press("MoveVertical-");
        Assert.Equal("amulet", Framed());
        Press("MoveVertical+");
        Press("MoveVertical+");
        Assert.Equal("potion", Framed());
        Press("Back");

        // Two more rings: three page dots on the next opening; left of the first goes round to the last, which is worn.
        rings.TakeArmor(Ring(2), Vector2.zero);
        // With rings 1 to 3 taken, the next opening shows three dots with the first one on.
        rings.TakeArmor(Ring(3), Vector2.zero);
        Press("UseItem");
        Assert.Equal(new[] { true, false, false }, Dots());
        // The frame returns to the ring panel. Moving left from the first ring wraps to ring 3,
        // which becomes worn and turns its dot on, and its description ends with ring3 on a new
        // line.
        Press("MoveVertical-");
        Assert.Equal("ring", Framed());
        Press("MoveHorizontal-");
        Assert.Equal(3, rings.GetCategory(ArmorType.ring).WearedArmor.Id);
        Assert.Equal(new[] { false, false, true }, Dots());
        Assert.EndsWith("\nring3", TextOf(tab, "ring/Description"));
    }
    [Fact]
    public void RoomTwosMerchantOpensTheSkillShopAndItsExitTheStatisticsScreen()
    {
        LoadRoom();
        // Teleporting to grid (1, 0) enters room 2. After 1 s, that room's statistics screen
        // exists.
        LevelManager.Instance.InstantTeleport(Vector2Int.right);
        Host.Run(1f);
        var finish = GameObject.Find("Room/StatisticsCanvas/LevelFinish");

        // Poking the merchant below the hero opens the shop; its show clip's end hands it the input, and Back closes it.
        Press("MoveVertical-");
        // Pressing down pokes the merchant, which pauses time and blocks the player; Back releases
        // both.
        Assert.Equal((0f, true), (Time.timeScale, CommonBlocker.IsBlocked(CommonBlocks.Player)));
        Press("Back");
        Assert.Equal((1f, false), (Time.timeScale, CommonBlocker.IsBlocked(CommonBlocks.Player)));

        // The way out on the left: the departure, then the statistics; when they close, the session gold is paid and the level starts again.
        Press("MoveHorizontal-");
        // 1.2 s after leaving by the left, the statistics screen shows under a ScreenFade block.
        Host.Run(1.2f);
        Assert.True(finish.GetComponent<Animator>().GetBool("show") && CommonBlocker.IsBlocked(CommonBlocks.ScreenFade));
        // One Use reveals the lines and the next closes the screen. 2 s later the level has
        // restarted in room 1 and session gold reads 30.
        Press("Use");
        Press("Use");
        Host.Run(2f);
        Assert.Equal((1, 30f), (LevelManager.Instance.CurRoom, Storage.Instance.get(StorageType.Session, ResType.Gold)));
    }

    [Fact]
    public void MiniMapFollowsTheRoomAndTheMapsPortalListTravelsToACompletedPortalRoom()
    {
        // The start's level, with room 1 a portal room too.
        Object.DontDestroyOnLoad(new GameObject("Input").AddComponent<Rewired.InputManager>().gameObject);
        // Register sets up the start's scenes and biome config, and room 1 gets a portal mark
        // placed in front of the existing marks.
        GameScenes.Register();
        // The biome config is a private static field of GameScenes, read here through reflection.
        var level = ((GameBiomsConfig)typeof(GameScenes).GetField("_bioms", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Bioms[0].Levels[0];
        level.MarksConfig.Data = level.MarksConfig.Data.Prepend(new RoomMark(1, new[] { new MarkInfo(MarkType.Portal) }, new RoomLock[0], new Condition[0])).ToArray();
        SceneManager.LoadScene("Init");
        Host.Run(1f);
        var map = GameObject.Find("Canvas/MapManager").transform;
        // MiniMap gives the map's offset from the level's start position, rounded to 2 places.
        var (miniMap, slide, panel) = (map.Find("MiniMap/Map"), map.Find("MiniMap"), map.Find("MapList/Panel"));
        (float, float) MiniMap() => ((float)Math.Round(miniMap.localPosition.x - level.MiniMapStartPos.x, 2), (float)Math.Round(miniMap.localPosition.y - level.MiniMapStartPos.y, 2));
        // When the hero arrives in room 1 the offset is zero.
        Assert.Equal((0f, 0f), MiniMap());

        // Room 1's right gate saves as the hero leaves through it (Up, Right six times): the game's checkpoint saver
        // completes room 1. Room 2 at grid (1, 0): the map moves a room step left; Right, Down takes the hero onto its
        // checkpoint portal, which completes room 2.
        Set(GameObject.Find("Room/RightGate").GetComponent<LordAmbermaze.ScenesManagement.PortalWithCutscene>(), "_autoSave", true);
        // One press up and six presses right take the hero out through the right gate, with
        // autosave switched on.
        foreach (var axis in new[] { "MoveVertical+" }.Concat(Enumerable.Repeat("MoveHorizontal+", 6)))
            Press(axis);
        Host.Run(1f);
        // The map has moved left by one room step.
        Assert.Equal((-147.05f, 0f), MiniMap());
        // Right and then down take the hero onto room 2's checkpoint portal.
        Press("MoveHorizontal+");
        Press("MoveVertical-");
        Host.Run(1f);
        // Map opens the list, and 0.5 s later the mini-map has slid out.
        Press("Map");
        Host.Run(0.5f);
        // The mini-map slides away; the list shows both completed rooms.
        Assert.Equal(1055f, slide.localPosition.x, 1);
        // The list panel and its first two entries, the two completed rooms, are active.
        Assert.Equal((true, true, true), (panel.gameObject.activeSelf, panel.GetChild(0).gameObject.activeSelf, panel.GetChild(1).gameObject.activeSelf));

        // Use picks room 1: the hero leaves by the portal, and arrives once the window is closed.
        Press("Use");
        // Use picked room 1, and Back closes the window. Within 2 s the hero arrives by teleport,
        // the list is hidden, and the map is back at zero offset and slid in.
        Press("Back");
        Host.Run(2f);
        Assert.Equal((1, SceneTransitionType.Teleport, false), (LevelManager.Instance.CurRoom, GameMaster.LastTransitionType, panel.gameObject.activeSelf));
        Assert.Equal((0f, 0f), MiniMap());
        Assert.Equal(786.7f, slide.localPosition.x, 1);
    }
}

// The HUD over the rooms, in "Gameplay": the hero's hearts, mana pips, arrow and estus counters, gold, worn armour with its
// durability bar and the held item,
// the tabbed window (UseItem, Map) with its armour, romance, map and skills tabs, and the skill shop,
// built from the game's own widgets; art is blank.
using System.Linq;
using LordAmbermaze;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.UI;
using LordAmbermaze.UI.Armors;
using LordAmbermaze.UI.Indicators;
using LordAmbermaze.UI.Skills;
using LordAmbermaze.UI.Map;
using LordAmbermaze.UI.ProgressBar;
using LordAmbermaze.UI.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    /// <summary>
    /// Each system is built under an inactive node and turned on only after its fields are set, so
    /// its OnEnable and Start find them filled.
    /// </summary>
    private static void Hud(Transform canvas)
    {
        var hud = UiNode("HUD", canvas);

        // One heart or pip: an image the heart changer fills, read by the HpHeart or ManaPoint beside it.
        GameObject Pip(string name, System.Type reader)
        {
            // The pip is made as a prefab, and HeartChanger's _renderer is the pip's own Image.
            var pip = Host.CreatePrefab(name);
            pip.AddComponent<RectTransform>();
            Set(pip.AddComponent<HeartChanger>(), "_renderer", pip.AddComponent<Image>());
            pip.AddComponent(reader);
            return pip;
        }

        var hearts = Inactive("Hearts", hud);
        // Both heart prefabs come from the same builder but are separate objects.
        Set(hearts.AddComponent<HpSystem>(), "_heartPrefab", Pip("Heart", typeof(HpHeart)));
        Set(hearts.GetComponent<HpSystem>(), "_overHpHeartPrefab", Pip("OverHpHeart", typeof(HpHeart)));
        // Hearts are spawned under the Hearts node itself.
        Set(hearts.GetComponent<HpSystem>(), "_heartsContainer", hearts.transform);
        hearts.SetActive(true);

        var manas = Inactive("Mana", hud);
        Set(manas.AddComponent<ManaSystem>(), "_manaPrefab", Pip("ManaPoint", typeof(ManaPoint)));
        Set(manas.GetComponent<ManaSystem>(), "_manasContainer", manas.transform);
        manas.SetActive(true);

        var arrows = Inactive("Arrows", hud);
        var arrowsPanel = UiNode("Panel", arrows.transform);
        Set(arrows.AddComponent<ArrowsSystem>(), "_panel", arrowsPanel.gameObject);
        Set(arrows.GetComponent<ArrowsSystem>(), "_textMesh", UiNode("Count", arrowsPanel).gameObject.AddComponent<TextMeshProUGUI>());
        arrows.SetActive(true);

        var estus = Inactive("Estus", hud);
        var estusPanel = UiNode("Panel", estus.transform);
        var estusSystem = estus.AddComponent<EstusSystem>();
        Set(estusSystem, "_panel", estusPanel.gameObject);
        Set(estusSystem, "_textMesh", UiNode("Count", estusPanel).gameObject.AddComponent<TextMeshProUGUI>());
        Set(estusSystem, "_estusFills", new[] { UiNode("Empty", estusPanel).gameObject, UiNode("Full", estusPanel).gameObject });
        Set(estusSystem, "_animator", estus.AddComponent<Animator>());
        estus.SetActive(true);

        var gold = Inactive("Gold", hud);
        Set(gold.AddComponent<GoldUI>(), "_textMesh", gold.AddComponent<TextMeshProUGUI>());
        gold.SetActive(true);

        // The armour gear goes under the HUD. The windows go under the canvas after it, so as
        // later siblings they draw on top of the HUD.
        Gear(hud);
        TabbedWindow(canvas);
        SkillsShop(canvas);
        StatuesShop(canvas);
    }

    /// <summary>The skill shop the merchant opens: the skills' cards by kind, their buttons, the confirm card with its monolog, and the
    /// hero's slots by kind.</summary>
    private static void SkillsShop(Transform canvas)
    {
        var shop = UiNode("SkillsShop", canvas).gameObject;
        // The shop stays inactive while it is wired and is turned on at the end.
        shop.SetActive(false);
        shop.AddComponent<Animator>();
        var clips = shop.AddComponent<WindowClips>();
        clips.opened = "OnOpened";
        clips.hidden = null;
        var card = Host.CreatePrefab("Skill");
        card.AddComponent<RectTransform>();
        // The card prefab's root holds the Card node that SkillCard builds.
        SkillCard<SkillSetupEl>(card.transform);
        // A second card, built straight into the shop, serves as the confirm card.
        var approve = SkillCard<SkillSetupEl>(shop.transform);
        var approveObj = UiNode("Approve", shop.transform).gameObject;
        // The confirm node starts hidden.
        approveObj.SetActive(false);
        var skills = shop.AddComponent<SkillsSetup2>();
        Set(skills, "_skillPrefab", card);
        Set(skills, "_skillButtonsPrefab", SkillButtons(Host.CreatePrefab("SkillButtons").AddComponent<RectTransform>()));
        Set(skills, "_slotsGroup", SlotGroups(UiNode("Slots", shop.transform)));
        // Fields are named as strings, so renaming a field in SkillsSetup2 needs the string
        // changed too. "butonTransform" is the field's name as it stands.
        foreach (var (field, name) in new[] { ("_swordSection", "Sword"), ("_bowSection", "Bow"), ("_commonSection", "Common"), ("butonTransform", "Buttons") })
            Set(skills, field, UiNode(name, shop.transform));
        Set(skills, "approveObjs", new[] { approveObj });
        Set(skills, "approveCardTransform", approve.transform);
        Set(skills, "approveSkillSetupEl", approve.GetComponent<SkillSetupEl>());
        Set(skills, "approvedButtons", SkillButtons(shop.transform));
        Set(skills, "monologText", UiNode("Monolog", shop.transform).gameObject.AddComponent<TextMeshProUGUI>());
        shop.SetActive(true);
    }

    /// <summary>The hero's skill slots by kind (the slot ids of SkillSlotsManager), each showing its skill's image; a kind's group
    /// lights while one of its cards is selected.</summary>
    private static SkillSlotGroup[] SlotGroups(Transform parent) => new[]
    {
        (SkillType.Sword, new[] { 0 }),
        (SkillType.Bow, new[] { 1 }),
        (SkillType.Common, new[] { 2, 3, 4 }),
    }.Select(kind =>
    {
        // Each group node is named after its kind: Sword, Bow or Common.
        var group = UiNode(kind.Item1.ToString(), parent).gameObject;
        var lit = UiNode("Selected", group.transform).gameObject;
        lit.SetActive(false);
        var selection = group.AddComponent<SelectionMultiActive>();
        // The Selected child is the only object this group lights.
        Set(selection, "_gameObjs", new[] { lit });
        return new SkillSlotGroup { SkillType = kind.Item1, selection = selection, SkillSlots = kind.Item2.Select(id =>
        {
            // Slots are named by id, e.g. Slot2 to Slot4 under Common.
            var slot = UiNode("Slot" + id, group.transform).gameObject.AddComponent<SkillSlotSetupUI>();
            slot.SkillType = kind.Item1;
            Set(slot, "_slotId", id);
            var image = UiNode("Image", slot.transform).gameObject.AddComponent<Image>();
            image.gameObject.SetActive(false);
            Set(slot, "_image", image);
            return slot;
        }).ToArray() };
    }).ToArray();

    /// <summary>A durability bar: its fill, a critical colour at one use left, and a delimiter between uses.</summary>
    public static void DurabilityBar(Transform parent)
    {
        // The bar stays inactive until its three components are wired.
        var bar = UiNode("Durability", parent).gameObject;
        bar.SetActive(false);
        var container = UiNode("Bar", bar.transform);
        var fill = UiNode("Fill", container).gameObject.AddComponent<Image>();
        var progress = bar.AddComponent<ProgressBar>();
        Set(progress, "_image", fill);
        Set(progress, "_container", container);
        var color = bar.AddComponent<ProgressBarColor>();
        Set(color, "_image", fill);
        Set(color, "_criticalColor", Color.red);
        var delimiter = bar.AddComponent<ProgressBarDelimiter>();
        // Eight delimiter nodes are made up front, whatever the durability.
        Set(delimiter, "_delimiters", Enumerable.Range(0, 8).Select(i => UiNode("Delimiter" + i, container).gameObject).ToArray());
        Set(delimiter, "_group", container.gameObject.AddComponent<HorizontalLayoutGroup>());
        bar.SetActive(true);
    }

    /// <summary>The worn armour: an icon with its durability bar per kind, and the held item's icon.</summary>
    private static void Gear(Transform hud)
    {
        // One icon per ArmorType value, in the enum's order.
        foreach (ArmorType type in System.Enum.GetValues(typeof(ArmorType)))
        {
            var icon = Inactive(type + "Icon", hud);
            icon.AddComponent<RectTransform>();
            // The image starts disabled, which Show prints as "(off)".
            icon.AddComponent<Image>().enabled = false;
            Set(icon.AddComponent<ActiveArmor>(), "_armorType", type);
            DurabilityBar(icon.transform);
            icon.SetActive(true);
        }

        var item = Inactive("Item", hud);
        item.AddComponent<RectTransform>();
        item.AddComponent<Image>().enabled = false;
        item.AddComponent<LordAmbermaze.UI.Inventory.ActiveItem>();
        item.SetActive(true);
    }

    /// <summary>The level's map marks: room 2's checkpoint is its portal.</summary>
    private static MarksConfig PortalMarks()
    {
        var marks = ScriptableObject.CreateInstance<MarksConfig>();
        marks.Data = new[] { new RoomMark(2, new[] { new MarkInfo(MarkType.Portal) }, new RoomLock[0], new Condition[0]) };
        return marks;
    }

    /// <summary>The tabbed window and the map's rooms, the mini-map and the portal list (a name per portal room).
    /// The tabs wait inactive until the window opens them.</summary>
    private static void TabbedWindow(Transform canvas)
    {
        var map = Inactive("MapManager", canvas);
        // One Room node per scene of the first biom's first level.
        foreach (var room in _bioms.Bioms[0].Levels[0].Data)
            Set(Inactive("Room" + room.SceneId, map.transform).AddComponent<LordAmbermaze.UI.Map.Room>(), "_sceneId", room.SceneId);
        var mapManager = map.AddComponent<MapManager>();
        var miniMap = UiNode("MiniMap", map.transform);
        Set(mapManager, "_miniMapAnim", miniMap);
        Set(mapManager, "_miniMapTransform", UiNode("Map", miniMap));
        var entry = Host.CreatePrefab("MapListElement");
        entry.AddComponent<RectTransform>();
        entry.AddComponent<TextMeshProUGUI>();
        Set(entry.AddComponent<SelectionActive>(), "_gameObj", UiNode("Selected", entry.transform).gameObject);
        entry.AddComponent<MapListElement>();
        var list = UiNode("MapList", map.transform).gameObject.AddComponent<MapList>();
        Set(list, "_mapListElementPrefab", entry);
        Set(list, "_panel", UiNode("Panel", list.transform));
        Set(mapManager, "_mapList", list);
        // The map is turned on only after MapManager and MapList have their fields.
        map.SetActive(true);

        var window = UiNode("Window", canvas);
        // The window stays inactive until all four tabs and ComplexWindow are in place, so none of
        // them wakes half-wired.
        window.gameObject.SetActive(false);
        ArmourTab(window);
        RomanceTab(window);
        MapTab(window);
        SkillsTab(window);
        // ComplexWindow is added after the tabs exist.
        window.gameObject.AddComponent<AZ.ComplexWindow>();
        window.gameObject.SetActive(true);
    }

    /// <summary>
    /// A tab starts inactive, with its own Animator.
    /// </summary>
    private static GameObject Tab(string name, Transform window)
    {
        var tab = UiNode(name, window).gameObject;
        tab.SetActive(false);
        tab.AddComponent<Animator>();
        return tab;
    }

    private static void TabParts(MonoBehaviour window)
    {
        // The tab moves its own transform. Highlight starts hidden.
        Set(window, "moveTransform", window.transform);
        var highlight = UiNode("Highlight", window.transform).gameObject;
        highlight.SetActive(false);
        Set(window, "highlight", highlight);
    }

    /// <summary>
    /// Every call makes a new 8x8 texture, with the sprite's pivot at its centre (0.5, 0.5).
    /// </summary>
    private static Sprite BlankSprite() => Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.one / 2f);

    /// <summary>The armour tab: a panel per armour kind, each with its page dots.</summary>
    private static void ArmourTab(Transform window)
    {
        var tab = Tab("Armor", window);
        var page = Host.CreatePrefab("Page");
        page.AddComponent<RectTransform>();
        var dots = page.AddComponent<PaginationElement>();
        (dots.activeObj, dots.inactiveObj) = (UiNode("On", page.transform).gameObject, UiNode("Off", page.transform).gameObject);
        foreach (ArmorType type in System.Enum.GetValues(typeof(ArmorType)))
        {
            var panel = UiNode(type.ToString(), tab.transform).gameObject;
            // Every panel's Pagination shares the one page prefab.
            UiNode("Pages", panel.transform).gameObject.AddComponent<Pagination>().pagePrefab = page;
            var icon = UiNode("Icon", panel.transform);
            var armorPanel = panel.AddComponent<ArmorPanel>();
            Set(armorPanel, "dummyContainer", UiNode("Dummy", panel.transform).gameObject);
            Set(armorPanel, "iconContainer", icon.gameObject);
            Set(armorPanel, "icon", UiNode("Image", icon).gameObject.AddComponent<Image>());
            Set(armorPanel, "ArmorType", type);
            Set(armorPanel, "_textMesh", UiNode("Description", panel.transform).gameObject.AddComponent<TextMeshProUGUI>());
            Set(armorPanel, "frame", UiNode("Frame", panel.transform).gameObject);
        }
        TabParts(tab.AddComponent<ArmorWindow>());
    }

    /// <summary>The romance tab: two characters, their found and given presents kept under "{name}:found" and "{name}:given",
    /// met once "{name}:met" is set; three present slots that blink for a present found and not given.</summary>
    private static void RomanceTab(Transform window)
    {
        var tab = Tab("Romance", window);
        var people = new[] { "Blum", "Varion" }.Select(name =>
        {
            var person = UiNode(name, tab.transform).gameObject.AddComponent<RomancingElement>();
            person.charImage = UiNode("Char", person.transform).gameObject;
            person.questionImage = UiNode("Question", person.transform).gameObject;
            person.border = UiNode("Border", person.transform).gameObject;
            person.exclamination = UiNode("Exclamation", person.transform).gameObject;
            person.hearts = Enumerable.Range(0, 3).Select(i => UiNode("Heart" + i, person.transform).gameObject).ToArray();
            (person.conditionVar, person.conditionPresentedVar, person.PersonName) = (name + ":found", name + ":given", name);
            // The met flag is read from the Counters storage.
            person.romancingCondition = new Condition(WELSANIA.Core.StorageType.Counters, name + ":met");
            (person.sprite, person.charSprite) = (BlankSprite(), BlankSprite());
            return person;
        }).ToArray();
        var romance = tab.AddComponent<RomancingWindow>();
        Set(romance, "romancingElements", people);
        // Three present images, the same count as each character's hearts.
        romance.charItemsImages = Enumerable.Range(0, 3).Select(i =>
        {
            var item = UiNode("Item" + i, tab.transform).gameObject;
            item.AddComponent<LordAmbermaze.CellHighlight.BlinkUIElement>().enabled = false;
            return item.AddComponent<Image>();
        }).ToArray();
        romance.charImage = UiNode("CharImage", tab.transform).gameObject.AddComponent<Image>();
        (romance.questionChar, romance.question) = (UiNode("QuestionChar", tab.transform).gameObject, BlankSprite());
        romance._textMesh = UiNode("Present", tab.transform).gameObject.AddComponent<TextMeshProUGUI>();
        romance._nameTextMesh = UiNode("Name", tab.transform).gameObject.AddComponent<TextMeshProUGUI>();
        TabParts(romance);
    }

    /// <summary>The map tab: a legend hint per mark kind, the surface and caves tabs, arrows that light with the move axes.</summary>
    private static void MapTab(Transform window)
    {
        var tab = Tab("Map", window);
        foreach (MarkType mark in System.Enum.GetValues(typeof(MarkType)))
            UiNode(mark + "Hint", tab.transform).gameObject.AddComponent<HintElement>().markType = mark;
        tab.AddComponent<MapHintsManager>();
        var mapWindow = tab.AddComponent<MapWindow>();
        foreach (var (field, name) in new[] { ("surfaceTab", "Surface"), ("cavesTab", "Caves"), ("leftHighlight", "Left"),
                     ("rightHighlight", "Right"), ("upHighlight", "Up"), ("downHighlight", "Down") })
        {
            var part = UiNode(name, tab.transform).gameObject;
            // Only Surface starts active. Caves and the four arrows start off.
            part.SetActive(name == "Surface");
            Set(mapWindow, field, part);
        }
        TabParts(mapWindow);
    }

    /// <summary>The skills tab: the skills' cards by kind (locked while not owned), each with its buttons and descriptions.</summary>
    private static void SkillsTab(Transform window)
    {
        var tab = Tab("Skills", window);
        var card = Host.CreatePrefab("Skill");
        card.AddComponent<RectTransform>();
        SkillCard<SkillSetupEl3>(card.transform);
        var skills = tab.AddComponent<SkillsSetup3>();
        Set(skills, "_skillPrefab", card);
        Set(skills, "_skillButtonsPrefab", SkillButtons(Host.CreatePrefab("SkillButtons").AddComponent<RectTransform>()));
        // Unlike the shop, the skills tab has no slot groups, so the array is empty rather than
        // null.
        Set(skills, "_slotsGroup", new SkillSlotGroup[0]);
        foreach (var (field, name) in new[] { ("_swordSection", "Sword"), ("_bowSection", "Bow"), ("_commonSection", "Common"), ("butonTransform", "Buttons") })
            Set(skills, field, UiNode(name, tab.transform));
        TabParts(skills);
        // Active from the start: the tab builds its cards in its Start, a moment after the scene loads.
        tab.SetActive(true);
    }

    /// <summary>A skill card as the shops' prefabs hold it: the card's image and selection, its borders, mana pips, three upgrade
    /// diamonds and the red flash of a refused buy.</summary>
    public static GameObject SkillCard<T>(Transform parent) where T : SkillSetupEl
    {
        var card = UiNode("Card", parent).gameObject;
        // The card stays inactive until all of its parts are set.
        card.SetActive(false);
        card.AddComponent<Image>();
        var selected = UiNode("Selected", card.transform).gameObject;
        selected.SetActive(false);
        Set(card.AddComponent<SelectionActive>(), "_gameObj", selected);
        var flash = UiNode("Flash", card.transform).gameObject;
        var indicator = flash.AddComponent<ColorIndicator>();
        // The flash tints the card's own Image red over 0.1 seconds.
        Set(indicator, "_image", card.GetComponent<Image>());
        Set(indicator, "_indicatorColor", Color.red);
        Set(indicator, "_transitionDuration", 0.1f);
        var el = card.AddComponent<T>();
        Set(el, "_lockedSprite", BlankSprite());
        Set(el, "_highlightImage", UiNode("Highlight", card.transform).gameObject.AddComponent<Image>());
        Set(el, "_wrongOperationIndicatorObj", flash);
        foreach (var field in new[] { "_selectedBorder", "_redBorder", "_greenBorder", "arrow" })
        {
            // The node name drops the leading underscore: "_redBorder" becomes "redBorder", and
            // "arrow" stays "arrow".
            var part = UiNode(field.TrimStart('_'), card.transform).gameObject;
            // Only the selected border starts on.
            part.SetActive(field == "_selectedBorder");
            Set(el, field, part);
        }
        Set(el, "manas", new[] { UiNode("Mana0", card.transform).gameObject, UiNode("Mana1", card.transform).gameObject });
        Set(el, "upgradesAllObjs", Enumerable.Range(0, 3).Select(i =>
        {
            var upgrade = UiNode("Upgrade" + i, card.transform).gameObject;
            upgrade.AddComponent<UpgradeUi>().romb = UiNode("Romb", upgrade.transform).gameObject;
            upgrade.GetComponent<UpgradeUi>().romb.SetActive(false);
            return upgrade;
        }).ToArray());
        // An empty array, so the field is never null.
        Set(el, "buyEffects", new Animator[0]);
        card.SetActive(true);
        return card;
    }

    /// <summary>A card's buttons and description windows (buy: price; upgrade: its text and price; look), each shown in its states.</summary>
    public static GameObject SkillButtons(Transform parent)
    {
        var buttons = UiNode("Buttons", parent).gameObject;
        buttons.SetActive(false);
        var selected = UiNode("Selected", buttons.transform).gameObject;
        selected.SetActive(false);
        Set(buttons.AddComponent<SelectionActive>(), "_gameObj", selected);
        // The upgrade button serves both the Upgrade and the UpgradeRemove states.
        SkillButton Button(string name, params SkillWindowState[] states) => new SkillButton { GameObject = UiNode(name, buttons.transform).gameObject, SkillButtonStates = states };
        Set(buttons.AddComponent<SkillButtons>(), "_skillButtons", new[] { Button("BuyButton", SkillWindowState.Buy), Button("UpgradeButton", SkillWindowState.Upgrade, SkillWindowState.UpgradeRemove) });
        T Window<T>(string name, params string[] texts) where T : MonoBehaviour
        {
            var window = UiNode(name, buttons.transform).gameObject.AddComponent<T>();
            foreach (var text in texts)
                Set(window, text, UiNode(text.TrimStart('_'), window.transform).gameObject.AddComponent<TextMeshProUGUI>());
            // _window is the window's own transform.
            Set(window, "_window", window.transform);
            // Hidden until the card's state shows it.
            window.gameObject.SetActive(false);
            return window;
        }
        var buy = Window<SkillBuyDescriptionWindow>("Buy", "_priceText", "_skillDescription", "_skillSecondDescription", "_price");
        var upgrade = Window<SkillUpgradeDescriptionWindow>("Upgrade", "_priceText", "_skillDescription", "_skillSecondDescription", "_upgradeText");
        var look = Window<SkillDescriptionWindow>("Look", "_textMesh", "_skillSecondDescription");
        var window = buttons.AddComponent<SkillWindow>();
        Set(window, "_skillBuyDescriptionWindow", buy);
        Set(window, "_skillUpgradeDescriptionWindow", upgrade);
        Set(window, "_skillDescriptionWindow", look);
        buttons.SetActive(true);
        return buttons;
    }

    private static Transform UiNode(string name, Transform parent)
    {
        // Created with a RectTransform, so the node is a UI node from the start.
        var go = new GameObject(name, typeof(RectTransform));
        // With worldPositionStays false the node keeps its local layout instead of its world
        // position.
        go.transform.SetParent(parent, false);
        return go.transform;
    }
}

// The HUD over the rooms, in "Gameplay": the hero's hearts, mana pips, arrow and estus counters and gold,
// and the tabbed window (UseItem, Map) with its armour, romance and map tabs, built from the game's own widgets; art is blank.
using System.Linq;
using LordAmbermaze;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.UI;
using LordAmbermaze.UI.Armors;
using LordAmbermaze.UI.Map;
using LordAmbermaze.UI.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    private static void Hud(Transform canvas)
    {
        var hud = UiNode("HUD", canvas);

        // One heart or pip: an image the heart changer fills, read by the HpHeart or ManaPoint beside it.
        GameObject Pip(string name, System.Type reader)
        {
            var pip = Host.CreatePrefab(name);
            pip.AddComponent<RectTransform>();
            Set(pip.AddComponent<HeartChanger>(), "_renderer", pip.AddComponent<Image>());
            pip.AddComponent(reader);
            return pip;
        }

        var hearts = Inactive("Hearts", hud);
        Set(hearts.AddComponent<HpSystem>(), "_heartPrefab", Pip("Heart", typeof(HpHeart)));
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

        TabbedWindow(canvas);
    }

    /// <summary>The tabbed window and the map's rooms. The tabs wait inactive until the window opens them.</summary>
    private static void TabbedWindow(Transform canvas)
    {
        var map = Inactive("MapManager", canvas);
        foreach (var room in _bioms.Bioms[0].Levels[0].Data)
            Set(Inactive("Room" + room.SceneId, map.transform).AddComponent<LordAmbermaze.UI.Map.Room>(), "_sceneId", room.SceneId);
        map.AddComponent<MapManager>();
        map.SetActive(true);

        var window = UiNode("Window", canvas);
        window.gameObject.SetActive(false);
        ArmourTab(window);
        RomanceTab(window);
        MapTab(window);
        window.gameObject.AddComponent<AZ.ComplexWindow>();
        window.gameObject.SetActive(true);
    }

    private static GameObject Tab(string name, Transform window)
    {
        var tab = UiNode(name, window).gameObject;
        tab.SetActive(false);
        tab.AddComponent<Animator>();
        return tab;
    }

    private static void TabParts(MonoBehaviour window)
    {
        Set(window, "moveTransform", window.transform);
        var highlight = UiNode("Highlight", window.transform).gameObject;
        highlight.SetActive(false);
        Set(window, "highlight", highlight);
    }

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
            person.romancingCondition = new Condition(WELSANIA.Core.StorageType.Counters, name + ":met");
            (person.sprite, person.charSprite) = (BlankSprite(), BlankSprite());
            return person;
        }).ToArray();
        var romance = tab.AddComponent<RomancingWindow>();
        Set(romance, "romancingElements", people);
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
            part.SetActive(name == "Surface");
            Set(mapWindow, field, part);
        }
        TabParts(mapWindow);
    }

    private static Transform UiNode(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.transform;
    }
}

// The HUD over the rooms, in "Gameplay": the hero's hearts, mana pips, arrow and estus counters and gold,
// built from the game's own widgets; art is blank.
using LordAmbermaze.UI;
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
    }

    private static Transform UiNode(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.transform;
    }
}

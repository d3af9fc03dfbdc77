using System;
using System.Linq;
using System.Reflection;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Depot;
using LordAmbermaze.Player;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using LordAmbermaze.UI.Skills;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WELSANIA.Core;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Issue 10: the HUD, the skill and statue shops, the tabbed window, the end-of-level statistics, the danger banner,
/// the admin panel and the small UI helpers.</summary>
public class ScreensHudTests : EngineTest, IDisposable
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    void IDisposable.Dispose()
    {
        Time.timeScale = 1f;
        Dispose();
    }

    private static T Set<T>(T target, params (string field, object value)[] values)
    {
        foreach (var (field, value) in values)
        {
            var type = target.GetType();
            while (type.GetField(field, Fields) == null)
                type = type.BaseType ?? throw new MissingFieldException(target.GetType().Name, field);
            type.GetField(field, Fields).SetValue(target, value);
        }
        return target;
    }

    private static object Get(object target, string field)
    {
        var type = target.GetType();
        while (type.GetField(field, Fields) == null)
            type = type.BaseType;
        return type.GetField(field, Fields).GetValue(target);
    }

    private static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(active);
        go.transform.SetParent(parent, false);
        return go;
    }

    private static TextMeshProUGUI Text(string name, Transform parent) => Ui(name, parent).AddComponent<TextMeshProUGUI>();

    private static Sprite Blank() => Sprite.Create(new Texture2D(8, 12), new Rect(0, 0, 8, 12), Vector2.one / 2f);

    /// <summary>The start's level: its managers, the HUD over the rooms and the room with the hero and its skill kit.</summary>
    private static GameObject LoadRoom()
    {
        new GameObject("Input").AddComponent<Rewired.InputManager>();
        GameScenes.Register();
        SceneManager.LoadScene("Init");
        Host.Run(1f);
        return GameObject.Find("Hero");
    }

    /// <summary>How the HUD draws each heart or pip under a row: "1" full, a fill, or "off".</summary>
    private static string[] Pips(string row) => GameObject.Find("Canvas/HUD/" + row).GetComponentsInChildren<Image>()
        .Select(i => i.enabled ? i.fillAmount.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) : "off").ToArray();

    private static string HudText(string path) => GameObject.Find("Canvas/HUD/" + path).GetComponent<TMP_Text>().text;

    [Fact]
    public void HudCountersFollowTheHeroState()
    {
        LoadRoom();
        Assert.Equal(new[] { "1", "1", "1" }, Pips("Hearts"));
        Assert.Equal(new[] { "1", "1" }, Pips("Mana"));

        PlayerState.CurrentHp = 1.5f;
        Assert.Equal(new[] { "1", "0.5", "off" }, Pips("Hearts"));
        PlayerState.AddOverHp(1);
        Assert.Equal(new[] { "1", "0.5", "off" }, Pips("Hearts"));
        Assert.True(PlayerState.TrySpendMana(1));
        Assert.Equal(new[] { "1", "off" }, Pips("Mana"));

        // The arrows show from the bow's first strike on, the estus from its unlock on (sliding in).
        var arrows = GameObject.Find("Canvas/HUD/Arrows").transform.Find("Panel").gameObject;
        var estus = GameObject.Find("Canvas/HUD/Estus").transform.Find("Panel").gameObject;
        Assert.False(arrows.activeSelf || estus.activeSelf);
        Storage.Instance.Assign(StorageType.Counters, CommonCounters.BowStrike, 1);
        Assert.True(PlayerState.TrySpendArrows(1));
        Assert.Equal("1", HudText("Arrows/Panel/Count"));
        PlayerState.RestoreArrows();
        Assert.Equal("2", HudText("Arrows/Panel/Count"));
        new Reward(StorageType.Global, "P::estus_active", 1f).Claim();
        Settle();
        Assert.True(estus.activeSelf);
        Assert.Equal(0f, ((RectTransform)estus.transform).anchoredPosition.x);
        Assert.True(PlayerState.TrySpendEstus());
        PlayerState.RestoreEstus(true);
        Assert.Equal("1", HudText("Estus/Panel/Count"));
        Assert.True(estus.transform.Find("Full").gameObject.activeSelf && !estus.transform.Find("Empty").gameObject.activeSelf);

        new Reward(StorageType.Session, ResType.Gold, 7).Claim();
        Assert.Equal("7", HudText("Gold"));
        // A resource counter hides its icon and number while there is none.
        var res = Ui("Crystals", GameObject.Find("Canvas/HUD").transform, false);
        var icon = res.AddComponent<Image>();
        Set(res.AddComponent<LordAmbermaze.UI.Resources.ResUI>(), ("_textMesh", Text("Count", res.transform)), ("image", icon), ("resType", ResType.Crystal));
        res.SetActive(true);
        Settle();
        Assert.False(icon.enabled);
        new Reward(StorageType.Session, ResType.Crystal, 2).Claim();
        Assert.True(icon.enabled);
        Assert.Equal("2", HudText("Crystals/Count"));
    }

    /// <summary>A skill slot of the HUD bar: its images, hotkey, and the cooldown's fill, charges, mana pips and overlay.</summary>
    private static SlotCooldown Slot(Transform bar, int pos)
    {
        var slot = Ui("Slot" + pos, bar, false);
        var fill = Ui("Fill", slot.transform).AddComponent<Image>();
        var uses = Ui("Uses", slot.transform);
        Text("Count", uses.transform);
        var mana = Ui("Mana", slot.transform);
        var pips = Enumerable.Range(0, 2).Select(i => Ui("Pip" + i, mana.transform)).ToArray();
        foreach (var pip in pips)
            Ui("Icon", pip.transform).AddComponent<Image>();
        var flash = Ui("Flash", slot.transform).AddComponent<Image>();
        Set(slot.AddComponent<FinishFillEffect>(), ("_effectImage", flash));
        var cooldown = Set(slot.AddComponent<SlotCooldown>(), ("_usesObj", uses), ("_infinityObj", Ui("Infinity", slot.transform)),
            ("_manaObj", mana), ("_manaSlots", pips), ("_fillImage", fill), ("_disabledObj", Ui("Disabled", slot.transform, false)));
        Set(slot.AddComponent<SkillSlotUI>(), ("SlotPos", pos), ("_images", new[] { Ui("Icon", slot.transform).AddComponent<Image>() }),
            ("_hotkey", Ui("Hotkey", slot.transform)));
        slot.SetActive(true);
        return cooldown;
    }

    [Fact]
    public void SkillBarShowsTheSlottedSkillsAndTheirCooldowns()
    {
        LoadRoom();
        var sprite = Blank();
        foreach (var skill in GameMaster.PlayerSystem.SkillsManager.Skills)
            ((SkillConfig)Get(skill, "_skillConfig")).Sprite = sprite;
        var bar = Ui("SkillBar", GameObject.Find("Canvas/HUD").transform, false);
        bar.AddComponent<SkillSlotsUI>();
        var sword = Slot(bar.transform, 1);
        var shield = Slot(bar.transform, 2);
        var empty = Slot(bar.transform, 3);
        bar.SetActive(true);
        Settle();

        var icon = shield.transform.Find("Icon");
        Assert.True(icon.gameObject.activeSelf && shield.transform.Find("Hotkey").gameObject.activeSelf);
        Assert.Same(sprite, icon.GetComponent<Image>().sprite);
        Assert.Equal(new Vector2(16, 24), ((RectTransform)icon).sizeDelta);
        Assert.False(empty.transform.Find("Icon").gameObject.activeSelf || empty.transform.Find("Hotkey").gameObject.activeSelf);
        // The shield costs one mana: one pip, white while the hero has it; one charge in the room.
        Assert.Equal(new[] { true, false }, new[] { "Mana/Pip0", "Mana/Pip1" }.Select(p => shield.transform.Find(p).gameObject.activeSelf));
        Assert.Equal("1", shield.transform.Find("Uses/Count").GetComponent<TMP_Text>().text);
        Assert.False(sword.transform.Find("Mana").gameObject.activeSelf);

        // The shield's use, as its action spends it.
        Assert.True(PlayerState.TrySpendMana(1));
        GameMaster.PlayerSystem.SkillsManager.GetSkill(9).Cooldown.OnUse();
        Settle();
        Assert.Equal("0", shield.transform.Find("Uses/Count").GetComponent<TMP_Text>().text);
        Assert.False(shield.transform.Find("Fill").GetComponent<Image>().enabled);
        PlayerState.CurrentMana = 0;
        Assert.Equal(Color.red, shield.transform.Find("Mana/Pip0/Icon").GetComponent<Image>().color);
        PlayerState.DisableMana();
        Assert.True(shield.transform.Find("Disabled").gameObject.activeSelf);
        PlayerState.EnableMana();
    }
}

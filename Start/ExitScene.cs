// Room 2's way out of the level: a skills merchant at (2, 1), whom the hero pokes to open the skill shop, and the shop's
// portal at (1, 2), which ends the level with the statistics screen (in the room) and starts it again from room 1.
// Inspector values are set here as a scene would hold them; art is blank.
using System.Linq;
using LordAmbermaze;
using LordAmbermaze.Interactions;
using LordAmbermaze.Market;
using LordAmbermaze.ScenesManagement;
using LordAmbermaze.Stats;
using LordAmbermaze.UI.FinishStat;
using LordAmbermaze.UI.FinishStat.MedalCalculator;
using LordAmbermaze.UI.FinishStat.MedalStats;
using LordAmbermaze.UI.FinishStat.Summary;
using LordAmbermaze.UI.Level;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    private static readonly Vector2Int MerchantCell = new Vector2Int(2, 1);
    private static readonly Vector2Int ExitCell = new Vector2Int(1, 2);

    /// <summary>The merchant (his departure plays as the hero leaves), the portal with the level's statistics config, and the screen.</summary>
    private static void Exit(Transform room)
    {
        var merchant = Cell("Merchant", room, MerchantCell);
        merchant.SetActive(false);
        Blank(merchant);
        merchant.AddComponent<BoxCollider2D>().isTrigger = true;
        Set(merchant.AddComponent<MerchantTeleportAnim>(), "_anim", merchant.AddComponent<Animator>());
        merchant.AddComponent<SkillsMerchant>()._items = new MarketItem[0];
        merchant.SetActive(true);

        // Limits 1, 2, 3 for each stat (fewer deaths are better: 3, 2, 1; no damage at 0); 80 gold: 10 a line, 20 for no damage.
        var stats = ScriptableObject.CreateInstance<LevelStatConfig>();
        stats.maxGold = 80;
        stats.Stats = ((StatType[])System.Enum.GetValues(typeof(StatType))).Select(type => type == StatType.NoDamage
            ? new StatOption { StatType = type }
            : type == StatType.Death
                ? new StatOption { StatType = type, BronzeLimit = 3, SilverLimit = 2, GoldLimit = 1 }
                : new StatOption { StatType = type, BronzeLimit = 1, SilverLimit = 2, GoldLimit = 3 }).ToArray();
        var exit = Cell("LevelExit", room, ExitCell);
        exit.SetActive(false);
        exit.AddComponent<BoxCollider2D>().isTrigger = true;
        var portal = exit.AddComponent<MerchantLevelPortal>();
        Set(portal, "_blockerObject", room.gameObject);
        Set(portal, "_levelStatConfig", stats);
        exit.SetActive(true);
        Statistics(room);
    }

    /// <summary>The end-of-level statistics: a line per stat with its number and medal, the no-damage line, the counted-up gold,
    /// the level's time and the press mark; the particles that play over it. In the room, as the dialog window is.</summary>
    private static void Statistics(Transform room)
    {
        var canvas = new GameObject("StatisticsCanvas", typeof(RectTransform)).transform;
        canvas.SetParent(room, false);
        canvas.gameObject.AddComponent<Canvas>();
        var particles = Inactive("FinishParticles", canvas);
        particles.AddComponent<ParticleSystem>();
        particles.AddComponent<FinishParticles>();
        particles.SetActive(true);

        var screen = UiNode("LevelFinish", canvas).gameObject;
        screen.SetActive(false);
        screen.AddComponent<Animator>();
        var clips = screen.AddComponent<WindowClips>();
        clips.opened = "OnOpened";
        clips.hidden = null;
        TextMeshProUGUI Text(string name, Transform parent) => UiNode(name, parent).gameObject.AddComponent<TextMeshProUGUI>();
        var medals = new[] { MedalType.Bronze, MedalType.Silver, MedalType.Gold }.Select(m => new MedalImage { MedalType = m, Sprite = BlankSprite() }).ToArray();
        var finish = screen.AddComponent<LevelFinishStat>();
        foreach (var field in new[] { "deathsLine", "killsLine", "treasuresLine", "challengeLine", "puzzleLine", "dangeLine" })
        {
            var line = UiNode(field, screen.transform).gameObject.AddComponent<StatLineUi>();
            line.Icon = UiNode("Icon", line.transform).gameObject.AddComponent<Image>();
            (line.Name, line.Stat) = (Text("Name", line.transform), Text("Stat", line.transform));
            var medal = UiNode("Medal", line.transform).gameObject;
            medal.SetActive(false);
            line.Medal = medal.AddComponent<Image>();
            medal.AddComponent<Animator>();
            Set(medal.AddComponent<MedalStat>(), "_medal", line.Medal);
            Set(medal.GetComponent<MedalStat>(), "_medals", medals);
            medal.SetActive(true);
            Set(finish, field, line);
        }
        var noDamage = UiNode("noDamageLine", screen.transform).gameObject.AddComponent<StatLineUi2>();
        (noDamage.textActive, noDamage.textInActive) = (Text("Success", noDamage.transform), Text("Fail", noDamage.transform));
        (noDamage.crossBar, noDamage.diamond1, noDamage.diamond2) = (UiNode("Cross", noDamage.transform).gameObject.AddComponent<Image>(),
            UiNode("Diamond1", noDamage.transform).gameObject.AddComponent<Image>(), UiNode("Diamond2", noDamage.transform).gameObject.AddComponent<Image>());
        Set(finish, "noDamageLine", noDamage);
        var summary = UiNode("Summary", screen.transform).gameObject.AddComponent<SummaryLineUi>();
        summary.GoldReward = Text("Gold", summary.transform);
        Set(finish, "_summaryLine", summary);
        var time = UiNode("Time", screen.transform).gameObject.AddComponent<TimeResult>();
        Set(time, "_text", Text("Text", time.transform));
        Set(finish, "_timeResult", time);
        Set(finish, "_pressButton", UiNode("Press", screen.transform).gameObject);
        screen.SetActive(true);
    }
}

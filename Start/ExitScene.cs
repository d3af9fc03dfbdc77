// Room 2's way out of the level: a skills merchant at (2, 1), whom the hero pokes to open the skill shop, and the shop's
// portal at (1, 2), which ends the level with the statistics screen and starts it again from room 1.
// Inspector values are set here as a scene would hold them; art is blank.
using System.Linq;
using LordAmbermaze.Interactions;
using LordAmbermaze.Market;
using LordAmbermaze.ScenesManagement;
using LordAmbermaze.Stats;
using LordAmbermaze.UI.Level;
using UnityEngine;

public static partial class GameScenes
{
    private static readonly Vector2Int MerchantCell = new Vector2Int(2, 1);
    private static readonly Vector2Int ExitCell = new Vector2Int(1, 2);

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
    }
}

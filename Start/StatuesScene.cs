// The statue shop: the statues' config (three statues, each a passive effect for gold), the shop window in "Gameplay" (the
// looping card carousel with its page dots, slide strip and confirm card) and room 2's statues merchant at (3, 4), who opens it.
// Inspector values are set here as a scene would hold them; art is blank.
using System.Linq;
using LordAmbermaze;
using LordAmbermaze.Core;
using LordAmbermaze.Interactions;
using LordAmbermaze.Market;
using LordAmbermaze.Player.Statues;
using LordAmbermaze.UI.Statues;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELSANIA.Core;
using EffectConfig = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList.EffectConfig;

public static partial class GameScenes
{
    private static readonly Vector2Int StatuesMerchantCell = new Vector2Int(3, 4);

    /// <summary>The statues merchant: poked, he opens the statue shop.</summary>
    private static void StatuesMerchant(Transform room)
    {
        var merchant = Cell("StatuesMerchant", room, StatuesMerchantCell);
        merchant.SetActive(false);
        Blank(merchant);
        merchant.AddComponent<BoxCollider2D>().isTrigger = true;
        merchant.AddComponent<Animator>();
        merchant.AddComponent<StatuesMerchant>()._items = new MarketItem[0];
        merchant.SetActive(true);
    }

    /// <summary>The statues (their descriptions in the UI table, "{0}" their amount) and the shop that sells them.</summary>
    private static void StatuesShop(Transform canvas)
    {
        var configs = Inactive("StatuesConfig", null);
        configs.AddComponent<StatuesConfig>().StatuesConfigs = new[]
        {
            (1, "StatueSword", ActiveEffectType.SwordDamage, 5), (2, "StatueBow", ActiveEffectType.BowDamage, 8),
            (3, "StatueKick", ActiveEffectType.KickDamageIncrease, 10),
        }.Select(s =>
        {
            var effect = ScriptableObject.CreateInstance<EffectConfig>();
            (effect.EffectType, effect.Amount) = (s.Item3, 1);
            var statue = ScriptableObject.CreateInstance<StatueConfig>();
            (statue.Id, statue.Sprite, statue.Description, statue.DescriptionParams, statue.PassiveEffect) = (s.Item1, BlankSprite(), s.Item2, new[] { "1" }, effect);
            (statue.Prices, statue.Rewards, statue.BlockCondition) = (new[] { new Price(StorageType.Coins, ResType.Gold, s.Item4) }, new Reward[0], new Condition[0]);
            return statue;
        }).ToArray();
        configs.SetActive(true);

        var shop = UiNode("StatuesShop", canvas).gameObject;
        shop.SetActive(false);
        shop.AddComponent<Animator>();
        var clips = shop.AddComponent<WindowClips>();
        (clips.opened, clips.hidden) = ("OnShow", "OnHide");

        // A price: the resource's icon and the amount.
        var price = Host.CreatePrefab("Price");
        price.AddComponent<RectTransform>();
        var statuePrice = price.AddComponent<StatuePrice>();
        Set(statuePrice, "_image", UiNode("Icon", price.transform).gameObject.AddComponent<Image>());
        Set(statuePrice, "_text", UiNode("Amount", price.transform).gameObject.AddComponent<TextMeshProUGUI>());
        Set(statuePrice, "_resImages", new[] { new ResImage { ResName = ResType.Gold, Image = BlankSprite() } });

        // A card: its image, description and prices, its selection, buy button, confirm, bought and blocked marks.
        var card = Host.CreatePrefab("StatueCard");
        card.AddComponent<RectTransform>();
        var statueCard = card.AddComponent<StatueCard>();
        foreach (var field in new[] { "highlight", "_actionButton", "_actionButtonActive", "_actionButtonBuilded", "_approveObj", "_boughtObj", "_blockedObj" })
        {
            var part = UiNode(field.TrimStart('_'), card.transform).gameObject;
            part.SetActive(false);
            Set(statueCard, field, part);
        }
        Set(statueCard, "_defaultSrpite", BlankSprite());
        statueCard.Description = UiNode("Description", card.transform).gameObject.AddComponent<TextMeshProUGUI>();
        statueCard.Image = UiNode("Image", card.transform).gameObject.AddComponent<Image>();
        Set(UiNode("Prices", card.transform).gameObject.AddComponent<StatuePrices>(), "statuePricePrefab", price);

        var page = Host.CreatePrefab("Page");
        page.AddComponent<RectTransform>();
        var dots = page.AddComponent<PaginationElement>();
        (dots.activeObj, dots.inactiveObj) = (UiNode("On", page.transform).gameObject, UiNode("Off", page.transform).gameObject);

        var panel = UiNode("Cards", shop.transform).gameObject;
        var approve = Object.Instantiate(card, panel.transform).GetComponent<StatueCard>();
        var pages = UiNode("Pages", panel.transform).gameObject.AddComponent<Pagination>();
        pages.pagePrefab = page;
        var strip = UiNode("Transition", panel.transform);
        Set(strip.gameObject.AddComponent<StatuesTransition>(), "panel", UiNode("Strip", strip));
        var cards = panel.AddComponent<StatueCardsPanel>();
        cards.cardPrefab = card;
        Set(cards, "approveObjs", new[] { approve.gameObject });
        Set(cards, "approveCard", approve);
        Set(cards, "pagination", pages);
        Set(cards, "_panel", UiNode("Row", panel.transform));
        Set(cards, "_statuesTransition", strip.GetComponent<StatuesTransition>());
        shop.AddComponent<StatuesWindowShop>();
        shop.SetActive(true);
    }
}

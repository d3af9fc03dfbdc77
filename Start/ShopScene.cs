// The room's lever and shop, built in code from the game's own components: a lever at (1, 1) that lowers the spike wall
// at (5, 4), the only way to the merchant's shelf at (5, 5), which sells a temporary heart for a coin.
// Inspector values are set here as a scene would hold them; art is blank.
using System;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Core;
using LordAmbermaze.Detectors;
using LordAmbermaze.Interactions;
using LordAmbermaze.Market;
using LordAmbermaze.Player;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Prices;
using TMPro;
using UnityEngine;
using WELSANIA.Core;
using static GameScenes;

public static class ShopScene
{
    private static readonly Vector2Int SwitchCell = new Vector2Int(1, 1);
    private static readonly Vector2Int SpikesCell = new Vector2Int(5, 4);
    private static readonly Vector2Int ShelfCell = new Vector2Int(5, 5);

    public static void Build(Transform room)
    {
        var spikes = Cell("Spikes", room, SpikesCell);
        spikes.AddComponent<BoxCollider2D>();
        var wall = spikes.AddComponent<SwitchableWall>();
        Set(wall, "connectedUUId", "");
        Set(wall, "spikes", new[] { Child("Up", spikes.transform).AddComponent<SpriteRenderer>() });
        Set(wall, "spikesHidden", new[] { Child("Down", spikes.transform).AddComponent<SpriteRenderer>() });
        Switch(room, wall);
        Shelf(room);
    }

    /// <summary>A lever, up, with its mark showing until it is used; the hero pokes its battle collider, which hands on to it.</summary>
    private static void Switch(Transform room, SwitchableWall wall)
    {
        var lever = Cell("Switch", room, SwitchCell);
        lever.AddComponent<SpriteRenderer>();
        lever.AddComponent<Animator>();
        var component = lever.AddComponent<Switch>();
        Set(component, "active", true);
        Set(component, "haveExclamination", true);
        Set(component, "_walls", new[] { wall });
        Set(component, "exclamination", Child("Exclamation", lever.transform));
        Set(component, "Prefix", "");
        Collider(lever, Tags.Wall).AddComponent<SwitchConnector>();
    }

    /// <summary>The merchant's shelf: one temporary heart for one gold coin, sold once.</summary>
    private static void Shelf(Transform room)
    {
        var shelf = Cell("Shelf", room, ShelfCell);
        shelf.SetActive(false);
        shelf.AddComponent<MarketManagerItemsRewards>();
        Collider(shelf, Tags.Wall);

        var goods = Child("Goods", shelf.transform);
        goods.AddComponent<Animator>();
        goods.AddComponent<BoxCollider2D>().isTrigger = true;
        var container = goods.AddComponent<MarketItemContainer>();
        var item = Child("Item", goods.transform);
        var price = Child("Price", item.transform);
        price.AddComponent<ItemPrice>();
        Child("Text", price.transform).AddComponent<TextMeshPro>();
        var description = Child("Description", goods.transform);
        // Its hover text waits for the hero's trigger, which this room leaves out (the text's panel is the game's UI).
        description.AddComponent<PlayerColliderDetector>();
        description.AddComponent<ObjectDescription>();
        Set(container, "_itemContainerTransform", item.transform);
        Set(container, "_disableObBought", item);

        var heart = ScriptableObject.CreateInstance<ItemDescription>();
        heart.Name = "TempHeart";
        heart.Description = "TempHeartDescription";
        var data = ScriptableObject.CreateInstance<MarketItemData>();
        data.Price = new Price(StorageType.Coins, ResType.Gold, 1);
        data.reward = new Reward(StorageType.Event, EventList.AddTempHp);
        data.rewards = new Reward[0];
        data.conditionPrices = new ConditionPrice[0];
        data.PurchaseConditions = new Condition[0];
        data.unavailableConditions = new Condition[0];
        data.AnimPrefab = Host.CreatePrefab("Heart");
        data.AnimPrefab.AddComponent<SpriteRenderer>();
        data.DescriptionProvider = new DescriptionProvider { DescriptionConfig = heart };
        shelf.AddComponent<MarketManager>()._items = new[] { new MarketItem { ItemData = data, MarketItemContainer = container, Quantity = 1 } };
        Set(shelf.GetComponent<MarketManager>(), "_bombMonolog", new UnityEngine.Events.UnityEvent());
        shelf.SetActive(true);
    }

    private static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }
}

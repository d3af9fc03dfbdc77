// The start's pickups: the drops manager over the rooms ("Gameplay", with the pickup prefab of each drop type it spawns),
// and in each room the stacking of drops on one tile and the recovery of the drops saved for the room; room 1 holds a coin,
// an apple and a chest whose kick scatters its coins. The hero takes food and mana through its battle collider and kicks
// and pokes what it faces.
using System.Linq;
using LordAmbermaze.Consumables;
using LordAmbermaze.Consumables.Recovers;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Interactions;
using LordAmbermaze.Level;
using LordAmbermaze.Player;
using UnityEngine;
using WELSANIA.Core;
using Reward = LordAmbermaze.Core.Reward;

public static partial class GameScenes
{
    private static readonly Vector2Int CoinCell = new Vector2Int(1, 2);
    private static readonly Vector2Int AppleCell = new Vector2Int(1, 3);
    private static readonly Vector2Int ChestCell = new Vector2Int(3, 4);

    /// <summary>The drop types the start's drops come as: the coins a drop of money pays in, its bag, food and mana.</summary>
    private static readonly DropType[] DropTypes = { DropType.bronze, DropType.silver, DropType.gold, DropType.custom_bag, DropType.apple, DropType.mana };

    private static void Drops()
    {
        var drops = Inactive("Drops", null);
        Set(drops.AddComponent<DropsManager>(), "_drops", DropTypes
            .Select(type => new DropElement { _dropType = type, _prefab = Pickup(Host.CreatePrefab(type.ToString()), type) }).ToArray());
        drops.SetActive(true);
    }

    /// <summary>A pickup of the drop type on go: a blank sprite, a trigger over its cell, the appear flight and what a touch
    /// gives: food heals one HP, mana restores one, a coin pays its value in gold (a bag what it is given).</summary>
    public static GameObject Pickup(GameObject go, DropType type)
    {
        Blank(go);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        go.AddComponent<ConsumableAppear>();
        if (type == DropType.apple)
            go.AddComponent<FirstAidKit>();
        else if (type == DropType.mana)
            go.AddComponent<ManaDrop>();
        else
            go.AddComponent<CoinReward>()._reward = new Reward(StorageType.Coins, ResType.Gold, type == DropType.gold ? 3 : type == DropType.silver ? 2 : 1);
        return go;
    }

    private static void Pickups(Transform room, RoomData data)
    {
        room.gameObject.AddComponent<DropsPositioner>();
        room.gameObject.AddComponent<ConsumableRecover>();
        var hero = room.Find("Hero");
        hero.Find("BattleCollider").gameObject.AddComponent<HealAdapter>();
        if (hero.GetComponentInChildren<IInteractionsManager>() == null)
            new GameObject("Interactions", typeof(InteractionsManager), typeof(KickInteractionAction), typeof(PokeInteractionAction))
                .transform.SetParent(hero, false);
        if (data.SceneId != 1)
            return;

        Pickup(Cell("Coin", room, CoinCell), DropType.bronze);
        Pickup(Cell("Apple", room, AppleCell), DropType.apple);
        var chest = Cell("Chest", room, ChestCell);
        chest.tag = Tags.Obstacle;
        Blank(chest);
        chest.AddComponent<BoxCollider2D>();
        chest.AddComponent<Animator>();
        chest.AddComponent<Chest>();
        chest.AddComponent<ChestDropReward>().chestType = ChestType.simple;
    }
}

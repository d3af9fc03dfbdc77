/*
 * Builds small arenas through the RoomTest helpers and has the hero poke, kick or bump interactive
 * things, then reads turns, storage, events, blockers and animator triggers. Most helpers assemble
 * a prefab-like object while it is inactive and switch it on last, so its components start with
 * every field already set. Several tests build the same room twice through a local Build function,
 * to show what storage carries into a fresh room. Listen counters return arrays whose first
 * element is the number of times the event has fired.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Attackers;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Depot;
using LordAmbermaze.Detectors;
using LordAmbermaze.Effects;
using LordAmbermaze.Interactions;
using LordAmbermaze.Inventory;
using LordAmbermaze.Market;
using LordAmbermaze.Monsters;
using LordAmbermaze.ObjectEffects;
using LordAmbermaze.Player;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Player.State;
using LordAmbermaze.Player.Statues;
using LordAmbermaze.Prices;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WELSANIA.Core;
using Xunit;
using EffectConfig = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList.EffectConfig;
using Object = UnityEngine.Object;

/// <summary>Things the hero kicks and pokes, levers and spike walls, merchants and presents, the shop shelf
/// and the scroll shop, the key HUD and the slot tables of each kind of unit.</summary>
public class ShopsInteractionsTests : RoomTest, System.IDisposable
{
    private const string Right = "MoveHorizontal+", Left = "MoveHorizontal-", Up = "MoveVertical+", Down = "MoveVertical-";

    /// <summary>
    /// The room is deactivated before the base cleanup runs.
    /// </summary>
    void System.IDisposable.Dispose()
    {
        GameObject.Find("Room")?.SetActive(false);
        Dispose();
    }

    private static Vector2Int V(int x, int y) => new Vector2Int(x, y);

    /// <summary>
    /// Gold reads the gold resource from storage.
    /// </summary>
    private static float Gold => Storage.Instance.get(StorageType.Resources, ResType.Gold);

    /// <summary>
    /// Text returns the first TextMeshPro text under a slot, which is its price.
    /// </summary>
    private static string Text(GameObject go) => go.GetComponentInChildren<TextMeshPro>().text;

    private static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        // SetParent with false keeps the new child at its parent's position.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>The hero's kick and poke actions, as its prefab holds them.</summary>
    private static void Hands(Transform room)
    {
        // Hands adds the hero's animator and an Interactions child with the manager and the kick
        // and poke actions, and every test that interacts calls it inside its build.
        var hero = room.Find("Hero").gameObject;
        hero.AddComponent<Animator>();
        hero.AddComponent<LordAmbermaze.Animations.AnimationManager>();
        var interactions = Child("Interactions", hero.transform);
        interactions.AddComponent<InteractionsManager>();
        interactions.AddComponent<KickInteractionAction>();
        interactions.AddComponent<PokeInteractionAction>();
    }

    /// <summary>A thing standing on its cell as a wall, its collider on its own object.</summary>
    private static GameObject Stand(string name, Transform room, Vector2Int cell)
    {
        // Wall-tagged with a solid box, so the hero bumps the object instead of stepping onto it.
        var go = Place(name, room, cell, Tags.Wall);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Animator>();
        return go;
    }

    private static T Merchant<T>(Transform room, Vector2Int cell) where T : SkillsMerchant
    {
        var merchant = Stand(typeof(T).Name, room, cell).AddComponent<T>();
        // Merchants start with an empty item list.
        merchant._items = new MarketItem[0];
        return merchant;
    }

    /// <summary>A spike wall on its cell: its collider's tag and its up or down sprites follow the lever.</summary>
    private static SwitchableWall Spikes(Transform parent, Vector2Int cell)
    {
        // The wall's own collider carries its tag, and it holds one up renderer and one down
        // renderer, which the lever test reads.
        var go = Place("Spikes", parent, cell, Tags.Wall);
        go.AddComponent<BoxCollider2D>();
        var wall = go.AddComponent<SwitchableWall>();
        wall.connectedUUId = "";
        Set(wall, "spikes", new[] { Child("Up", go.transform).AddComponent<SpriteRenderer>() });
        Set(wall, "spikesHidden", new[] { Child("Down", go.transform).AddComponent<SpriteRenderer>() });
        return wall;
    }

    /// <summary>A shop slot as a shelf holds it: its goods and price under it, its description with a detector.</summary>
    private static T Slot<T>(Transform parent, Vector2Int cell) where T : MonoBehaviour
    {
        // The slot stays inactive until its goods, price text, description and fields are in
        // place, because Unity runs Awake for components on an inactive object only when the
        // object is activated.
        var go = Stand(typeof(T).Name, parent, cell);
        go.SetActive(false);
        var slot = go.AddComponent<T>();
        var goods = Child("Goods", go.transform);
        Child("Text", Child("Price", goods.transform).AddComponent<ItemPrice>().transform).AddComponent<TextMeshPro>();
        var description = Child("Description", go.transform);
        description.AddComponent<PlayerColliderDetector>();
        description.AddComponent<ObjectDescription>();
        Set(slot, "_itemContainerTransform", goods.transform);
        // The goods object is also the one that gets hidden once the slot sells out.
        Set(slot, "_disableObBought", goods);
        go.SetActive(true);
        return slot;
    }

    /// <summary>
    /// Builds the item's data: a base gold price, a reward, optional condition prices and a
    /// quantity; the limited slot's quantity of 2 caps its sales, while the friendly slot's
    /// quantity of 0 keeps on selling.
    /// </summary>
    private static MarketItem Goods(MarketItemContainer slot, float gold, int quantity, Reward reward, params ConditionPrice[] prices)
    {
        var data = ScriptableObject.CreateInstance<MarketItemData>();
        data.Price = new Price(StorageType.Coins, ResType.Gold, gold);
        data.reward = reward;
        data.conditionPrices = prices;
        data.AnimPrefab = Host.CreatePrefab("Look");
        data.DescriptionProvider = new DescriptionProvider();
        return new MarketItem { ItemData = data, MarketItemContainer = slot, Quantity = quantity };
    }

    private static MarketManager Shelf(Transform room, Vector2Int cell, params MarketItem[] items)
    {
        // The shelf stays inactive until the manager has its items, and its wall-tagged battle
        // collider sits at the given cell.
        var shelf = Child("Shelf", room);
        shelf.SetActive(false);
        var collider = Place("BattleCollider", shelf.transform, cell, Tags.Wall);
        collider.AddComponent<BoxCollider2D>().isTrigger = true;
        collider.AddComponent<BattleCollider>();
        var manager = shelf.AddComponent<MarketManager>();
        manager._items = items;
        shelf.SetActive(true);
        return manager;
    }

    [Fact]
    public void AQuiverIsPokedAndACactusKickedFromTheNextCellEachForOneTurn()
    {
        GameObject quiver = null, cactus = null;
        // The hero stands at (2,2), with the quiver to its right at (3,2) and the cactus above at
        // (2,3).
        Arena(6, 6, V(2, 2), room =>
        {
            Hands(room);
            quiver = Stand("Quiver", room, V(3, 2));
            quiver.AddComponent<Quiver>();
            cactus = Unit("Cactus", room, V(2, 3), Tags.Obstacle);
            cactus.AddComponent<BoxCollider2D>();
            cactus.AddComponent<Animator>();
            cactus.AddComponent<SimpleAttacker>();
            cactus.AddComponent<CorruptedCactus>();
        });
        var hero = GameObject.Find("Room/Hero");
        var turns = Listen(EventList.TurnFinished);
        // Two arrows are spent first so the poke's effect on the count can be seen.
        PlayerState.TrySpendArrows(2);

        // Poking uses one turn and the hero stays put; the arrow count reads 2 and the quiver's
        // "play" trigger is set.
        Press(Right);
        Assert.Equal((2, 1, V(2, 2)), (PlayerState.CurrentArrows, turns[0], Cell(hero)));
        Assert.True(quiver.GetComponent<Animator>().IsTriggerSet("play"));

        // The kick takes the second turn, hides and destroys the cactus, and switches off its
        // colliders and component, so the next Up walks into its cell.
        Press(Up);
        var look = cactus.GetComponent<Animator>();
        Assert.Equal((2, V(2, 2)), (turns[0], Cell(hero)));
        Assert.True(look.IsTriggerSet("hidden") && look.IsTriggerSet("destroy"));
        Assert.True(cactus.GetComponentsInChildren<Collider2D>().All(c => !c.enabled) && !cactus.GetComponent<CorruptedCactus>().enabled);
        Press(Up);
        Assert.Equal(V(2, 3), Cell(hero));
    }

    [Fact]
    public void APokedLeverLowersItsSpikeWallsAndWallGroupOnceAndTheRoomLoadsThemLowered()
    {
        Switch lever = null;
        SwitchableWall spikes = null, grouped = null;
        SwitchableWallGroup group = null;
        // Build is a local function so the room can be rebuilt later to show what storage kept.
        void Build() => Arena(6, 5, V(2, 2), room =>
        {
            Hands(room);
            spikes = Spikes(room, V(3, 2));
            group = Child("Group", room).AddComponent<SwitchableWallGroup>();
            // The group is inactive while its wall is added, and the lever is inactive while its
            // walls, group, exclamation and connector collider are set.
            group.gameObject.SetActive(false);
            grouped = Spikes(group.transform, V(2, 3));
            group.gameObject.SetActive(true);
            var go = Place("Lever", room, V(1, 2), Tags.Wall);
            go.SetActive(false);
            go.AddComponent<Animator>();
            lever = go.AddComponent<Switch>();
            Set(lever, "active", true);
            lever.haveExclamination = true;
            lever._walls = new[] { spikes };
            Set(lever, "_wallGroup", group);
            Set(lever, "exclamination", Child("Exclamation", go.transform));
            var collider = Child("BattleCollider", go.transform);
            collider.tag = Tags.Wall;
            collider.AddComponent<BoxCollider2D>().isTrigger = true;
            collider.AddComponent<BattleCollider>();
            collider.AddComponent<SwitchConnector>();
            go.SetActive(true);
        });
        // A wall counts as up when its collider is wall-tagged, its up sprite is on and its down
        // sprite is off.
        bool Up(SwitchableWall wall) => wall.GetComponent<Collider2D>().tag == Tags.Wall && wall.transform.Find("Up").GetComponent<SpriteRenderer>().enabled
            && !wall.transform.Find("Down").GetComponent<SpriteRenderer>().enabled;
        Build();
        var hero = GameObject.Find("Room/Hero");
        var turns = Listen(EventList.TurnFinished);
        Assert.True(Up(spikes) && Up(grouped) && lever.transform.Find("Exclamation").gameObject.activeSelf);
        // The raised spikes block the hero, so it doesn't move and no turn passes.
        Press(Right);
        Assert.Equal((V(2, 2), 0), (Cell(hero), turns[0]));

        // Poking the lever on the left takes one turn and lowers both walls, the direct wall's
        // collider tag becomes Empty, the lever becomes unavailable, and the used ids plus the
        // group's "_viewed" counter are stored.
        Press(Left);
        Assert.Equal((V(2, 2), 1), (Cell(hero), turns[0]));
        Assert.True(!Up(spikes) && !Up(grouped) && spikes.GetComponent<Collider2D>().tag == Tags.Empty);
        Assert.True(!lever.Available && !lever.transform.Find("Exclamation").gameObject.activeSelf);
        Assert.True(lever.used_id() && group.used_id() && Storage.Instance.Get(group.ID + "_viewed") == 1);
        // A second poke does nothing and costs no turn, and the hero can now walk onto the lowered
        // spikes.
        Press(Left);
        Assert.Equal(1, turns[0]);
        Assert.False(Up(spikes));
        Press(Right);
        Assert.Equal(V(3, 2), Cell(hero));

        // In the rebuilt room both walls and the lever start in their lowered, used state.
        Build();
        Assert.True(!Up(spikes) && !Up(grouped) && !lever.Available && !lever.transform.Find("Exclamation").gameObject.activeSelf);
    }

    [Fact]
    public void MerchantsOpenTheirShopsOnAPokeAndTheWitchOnlyWhileTheFlasksCanGrow()
    {
        WitchMerchant witch = null;
        // Skills merchant above, statues merchant to the left and witch to the right, with the
        // witch's present counters left unset.
        Arena(5, 5, V(2, 2), room =>
        {
            Hands(room);
            Merchant<SkillsMerchant>(room, V(2, 3));
            Merchant<StatuesMerchant>(room, V(1, 2));
            witch = Merchant<WitchMerchant>(room, V(3, 2));
            var presents = witch.gameObject.AddComponent<RomancingPresentInteraction>();
            Set(presents, "rewardCounter", "witch_given");
            Set(presents, "itemCounter", "witch_found");
            Set(presents, "romancingAvailableCounter", "witch_romance");
            Set(presents, "exclamination", Child("Exclamation", witch.transform));
        });
        var shops = new[] { Listen(EventList.OpenSkillsShop), Listen(EventList.OpenStatuesShop), Listen(EventList.OpenUpgradeEstus) };
        var turns = Listen(EventList.TurnFinished);
        Press(Up);
        Press(Left);
        Press(Right);
        // Each poke opens its own shop event once, and the three pokes cost three turns.
        Assert.Equal(new[] { 1, 1, 1, 3 }, shops.Select(s => s[0]).Append(turns[0]));

        // With MaxEstus at 3 the witch is unavailable, so the poke opens nothing and costs no
        // turn.
        Storage.Instance.Assign(StorageType.Counters, "MaxEstus", 3);
        Assert.False(witch.Available);
        Press(Right);
        Assert.Equal((1, 3), (shops[2][0], turns[0]));
    }

    [Fact]
    public void AMerchantGivesAGrantedSkillWhenTheCrystalAnimationEndsAndAnnouncesItLater()
    {
        // Skill 14 is registered through SkillConfigs inside the room, and the merchant's
        // lightingSprite is what the reward shows.
        var lighting = ScriptableObject.CreateInstance<LordAmbermaze.Player.Skills.SkillConfig>();
        (lighting.Id, lighting.SkillType) = (14, LordAmbermaze.Player.Skills.SkillType.Common);
        lighting.SkillCooldownConfig = new LordAmbermaze.Player.Skills.SkillCooldownConfig();
        var look = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2f);
        GameObject crystal = null, shown = null;
        Arena(5, 5, V(2, 2), room =>
        {
            var configs = Child("SkillConfigs", room);
            configs.SetActive(false);
            Set(configs.AddComponent<LordAmbermaze.Player.Skills.SkillConfigs>(), "_skillConfig", new[] { lighting });
            configs.SetActive(true);
            Merchant<SkillsMerchant>(room, V(2, 3)).lightingSprite = look;
            var reward = Child("LightReward", room);
            reward.SetActive(false);
            crystal = Child("Crystal", reward.transform);
            shown = Child("Shown", reward.transform);
            shown.AddComponent<SpriteRenderer>();
            Set(reward.AddComponent<LordAmbermaze.DropRewards.LightRewardSprite>(), "crystal_anim", crystal);
            Set(reward.GetComponent<LordAmbermaze.DropRewards.LightRewardSprite>(), "random_sprite", shown);
            reward.SetActive(true);
            Child("Teleports", room).AddComponent<LordAmbermaze.ScenesManagement.TeleportConnector>();
        });
        var announced = new[] { Listen("Skill:bought:14"), Listen("StartDelayedTutor") };
        bool Owned() => Storage.Instance.DataS.SkillsState.HaveSkill(14);

        // The event alone starts the reward; the hero does nothing.
        EventManager.TriggerEvent("ObtainSkillLighting");
        Host.Run(0.2f);
        // At 0.2 s ReceiveLight is blocked and the merchant's sprite is shown in place of the
        // crystal, but skill 14 is not owned yet.
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.ReceiveLight) && shown.activeSelf && !crystal.activeSelf && !Owned());
        Assert.Same(look, shown.GetComponent<SpriteRenderer>().sprite);
        // By 1.7 s the skill is owned, the block is released and the crystal is back, but neither
        // announcement has fired.
        Host.Run(1.5f);
        Assert.True(Owned() && !CommonBlocker.IsBlocked(CommonBlocks.ReceiveLight) && crystal.activeSelf && !shown.activeSelf);
        Assert.Equal(new[] { 0, 0 }, announced.Select(a => a[0]));
        // By 3.7 s both announcements have fired once.
        Host.Run(2f);
        Assert.Equal(new[] { 1, 1 }, announced.Select(a => a[0]));
    }

    [Fact]
    public void AMerchantTeleportsOutBehindItsFlashThenItsMaskAndAnNpcBehindItsOwnMask()
    {
        SkillsMerchant merchant = null;
        TeleportDepature npc = null;
        GameObject mask = Host.CreatePrefab("Mask"), mask2 = Host.CreatePrefab("Mask2");
        // Flash makes a new prefab on each call, so each pool entry has its own flash.
        GameObject Flash() => Host.CreatePrefab("Flash").AddComponent<Animator>().gameObject.AddComponent<OneTimeEffect>().gameObject;
        Arena(5, 5, V(1, 1), room =>
        {
            Set(room.Find("Effects").GetComponent<EffectsManager>(), "_effects", new[]
            {
                new EffectPool { Type = EffectType.teleport, Obj = Flash() },
                new EffectPool { Type = EffectType.teleport2, Obj = Flash() },
            });
            var effects = Child("ObjectEffects", room);
            // TeleportEffect leaves Mask and TeleportEffect2 leaves Mask2.
            Set(Child("Teleport", effects.transform).AddComponent<TeleportEffect>(), "maskPrefab", mask);
            Set(Child("Teleport2", effects.transform).AddComponent<TeleportEffect2>(), "maskPrefab", mask2);
            effects.AddComponent<ObjectsEffectManager>();
            merchant = Merchant<SkillsMerchant>(room, V(3, 3));
            npc = Stand("Npc", room, V(1, 3)).AddComponent<TeleportDepature>();
        });
        // Flashes lists the positions of the one-time effects that are active now.
        Vector2[] Flashes() => Object.FindObjectsOfType<OneTimeEffect>().Where(e => e.gameObject.activeInHierarchy).Select(e => (Vector2)e.transform.position).ToArray();

        // The first flash appears at the merchant at once, and the mask is not there yet; 0.35 s
        // later there is a second flash and a Mask clone under the merchant.
        merchant.TeleportDepature();
        Assert.Equal(new[] { (Vector2)merchant.transform.position }, Flashes());
        Assert.Null(merchant.transform.Find("Mask(Clone)"));
        Host.Run(0.35f);
        Assert.Equal(2, Flashes().Count(p => p == (Vector2)merchant.transform.position));
        Assert.NotNull(merchant.transform.Find("Mask(Clone)"));

        // The NPC's second variant also makes two flashes at its cell but leaves only Mask2.
        npc.TeleportDepature2();
        Host.Run(0.35f);
        Assert.Equal(2, Flashes().Count(p => p == (Vector2)npc.transform.position));
        Assert.True(npc.transform.Find("Mask2(Clone)") != null && npc.transform.Find("Mask(Clone)") == null);
    }

    [Fact]
    public void AFoundPresentFliesToTheMerchantInsteadOfTheShopAndCountsAsGivenThenTheShopOpens()
    {
        SkillsMerchant merchant = null;
        // found and romance are set before the build, so the exclamation shows from the start.
        Storage.Instance.Assign(StorageType.Counters, "found", 1);
        Storage.Instance.Assign(StorageType.Counters, "romance", 1);
        var present = Host.CreatePrefab("Present");
        present.AddComponent<SpriteRenderer>();
        Arena(5, 5, V(2, 2), room =>
        {
            Hands(room);
            merchant = Merchant<SkillsMerchant>(room, V(2, 3));
            var presents = merchant.gameObject.AddComponent<RomancingPresentInteraction>();
            Set(presents, "presentPrefab", present);
            Set(presents, "heartParticlesPrefab", Host.CreatePrefab("Hearts"));
            Set(presents, "rewardCounter", "given");
            Set(presents, "itemCounter", "found");
            Set(presents, "romancingAvailableCounter", "romance");
            Set(presents, "exclamination", Child("Exclamation", merchant.transform));
        });
        var exclamation = merchant.transform.Find("Exclamation").gameObject;
        var shop = Listen(EventList.OpenSkillsShop);
        Assert.True(exclamation.activeSelf);

        // After the poke and 1.5 s the present is in flight, between y 1.5 and 2.5, while
        // Romancing is blocked.
        Host.Press(Up);
        Host.Run(1.5f);
        var flying = GameObject.Find("Present(Clone)");
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.Romancing) && flying.transform.position.y > 1.5f && flying.transform.position.y < 2.5f);
        // Once settled, the present sits at the merchant with hearts under it, given is 1, no shop
        // opened, the exclamation is hidden and the block is released.
        Settle();
        Assert.Equal((1f, 0, false), (Storage.Instance.Get("given"), shop[0], exclamation.activeSelf));
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.Romancing));
        Assert.Equal(merchant.transform.position, flying.transform.position);
        Assert.NotNull(merchant.transform.Find("Hearts(Clone)"));

        // The next poke opens the shop normally, and given stays 1; finding another present brings
        // the exclamation back.
        Press(Up);
        Assert.Equal((1f, 1), (Storage.Instance.Get("given"), shop[0]));
        Storage.Instance.Assign(StorageType.Counters, "found", 1);
        Assert.True(exclamation.activeSelf);
    }

    [Fact]
    public void AShelfPricesByItsConditionsSellsUpToItsQuantityAndRefusesWithoutGold()
    {
        MarketItemContainer friendly = null, limited = null, armour = null;
        void Build() => Arena(6, 5, V(2, 2), room =>
        {
            Hands(room);
            friendly = Slot<MarketItemContainer>(room, V(2, 3));
            limited = Slot<MarketItemContainer>(room, V(3, 2));
            // The friendly goods cost 2 when friend equals 1 and 5 when it equals 0, and
            // watchCounter makes the price follow that counter.
            var friend = Goods(friendly, 5, 0, new Reward(StorageType.Event, EventList.AddTempHp),
                new ConditionPrice(new Condition(StorageType.Counters, "friend", 1, comparators.eq), new Condition[0], new Price(StorageType.Coins, ResType.Gold, 2)),
                new ConditionPrice(new Condition(StorageType.Counters, "friend", 0, comparators.eq), null, new Price(StorageType.Coins, ResType.Gold, 5)));
            friend.ItemData.watchCounter = "friend";
            armour = Slot<MarketItemContainer>(room, V(1, 2));
            // The boots are armour, and their price text changes once the watched b0l2-done
            // setting is set.
            var boots = Goods(armour, 0, 0, new Reward(StorageType.Counters, "boots"));
            (boots.ItemData.isArmor, boots.ItemData.watchCounter) = (true, "b0l2-done");
            // The shelf's collider shares the friendly slot's cell at (2,3).
            Shelf(room, V(2, 3), friend, Goods(limited, 3, 2, new Reward(StorageType.Counters, "bought_limited")), boots).gameObject.AddComponent<MarketManagerItemsRewards>();
        });
        Build();
        var turns = Listen(EventList.TurnFinished);
        Assert.Equal(("5", "3", "45"), (Text(friendly.gameObject), Text(limited.gameObject), Text(armour.gameObject)));
        Storage.Instance.Assign(StorageType.Settings, "b0l2-done", 1);
        Assert.Equal("60", Text(armour.gameObject));

        // With no gold the purchase fails with the "error" trigger and nothing is given, yet the
        // turn still counts.
        Press(Up);
        Assert.True(friendly.GetComponent<Animator>().IsTriggerSet("error"));
        Assert.Equal((0f, 0f, 1), (Gold, Storage.Instance.DataS.OverHp, turns[0]));

        // With gold 10 and friend 1, the friendly price drops to 2.
        Storage.Instance.Assign(StorageType.Resources, ResType.Gold, 10);
        Storage.Instance.Assign(StorageType.Counters, "friend", 1);
        Assert.Equal("2", Text(friendly.gameObject));
        // Buying the friendly goods takes gold from 10 to 8 and gives 1 OverHp; two limited buys
        // at 3 each bring gold to 2, sell the slot out and hide its goods, while the friendly slot
        // stays available.
        Press(Up);
        Press(Right);
        Assert.True(limited.Available);
        Press(Right);
        Assert.Equal((2f, 1f, 2f), (Gold, Storage.Instance.DataS.OverHp, Storage.Instance.Get("bought_limited")));
        Assert.True(friendly.Available && !limited.Available && !limited.transform.Find("Goods").gameObject.activeSelf);
        // A third bump on the sold-out slot buys nothing, and the hero still can't enter the cell.
        Press(Right);
        Assert.Equal((2f, 2f, V(2, 2)), (Gold, Storage.Instance.Get("bought_limited"), Cell(GameObject.Find("Room/Hero"))));

        Storage.Instance.Assign(StorageType.Settings, "b1l1-done", 1);
        // In the rebuilt room the limited slot starts inactive, and the armour text changes again.
        Build();
        Assert.Equal(("2", false, "70"), (Text(friendly.gameObject), limited.gameObject.activeSelf, Text(armour.gameObject)));
        // Assign adds, so friend becomes 2, which matches neither condition, and the friendly slot
        // goes unavailable.
        Storage.Instance.Assign(StorageType.Counters, "friend", 1);
        Assert.True(!friendly.Available && !friendly.transform.Find("Goods").gameObject.activeSelf);
    }

    [Fact]
    public void WithTheStoreSaleEffectOneShelfItemSellsAtItsDiscountTheSameOneOnEveryVisit()
    {
        var sale = ScriptableObject.CreateInstance<EffectConfig>();
        (sale.EffectType, sale.Amount) = (ActiveEffectType.StoreSale, 30);
        // The 30 StoreSale effect is added to the player's active effects before any room exists.
        GameMaster.PlayerSystem.ActiveEffectsManager.AddEffect(new ActiveEffect(sale));
        MarketItemContainer[] slots = null;
        MarketManager shelf = null;
        void Build() => Arena(6, 5, V(2, 2), room =>
        {
            Hands(room);
            slots = new[] { Slot<MarketItemContainer>(room, V(2, 3)), Slot<MarketItemContainer>(room, V(3, 2)) };
            shelf = Shelf(room, V(2, 3), Goods(slots[0], 10, 1, new Reward(StorageType.Counters, "bought_0")), Goods(slots[1], 20, 1, new Reward(StorageType.Counters, "bought_1")));
        });
        Build();
        // The shelf stores the index of its sale item under "merchantItem " plus its ID; 30 off
        // turns 10 into 7 and 20 into 14.
        int onSale = (int)Storage.Instance.Get("merchantItem " + shelf.ID);
        var prices = new[] { "10", "20" };
        prices[onSale] = new[] { "7", "14" }[onSale];
        Assert.Equal(prices, slots.Select(s => Text(s.gameObject)));

        // The rebuilt room discounts the same item.
        Build();
        Assert.Equal(prices, slots.Select(s => Text(s.gameObject)));
        Storage.Instance.Assign(StorageType.Resources, ResType.Gold, 30);
        // Up bumps slot 0 and Right bumps slot 1, and gold drops by the price shown.
        Press(new[] { Up, Right }[onSale]);
        Assert.Equal(30f - float.Parse(prices[onSale]), Gold);
    }

    [Fact]
    public void TheScrollShopSellsTheLowestUnopenedStatueAndEachSaleRaisesThePriceByTwenty()
    {
        ScrollItem scroll = null;
        Arena(5, 5, V(2, 2), room =>
        {
            Hands(room);
            var configs = Child("StatuesConfigs", room);
            configs.SetActive(false);
            // Statues 1 to 4, where statue 2 has NeedFind false; the scroll slot's lastScrollId is
            // 3.
            configs.AddComponent<StatuesConfig>().StatuesConfigs = new[] { (1, true), (2, false), (3, true), (4, true) }.Select(s =>
            {
                var config = ScriptableObject.CreateInstance<StatueConfig>();
                (config.Id, config.NeedFind, config.Description) = (s.Item1, s.Item2, "Statue" + s.Item1);
                return config;
            }).ToArray();
            configs.SetActive(true);
            scroll = Slot<ScrollItem>(room, V(2, 3));
            Set(scroll, "lastScrollId", 3);
        });
        var statues = GameMaster.PlayerSystem.StatuesManager;
        // The price starts at 500, and with no gold the purchase errors and statue 1 stays closed.
        Assert.Equal("500", Text(scroll.gameObject));
        Press(Up);
        Assert.True(scroll.GetComponent<Animator>().IsTriggerSet("error"));
        Assert.False(statues.GetStatue(1).IsStatueOpened());

        // With 1100 gold the first sale opens statue 1 and leaves 600, and the price rises to 520;
        // the second opens statue 3, passing over 2, and leaves 80, and statue 4 stays closed
        // while the slot sells out.
        Storage.Instance.Assign(StorageType.Resources, ResType.Gold, 1100);
        Press(Up);
        Assert.Equal((600f, true, "520"), (Gold, statues.GetStatue(1).IsStatueOpened(), Text(scroll.gameObject)));
        Press(Up);
        Assert.Equal((80f, true, false), (Gold, statues.GetStatue(3).IsStatueOpened(), statues.GetStatue(4).IsStatueOpened()));
        Assert.True(!scroll.Available && !scroll.transform.Find("Goods").gameObject.activeSelf);
    }

    [Fact]
    public void TheKeyHudSlidesAKeyInWhileOneIsHeldCountsFromTwoAndSlidesItOutWhenSpent()
    {
        // The key's resting position is y 10, and inventory slot id 4 holds the key object, its
        // rect and its image.
        var hud = Inactive("Inventory");
        var key = new GameObject("Key", typeof(RectTransform));
        key.transform.SetParent(hud.transform, false);
        var rect = (RectTransform)key.transform;
        rect.anchoredPosition = new Vector2(0, 10);
        var image = key.AddComponent<Image>();
        var count = new GameObject("Count", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        count.transform.SetParent(key.transform, false);
        var slot = new InventoryItem { Id = 4 };
        Set(slot, "itemObj", key);
        Set(slot, "objTransform", rect);
        Set(slot, "images", new[] { image });
        Set(hud.AddComponent<InventoryManager>(), "items", new[] { slot });
        hud.SetActive(true);
        // With no key held, the key starts hidden.
        Settle();
        Assert.False(key.activeSelf);

        // The first key shows the icon sliding in from above y 50 without a count, and it comes to
        // rest at 10; a second key shows the count "2".
        Storage.Instance.Assign(StorageType.Item, "4", 1);
        Host.Frame();
        Assert.True(key.activeSelf && rect.anchoredPosition.y > 50 && !count.gameObject.activeSelf);
        Settle();
        Assert.Equal(10f, rect.anchoredPosition.y);
        Storage.Instance.Assign(StorageType.Item, "4", 1);
        Assert.True(count.gameObject.activeSelf && count.text == "2");

        // Spending both keys slides the icon down below 10 until it is hidden at -90 with alpha 0,
        // and a new key brings it back to 10 with alpha 1.
        new Price(StorageType.Item, "4", 2).Spend();
        Host.Run(0.3f);
        Assert.True(key.activeSelf && rect.anchoredPosition.y < 10);
        Settle();
        Assert.Equal((false, -90f, 0f), (key.activeSelf, rect.anchoredPosition.y, image.color.a));
        Storage.Instance.Assign(StorageType.Item, "4", 1);
        Settle();
        Assert.Equal((true, 10f, 1f), (key.activeSelf, rect.anchoredPosition.y, image.color.a));
    }

    [Fact]
    public void ADialogNpcStartsItsDialogOnAPokeOnlyUntilItsConditionHolds()
    {
        var face = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2f);
        face.name = "char1";
        var ui = Inactive("Dialog");
        ui.AddComponent<Animator>();
        var text = new GameObject("Text", typeof(RectTransform));
        text.transform.SetParent(ui.transform, false);
        text.AddComponent<TextMeshProUGUI>();
        text.AddComponent<Febucci.UI.TextAnimator_TMP>();
        text.AddComponent<Febucci.UI.TypewriterByCharacter>();
        var portrait = new GameObject("Portrait", typeof(RectTransform));
        portrait.transform.SetParent(ui.transform, false);
        portrait.AddComponent<Image>().sprite = face;
        var dialogs = ui.AddComponent<LordAmbermaze.Dialogs.DialogManager>();
        dialogs.TextMesh = text.GetComponent<TextMeshProUGUI>();
        Set(dialogs, "CharSpriteObject", portrait);
        Set(dialogs, "Content", Child("Content", ui.transform));
        Set(dialogs, "ContinueObj", Child("Continue", ui.transform));
        Set(dialogs, "pressButton", ui.AddComponent<LordAmbermaze.PressButton>());
        ui.AddComponent<DialogImagesStorage>().sprites = new[] { face };
        // DontDestroyOnLoad keeps the dialog UI through scene loads.
        Object.DontDestroyOnLoad(ui);
        ui.SetActive(true);
        int finished = 0;
        Arena(5, 5, V(2, 2), room =>
        {
            Hands(room);
            var npc = Merchant<DialogCharacter>(room, V(2, 3));
            // The NPC's dialog is the asset named "npc"; its reward sets met_npc, its condition
            // checks met_npc 1, and its onFinish counts closings.
            var talk = npc.gameObject.AddComponent<LordAmbermaze.Cutscenes.DialogAction>();
            Set(talk, "dialog", new TextAsset("{\"dialog\":[{\"id\":1,\"link\":0}]}") { name = "npc" });
            Set(talk, "reward", new Reward(StorageType.Counters, "met_npc"));
            Set(talk, "conditions", new[] { new Condition(StorageType.Counters, "met_npc", 1) });
            var onFinish = new UnityEvent();
            onFinish.AddListener(() => finished++);
            Set(talk, "onFinish", onFinish);
        });
        var opened = Listen(EventList.DialogOpen);
        // The first poke opens the dialog once, gives the reward and blocks LevelPlay, and Close
        // runs onFinish once and releases the block.
        Press(Up);
        Assert.Equal((1, "npc", 1f), (opened[0], dialogs.CurrentDialogName, Storage.Instance.Get("met_npc")));
        Assert.True(CommonBlocker.IsBlocked(CommonBlocks.LevelPlay));

        dialogs.Close();
        Assert.Equal(1, finished);
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.LevelPlay));
        // Once met_npc is 1 the condition holds, so the next poke opens no dialog.
        Press(Up);
        Assert.Equal((1, 1f), (opened[0], Storage.Instance.Get("met_npc")));
    }

    private static T Kind<T>(Transform room, string name, Vector2Int cell, string tag) where T : Monster
    {
        var unit = Unit(name, room, cell, tag);
        // The unit stays inactive while it gets 2 health, a simple attacker, a stay behaviour and
        // the engine, and starts once they are all in place.
        unit.SetActive(false);
        unit.AddComponent<Animator>();
        unit.AddComponent<LordAmbermaze.Animations.AnimationManager>();
        unit.AddComponent<AnimColorDamageHandler>();
        Set(unit.AddComponent<Health>(), "_maxHealth", 2);
        unit.AddComponent<SimpleAttacker>();
        unit.AddComponent<StayBehaviour>();
        unit.AddComponent<CharacterEngine>();
        var kind = unit.AddComponent<T>();
        unit.SetActive(true);
        return kind;
    }

    [Fact]
    public void EachKindOfUnitWalksStopsAndStrikesByItsOwnSlotTable()
    {
        var units = new Dictionary<string, GameObject>();
        Arena(7, 6, V(1, 1), room =>
        {
            // A column of pits at x 3, from y 1 to 4, separates the units from the right side of
            // the arena.
            for (int y = 1; y <= 4; y++)
                Place("Pit", room, V(3, y), Tags.Pit).AddComponent<BoxCollider2D>();
            units["walker"] = Kind<Monster>(room, "Walker", V(2, 1), Tags.Enemy).gameObject;
            units["flyer"] = Kind<FlyingMonster>(room, "Flyer", V(2, 2), Tags.Enemy).gameObject;
            units["spikes"] = Kind<SpikeBall>(room, "SpikeBall", V(2, 3), Tags.Enemy).gameObject;
            units["crate"] = Kind<DestructibleObject>(room, "Crate", V(1, 2), Tags.Enemy).gameObject;
            units["cone"] = Kind<ConeBall>(room, "Cone", V(2, 4), Tags.Enemy).gameObject;
        });
        (bool move, bool obstacle, bool attack) Ahead(string unit, Vector2 direction)
        {
            // Any name that isn't in the dictionary, such as "hero", uses the hero's TileChecker.
            var checker = units.TryGetValue(unit, out var go) ? (ITileChecker)go.GetComponent<TileChecker>() : GameObject.Find("Room/Hero").GetComponent<TileChecker>();
            checker.UpdateChecker(direction);
            return (checker.CouldMove(), checker.HaveObstacle(), checker.CouldAttack());
        }
        // For the walker at (2,1) the pit on the right is an obstacle, and the hero at (1,1) on
        // the left is a target.
        Assert.Equal((false, true, false), Ahead("walker", Vector2.right));
        Assert.Equal((false, false, true), Ahead("walker", Vector2.left));
        // The flyer can move over the pit, but it has nothing to do towards the walker below it.
        Assert.Equal((true, false, false), Ahead("flyer", Vector2.right));
        Assert.Equal((false, false, false), Ahead("flyer", Vector2.down));
        // The spike ball can both move and attack towards the flyer below it, while for it the pit
        // is an obstacle.
        Assert.Equal((true, false, true), Ahead("spikes", Vector2.down));
        Assert.Equal((false, true, false), Ahead("spikes", Vector2.right));
        // The crate can move and attack towards the hero below it, and the cone can only attack
        // the spike ball below it but can move over the pit.
        Assert.Equal((true, false, true), Ahead("crate", Vector2.down));
        Assert.Equal((false, false, true), Ahead("cone", Vector2.down));
        Assert.Equal((true, false, false), Ahead("cone", Vector2.right));
        // The hero can only attack the crate above it.
        Assert.Equal((false, false, true), Ahead("hero", Vector2.up));
        // The crate is tagged Enemy, but the battle ground lists its cell as an obstacle.
        Assert.Equal(SlotType.Obstacle, GameMaster.BattleGround.GetTileSlotType(units["crate"].transform.position));
    }
}

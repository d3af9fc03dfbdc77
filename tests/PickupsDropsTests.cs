using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LordAmbermaze.Assets.ArmorDrops;
using LordAmbermaze.Assets.Scripts.DropRewards.ArmorDrops;
using LordAmbermaze.Consumables;
using LordAmbermaze.Consumables.Items;
using LordAmbermaze.Consumables.Items.Effects;
using LordAmbermaze.Consumables.Items.ItemsAdapters;
using LordAmbermaze.Consumables.Items.ItemsList;
using LordAmbermaze.Core;
using LordAmbermaze.DamageHandler;
using LordAmbermaze.Depot;
using LordAmbermaze.Dialogs;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Interactions;
using LordAmbermaze.Level;
using LordAmbermaze.Monsters;
using LordAmbermaze.Obstacles;
using LordAmbermaze.Player;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Player.Armors.ArmorList;
using LordAmbermaze.Player.State;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WELSANIA.Core;
using Xunit;
using Condition = LordAmbermaze.Core.Condition;
using EffectConfig = LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList.EffectConfig;
using Object = UnityEngine.Object;
using Reward = LordAmbermaze.Core.Reward;

/// <summary>Pickups, the carried item, saved drops, death, chest and streak drops, the mana bush, armour drops, chests.</summary>
public class PickupsDropsTests : RoomTest
{
    private const string Right = "MoveHorizontal+", Left = "MoveHorizontal-", Up = "MoveVertical+", Down = "MoveVertical-";

    private static float Gold => Storage.Instance.get(StorageType.Coins, ResType.Gold);
    private static PlayerSystem Hero => GameMaster.PlayerSystem;

    private static Vector2 At(int x, int y) => new Vector2Int(x, y).ToPosition();

    /// <summary>The pickups of one drop type lying in the room, by cell.</summary>
    private static List<Vector2Int> Lying(string type) =>
        Object.FindObjectsOfType<ConsumableAppear>().Where(drop => drop.name.StartsWith(type)).Select(drop => Cell(drop.gameObject)).OrderBy(c => c.x * 10 + c.y).ToList();

    /// <summary>A 5x5 room as the start builds it, with the hero at (2, 2) taking pickups through its battle collider and
    /// kicking what it faces, the drops manager with the start's pickups, the stacking of drops; fill adds the rest.</summary>
    private static GameObject Room(Action<Transform> fill)
    {
        Arena(7, 7, new Vector2Int(2, 2), room =>
        {
            var hero = room.Find("Hero");
            hero.gameObject.AddComponent<Animator>();
            hero.gameObject.AddComponent<LordAmbermaze.Animations.AnimationManager>();
            hero.Find("BattleCollider").gameObject.AddComponent<HealAdapter>();
            new GameObject("Interactions", typeof(InteractionsManager), typeof(KickInteractionAction)).transform.SetParent(hero, false);
            room.gameObject.AddComponent<DropsPositioner>();
            var drops = Place("Drops", room, Vector2Int.zero, Tags.Untagged);
            drops.SetActive(false);
            Set(drops.AddComponent<DropsManager>(), "_drops", new[] { DropType.bronze, DropType.silver, DropType.gold, DropType.custom_bag, DropType.apple, DropType.mana }
                .Select(type => new DropElement { _dropType = type, _prefab = GameScenes.Pickup(Host.CreatePrefab(type.ToString()), type) }).ToArray());
            drops.SetActive(true);
            fill(room);
        });
        return GameObject.Find("Room/Hero");
    }

    /// <summary>The start's level: its managers in "Init" and "Gameplay", and room 1 with the hero at (2, 2).</summary>
    private static void StartLevel()
    {
        LoadRoom();
        Settle();
    }

    /// <summary>A breakable box as the start's room holds one, with the drop rewards given.</summary>
    private static GameObject Box(Transform room, Vector2Int cell, params Type[] rewards)
    {
        var box = Place("Box", room, cell, Tags.Untagged);
        box.SetActive(false);
        box.AddComponent<SpriteRenderer>();
        box.AddComponent<AnimColorDamageHandler>();
        Set(box.AddComponent<Health>(), "_maxHealth", 1);
        box.AddComponent<LordAmbermaze.Sounds.Sounds>();
        box.AddComponent<Monster_UUID>();
        box.AddComponent<Box>();
        foreach (var reward in rewards)
            box.AddComponent(reward);
        var collider = Place("BattleCollider", box.transform, Vector2Int.zero, Tags.Obstacle);
        collider.transform.localPosition = Vector3.zero;
        collider.AddComponent<BoxCollider2D>().isTrigger = true;
        collider.AddComponent<LordAmbermaze.BattleColliders.BattleCollider>();
        collider.AddComponent<ColliderBodyTile>();
        box.SetActive(true);
        return box;
    }

    private static T Asset<T>(Action<T> fill) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        fill(asset);
        return asset;
    }

    private static EffectConfig Effect(ActiveEffectType type, float amount) => Asset<EffectConfig>(c => (c.EffectType, c.Amount) = (type, amount));

    private static T Handler<T>() where T : ICentralizedDropHandler =>
        ((Dictionary<DropSource, ICentralizedDropHandler>)typeof(CentralizedDropsManager)
            .GetField("_handlersDict", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Hero.CentralizedDropsManager)).Values.OfType<T>().Single();

    [Fact]
    public void TouchedPickupsPayHealRestoreAddOverHpRepairAndClaimAndFoodOrManaStaysWhileFull()
    {
        var hero = Room(room =>
        {
            GameScenes.Pickup(Place("Coin", room, new Vector2Int(3, 2), Tags.Untagged), DropType.silver);
            GameScenes.Pickup(Place("Apple", room, new Vector2Int(4, 2), Tags.Untagged), DropType.apple);
            GameScenes.Pickup(Place("Mana", room, new Vector2Int(4, 3), Tags.Untagged), DropType.mana);
            foreach (var (name, cell, type) in new[] { ("Heart", new Vector2Int(4, 4), typeof(TempHeart)), ("Kit", new Vector2Int(3, 4), typeof(RepairKit)), ("Gift", new Vector2Int(2, 4), typeof(ConsumableReward)) })
            {
                var go = Place(name, room, cell, Tags.Untagged);
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                go.AddComponent<ConsumableAppear>();
                go.AddComponent(type);
            }
            Set(room.Find("Gift").GetComponent<ConsumableReward>(), "reward", new Reward("gift", 2));
        });
        Hero.ActiveEffectsManager.AddEffect(new LordAmbermaze.Player.ActiveEffects.ActiveEffect(Effect(ActiveEffectType.GoldMultiplier, 2)));
        var armour = new Armor(Asset<ArmorConfig>(c => (c.Id, c.ArmorType, c.Durability, c.EffectConfig) = (7, ArmorType.ring, 3, Effect(ActiveEffectType.SwordDamage, 1))), 1);
        Hero.ArmorManager.TakeArmor(armour, Vector2.zero);
        int fullHp = 0, fullMana = 0;
        EventManager.StartListening(EventList.FullHp, () => fullHp++);
        EventManager.StartListening(EventList.FullMana, () => fullMana++);

        // The silver coin pays 2, doubled by the effect; food and mana at full stay where they lie.
        Press(Right, Right, Up);
        Assert.Equal((4f, 1, 1), (Gold, fullHp, fullMana));
        Assert.True(GameObject.Find("Room/Apple") != null && GameObject.Find("Room/Mana") != null && GameObject.Find("Room/Coin") == null);

        PlayerState.CurrentHp = 2;
        PlayerState.TrySpendMana(2);
        Press(Down, Up);
        Assert.Equal((3f, 1, 1), (PlayerState.CurrentHp, PlayerState.CurrentMana, fullHp));
        Assert.True(GameObject.Find("Room/Apple") == null && GameObject.Find("Room/Mana") == null);

        // The heart adds over-HP, the kit repairs the worn armour, the gift claims its reward; each is gone and saved.
        Press(Up, Left, Left);
        Assert.Equal((1f, 3, 2f), (Storage.Instance.DataS.OverHp, armour.Durability, Storage.Instance.Get("gift")));
        Assert.Null(GameObject.Find("Room/Heart") ?? GameObject.Find("Room/Kit") ?? GameObject.Find("Room/Gift"));
    }

    [Fact]
    public void TheCrystalPlaysTheReceiveAnimationThenClaimsAndWaitsForTheTurnsEndWhileTheLightIsBlocked()
    {
        GameObject first = null, second = null, sprite = null;
        var hero = Room(room =>
        {
            foreach (var x in new[] { 3, 4 })
            {
                var crystal = Place("Crystal" + x, room, new Vector2Int(x, 2), Tags.Untagged);
                crystal.AddComponent<BoxCollider2D>().isTrigger = true;
                crystal.AddComponent<ConsumableAppear>();
                crystal.AddComponent<LightRewardDrop>().reward = new Reward("crystal" + x);
                (first, second) = (second, crystal);
            }
            var shower = Inactive("LightReward");
            shower.transform.SetParent(room.Find("Hero"), false);
            sprite = new GameObject("Sprite", typeof(SpriteRenderer));
            sprite.transform.SetParent(shower.transform, false);
            Set(shower.AddComponent<LightRewardSprite>(), "random_sprite", sprite);
            Set(shower.GetComponent<LightRewardSprite>(), "crystal_anim", new GameObject("Crystal"));
            shower.SetActive(true);
        });
        int targets = 0;
        EventManager.StartListening(EventList.TargetCompleted, () => targets++);

        // The touch blocks for the reward's animation: the hero holds the crystal up, and its end claims and saves.
        Host.Press(Right);
        Host.Run(0.8f);
        Assert.Equal((true, true, true, 0f), (CommonBlocker.IsBlocked(CommonBlocks.RewardAnim), hero.GetComponent<Animator>().IsTriggerSet("receive_crystal"), sprite.activeSelf, Storage.Instance.Get("crystal3")));
        Settle();
        Assert.Equal((false, false, 1f, 1), (CommonBlocker.IsBlocked(CommonBlocks.RewardAnim), sprite.activeSelf, Storage.Instance.Get("crystal3"), targets));
        Assert.True(first.GetComponent<LightRewardDrop>().used_id());

        // While the room holds the light, the claim waits for the turn's end.
        hero.transform.parent.GetComponent<Blocker>().Block(Blocks.Light);
        Host.Press(Right);
        for (int i = 0; i < 60 && second.activeSelf; i++)
            Host.Frame();
        Assert.Equal((false, false), (second.activeSelf, CommonBlocker.IsBlocked(CommonBlocks.RewardAnim)));
        Settle();
        Assert.Equal((1f, 2), (Storage.Instance.Get("crystal4"), targets));
    }

    [Fact]
    public void TheNoteOpensItsDialogAndItsRewardComesWhenTheDialogEnds()
    {
        var hero = Room(room =>
        {
            var note = Place("Note", room, new Vector2Int(3, 2), Tags.Untagged);
            note.AddComponent<BoxCollider2D>().isTrigger = true;
            Set(note.AddComponent<NoteReward>(), "reward", new Reward("note_read"));
            Set(note.GetComponent<NoteReward>(), "dialog", new TextAsset("{\"dialog\":[{\"id\":1,\"link\":0}]}") { name = "note" });
        });
        var portrait = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one / 2f);
        portrait.name = "char1";
        var images = Inactive("DialogImages");
        images.AddComponent<DialogImagesStorage>().sprites = new[] { portrait };
        images.SetActive(true);
        var dialog = Inactive("Dialog");
        dialog.AddComponent<Animator>();
        var manager = dialog.AddComponent<DialogManager>();
        manager.TextMesh = new GameObject("Text", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(Febucci.UI.TypewriterByCharacter), typeof(Febucci.UI.TextAnimator_TMP)).GetComponent<TextMeshProUGUI>();
        var face = new GameObject("Face", typeof(RectTransform), typeof(Image));
        face.GetComponent<Image>().sprite = portrait;
        foreach (var (field, value) in new (string, object)[] { ("pressButton", new GameObject("Press").AddComponent<LordAmbermaze.PressButton>()),
                     ("Content", new GameObject("Content")), ("CharSpriteObject", face), ("ContinueObj", new GameObject("Continue")) })
            Set(manager, field, value);
        dialog.SetActive(true);

        // The touch saves the note and opens its dialog, which holds the level; the reward waits for its end.
        Press(Right);
        Assert.Equal(("note", true, 0f), (manager.CurrentDialogName, CommonBlocker.IsBlocked(CommonBlocks.LevelPlay), Storage.Instance.Get("note_read")));
        Assert.True(GameObject.Find("Room/Note") == null && Storage.Instance.Test(StorageType.Counters, "Arena:Room/Note#" + (hero.transform.parent.childCount - 1), 1, comparators.gte));
        manager.SelectReplica(0);
        Assert.Equal((false, 1f), (CommonBlocker.IsBlocked(CommonBlocks.LevelPlay), Storage.Instance.Get("note_read")));
    }

    [Fact]
    public void TheHeroCarriesOneItemLeavesItForTheNextAndUsingItHeals()
    {
        ItemConfig Config(int id)
        {
            var effect = Host.CreatePrefab("Heal" + id);
            effect.AddComponent<HealEffect>().Amount = id;
            return Asset<ItemConfig>(c => (c.Id, c.Effect) = (id, effect));
        }
        GameObject Item(GameObject go, ItemConfig config)
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<ConsumableAppear>();
            Set(go.AddComponent<ItemObject>(), "_itemConfig", config);
            return go;
        }
        var hero = Room(room =>
        {
            room.Find("Hero").gameObject.AddComponent<ItemsManagerWrapper>();
            room.Find("Hero/BattleCollider").gameObject.AddComponent<ItemAdapter>();
            var dropped = Item(Host.CreatePrefab("Item"), null);
            dropped.AddComponent<ItemActivator>();
            var creator = Place("Items", room, Vector2Int.zero, Tags.Untagged);
            Set(creator.AddComponent<ItemCreator>(), "_itemPrefab", dropped);
            Item(Place("Jar", room, new Vector2Int(3, 2), Tags.Untagged), Config(1));
            Item(Place("Pot", room, new Vector2Int(4, 2), Tags.Untagged), Config(2));
        });
        int changes = 0;
        EventManager.StartListening(EventList.ActiveItemChange, () => changes++);
        ItemObject Lying() => Object.FindObjectsOfType<ItemObject>().SingleOrDefault(item => item.GetComponent<Collider2D>().enabled);

        Press(Right);
        Assert.Equal((1, 1), (Hero.ItemsManager.CurItem.Id, changes));
        // The next item swaps with the held one, which lies where the new one lay; it waits till the hero has left the cell.
        Press(Right);
        Assert.Equal((2, 2, null), (Hero.ItemsManager.CurItem.Id, changes, Lying()));
        Press(Right);
        Assert.Equal((1, new Vector2Int(4, 2)), (Lying().Item.Id, ((Vector2)Lying().transform.position).ToVector2Int()));
        Press(Left);
        Assert.Equal(1, Hero.ItemsManager.CurItem.Id);
        Press(Right);
        Assert.Equal((2, new Vector2Int(4, 2)), (Lying().Item.Id, ((Vector2)Lying().transform.position).ToVector2Int()));

        // Using it spends it: the heal effect heals by its amount and calls back.
        PlayerState.CurrentHp = 1;
        int done = 0;
        Hero.ItemsManager.UseItem(() => done++);
        Assert.Equal((2f, 1, null), (PlayerState.CurrentHp, done, Hero.ItemsManager.CurItem));
    }

    [Fact]
    public void DropsLyingInARoomComeBackWhenTheHeroReturnsAndATakenOneIsForgotten()
    {
        StartLevel();
        Press(Right, Right, Right);
        DropsManager.Instance.CreateDrop(DropType.mana, At(3, 3));
        DropsManager.Instance.CreateDrop(DropType.apple, At(5, 5));
        Settle();
        var room = LevelManager.Instance.CurRoomPosition;
        Assert.Equal(2, Storage.Instance.DataS.DroppedConsumables.GetAllConsumables(room).Count);
        // The mana taken leaves the save.
        PlayerState.TrySpendMana(1);
        Press(Up);
        Assert.Equal((2, DropType.apple), (PlayerState.CurrentMana, Storage.Instance.DataS.DroppedConsumables.GetAllConsumables(room).Single().Type));

        // Out through the gate into room 2 and back (the hero comes in one cell inside the gate): the room recreates what lay in it.
        Press(Right, Right, Right);
        Host.Run(1f);
        Assert.True(SceneManager.GetSceneByName("Room2").isLoaded && Lying("apple").Count == 0);
        Press(Left);
        Host.Run(1f);
        Settle();
        Assert.Equal((0, new Vector2Int(5, 5)), (Lying("mana").Count, Lying("apple").Single()));
    }

    [Fact]
    public void ACoinTakenOnItsWayInLeavesNoSavedDropAndTheOneFlyingBesideItLandsAndStaysSaved()
    {
        StartLevel();
        var room = LevelManager.Instance.CurRoomPosition;
        // Two coins fly from above the hero, the first up to (2, 5), the second down through him to (2, 1): he takes the
        // second on its way, while the first still flies through the same cell.
        foreach (var direction in new[] { Vector2.up * 2, Vector2.down * 2 })
            DropsManager.Instance.CreateDrop(DropType.bronze, At(2, 3), 1, true, true, SoundType.dropped, new[] { direction });
        Host.Run(1f);
        Settle();
        Assert.Equal(1f, Gold);
        Assert.Equal(new[] { new Vector2Int(2, 5) }, Lying("bronze"));
        Assert.Single(Storage.Instance.DataS.DroppedConsumables.GetAllConsumables(room));
    }

    [Fact]
    public void ADeathScattersItsDropsOverFreeCellsAndMoneyOverflowsIntoABagAndDropsOnOneTileFanOut()
    {
        GameObject box = null;
        Room(room =>
        {
            box = Box(room, new Vector2Int(3, 2), typeof(MultiDropReward));
            Set(box.GetComponent<MultiDropReward>(), "_drops", new[] { new SimpleDrop { _dropType = DropType.apple, _amount = 1 },
                new SimpleDrop { _dropType = DropType.mana, _amount = 2 }, new SimpleDrop { _dropType = DropType.gold, _amount = 5, _dropChance = 0f } });
            foreach (var cell in new[] { new Vector2Int(4, 1), new Vector2Int(4, 2), new Vector2Int(4, 3), new Vector2Int(2, 4), new Vector2Int(2, 5) })
                Place("Rock", room, cell, Tags.Wall).AddComponent<BoxCollider2D>();
        });

        // The box's death drops an apple and two mana, each on its own free cell around it; the gold's chance fails.
        Press(Right);
        Assert.Null(GameObject.Find("Room/Box"));
        var cells = Lying("apple").Concat(Lying("mana")).ToList();
        Assert.Equal((1, 2, 0, 3), (Lying("apple").Count, Lying("mana").Count, Lying("gold").Count, cells.Distinct().Count()));
        Assert.All(cells, cell => Assert.Contains(cell, new[] { new Vector2Int(2, 1), new Vector2Int(3, 1), new Vector2Int(2, 2), new Vector2Int(2, 3), new Vector2Int(3, 3) }));

        // Money from the corner pays at most four coins a cell; the rest comes as a bag. Four drops on one tile fan
        // out round its centre, the fifth stays where it landed; the hero takes them all.
        DropsManager.Instance.CreateDropsMoney(30, At(1, 5));
        Settle();
        var tile = Object.FindObjectsOfType<CoinReward>().Where(coin => coin.name.EndsWith("(Clone)"))
            .Select(coin => (Vector2)coin.transform.position - At(1, 4)).ToList();
        Assert.Equal(new[] { new Vector2(-0.25f, -0.25f), new Vector2(0.25f, -0.25f), new Vector2(-0.25f, 0.25f), new Vector2(0.25f, 0.25f), Vector2.zero }, tile);
        Assert.Equal(4, Lying("gold").Count);
        Press(Left, Up, Up);
        Assert.Equal(30f, Gold);
    }

    [Fact]
    public void TheStartRoomsCoinAndAppleAreTakenAndItsKickedChestOpensOnceAndScattersItsCoins()
    {
        StartLevel();
        var room = LevelManager.Instance.CurRoomPosition;
        var chest = GameObject.Find("Room/Chest");
        Press(Right, Right, Right);
        Assert.Equal((2f, 0f), (PlayerState.CurrentHp, Gold));
        Press(Left, Left, Up);
        Assert.Equal((1f, 3f), (Gold, PlayerState.CurrentHp));
        Assert.True(GameObject.Find("Room/Coin") == null && GameObject.Find("Room/Apple") == null);

        // Kicked from below, the chest opens and pays its kind's price (3 gold here) in coins over the free cells round it,
        // each saved where it lies; a taken coin leaves the save.
        Press(Right, Right, Up);
        Assert.True(chest.GetComponent<Animator>().IsTriggerSet("open") && chest.GetComponent<Chest>().used_id() && !chest.GetComponent<Chest>().Available);
        Assert.Equal(new[] { new Vector2Int(2, 5), new Vector2Int(3, 5), new Vector2Int(4, 4) }, Lying("bronze"));
        Assert.Equal(3, Storage.Instance.DataS.DroppedConsumables.GetAllConsumables(room).Count);
        Press(Right, Up);
        Assert.Equal((2f, 2), (Gold, Storage.Instance.DataS.DroppedConsumables.GetAllConsumables(room).Count));

        // An open chest takes no more kicks; back in the room after room 2, it stands open with the coins left lying.
        Press(Down, Left, Up);
        Assert.Equal((new Vector2Int(3, 3), 2), (Cell(GameObject.Find("Room/Hero")), Lying("bronze").Count));
        Press(Right, Right, Right);
        Host.Run(1f);
        Press(Left);
        Host.Run(1f);
        Settle();
        Assert.Equal((false, 2f), (GameObject.Find("Room/Chest").GetComponent<Chest>().Available, Gold));
        Assert.Equal(new[] { new Vector2Int(2, 5), new Vector2Int(3, 5) }, Lying("bronze"));
    }

    [Fact]
    public void BoxesDropACoinOnTheirThirdMissAndMonstersDropApplesAndManaByTheHerosNeedAndTheirStreak()
    {
        Room(room => Box(room, new Vector2Int(3, 2), typeof(CentralizedDropReward)).GetComponent<CentralizedDropReward>()._dropSource = DropSource.box);
        Set(Handler<BoxDropsHandler>(), "_dropChance", 0f);
        Set(Handler<MonsterAppleHandler>(), "_commonDropChance", 0f);
        Set(Handler<MonsterAppleHandler>(), "_enchancedDropChance", 1f);
        Set(Handler<MonsterManaHandler>(), "_commonDropChance", 1f);
        void Drop(DropSource source, int times)
        {
            for (int i = 0; i < times; i++)
                Hero.CentralizedDropsManager.Drop(source, At(4, 4), null);
            Settle();
        }

        // The box broken is a first miss; the third in a row drops a bronze coin and starts the count again.
        Press(Right);
        Assert.Empty(Lying("bronze"));
        Drop(DropSource.box, 2);
        Assert.Single(Lying("bronze"));
        Drop(DropSource.box, 3);
        Assert.Equal(2, Lying("bronze").Count);

        // Apples: the base chance (none here) at full HP; the raised one once while HP is at 1, again once HP rose and fell.
        // Two drops in a row hold the next five calls at the base chance.
        Drop(DropSource.monsterApple, 1);
        PlayerState.CurrentHp = 1;
        Drop(DropSource.monsterApple, 2);
        Assert.Single(Lying("apple"));
        for (int i = 0; i < 3; i++)
        {
            (PlayerState.CurrentHp, PlayerState.CurrentHp) = (2, 1);
            Drop(DropSource.monsterApple, i < 2 ? 1 : 5);
        }
        Assert.Equal(3, Lying("apple").Count);
        Drop(DropSource.monsterApple, 1);
        Assert.Equal(4, Lying("apple").Count);

        // Mana drops only while the effect lets monsters drop it.
        Drop(DropSource.monsterMana, 1);
        Assert.Empty(Lying("mana"));
        Hero.ActiveEffectsManager.AddEffect(new LordAmbermaze.Player.ActiveEffects.ActiveEffect(Effect(ActiveEffectType.MonstersDropMana, 1)));
        Drop(DropSource.monsterMana, 1);
        Assert.Single(Lying("mana"));
    }

    [Fact]
    public void TheManaBushDropsManaRoundItselfOnEachOfItsFourKicks()
    {
        GameObject[] fruits = null;
        Room(room =>
        {
            var bush = Place("Bush", room, new Vector2Int(2, 3), Tags.Obstacle);
            bush.SetActive(false);
            bush.AddComponent<BoxCollider2D>();
            bush.AddComponent<Animator>();
            bush.AddComponent<ManaBush>();
            var crown = new GameObject("Crown");
            crown.transform.SetParent(bush.transform, false);
            fruits = Enumerable.Range(0, 4).Select(i =>
            {
                var fruit = new GameObject("Fruit" + i, typeof(SpriteRenderer), typeof(ManaDropReward));
                fruit.transform.SetParent(crown.transform, false);
                fruit.transform.localPosition = new Vector3(i % 2 - 0.5f, i / 2 - 0.5f) / 2f;
                return fruit;
            }).ToArray();
            Set(crown.AddComponent<ManaBushDrop>(), "_manaDrops", fruits.Select(fruit => fruit.GetComponent<ManaDropReward>()).ToArray());
            bush.SetActive(true);
        });

        // Each kick takes a fruit, the last first, and drops its mana on a cell round the bush.
        Press(Up);
        Assert.Equal((1, false, true), (Lying("mana").Count, fruits[3].activeSelf, fruits[2].activeSelf));
        Press(Up, Up, Up, Up);
        var cells = Lying("mana");
        Assert.Equal(4, cells.Count);
        Assert.All(cells, cell => Assert.True(Mathf.Abs(cell.x - 2) <= 1 && Mathf.Abs(cell.y - 3) <= 1 && cell != new Vector2Int(2, 3)));
        Assert.False(fruits.Any(fruit => fruit.activeSelf) || Object.FindObjectOfType<ManaBush>().Available);
    }

    [Fact]
    public void ArmourDropsPickByWeightFromTheLevelsTableByItsConditionsWithoutRepeats()
    {
        StartLevel();
        var configs = Inactive("ArmorConfigs");
        configs.AddComponent<ArmorConfigs>()._armorConfigs = new[] { (1, 0, 3, (Condition)null), (2, 1, 1, null), (3, 1, 1, new Condition("unlock")) }
            .Select(a => Asset<ArmorConfig>(c => (c.Id, c.Weight, c.AmountPerLevel, c.condition, c.ArmorType, c.Durability, c.EffectConfig)
                = (a.Item1, a.Item2, a.Item3, a.Item4 == null ? new Condition[0] : new[] { a.Item4 }, ArmorType.ring, 2, Effect(ActiveEffectType.SwordDamage, 1)))).ToArray();
        configs.SetActive(true);
        var label = Host.CreatePrefab("Label");
        label.AddComponent<LordAmbermaze.Detectors.PlayerColliderDetector>();
        label.AddComponent<ObjectDescription>();
        var pickup = Host.CreatePrefab("Armour");
        pickup.AddComponent<SpriteRenderer>();
        pickup.AddComponent<BoxCollider2D>().isTrigger = true;
        pickup.AddComponent<ConsumableAppear>();
        Set(pickup.AddComponent<ArmorObject>(), "_descriptionPrefab", label);
        var manager = Inactive("ArmorDrops");
        Set(manager.AddComponent<ArmorDropsManager>(), "_itemPrefab", pickup);
        manager.SetActive(true);
        var source = Place("Source", GameObject.Find("Room").transform, new Vector2Int(1, 5), Tags.Untagged).AddComponent<ArmorDropReward>();
        Set(source, "randomChancePercent", 100);
        List<int> Dropped()
        {
            source.CreateReward();
            Settle();
            return Object.FindObjectsOfType<ArmorObject>().Select(armour => armour.Armor.Id).OrderBy(id => id).ToList();
        }

        // The weightless piece never drops, the locked one is not in the table: the first drop is piece 2, saved where it lies.
        Assert.Equal(new[] { 2 }, Dropped());
        var state = Storage.Instance.DataS.armors.DropsState;
        Assert.Equal((0, 0, 0), (state._biomId, state._levelId, state.armorDrops.Single(a => a.Id == 2).Amount));
        Assert.Equal(1, Storage.Instance.DataS.armors.DroppedArmors._armorsDict[LevelManager.Instance.CurRoomPosition].Count);
        // Piece 2 is used up and, refilled, still too recent: nothing drops.
        Assert.Equal(new[] { 2 }, Dropped());

        // A table kept from another level is built anew for this one, with the piece now unlocked.
        Storage.Instance.Assign(StorageType.Counters, "unlock", 1);
        state._levelId = 5;
        Assert.Equal(new[] { 2, 3 }, Dropped());
        Assert.Equal(0, state._levelId);
    }
}

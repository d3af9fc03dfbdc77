using System.Linq;
using LordAmbermaze;
using LordAmbermaze.Attackers;
using LordAmbermaze.Battle;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Behaviour.BehaviourAttackTarget;
using LordAmbermaze.Behaviour.BehaviourConditions;
using LordAmbermaze.Core;
using LordAmbermaze.DropRewards;
using LordAmbermaze.Environment;
using LordAmbermaze.Interactions;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.Player;
using UnityEngine;
using WELSANIA.Core;
using Xunit;

/// <summary>The bosses, each in a room built as the start builds its room, taking their turns.</summary>
public class BossesTests : RoomTest
{
    private static Monster[] Alive(string name) =>
        Object.FindObjectsOfType<Monster>().Where(m => m.name == name && !m.IsDead).ToArray();

    [Fact]
    public void TheCactusBossHitRaisesItsWallAndSendsAMinionAndTheWallFallsWhenTheMinionDies()
    {
        var flower = MonsterPrefab<StayBehaviour>("Flower", unit => { unit.AddComponent<SimpleAttacker>(); unit.AddComponent<DeathEvent>(); });
        GameObject boss = null;
        Arena(9, 8, new Vector2Int(2, 2), room => boss = Stander<MTP_T_Cactus>("CactusBoss", room, new Vector2Int(3, 2), unit =>
        {
            Set(unit.GetComponent<Health>(), "_maxHealth", 6);
            unit.AddComponent<SimpleAttacker>();
            unit.AddComponent<MaxHpCondition>();
            var wall = Place("CactusWall", unit.transform, new Vector2Int(2, 3), Tags.Untagged).AddComponent<CactusWall>();
            var shield = Place("Shield", wall.transform, Vector2Int.zero, Tags.Wall);
            shield.AddComponent<BoxCollider2D>();
            shield.AddComponent<Animator>();
            shield.AddComponent<CactusShield>();
            var spawn = Place("Spawn", room, new Vector2Int(1, 6), Tags.Untagged);
            var cactus = unit.AddComponent<MTP_T_Cactus>();
            Set(cactus, "_minFlowerPrefab", flower);
            Set(cactus, "_horizontalGuns", new CarrotsGun[0]);
            Set(cactus, "_verticalGuns", new CarrotsGun[0]);
            Set(cactus, "_corners", new Transform[0]);
            Set(cactus, "_spawnPoses", new[] { spawn.transform });
        }));
        var wall = boss.GetComponentInChildren<CactusWall>();

        // Struck, the boss raises its wall at the end of the turn and a mini flower comes in its spawn area.
        Host.Press("MoveHorizontal+");
        Settle();
        Assert.True(wall.Active);
        Assert.True(wall.GetComponentInChildren<BoxCollider2D>().enabled);
        var minion = Assert.Single(Alive("Flower(Clone)"));
        var cell = Cell(minion.gameObject);
        Assert.InRange(cell.x, 1, 4);
        Assert.InRange(cell.y, 2, 6);
        Assert.True(Object.FindObjectOfType<BattleGround>().IsRegistered(minion));

        // The wall stands while the minion lives and falls at the end of the turn it dies in.
        HeroWaits();
        Assert.True(wall.Active);
        minion.Death(true);
        HeroWaits();
        Assert.False(wall.Active);
        Assert.False(wall.GetComponentInChildren<BoxCollider2D>().enabled);
    }

    /// <summary>The eye boss on (5, 3) with its tooth, the tooth's hidden place holder and its fence; more sets the rest.</summary>
    private static GameObject EyeBoss(Transform room, System.Action<GameObject, BossEyeBehaviour> more = null)
    {
        var tooth = Host.CreatePrefab("Tooth");
        tooth.AddComponent<BoxCollider2D>().isTrigger = true;
        Set(tooth.AddComponent<BossEyeTooth>(), "_anim", tooth.AddComponent<Animator>());
        return Stander<BossEyeBehaviour>("Eye", room, new Vector2Int(5, 3), unit =>
        {
            var placeHolder = Place("ToothPlaceHolder", room, Vector2Int.zero, Tags.Untagged);
            placeHolder.SetActive(false);
            unit.AddComponent<BehaviourOneWay>();
            var eye = unit.AddComponent<BossEyeBehaviour>();
            eye.minionSpawnAreas = new MinionSpawnArea[0];
            Set(eye, "_toothPrefab", tooth);
            Set(eye, "_toothPlaceHolder", placeHolder);
            Set(eye, "fenceTransform", Place("Fence", unit.transform, Vector2Int.zero, Tags.Untagged).transform);
            Set(eye, "fenceCollider", Place("FenceCollider", unit.transform, Vector2Int.zero, Tags.Untagged).transform);
            more?.Invoke(unit, eye);
        });
    }

    [Fact]
    public void TheEyeBossDropsATeethTrailBehindTheHeroAndATrodToothTurnsItsCellIntoAPit()
    {
        Arena(7, 5, new Vector2Int(1, 2), room => EyeBoss(room));
        var ground = Object.FindObjectOfType<BattleGround>();
        var room = ground.transform;
        var placeHolder = room.Find("ToothPlaceHolder").gameObject;
        System.Func<Vector2Int[]> teeth = () => room.GetComponentsInChildren<BossEyeTooth>().Select(t => Cell(t.gameObject)).OrderBy(c => c.x).ToArray();
        System.Action<string> step = axis => { Host.Press(axis); Settle(); };

        // At each turn's end the cell the hero goes to is marked; the turn after, a tooth comes up there once he has left it.
        step("MoveHorizontal+");
        Assert.True(placeHolder.activeSelf);
        Assert.Equal(new Vector2Int(2, 2), Cell(placeHolder));
        Assert.Empty(teeth());
        step("MoveHorizontal+");
        Assert.Equal(new[] { new Vector2Int(2, 2) }, teeth());
        Assert.Equal(new Vector2Int(3, 2), Cell(placeHolder));

        // Stepped on, the tooth arms at the turn's end; it strikes the turn after even with the hero gone, and its cell
        // is a pit.
        step("MoveHorizontal-");
        Assert.Equal(new[] { new Vector2Int(2, 2), new Vector2Int(3, 2) }, teeth());
        step("MoveVertical-");

        Assert.Equal(SlotType.Pit, ground.GetTileData((Vector2)room.position + new Vector2Int(2, 2).ToPosition()).slotType);
        Assert.Equal(SlotType.Empty, ground.GetTileData((Vector2)room.position + new Vector2Int(3, 2).ToPosition()).slotType);
    }

    [Fact]
    public void TheEyeBossStaysAwakeAndLeavesTheBombsOnWhenTheHeroStandsOnItsOnlyMinionCellAtTheJump()
    {
        var preview = Host.CreatePrefab("EyePreview");
        GameObject eye = null;
        Arena(7, 5, new Vector2Int(4, 3), room => eye = EyeBoss(room, (unit, boss) =>
        {
            Set(unit.AddComponent<LordAmbermaze.Player.State.Shield>(), "_maxShield", 5);
            boss.minionSpawnAreas = new[] { new MinionSpawnArea
            {
                _collider = Place("SpawnArea", room, new Vector2Int(4, 2), Tags.Untagged).AddComponent<BoxCollider2D>(),
                directions = new[] { EMoveDirection.Up },
            } };
            Set(boss, "_minionPreviewPrefab", preview);
            Set(boss, "_openBody", Place("OpenBody", unit.transform, Vector2Int.zero, Tags.Untagged));
            Set(boss, "_closeBody", Place("CloseBody", unit.transform, Vector2Int.zero, Tags.Untagged));
            Set(boss, "_innerBall", Place("InnerBall", unit.transform, Vector2Int.zero, Tags.Untagged).AddComponent<Animator>());
            Set(boss, "_blowPositions", new Transform[0]);
            Set(boss, "explosionPlaces", new Transform[0]);
        }));
        System.Func<Vector2Int[]> previews = () => eye.GetComponentsInChildren<Transform>()
            .Where(t => t.name == "EyePreview(Clone)").Select(t => Cell(t.gameObject)).ToArray();

        // A bomb stuns it, the hero strikes it and its shield takes the hit; the turn after, it shows one minion cell.
        EventManager.TriggerEvent("BombFall");
        Host.Press("MoveHorizontal+");
        Settle();
        Assert.Equal(4, eye.GetComponent<LordAmbermaze.Player.State.Shield>().CurrentShield);
        HeroWaits();
        Assert.Equal(new[] { new Vector2Int(4, 2) }, previews());

        // The hero steps onto it as the boss jumps: no minion comes up, so it does not fall asleep nor lock the bombs.
        Host.Press("MoveVertical-");
        Settle();
        Assert.Empty(previews());
        Assert.False(eye.GetComponent<Animator>().GetBool("sleep"));
        Assert.True(PlayerState.CouldUseBombs);
    }

    /// <summary>
    /// The final boss on (0, 3) with its nine pattern creators, which more fills; from the seed the engine's random
    /// numbers order the patterns.
    /// </summary>
    private static GameObject FinalBoss(Transform room, int seed, System.Action<GameObject> more)
    {
        Random.InitState(seed);
        return Stander<FinalBossBehaviour>("Lord", room, new Vector2Int(0, 3), unit =>
        {
            foreach (var creator in new[] { typeof(BallsWaveCreator), typeof(DancingAttack), typeof(CloudsCreator), typeof(BatCreator),
                         typeof(SuckCreator), typeof(PewCreator), typeof(BomberCreator), typeof(PlumpCreator), typeof(ElectroSpikesCreator) })
                unit.AddComponent(creator);
            more(unit);
            unit.AddComponent<FinalBossBehaviour>();
        });
    }

    /// <summary>A spiky beetle, as the beetle boss's second phase wakes it.</summary>
    private static GameObject SpikyBeetle(Transform room, Vector2Int cell) => Stander<SpikyBeetleBehaviour>("SpikyBeetle", room, cell, unit =>
    {
        Set(unit.GetComponent<Health>(), "_maxHealth", 5);
        Set(unit.transform.Find("BattleCollider").gameObject.AddComponent<ColliderBodyTile>(), "_collider",
            unit.transform.Find("BattleCollider").GetComponent<BoxCollider2D>());
        Set(unit.AddComponent<BehaviourOneWay>(), "_direction", EMoveDirection.Up);
        var beams = unit.AddComponent<MultiBeamAttacker>();
        Set(beams, "_attackersObjs", new GameObject[0]);
        var around = unit.AddComponent<JuckAroundAttack>();
        Set(around, "_attackGroup", Group.Enemy);
        var spiky = unit.AddComponent<SpikyBeetleBehaviour>();
        Set(spiky, "beamAttacker", beams);
        Set(spiky, "octopusAttacker", around);
    });

    [Fact]
    public void ASpikyBeetleWaitsParkedOffTheBoardUntilShownAndGoesWithAnAroundStrikeAfterItsSecondHit()
    {
        GameObject beetle = null;
        Arena(7, 5, new Vector2Int(2, 3), room =>
        {
            // Asleep in the room until the beetle boss's second phase wakes it.
            beetle = SpikyBeetle(room, new Vector2Int(3, 3));
            beetle.SetActive(false);
        });
        var manager = Object.FindObjectOfType<BattleManager>();
        var monster = beetle.GetComponent<Monster>();
        float hp = PlayerState.CurrentHp;

        // Woken and registered as the boss does it, it stays parked far off the board; shown, it stands on its cell.
        beetle.SetActive(true);
        manager.Register(monster);
        Assert.True(beetle.transform.position.x > 1000);
        beetle.GetComponent<SpikyBeetleBehaviour>().Show();
        Assert.Equal(new Vector2Int(3, 3), Cell(beetle));
        Assert.True(Object.FindObjectOfType<BattleGround>().IsRegistered(monster));

        // A hit shields it for four turns; the second hit after that makes it mark its ring in the same turn, then strike
        // it and go.
        Host.Press("MoveHorizontal+");
        Settle();
        Assert.Equal(4f, beetle.GetComponent<Health>().CurrentHealth);
        for (int i = 0; i < 4; i++)
            HeroWaits();
        Host.Press("MoveHorizontal+");
        Settle();
        Assert.Equal(3f, beetle.GetComponent<Health>().CurrentHealth);
        Assert.False(monster.IsDead);
        Assert.Equal(hp, PlayerState.CurrentHp);
        HeroWaits();
        Assert.True(monster.IsDead);
        Assert.Equal(hp - 1, PlayerState.CurrentHp);
    }

    [Fact]
    public void AShownSpikyBeetleLeftAloneStepsItsWayOnItsFifthTurnAndThenEveryThirdTurn()
    {
        GameObject beetle = null;
        Arena(9, 9, new Vector2Int(1, 1), room =>
        {
            beetle = SpikyBeetle(room, new Vector2Int(5, 2));
            beetle.SetActive(false);
        });
        beetle.SetActive(true);
        Object.FindObjectOfType<BattleManager>().Register(beetle.GetComponent<Monster>());
        beetle.GetComponent<SpikyBeetleBehaviour>().Show();

        // Its arrival, waking, strike and rest keep it on its cell for four turns; then it steps up, strikes, rests and
        // steps again.
        for (int i = 0; i < 4; i++)
            HeroWaits();
        Assert.Equal(new Vector2Int(5, 2), Cell(beetle));
        HeroWaits();
        Assert.Equal(new Vector2Int(5, 3), Cell(beetle));
        for (int i = 0; i < 3; i++)
            HeroWaits();
        Assert.Equal(new Vector2Int(5, 4), Cell(beetle));
    }

    /// <summary>Moves what the room holds so far by shift, so that its cells lie around the room's origin, as in the
    /// rooms the bosses were made for.</summary>
    private static void Centre(Transform room, Vector2Int shift)
    {
        foreach (Transform child in room)
            child.localPosition -= (Vector3)(Vector2)shift;
    }

    [Fact]
    public void TheOctopusRunsItsScriptShowingFourSpawnCellsThenRaisingCactiThereThenJumpingAtTheHero()
    {
        var cactus = Host.CreatePrefab("CorruptedCactus");
        cactus.AddComponent<Animator>();
        cactus.AddComponent<SimpleAttacker>();
        cactus.AddComponent<CorruptedCactus>();
        var preview = Host.CreatePrefab("CactusPreview");
        GameObject octopus = null;
        Arena(17, 10, new Vector2Int(2, 2), room =>
        {
            Centre(room, new Vector2Int(8, 5));
            octopus = Stander<OctopusBehaviour>("Octopus", room, new Vector2Int(4, 1), unit =>
            {
                Set(unit.GetComponent<Health>(), "_maxHealth", 8);
                Set(unit.transform.Find("BattleCollider").gameObject.AddComponent<ColliderBodyTile>(), "_collider",
                    unit.transform.Find("BattleCollider").GetComponent<BoxCollider2D>());
                unit.AddComponent<BehaviourOneWay>();
                var around = unit.AddComponent<OctopusAttacker>();
                Set(around, "_attackGroup", Group.Enemy);
                var boss = unit.AddComponent<OctopusBehaviour>();
                boss._minionPrefab = cactus;
                boss._minionPreviewPrefab = preview;
                Set(boss, "octopusAttacker", around);
            });
        });
        System.Func<string, Vector2Int[]> cells = name => octopus.transform.root.GetComponentsInChildren<Transform>()
            .Where(t => t.name == name).Select(t => Cell(t.gameObject)).OrderBy(c => c.x).ThenBy(c => c.y).ToArray();

        // First four spawn cells are shown, apart from each other and away from the hero and the boss.
        HeroWaits();
        var spawnCells = cells("CactusPreview(Clone)");
        Assert.Equal(4, spawnCells.Length);
        Assert.All(spawnCells, c => { Assert.InRange(c.x, -5, 6); Assert.InRange(c.y, -2, 2); });
        Assert.All(spawnCells, c => Assert.True(Mathf.Abs(c.x + 6) > 1 || Mathf.Abs(c.y + 3) > 1));
        Assert.Equal(4, spawnCells.SelectMany(a => spawnCells.Where(b => Mathf.Abs(a.x - b.x) <= 1 && Mathf.Abs(a.y - b.y) <= 1)).Count());

        // Then the cacti come up on them, and after a turn of marking its landing cells the boss jumps a knight's move
        // toward the hero.
        HeroWaits();
        Assert.Empty(cells("CactusPreview(Clone)"));
        Assert.Equal(spawnCells, cells("CorruptedCactus(Clone)"));
        HeroWaits();
        Assert.Equal(new Vector2Int(4, 1), Cell(octopus));
        HeroWaits();
        Assert.Equal(new Vector2Int(2, 0), Cell(octopus));
    }

    /// <summary>The beetle boss with its attackers, the corners it picks from and the spiky beetles of its second phase;
    /// prefabs set the rest.</summary>
    private static GameObject Juk(Transform room, Vector2Int cell, Transform[] corners, GameObject[] beetles,
        System.Action<JukBossBehaviour> prefabs) => Stander<JukBossBehaviour>("Juk", room, cell, unit =>
    {
        Set(unit.GetComponent<Health>(), "_maxHealth", 12);
        Set(unit.transform.Find("BattleCollider").gameObject.AddComponent<ColliderBodyTile>(), "_collider",
            unit.transform.Find("BattleCollider").GetComponent<BoxCollider2D>());
        unit.AddComponent<BehaviourOneWay>();
        unit.AddComponent<CornerPointCalculator>().transforms = corners;
        unit.AddComponent<LightingWaveManager>();
        var beams = unit.AddComponent<MultiBeamAttacker>();
        Set(beams, "_attackersObjs", new GameObject[0]);
        var around = unit.AddComponent<JuckAroundAttack>();
        Set(around, "_attackGroup", Group.Enemy);
        var electric = unit.AddComponent<JukElectricAttackerMulti>();
        Set(electric, "targetSlots", new[] { SlotType.Empty, SlotType.Player });
        var boss = unit.AddComponent<JukBossBehaviour>();
        Set(boss, "multiBeamAttacker", beams);
        Set(boss, "octopusAttacker", around);
        Set(boss, "electricAttack", electric);
        Set(boss, "electricWaveAttack", unit.AddComponent<JukElectricWaveAttacker>());
        Set(boss, "electricDiagWaveAttack", unit.AddComponent<JukElectricDiagWaveAttacker>());
        Set(boss, "jukSpikesAttack", unit.AddComponent<JukSpikesAttack>());
        Set(boss, "bosses2", beetles);
        Set(boss, "alterBosses2", new GameObject[0]);
        prefabs(boss);
    });

    [Fact]
    public void TheBeetleBossSpiderPhaseRaisesSpiderPairsByEachCornerThenTeleportsToTheFarCorner()
    {
        var spider = MonsterPrefab<StayBehaviour>("Spider", unit => unit.AddComponent<DeathEvent>());
        var preview = Host.CreatePrefab("SpiderPreview");
        GameObject juk = null;
        Arena(17, 10, new Vector2Int(9, 2), room =>
        {
            Centre(room, new Vector2Int(8, 5));
            var corners = new[] { new Vector2Int(-6, 3), new Vector2Int(6, 3) }
                .Select(c => Place("Corner", room, c, Tags.Untagged).transform).ToArray();
            juk = Juk(room, new Vector2Int(0, 1), corners, new GameObject[0], boss =>
            {
                boss._minionPrefab = spider;
                boss._minionSpiderPrefab = spider;
                boss._minionPreviewPrefab = preview;
            });
        });
        var room = juk.transform.root;
        System.Func<string, Vector2Int[]> cells = name => room.GetComponentsInChildren<Transform>()
            .Where(t => t.name == name).Select(t => Cell(t.gameObject)).OrderBy(c => c.x).ThenBy(c => c.y).ToArray();
        float hp = PlayerState.CurrentHp;

        // Its spider phase, entered from its cutscene: by each corner in turn, two cells are shown, then spiders come
        // up on them.
        juk.GetComponent<JukBossBehaviour>().ChangeToIntermediate2Phase();
        HeroWaits();
        Assert.Equal(new[] { new Vector2Int(-5, -1), new Vector2Int(-4, -2) }.OrderBy(c => c.x), cells("SpiderPreview(Clone)"));
        HeroWaits();
        Assert.Empty(cells("SpiderPreview(Clone)"));
        Assert.Equal(new[] { new Vector2Int(-5, -1), new Vector2Int(-4, -2) }.OrderBy(c => c.x), cells("Spider(Clone)"));
        for (int i = 0; i < 6; i++)
            HeroWaits();
        Assert.Equal(new[] { new Vector2Int(-5, -1), new Vector2Int(-5, 1), new Vector2Int(-4, -2), new Vector2Int(-4, 2),
            new Vector2Int(5, -2), new Vector2Int(5, 2), new Vector2Int(6, -1), new Vector2Int(6, 1) }, cells("Spider(Clone)"));
        Assert.Equal(new Vector2Int(0, 1), Cell(juk));

        // With the four waves out it teleports to the free corner farthest from the hero.
        HeroWaits();
        Assert.Equal(new Vector2Int(-6, 3), Cell(juk));
        Assert.Equal(hp, PlayerState.CurrentHp);
    }

    [Fact]
    public void TheFinalBossRunsAShuffledPatternAfterThreeTurnsTheNextOnceItsMinionsDieAndItsKillReadsTheRomanceCounters()
    {
        var plump = MonsterPrefab<StayBehaviour>("Plump", unit => unit.AddComponent<DeathEvent>());
        var bat = MonsterPrefab<StayBehaviour>("Bat", unit => unit.AddComponent<DeathEvent>());
        var plumpPreview = Host.CreatePrefab("PlumpPreview");
        GameObject lord = null, quiver = null, bush = null;
        Arena(17, 10, new Vector2Int(8, 5), room =>
        {
            Centre(room, new Vector2Int(8, 5));
            var batPreviews = new[] { 0, 1 }.Select(_ => Place("BatPreview", room, Vector2Int.zero, Tags.Untagged)).ToArray();
            foreach (var preview in batPreviews)
                preview.SetActive(false);
            quiver = Place("Quiver", room, new Vector2Int(-3, 3), Tags.Untagged);
            bush = Place("ManaBush", room, new Vector2Int(3, 3), Tags.Untagged);
            Set(bush.AddComponent<ManaBushDrop>(), "_manaDrops", new ManaDropReward[0]);
            // The order of the nine patterns comes from the engine's random numbers: from this seed, bats, then plumps.
            lord = FinalBoss(room, 140, unit =>
            {
                Set(unit.GetComponent<PlumpCreator>(), "plumpPrefab", plump);
                Set(unit.GetComponent<PlumpCreator>(), "plumpPreviewPrefab", plumpPreview);
                Set(unit.GetComponent<BatCreator>(), "batPrefab", bat);
                Set(unit.GetComponent<BatCreator>(), "batPreviews", batPreviews);
            });
            var boss = lord.GetComponent<FinalBossBehaviour>();
            boss.quiver = quiver;
            boss.manaBush = bush;
        });
        var room = lord.transform.root;
        System.Func<string, Vector2Int[]> cells = name => room.GetComponentsInChildren<Transform>()
            .Where(t => t.name == name).Select(t => Cell(t.gameObject)).OrderBy(c => c.x).ThenBy(c => c.y).ToArray();

        // It waits three turns, then runs the first pattern of its shuffled pass: bats (two at the medium difficulty of the
        // first pass) are shown by two of the field's corners, then come up there.
        var corners = new[] { new Vector2Int(-5, -2), new Vector2Int(-5, 2), new Vector2Int(6, -2), new Vector2Int(6, 2) };
        HeroWaits();
        HeroWaits();
        Assert.Empty(cells("BatPreview"));
        HeroWaits();
        var batCells = cells("BatPreview");
        Assert.Equal(2, batCells.Length);
        Assert.Subset(corners.ToHashSet(), batCells.ToHashSet());
        HeroWaits();
        Assert.Empty(cells("BatPreview"));
        Assert.Equal(batCells, cells("Bat(Clone)"));

        // The pattern holds while a bat lives; once they are dead it ends, the quiver and the mana bush swap cells, and
        // three turns on the next pattern rings the hero with plumps.
        foreach (var minion in Alive("Bat(Clone)"))
            minion.Death(true);
        HeroWaits();
        Assert.Equal(new Vector2Int(3, 3), Cell(quiver));
        Assert.Equal(new Vector2Int(-3, 3), Cell(bush));
        HeroWaits();
        HeroWaits();
        Assert.Empty(cells("PlumpPreview(Clone)"));
        HeroWaits();
        var ring = new[] { new Vector2Int(-1, 0), new Vector2Int(0, -1), new Vector2Int(0, 1), new Vector2Int(1, 0) };
        Assert.Equal(ring, cells("PlumpPreview(Clone)"));
        HeroWaits();
        Assert.Empty(cells("PlumpPreview(Clone)"));
        Assert.Equal(ring, cells("Plump(Clone)"));
        Assert.Empty(cells("Bat(Clone)"));

        // Killed, it claims its reward and the endings' achievements by the seven romance counters: a mix of them earns
        // neither "all" nor "no one"; all seven at 3 earn "all". The unhurt hero earns the perfect run.
        var storage = LordAmbermaze.Depot.Storage.Instance;
        System.Func<string, float> saved = key => storage.get(StorageType.GameSave, key);
        foreach (var who in new[] { "warion", "sculptor", "witch", "miner", "icy", "fisher" })
            storage.Assign(StorageType.GameSave, who + "_romancing_give", 3);
        lord.GetComponent<FinalBossBehaviour>().OnKillBoss();
        Assert.Equal((1f, 0f, 0f, 1f), (saved("final_boss_killed"), saved("all_romanced_ach"), saved("no_one_romanced_ach"), saved("perfect_ach")));
        storage.Assign(StorageType.GameSave, "merch_romancing_give", 3);
        lord.GetComponent<FinalBossBehaviour>().OnKillBoss();
        Assert.Equal((1f, 0f), (saved("all_romanced_ach"), saved("no_one_romanced_ach")));
    }

    [Fact]
    public void TheFinalBossDancingPatternSparesAHeroWhoStepsBesideTheZoneCentreOnHisFirstTurnOffItAndPunishesTheNext()
    {
        Arena(17, 10, new Vector2Int(8, 5), room =>
        {
            Centre(room, new Vector2Int(8, 5));
            var previews = Enumerable.Range(0, 16).Select(_ => Place("WallPreview", room, Vector2Int.zero, Tags.Untagged)).ToArray();
            // From this seed the shuffled pass starts with the dancing pattern.
            FinalBoss(room, 22, unit =>
                Set(unit.GetComponent<DancingAttack>(), ("wallPrefab", Host.CreatePrefab("DancingWall")), ("wallPreviews", previews)));
        });
        float hp = PlayerState.CurrentHp;

        // After three turns of waiting it walls the 3x3 zone round the hero, then marks a pattern by where he goes: a cell
        // beside the centre is not the centre, so the strike on his first turn off it spares him, and the next one hits.
        for (int i = 0; i < 4; i++)
            HeroWaits();
        Host.Press("MoveHorizontal+");
        Settle();
        HeroWaits();
        Assert.Equal(hp, PlayerState.CurrentHp);
        HeroWaits();
        Assert.Equal(hp - 1, PlayerState.CurrentHp);
    }

    [Fact]
    public void TheBeetleBossSecondHitWakesTheSpikyBeetlesParkedOffTheBoardThenShowsThemAsItTeleportsOut()
    {
        var cactus = MonsterPrefab<ExplosiveCactusBehaviour>("Cactus", unit =>
        {
            CactusParts(unit);
        });
        var cactusPreview = Host.CreatePrefab("CactusPreview");
        GameObject juk = null;
        GameObject[] beetles = null;
        Arena(17, 10, new Vector2Int(14, 7), room =>
        {
            Centre(room, new Vector2Int(8, 5));
            // Asleep in the room until the boss's second phase wakes them.
            beetles = new[] { new Vector2Int(-5, -2), new Vector2Int(-2, -2) }.Select(cell => SpikyBeetle(room, cell)).ToArray();
            foreach (var beetle in beetles)
                beetle.SetActive(false);
            juk = Juk(room, new Vector2Int(5, 2), new Transform[0], beetles, boss =>
            {
                boss._cactusPrefab = cactus;
                boss._cactusPreviewPrefab = cactusPreview;
            });
        });
        var ground = Object.FindObjectOfType<BattleGround>();
        float hp = PlayerState.CurrentHp;

        // The first hit shields it; it marks its ring and teleports to a corner (which one the engine's random numbers
        // pick), the shield falling as it lands.
        Random.InitState(3);
        Host.Press("MoveHorizontal-");
        Settle();
        HeroWaits();
        Assert.Equal(new Vector2Int(6, 3), Cell(juk));
        Assert.All(beetles, b => Assert.False(b.activeSelf));

        // The second hit wakes the spiky beetles, registered but parked off the board, while it readies its lightning.
        Host.Press("MoveVertical+");
        Settle();
        Assert.Equal(10f, juk.GetComponent<Health>().CurrentHealth);
        Assert.All(beetles, b => Assert.True(b.activeSelf && ground.IsRegistered(b.GetComponent<Monster>()) && b.transform.position.x > 1000));

        // The turn after, it strikes and teleports off the board, and the beetles stand on their cells.
        HeroWaits();
        Assert.True(juk.transform.position.x < -900);
        Assert.Equal(new[] { new Vector2Int(-5, -2), new Vector2Int(-2, -2) }, beetles.Select(Cell));
        Assert.Equal(hp, PlayerState.CurrentHp);
    }
}

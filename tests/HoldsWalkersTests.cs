/*
 * Three room tests that each build a small arena through Arena, whose callback adds objects to the
 * room before it wakes, and then read grid cells after turns. A turn is taken either by pressing a
 * move and settling or by HeroWaits. The first test checks that a romance pop-up keeps a move
 * press from moving the hero until it has closed. It then checks that the start queue runs a tutor
 * event only once the cutscene registered ahead of it is no longer active. The other two tests
 * record a monster's cell once per waited turn.
 */
using System.Collections.Generic;
using LordAmbermaze;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Cutscenes;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.UI.Tutor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELSANIA.Core;
using Xunit;
using Condition = LordAmbermaze.Core.Condition;
using Object = UnityEngine.Object;
using Storage = LordAmbermaze.Depot.Storage;

/// <summary>Pop-ups hold the hero, round-zone walkers turn, a blocked spike ball stays off the wall.</summary>
public class HoldsWalkersTests : RoomTest
{
    private static Vector2Int V(int x, int y) => new Vector2Int(x, y);

    /// <summary>
    /// Looks the hero up again on each read, so a hero the room replaces is still found.
    /// </summary>
    private static Vector2Int HeroCell => Cell(GameObject.Find("Room/Hero"));

    [Fact]
    public void APopUpHoldsTheHeroAndTheStartQueueWaitsForACutscene()
    {
        // The hero starts on (2, 2), as the first assertion on HeroCell shows.
        Arena(7, 5, V(2, 2), room =>
        {
            // Built inactive so every field below is filled before the pop-up's components wake on
            // SetActive(true).
            var go = Inactive("Romance");
            go.transform.SetParent(room, false);
            go.AddComponent<Animator>();
            var popup = go.AddComponent<RomanceIntroduction>();
            popup.image = new GameObject("Image", typeof(RectTransform)).AddComponent<Image>();
            popup.textMesh = new GameObject("Text", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            (popup.waitingForText, popup.unknownText) = ("{0} waits", "{0} waits");
            var sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.one / 2f);
            // One introduction, keyed to the "gift" counter and with no conditions, which the
            // counter assignment below sets off.
            Set(popup, "introductions", new[] { new RomanceIntroductionEl { sprite = sprite, itemSprite = sprite, counterName = "gift", conditions = new Condition[0] } });
            go.SetActive(true);
            new GameObject("StartCutscenes", typeof(StartCutscenesManager)).transform.SetParent(room, false);
            var cutscene = new GameObject("Cutscene", typeof(CutsceneManager));
            cutscene.transform.SetParent(room, false);
            // An empty event list, so this cutscene has nothing to play once it is executed.
            cutscene.GetComponent<CutsceneManager>().events = new List<CustomUnityEvent>();
        });

        // The pop-up is up: a press moves nobody; once it is gone the hero steps again.
        Storage.Instance.Assign(StorageType.Counters, "gift", 1);
        Host.Run(1f);
        Host.Press("MoveHorizontal+");
        Settle();
        Assert.Equal(V(2, 2), HeroCell);
        // Long enough for the pop-up to be gone: the same press then moves the hero one cell
        // right, to (3, 2).
        Host.Run(15f);
        Host.Press("MoveHorizontal+");
        Settle();
        Assert.Equal(V(3, 2), HeroCell);

        // A queued cutscene holds the queue: the next event runs once it is over.
        var queue = Object.FindObjectOfType<StartCutscenesManager>();
        var cutsceneManager = Object.FindObjectOfType<CutsceneManager>();
        bool? cutsceneOnWhenNext = null;
        // Registered first with cutscene priority; the tutor event below records whether the
        // cutscene is still active when its turn comes.
        queue.RegisterEvent(cutsceneManager.Execute, StartCutscenesManager.EventPriority.Cutscene);
        queue.RegisterEvent(() => cutsceneOnWhenNext = cutsceneManager.active, StartCutscenesManager.EventPriority.Tutor);
        Host.Run(2f);
        // Assert.False also fails on null, so this proves the tutor event ran and saw no active
        // cutscene.
        Assert.False(cutsceneOnWhenNext);
    }

    [Fact]
    public void ARoundZoneWalkerTurnsAtTheEdgeOfItsZone()
    {
        GameObject walker = null;
        Arena(7, 7, V(1, 1), room => walker = Stander<MoveAttackBehaviour>("Walker", room, V(3, 4), unit =>
        {
            Set(unit.AddComponent<BehaviourRoundZone>(), "_clockwise", true);
            // The zone: the 3x3 cells round (3, 3).
            var zone = new GameObject("Zone").AddComponent<ColliderZone>();
            zone.transform.SetParent(unit.transform, false);
            var area = new GameObject("Area");
            area.transform.SetParent(zone.transform, false);
            area.transform.position = V(3, 3).ToPosition();
            area.AddComponent<BoxCollider2D>().size = new Vector2(3, 3);
        }));

        var cells = new List<Vector2Int>();
        for (int i = 0; i < 4; i++)
        {
            HeroWaits();
            cells.Add(Cell(walker));
        }
        // Clockwise from (3, 4), the walker steps right to (4, 4), meets the zone's right edge,
        // turns down to (4, 3) and (4, 2), then turns left at the bottom edge to (3, 2).
        Assert.Equal(new[] { V(4, 4), V(4, 3), V(4, 2), V(3, 2) }, cells);
    }

    [Fact]
    public void ASpikeBallBlockedByAWallStaysOnItsCell()
    {
        GameObject ball = null;
        Arena(7, 5, V(5, 1), room => ball = Stander<SpikeBallBehaviour>("SpikeBall", room, V(2, 3), unit =>
            Set(unit.AddComponent<BehaviourOneWay>(), "_direction", EMoveDirection.Left)));

        var cells = new List<Vector2Int>();
        for (int i = 0; i < 3; i++)
        {
            HeroWaits();
            cells.Add(Cell(ball));
        }
        // The ball rolls left from (2, 3) to (1, 3) on the first turn. The way further left is
        // blocked, so the next two turns leave it on (1, 3).
        Assert.Equal(new[] { V(1, 3), V(1, 3), V(1, 3) }, cells);
    }
}

/*
 * Exercises the shared engine layer on its own: the named event bus and the components that relay
 * into it, the counted blockers, the two singleton bases, and the grid vector helpers with the
 * comparator check. Each test builds its objects directly, runs frames through Host where
 * components need them, and asserts on counters or returned values. The event test depends on
 * order: listeners are registered before anything fires, and one is removed before the last
 * trigger so that trigger goes uncounted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using WELSANIA.Core;
using WELSANIA.Core.Conditions;
using Xunit;

public class CoreTests : EngineTest
{
    [Fact]
    public void EventBusRelaysNamedEventsFromComponentsAndAnimations()
    {
        int heard = 0, steps = 0, stopped = 0;
        UnityAction listener = () => heard++;
        EventManager.StartListening("bus:test", listener);
        EventManager.StartListening("CutsceneStepFinished", () => steps++);

        var go = Inactive("Relay");
        go.AddComponent<Animator>();
        go.AddComponent<EventTrigger>();
        var complex = go.AddComponent<ComplexAnimationEvents>();
        var stopEvent = new UnityEvent();
        stopEvent.AddListener(() => stopped++);
        var named = new UnityEvent();
        named.AddListener(() => EventManager.TriggerEvent("bus:test"));
        // The private _actions and event_ fields are set by reflection while the object is still
        // inactive, and it is only activated afterwards.
        typeof(ComplexAnimationEvents).GetField("_actions", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(complex, new[] { new EventAction { name = "hit", event_ = named } });
        var particles = go.AddComponent<ParticleSystem>();
        var main = particles.main;
        main.stopAction = ParticleSystemStopAction.Callback;
        // With a Callback stop action the particle system raises its stop callback once it
        // finishes; running one second passes this half-second duration, so the stop event fires
        // exactly once.
        main.duration = 0.5f;
        typeof(ParticleCallback).GetField("event_", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(go.AddComponent<ParticleCallback>(), stopEvent);
        go.SetActive(true);
        Host.Frame();

        go.GetComponent<EventTrigger>().TriggerEvent("bus:test");
        complex.call_complex_event("hit");
        complex.call_complex_event("unknown");
        complex.set_anim_trigger("show");
        complex.finishCutscene();
        particles.Play();
        Host.Run(1f);
        EventManager.StopListening("bus:test", listener);
        EventManager.TriggerEvent("bus:test");
        EventManager.TriggerEvent("nobody:listens");

        // heard is 2, from the EventTrigger call and the "hit" action; the "unknown" name fires
        // nothing, and the trigger after StopListening is not counted.
        Assert.Equal(2, heard);
        Assert.Equal(1, steps);
        Assert.Equal(1, stopped);
        Assert.True(go.GetComponent<Animator>().IsTriggerSet("show"));
    }

    [Fact]
    public void BlockersCountLocksAndFirePermanentListenersFirst()
    {
        var blocker = new GameObject("Room").AddComponent<Blocker>();
        var order = new List<string>();
        blocker.StartListeningUnblock(Blocks.Movement, () => order.Add("once"));
        blocker.StartListeningUnblockPermanent(Blocks.Movement, () => order.Add("always"));
        blocker.StartListeningUnblock(new[] { Blocks.Movement, Blocks.Attack }, () => order.Add("both"));
        // Blocks are counted: Movement is blocked twice here, so it stays blocked until it is
        // unblocked twice.
        blocker.Block(Blocks.Movement);
        blocker.Block(Blocks.Movement);
        blocker.Block(Blocks.Attack);
        blocker.Unblock(Blocks.Movement);
        Assert.True(blocker.IsBlocked(Blocks.Movement));
        Assert.Empty(order);
        blocker.Unblock(Blocks.Movement);
        blocker.Unblock(Blocks.Attack);
        blocker.Block(Blocks.Movement);
        blocker.Unblock(Blocks.Movement);
        // Trace: the second Movement unblock fires "always" first, then the one-shot "once";
        // "both" waits for Attack to be free too; the final Block and Unblock fire only "always",
        // since the one-shot listeners were removed.
        Assert.Equal(new[] { "always", "once", "both", "always" }, order);

        // A one-shot listener that re-registers while firing is kept by Blocker and CommonBlocker alike.
        int blockerCalls = 0, commonCalls = 0;
        // Each handler registers itself again while it is firing, so two fire calls give two
        // calls; if that registration were dropped, the count would be 1.
        void Again() { blockerCalls++; blocker.StartListeningUnblock(Blocks.Push, Again); }
        void CommonAgain() { commonCalls++; CommonBlocker.StartListeningUnblock(CommonBlocks.Menu, CommonAgain); }
        blocker.StartListeningUnblock(Blocks.Push, Again);
        CommonBlocker.StartListeningUnblock(CommonBlocks.Menu, CommonAgain);
        for (int i = 0; i < 2; i++)
        {
            blocker.BlockedOrFireListeners(Blocks.Push);
            CommonBlocker.BlockedOrFireListeners(CommonBlocks.Menu);
        }
        Assert.Equal(2, blockerCalls);
        Assert.Equal(2, commonCalls);

        CommonBlocker.Block(CommonBlocks.Dialog);
        CommonBlocker.UnblockAll();
        Assert.False(CommonBlocker.IsBlocked(CommonBlocks.Dialog));
    }

    private class Registry : Singleton<Registry> { }
    private class Lookup : SingletonOne<Lookup> { }

    [Fact]
    public void SingletonsFindCreateAndDropDuplicates()
    {
        Assert.Null(Lookup.Instance);
        var first = new GameObject("Lookup").AddComponent<Lookup>();
        Assert.Same(first, Lookup.Instance);
        var second = new GameObject("Lookup2").AddComponent<Lookup>();
        Host.Frame();
        // After one frame the duplicate has been destroyed, and Unity's == reports a destroyed
        // object as null.
        Assert.True(second == null);

        var created = Registry.Instance;
        // Reading Instance with no copy present creates one, named from the nested type name with
        // '+', and moves it into the DontDestroyOnLoad scene.
        Assert.Equal("CoreTests+Registry (Singleton)", created.name);
        Assert.Equal("DontDestroyOnLoad", created.gameObject.scene.name);
        Assert.Same(created, Registry.Instance);
    }

    [Fact]
    public void ASingletonReadWhileTheSceneBuildsKeepsItsOnlyCopy()
    {
        Lookup only = null;
        // Reading Instance while the scene is being built must not treat the copy just added as a
        // duplicate and destroy it.
        Host.Build(() =>
        {
            only = new GameObject("Lookup").AddComponent<Lookup>();
            Assert.Same(only, Lookup.Instance);
        });
        Host.Frame();
        Assert.True(only != null);
        Assert.Same(only, Lookup.Instance);
    }

    [Fact]
    public void GridMathSnapsRotatesAndMeasuresCells()
    {
        // Positions snap to cell centres on half units, so 1.2 becomes 1.5 and -0.3 becomes -0.5.
        Assert.Equal(new Vector2(1.5f, -0.5f), new Vector2(1.2f, -0.3f).Normalized());
        Assert.Equal(new Vector2(0, 1), new Vector2(1, 0).RotateInt(EMoveDirection.Left));
        Assert.Equal(new Vector2(0, -1), new Vector2(1, 0).RotateInt(EMoveDirection.Right));
        Assert.Equal(new Vector2Int(0, 2), new Vector2(-0.5f, 1.5f).ToVector2Int());
        Assert.Equal(new Vector2(-0.5f, 1.5f), new Vector2Int(0, 2).ToPosition());
        // IntLength takes the larger absolute component, 3 here; Direction divides by it, so (4,
        // -2) becomes (1, -0.5), and a zero vector stays zero.
        Assert.Equal(3, new Vector2(3, -2).IntLength());
        Assert.Equal(new Vector2(1, -0.5f), new Vector2(4, -2).Direction());
        Assert.Equal(Vector2.zero, Vector2.zero.Direction());
        Assert.Equal(new Vector2(-2, 1), new Vector2(2, 1).ReflectX());

        Assert.True(SimpleCondition.Check(2, 2, comparators.eq));
        Assert.True(SimpleCondition.Check(1, 2, comparators.lt));
        Assert.False(SimpleCondition.Check(2f, 2f, comparators.gt));
        Assert.True(SimpleCondition.Check(2f, 2f, comparators.lte));
    }
}

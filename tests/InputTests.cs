/*
 * Tests of the input layer, driven frame by frame. Host.Press queues a press and Host.Frame runs
 * one frame. An InputPoller calls its Tick from Update, so ButtonWrap and the selectors are
 * queried inside a frame, as menus query them. The tests cover ButtonWrap's once-per-press latch,
 * axis edges and neutral answers when no Rewired InputManager exists. They also cover device
 * switching by GamepadDetector, with the InputDeviceChanged event and the objects that follow the
 * device, the index arithmetic of ListSelector and RowListSelector, and the selector inputs that
 * drive them from presses.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using WELSANIA.Core;
using WELSANIA.Core.Selector;
using Xunit;

/// <summary>Polls input from Update, as the game's menus do.</summary>
public class InputPoller : MonoBehaviour
{
    /// <summary>
    /// Swapped at run time; the last test repoints it from the vertical list to the row grid.
    /// </summary>
    public Action Tick;
    private void Update() => Tick?.Invoke();
}

public class InputTests : EngineTest
{
    /// <summary>
    /// Given to a fake joystick so that InputManagerC and GamepadDetector report a PS4 pad.
    /// </summary>
    private static readonly Guid Ps4Guid = new Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");

    private static void AddRewired() => new GameObject("Input").AddComponent<Rewired.InputManager>();

    private static InputPoller Poller(Action tick)
    {
        var poller = new GameObject("Poller").AddComponent<InputPoller>();
        poller.Tick = tick;
        return poller;
    }

    /// <summary>Runs one frame, first queueing the given presses.</summary>
    private static void Step(params string[] presses)
    {
        foreach (var p in presses)
            Host.Press(p);
        Host.Frame();
    }

    [Fact]
    public void AButtonDownIsReportedOnceAndASecondPressIsSwallowedUntilTheReleaseIsSeen()
    {
        AddRewired();
        var seen = new List<bool>();
        Poller(() => seen.Add(ButtonWrap.GetButtonDown(CommonButtons.Use)));
        // A warm-up frame whose results are cleared, so each list entry then lines up with one
        // Step.
        Host.Frame();
        seen.Clear();

        Step("Use");          // down: reported and latched
        Step("Use");          // a fresh Rewired down while the first press is still latched
        Step();               // the second press is released
        Step();
        Step("Use");          // the latch was cleared by the release: a new press counts again
        Step();

        // The press in the third Step of the sequence reads false, because the release of the
        // second press is only seen there; the new press in the fifth Step reads true again.
        Assert.Equal(new[] { true, false, false, false, true, false }, seen);
    }

    [Fact]
    public void ADirectionIsDownOnlyOnTheFrameTheAxisCrossesAndAgainAfterItComesBack()
    {
        AddRewired();
        var down = new List<bool>();
        var up = new List<bool>();
        Poller(() =>
        {
            down.Add(ButtonWrap.IsAxisDown(Direction.Down));
            up.Add(ButtonWrap.IsAxisDown(Direction.Up));
        });
        Host.Frame();
        down.Clear();
        up.Clear();

        Step("MoveVertical-"); // crosses -0.5
        Step("MoveVertical-"); // still held
        Step();                // back at rest
        Step("MoveVertical-"); // crosses again

        Assert.Equal(new[] { true, false, false, true }, down);
        Assert.Equal(new[] { false, false, false, false }, up);
    }

    [Fact]
    public void WithoutARewiredInputManagerEveryQueryIsNeutralUntilOneExists()
    {
        // The pad is connected before any InputManager exists, so only the missing manager keeps
        // the PS4 answers false.
        Rewired.ReInput.players.GetPlayer(0).controllers.Joysticks.Add(new Rewired.Joystick { hardwareTypeGuid = Ps4Guid });
        var pressed = new List<bool>();
        float axis = 99f;
        Poller(() =>
        {
            pressed.Add(ButtonWrap.GetButtonDown(CommonButtons.Use));
            axis = ButtonWrap.GetAxisRaw(InputAxis.MoveVertical);
        });
        Host.Frame();

        Step("Use", "MoveVertical+");
        // Index 1 is the Step; index 0 came from the warm-up frame.
        Assert.False(pressed[1]);
        Assert.Equal(0f, axis);
        Assert.False(InputManagerC.isGamepad());
        Assert.False(InputManagerC.isPs4());

        // Once a manager exists, the same presses read through: Use is down and the vertical axis
        // is at 1.
        AddRewired();
        Step("Use", "MoveVertical+");
        Assert.True(pressed[2]);
        Assert.Equal(1f, axis);
        Assert.True(InputManagerC.isPs4());
    }

    [Fact]
    public void TouchingAPs4PadSwitchesTheDeviceOnceAndTheHintsAndDependentObjectsFollow()
    {
        AddRewired();
        new GameObject("Detector").AddComponent<GamepadDetector>();
        int changes = 0;
        EventManager.StartListening(CommonEventList.InputDeviceChanged, () => changes++);

        var padXbox = new GameObject("HintXbox");
        var padPs4 = new GameObject("HintPs4");
        var widget = Inactive("GamepadHints").AddComponent<ControlsImage>();
        widget.deviceType = InputDeviceType.gamepad;
        widget.hints = new[]
        {
            new ControlHint { device = InputDevice.xbox, gameObject = padXbox },
            new ControlHint { device = InputDevice.ps4, gameObject = padPs4 },
        };
        widget.gameObject.SetActive(true);

        var onKeyboard = new GameObject("KeyboardOnly");
        var onPs4 = new GameObject("Ps4Only");
        var depend = Inactive("Depend").AddComponent<InputDependObj>();
        typeof(InputDependObj).GetField("_elements", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(depend, new[]
        {
            new InputDependEl { Obj = onKeyboard, Device = InputDevice.keyboard },
            new InputDependEl { Obj = onPs4, Device = InputDevice.ps4 },
        });
        depend.gameObject.SetActive(true);

        Host.Frame();
        Assert.True(GamepadDetector.isKeyBoard());
        Assert.True(padXbox.activeSelf);   // gamepad-only widget falls back to xbox hints
        Assert.False(padPs4.activeSelf);
        Assert.True(onKeyboard.activeSelf);
        Assert.False(onPs4.activeSelf);
        // The count at this point is the baseline, so the checks below count only the switches
        // that follow.
        int atStart = changes;

        // A connected pad alone does not switch: the keyboard was touched last.
        Rewired.ReInput.players.GetPlayer(0).controllers.Joysticks.Add(new Rewired.Joystick { hardwareTypeGuid = Ps4Guid });
        Host.Frame();
        Assert.True(GamepadDetector.isKeyBoard());
        Assert.Equal(atStart, changes);

        // CheckGamepad+ stands for touching the pad. The device, the hint objects and the
        // dependent objects are checked after one more frame.
        Step("CheckGamepad+");
        Host.Frame();
        Assert.True(GamepadDetector.isPs4());
        Assert.Equal(atStart + 1, changes);
        Assert.False(padXbox.activeSelf);
        Assert.True(padPs4.activeSelf);
        Assert.False(onKeyboard.activeSelf);
        Assert.True(onPs4.activeSelf);

        // Touching the keyboard switches back at once: a second event fires, and both keyboard
        // objects are on again.
        Step("CheckKeyboard+");
        Assert.True(GamepadDetector.isKeyBoard());
        Assert.Equal(atStart + 2, changes);
        Assert.True(onKeyboard.activeSelf);
        Assert.True(padXbox.activeSelf);
    }

    [Fact]
    public void ListSelectorWrapsAndRowListSelectorClampsOnTheShortLastRow()
    {
        // Starting at 0, a step back wraps to 2 and a step forward wraps back to 0. An empty
        // selector answers 0.
        var list = new ListSelector(3);
        Assert.Equal(2, list.MoveNegative());
        Assert.Equal(0, list.MovePositive());
        Assert.Equal(0, new ListSelector(0).MovePositive());

        // 10 items in rows of 4: rows 0..3, 4..7, 8..9.
        var grid = new RowListSelector(10, 4);
        Assert.Equal(3, grid.MoveDirection(EMoveDirection.Left));  // wraps within the row
        Assert.Equal(9, grid.MoveDirection(EMoveDirection.Up));    // wraps to the short row, column clamped to 1
        Assert.Equal(1, grid.MoveDirection(EMoveDirection.Down));  // wraps to the top, column kept
        grid.MoveDirection(EMoveDirection.Right);
        grid.MoveDirection(EMoveDirection.Right);                  // column 3
        Assert.Equal(7, grid.MoveDirection(EMoveDirection.Down));
        Assert.Equal(9, grid.MoveDirection(EMoveDirection.Down));  // onto the short row: clamped
    }

    [Fact]
    public void RowListSelectorMovingRightOnTheShortLastRowStaysOnAnItem()
    {
        // 10 items in rows of 4: the last row holds only 8 and 9.
        var grid = new RowListSelector(10, 4);
        grid.MoveDirection(EMoveDirection.Up);                     // 8
        Assert.Equal(9, grid.MoveDirection(EMoveDirection.Right));
        int next = grid.MoveDirection(EMoveDirection.Right);
        // The only rule checked here is that the result stays a valid index into the 10 items.
        Assert.InRange(next, 0, 9);
    }

    [Fact]
    public void SelectorInputsSelectOnADirectionPressAndClickTheCurrentIdOnUse()
    {
        AddRewired();
        var selected = new List<int>();
        var clicked = new List<int>();
        // Both inputs report selected ids to one list and clicked ids to another; only the one the
        // poller ticks reacts.
        var vertical = new VerticalListSelectorInput(new ListSelector(3), selected.Add, clicked.Add);
        var rows = new RowSelectorInput(new RowListSelector(9, 3), selected.Add, clicked.Add);
        var poller = Poller(vertical.CustomUpdate);
        Host.Frame();

        Step("MoveVertical-");     // Down: next entry
        Step();
        Assert.Equal(new[] { 1 }, selected);
        Step("MoveHorizontal+");   // a vertical list ignores the horizontal axis
        Step();
        Step("Use");
        Step();
        Assert.Equal(new[] { 1 }, selected);
        Assert.Equal(new[] { 1 }, clicked);

        selected.Clear();
        clicked.Clear();
        poller.Tick = rows.CustomUpdate;
        Step("MoveHorizontal+");   // column 1
        Step();
        Step("MoveVertical-");     // row 1
        Step();
        Step("Jump");
        Step();
        // Right moves to column 1 (id 1), and Down moves to row 1 of the 3-wide grid: 1 * 3 + 1 =
        // 4. Jump then clicks id 4, just as Use does for the list.
        Assert.Equal(new[] { 1, 4 }, selected);
        Assert.Equal(new[] { 4 }, clicked);
    }
}

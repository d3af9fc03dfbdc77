/*
 * Forwards every direction check to its HoldAfterTimeMode instance and exposes that instance's
 * InputType, so callers see Push on a first press and Hold on repeats.
 */
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Player.InputMode
{
    public class InputModeState
    {
        public HoldAfterTimeMode State = new HoldAfterTimeMode();
        public InputModeType InputType => State.InputType;

        public InputModeState()
        {
            InputModeType inputMode = LordAmbermaze.Player.State.GameMaster.GatesOpened ? InputModeType.Hold : InputModeType.Push;
            SetState(inputMode);
        }

        public void SetState(InputModeType modeType)
        {
        }

        public bool HandleDirection(float axis, bool positive, EMoveDirection eMoveDirection)
        {
            return State.HandleDirection(axis, positive, eMoveDirection);
        }
    }
}

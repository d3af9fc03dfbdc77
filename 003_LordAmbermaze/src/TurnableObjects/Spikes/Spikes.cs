using LordAmbermaze.Battle;
using UnityEngine;

namespace LordAmbermaze.TurnableObjects.Spikes
{
    /// <summary>
    /// A spike trap that goes through wait, prepare and attack, one step a turn. Its spikes (the
    /// SpikesCollider below it) are out only in the attack step.
    /// </summary>
    public class Spikes : MonoBehaviour, ITurnableObject
    {
        private const int WaitPhase = 0;
        private const int PreparePhase = 1;
        private const int AttackPhase = 2;
        private const int PhasesCount = 3;

        /// <summary>
        /// The step the trap is in: 0 waits, 1 prepares, 2 attacks.
        /// </summary>
        public int phase;

        private ISpikesGraphics _graphics;
        private SpikesCollider _spikesCollider;

        public void Init(IBattleManager battleManager)
        {
            _graphics = GetComponentInChildren<ISpikesGraphics>();
            _graphics?.Init();
            _spikesCollider = GetComponentInChildren<SpikesCollider>(true);
            phase = Mathf.Abs(phase) % PhasesCount;
            ShowPhase();
        }

        public void MakeMove()
        {
            phase = (phase + 1) % PhasesCount;
            ShowPhase();
        }

        public void RefreshMoveSteps()
        {
        }

        /// <summary>
        /// Pulls the spikes in and takes the trap off the room.
        /// </summary>
        public void ForceDeactivate()
        {
            phase = WaitPhase;
            ShowPhase();
            gameObject.SetActive(false);
        }

        private void ShowPhase()
        {
            switch (phase)
            {
                case PreparePhase:
                    _graphics?.Prepare();
                    break;
                case AttackPhase:
                    _graphics?.Attack();
                    break;
                default:
                    _graphics?.Wait();
                    break;
            }

            if (_spikesCollider != null)
            {
                _spikesCollider.gameObject.SetActive(phase == AttackPhase);
            }
        }
    }
}

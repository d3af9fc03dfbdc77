using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze.UI.Tutor
{
    /// <summary>
    /// A skill tutorial played by the tutor heroes under this object. Parts run in turn and loop:
    /// a part shows its label while the hero at its Idx performs its steps. A step with a negative
    /// wait lasts until the tutor turn finishes. Use, Back or Exit closes the tutorial.
    /// </summary>
    public class TutorManager : MonoBehaviour
    {
        [SerializeField] private TutorPart[] _parts;

        private PlayerTutorBehaviour[] _heroes;
        private IEnumerator _process;
        private bool _active;
        private bool _turnFinished;

        public void Activate()
        {
            if (_active) return;

            gameObject.SetActive(true);
            _heroes = GetComponentsInChildren<PlayerTutorBehaviour>(true);
            CommonBlocker.Block(CommonBlocks.Tutor);
            EventManager.StartListening(EventList.TutorTurnFinished, OnTurnFinished);
            _active = true;
            _process = Process();
            StartCoroutine(_process);
        }

        private void Update()
        {
            if (!_active) return;

            if (ButtonWrap.GetButtonDown(CommonButtons.Use) || ButtonWrap.GetButtonDown(CommonButtons.Back) ||
                ButtonWrap.GetButtonDown(CommonButtons.Exit))
            {
                Close();
            }
        }

        private void Close()
        {
            _active = false;
            StopCoroutine(_process);
            foreach (var part in _parts) SetLabel(part, false);
            EventManager.StopListening(EventList.TutorTurnFinished, OnTurnFinished);
            CommonBlocker.Unblock(CommonBlocks.Tutor);
            gameObject.SetActive(false);
        }

        private void OnTurnFinished()
        {
            _turnFinished = true;
        }

        private IEnumerator Process()
        {
            while (true)
            {
                foreach (var part in _parts)
                {
                    SetLabel(part, true);
                    foreach (var step in part.Steps)
                    {
                        _turnFinished = false;
                        _heroes[part.Idx].SetAction(step.TutorAction);
                        if (step.WaitForNextAction < 0)
                            yield return new WaitUntil(() => _turnFinished);
                        else
                            yield return new WaitForSeconds(step.WaitForNextAction);
                    }

                    yield return new WaitForSeconds(part.TimeBeforeReset);
                    SetLabel(part, false);
                }

                // An empty tutorial would otherwise spin forever within one frame.
                yield return null;
            }
        }

        private static void SetLabel(TutorPart part, bool active)
        {
            if (part.labelObj != null) part.labelObj.SetActive(active);
        }
    }
}

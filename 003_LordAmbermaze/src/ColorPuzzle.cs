/*
 * Runs a memory puzzle in which the player repeats color sequences. The difficulty picks one or
 * more sequences from a table. A starter tile calls ShowSequence, which plays the current sequence
 * by lighting the example buttons one by one with a shrinking delay. Each ColorButton press
 * reaches OnButtonActivate, which checks it against checkPos: a finished sequence moves on to the
 * next one, and the last one opens the chest. A wrong press costs a try, and spent tries are
 * stored under ID + "try" so they carry over after a reload. Presses count only after the current
 * sequence has been shown again since the last mistake or finished sequence.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.ActiveTiles;
using LordAmbermaze.Challenges;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Cutscenes;
using LordAmbermaze.UI.Tutor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze
{
    public class ColorPuzzle : UUID
    {
        /// <summary>
        /// The number of sequences per difficulty is how many must be solved in a row, since
        /// IsLastPuzzle compares against this array's length. Only the tutorial and test entries
        /// pass a fixed color array. A difficulty missing from this table would make Start throw
        /// when it looks it up.
        /// </summary>
        Dictionary<ColorPuzzleDifficulty, ColorPuzzleSequence[]> sequencesDict = new Dictionary<ColorPuzzleDifficulty, ColorPuzzleSequence[]>() {
            { ColorPuzzleDifficulty.Easy, new ColorPuzzleSequence[1] {
                new ColorPuzzleSequence(4, 1f, .1f, .8f) }
            },
            { ColorPuzzleDifficulty.Medium, new ColorPuzzleSequence[2] {
                new ColorPuzzleSequence(4, 0.7f, .1f, .7f),
                new ColorPuzzleSequence(5, 0.7f, .05f, .5f), }
            },
            { ColorPuzzleDifficulty.Hard, new ColorPuzzleSequence[3] {
                new ColorPuzzleSequence(4, 0.7f, .05f, .5f),
                new ColorPuzzleSequence(5, 0.8f, .1f, .4f),
                new ColorPuzzleSequence(6, 0.8f, .1f, .4f), }
            },
            { ColorPuzzleDifficulty.Tutor2, new ColorPuzzleSequence[1] {
                new ColorPuzzleSequence(4, 1f, .1f, .8f, new PuzzleColor[4]{ PuzzleColor.red, PuzzleColor.yellow, PuzzleColor.red, PuzzleColor.blue } ) }
            },
            { ColorPuzzleDifficulty.Tutor, new ColorPuzzleSequence[1] {
                new ColorPuzzleSequence(4, 1f, .1f, .8f, new PuzzleColor[4]{ PuzzleColor.pink, PuzzleColor.red, PuzzleColor.yellow, PuzzleColor.yellow } ) }
            },
            { ColorPuzzleDifficulty.Test, new ColorPuzzleSequence[1] {
                new ColorPuzzleSequence(4, 1f, .1f, .8f, new PuzzleColor[4]{ PuzzleColor.pink, PuzzleColor.blue, PuzzleColor.pink, PuzzleColor.red } ) }
            }
        };

        [SerializeField]
        ColorPuzzleDifficulty difficulty = ColorPuzzleDifficulty.Medium;

        /// <summary>
        /// The inspector value is the total. After Start subtracts the stored count it holds the
        /// remaining tries, and OnMistake decrements it.
        /// </summary>
        [SerializeField]
        int maxTries = 3;

        /// <summary>
        /// Holds one icon per try, grayed from the end by UpdateTries.
        /// </summary>
        [SerializeField]
        SpriteRenderer[] triesRenderer;

        [SerializeField]
        Material grayscale;

        [SerializeField]
        GameObject monologue;

        [SerializeField]
        MonologAction monologueAction;

        [SerializeField]
        MonologAction monologueActionMore;

        [SerializeField]
        MonologAction monologActionSuccess;

        [SerializeField]
        Animator anim;

        ColorButton[] allButtons;
        /// <summary>
        /// Maps each color to its example button, built in Start. Playback looks colors up here, so
        /// every color used in a sequence needs an example button, and two example buttons with the
        /// same color would make Add throw.
        /// </summary>
        Dictionary<PuzzleColor, ColorButton> colorDict = new Dictionary<PuzzleColor, ColorButton>();
        ColorPuzzleSequence[] colorPuzzleSequences;
        /// <summary>
        /// Index into colorPuzzleSequences of the sequence being played.
        /// </summary>
        int currentPuzzleId = 0;

        /// <summary>
        /// Storage key that counts the mistakes already spent on this puzzle.
        /// </summary>
        string tryCounter => ID + "try";
        IChallengeChest _challengeChest;
        public float delayBetweenSequence = 1f;
        /// <summary>
        /// Handle of the running playback, kept so a new ShowSequence or a released starter can
        /// stop it.
        /// </summary>
        public UnityEngine.Coroutine sequnceProcess;

        [SerializeField]
        ColorButton[] exampleColorButtons;
        public bool isTutor = false;
        /// <summary>
        /// Index of the next expected color in the current sequence.
        /// </summary>
        private int checkPos;
        /// <summary>
        /// Becomes false once the puzzle is solved, failed or already used, and blocks input and
        /// replay from then on.
        /// </summary>
        private bool active = true;
        private bool tempInactive = false;

        /// <summary>
        /// Set by ShowSequence and cleared after a mistake or a finished sequence, so the player
        /// must replay before pressing again.
        /// </summary>
        private bool wasActivated;

        private void Start()
        {
            colorPuzzleSequences = sequencesDict[difficulty];
            _challengeChest = GetComponentInChildren<IChallengeChest>();
            allButtons = GetComponentsInChildren<ColorButton>();
            foreach (var button in allButtons)
                button.Init(this);

            foreach (var button in exampleColorButtons)
            {
                colorDict.Add(button.color, button);
            }

            //init tries 
            int curCountTries = (int)Depot.Storage.Instance.get(tryCounter);
            // For example, with 3 in the inspector and 2 stored, 1 try remains, and UpdateTries
            // grays the second and third icons.
            maxTries -= curCountTries;
            UpdateTries();

            // A used puzzle gets no input. It restores the chest as failed or solved, telling them
            // apart by the fail flag that ClaimFailReward wrote.
            if (used_id())
            {
                active = false;
                DeactivateTries(true);
                if (IsFailed())
                {
                    _challengeChest.InitFail();
                    DeactivateButtons();
                }
                else
                {
                    _challengeChest.InitSucess();
                }

            }
            else
            {
                if (!isTutor)
                    monologueAction?.Execute();
            }

            SetColorSequence();
        }

        void SetColorSequence()
        {
            // Runs for the current index only, each time a new sequence becomes current and once
            // in Start.
            colorPuzzleSequences[currentPuzzleId].RefreshSequence();
        }

        public virtual void ClaimFailReward()
        {
            // Writes the "{ID}fail" flag that IsFailed reads after a reload, and fires
            // PuzzleSolveWrong.
            var reward = new WELSANIA.Core.BaseReward(StorageType.Game, $"{ID}fail");
            EventManager.TriggerEvent(EventList.PuzzleSolveWrong);
            reward.Claim();
        }

        bool IsFailed()
        {
            var condition = new WELSANIA.Core.BaseCondition(StorageType.Game, $"{ID}fail");
            return condition.Test();
        }

        /// <summary>
        /// Example with the sequence pink, red, yellow, yellow: pressing pink then red moves
        /// checkPos to 2, and pressing yellow twice reaches 4 and solves the sequence. Pressing
        /// blue at any point calls OnMistake, which resets checkPos to 0.
        /// </summary>
        internal void OnButtonActivate(ColorButton colorButton)
        {
            if (!active || !wasActivated)
                return;

            PuzzleColor[] seq = colorPuzzleSequences[currentPuzzleId].colorSeqeunce;
            if (seq[checkPos] == colorButton.color)
            {
                checkPos++;
                if (checkPos == seq.Length)
                {
                    OnSuccessSolve();
                }
            }
            else
            {
                OnMistake();
            }
        }

        private void OnSuccessSolve()
        {
            // Highlights are cleared before wasActivated is reset, because HighlightButtons
            // returns early once wasActivated is false.
            HighlightButtons(null);
            wasActivated = false;
            if (IsLastPuzzle())
            {
                SuccesFinishPuzzle();
            }

            else
            {
                StartNextPuzzle();
            }

        }

        /// <summary>
        /// Moves to the next sequence without playing it. The player must press the starter again,
        /// since wasActivated was just cleared.
        /// </summary>
        private void StartNextPuzzle()
        {
            if (monologueAction != null && !isTutor)
            {
                monologueAction?.ForcedClose();
                monologueActionMore?.ForcedClose();
                Utils.SetTimeOut(() => monologueActionMore.Execute(), 1f);
            }

            currentPuzzleId++;
            checkPos = 0;
            SetColorSequence();
            foreach (var button in allButtons)
            {
                button.BlinkSuccess();
            }
        }

        bool IsLastPuzzle()
        {
            // With Hard's three sequences, this is true once currentPuzzleId reaches 2.
            return currentPuzzleId == colorPuzzleSequences.Length - 1;
        }

        /// <summary>
        /// In tutor mode no rewards are given and save_id is skipped, so the puzzle is not marked
        /// used.
        /// </summary>
        private void SuccesFinishPuzzle()
        {
            active = false;
            HighlightButtons(null);
            _challengeChest.OnSuccess();
            if (monologueAction != null && !isTutor)
            {
                monologueAction?.ForcedClose();
                monologueActionMore?.ForcedClose();
                Utils.SetTimeOut(() => monologActionSuccess.Execute(), 1f);

            }
            foreach (var button in allButtons)
                button.BlinkSuccess();

            //add success to counter
            if (!isTutor)
            {
                EventManager.TriggerEvent(EventList.PuzzleSolveRight);
                var reward = new Core.Reward(StorageType.Game, CommonCounters.LevelPuzzlePass, 1f);
                reward.Claim();
                var reward2 = new Core.Reward(StorageType.Game, CommonCounters.PuzzlePass, 1f);
                reward2.Claim();
                save_id();
            }

            // Hides the try icons but leaves the monologue object active.
            DeactivateTries(false);
        }
        private void UpdateTries()
        {
            // Only grays icons and never restores them: icon i is grayed when fewer than i + 1
            // tries remain.
            for (int i = 0; i < triesRenderer.Length; i++)
            {
                if (maxTries < (i + 1))
                {
                    triesRenderer[i].material = grayscale;
                }
            }
        }

        /// <summary>
        /// With force set, the monologue object is hidden as well as the try icons.
        /// </summary>
        private void DeactivateTries(bool force = false)
        {
            if (force)
                monologue.SetActive(false);
            foreach (var tryRender in triesRenderer)
            {
                tryRender.gameObject.SetActive(false);
            }
        }

        private void OnMistake()
        {
            HighlightButtons(null);
            wasActivated = false;

            maxTries--;
            UpdateTries();
            // Adds one to the stored try count, so Start subtracts this mistake after a reload.
            var reward = new Core.Reward(StorageType.Game, tryCounter, 1f);
            reward.Claim();
            checkPos = 0;
            if (maxTries <= 0)
            {
                // The used id together with the fail flag written by OnFail lets Start restore the
                // failed state.
                save_id();
                OnFail();
                DeactivateButtons();
                DeactivateTries(true);
                SoundManager.PlaySound(SoundType.FailPuzzle);
            }
            else
            {
                SoundManager.PlaySound(SoundType.MistakeInPuzzle);
                foreach (var button in allButtons)
                    button.BlinkMistake();
            }
        }

        void DeactivateButtons()
        {
            foreach (var button in allButtons)
                button.OnFail();
        }

        void OnFail()
        {
            active = false;
            ClaimFailReward();
            HighlightButtons(null);
            _challengeChest.OnFail();

        }

        /// <summary>
        /// Restarts from the first color and replaces any playback already running.
        /// </summary>
        public void ShowSequence()
        {
            if (!active)
                return;
            checkPos = 0;
            wasActivated = true;

            StopPrevSequnce();
            sequnceProcess = StartCoroutine(SequnceProcess());
        }

        /// <summary>
        /// Clears every highlight only when a playback handle exists.
        /// </summary>
        public void StopPrevSequnce()
        {
            if (sequnceProcess != null)
            {
                StopCoroutine(sequnceProcess);
                foreach (var button in allButtons)
                {
                    button.SetHighlight(false);
                }
            }
        }

        /// <summary>
        /// The local delay hides the public field of the same name, so the timing comes only from
        /// the current sequence. For example, starting at 1.0 with a step of 0.1 and a minimum of
        /// 0.8, the waits are 1.0, 0.9, 0.8, 0.8.
        /// </summary>
        IEnumerator SequnceProcess()
        {
            var curPuzzle = colorPuzzleSequences[currentPuzzleId];

            float delayBetweenSequence = curPuzzle.delayBetweenSequence;
            float delayAcceleration = curPuzzle.delayAcceleration;
            float minDelayBetweenSequence = curPuzzle.minDelayBetweenSequence;
          

            foreach (var color in curPuzzle.colorSeqeunce)
            {
                var curButton = colorDict[color];
                curButton.SetHighlight(true);
                yield return new WaitForSeconds(delayBetweenSequence);
                delayBetweenSequence -= delayAcceleration;
                // The upper bound is the value itself, so only the minimum takes effect.
                delayBetweenSequence = Mathf.Clamp(delayBetweenSequence, minDelayBetweenSequence, delayBetweenSequence);
                curButton.SetHighlight(false);
            }
        }

        /// <summary>
        /// A null color clears every button. Otherwise, buttons of that color are set to
        /// buttonActive. Nothing happens unless the puzzle is active and the sequence has been
        /// shown.
        /// </summary>
        internal void HighlightButtons(PuzzleColor? color, bool buttonActive = false)
        {
            if (!active || !wasActivated)
                return;
            foreach (var button in allButtons)
            {
                if (color == null)
                    button.SetHighlight(false);
                else if (button.color == color)
                    button.SetHighlight(buttonActive);
            }
        }
    }
}

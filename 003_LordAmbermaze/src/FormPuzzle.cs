/*
 * Runs a pattern puzzle. Pressing the starter lights every solution tile, with a separate
 * highlight for tiles that need two presses, and releasing it clears the lights and any progress.
 * The player then presses each solution tile once, and each double tile a second time. A
 * non-solution tile, or a second press on a single tile when double tiles exist, costs a try, and
 * spent tries are stored under ID + "try". Finding all tiles opens the chest, while running out of
 * tries fails the puzzle. After either end, the character and the start button leave after a
 * delay.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.Challenges;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Cutscenes;
using LordAmbermaze.Interactions;
using LordAmbermaze.UI.Tutor;
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze
{
    public class FormPuzzle : UUID
    {

        [SerializeField]
        int maxTries = 3;

        [SerializeField]
        SpriteRenderer[] triesRenderer;

        [SerializeField]
        Material grayscale;

        [SerializeField]
        GameObject monologue;

        [SerializeField]
        GameObject character;
        [SerializeField]
        GameObject button_start;

        [SerializeField]
        MonologAction monologueAction;

        [SerializeField]
        MonologAction monologueActionFail;

        [SerializeField]
        MonologAction monologActionSuccess;

        /// <summary>
        /// Holds every tile flagged as solution or double, so double tiles are in here too.
        /// curSolutionButtons collects the ones pressed at least once.
        /// </summary>
        private HashSet<FormButton> solutionButtons = new HashSet<FormButton>();
        private HashSet<FormButton> curSolutionButtons = new HashSet<FormButton>();

        /// <summary>
        /// Holds the double tiles and those already pressed a second time.
        /// </summary>
        private HashSet<FormButton> doubleSolutionButtons = new HashSet<FormButton>();
        private HashSet<FormButton> doubleCurSolutionButtons = new HashSet<FormButton>();

        FormButton[] allButtons;

        string tryCounter => ID + "try";
        IChallengeChest _challengeChest;

        /// <summary>
        /// Does the same as ShowSolution without force, which already returns when inactive.
        /// </summary>
        public void ShowSequence()
        {
            if (!active)
                return;
            ShowSolution();
        }
        /// <summary>
        /// Releasing the starter also discards partial progress, while wasActivated stays true.
        /// </summary>
        public void HideSolution()
        {
            foreach (var button in solutionButtons)
            {
                button.SetHighlight(false);
            }
            curSolutionButtons.Clear();
            doubleCurSolutionButtons.Clear();
        }

        /// <summary>
        /// Start uses force to show the finished pattern on an already solved puzzle.
        /// </summary>
        public void ShowSolution(bool force = false)
        {
            if (!active && !force)
                return;
            wasActivated = true;
            
            foreach (var button in solutionButtons)
            {
                button.SetHighlight(true);
            }
            foreach (var button in doubleSolutionButtons)
            {
                button.DoubleHighlight();
            }

        }

        private int checkPos;
        private bool active = true;


        public bool isTutor = false;
        private bool wasActivated;

        private void Start()
        {
            _challengeChest = GetComponentInChildren<IChallengeChest>();
            allButtons = GetComponentsInChildren<FormButton>();

            foreach (var button in allButtons)
            {
                button.Init(this);
                // Adds double tiles to both sets.
                if (button.isSolution || button.isDouble) { solutionButtons.Add(button); }
                if (button.isDouble) { doubleSolutionButtons.Add(button); }
            }
            if (doubleSolutionButtons.Count > 0)
            {
                // Relies on a ManyTutorsStarter component on the same object.
                GetComponent<ManyTutorsStarter>().type = ManyTutorsManager.ManyTutorType.FormPuzzle2;
            }


            //init tries 
            int curCountTries = (int)Depot.Storage.Instance.get(tryCounter);
            // For example, with 3 in the inspector and 1 stored, 2 tries remain.
            maxTries -= curCountTries;
            UpdateTries();

            // A used puzzle shows the chest as failed or solved and hides the character and start
            // button. A solved one also relights the solution with force.
            if (used_id())
            {
                active = false;
                DeactivateTries(true);
                character.SetActive(false);
                button_start.SetActive(false);
                if (IsFailed())
                {
                    _challengeChest.InitFail();
                    DeactivateButtons();
                }
                else
                {
                    ShowSolution(true);
                    _challengeChest.InitSucess();
                }

            }
            else if (!isTutor)
                monologueAction?.Execute();


        }

        public virtual void ClaimFailReward()
        {
            var reward = new WELSANIA.Core.BaseReward(StorageType.Game, $"{ID}fail");
            reward.Claim();
        }

        bool IsFailed()
        {
            var condition = new WELSANIA.Core.BaseCondition(StorageType.Game, $"{ID}fail");
            return condition.Test();
        }



        /// <summary>
        /// Example with single tile A and double tile B. Pressing A, then B, then B again ends with
        /// both sets full, so the puzzle is solved. Pressing A a second time then counts as a
        /// mistake. With no double tiles, a repeated press is just re-added to the set and never
        /// costs a try.
        /// </summary>
        internal void OnButtonActivate(FormButton formButton)
        {
            if (!active || !wasActivated)
                return;
            if (solutionButtons.Contains(formButton))
            {
                if (curSolutionButtons.Contains(formButton) && doubleSolutionButtons.Count > 0)
                {
                    if (doubleSolutionButtons.Contains(formButton))
                    {
                        doubleCurSolutionButtons.Add(formButton);
                        formButton.DoubleHighlight();
                        CheckSuccess();
                    }
                    else
                        OnMistake();
                    return;
                }
                curSolutionButtons.Add(formButton);
                formButton.SetHighlight(true);
                CheckSuccess();
            }
            else
            {
                OnMistake();
            }
        }

        private void CheckSuccess()
        {
            // Comparing counts is enough, because each progress set only receives members of its
            // full set.
            if (doubleCurSolutionButtons.Count == doubleSolutionButtons.Count && curSolutionButtons.Count == solutionButtons.Count)
            {
                OnSuccessSolve();
            }
        }

        /// <summary>
        /// After 3 seconds, plays the teleport departure on the character and the start button. 1.5
        /// seconds after that, it disables both.
        /// </summary>
        void HideCharacter()
        {
            Utils.SetTimeOut(() => {

                character.GetComponent<TeleportDepature>().TeleportDepature2();
                button_start?.GetComponent<TeleportDepature>().TeleportDepature2();
                Utils.SetTimeOut(() => {
                    character.SetActive(false);
                    button_start.SetActive(false);
                }, 1.5f);

            }, 3f);
        }



        /// <summary>
        /// The success monologue only plays outside tutor mode and when monologueAction is set.
        /// </summary>
        private void OnSuccessSolve()
        {
            active = false;
            _challengeChest.OnSuccess();
            HideCharacter();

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
                EventManager.TriggerEvent(EventList.UpdateMapMarks);
                if (monologueAction != null && !isTutor)
                {
                    monologueAction?.ForcedClose();
                    Utils.SetTimeOut(() => monologActionSuccess.Execute(), 1f);
                }

            }

            DeactivateTries(false);
        }

        private void UpdateTries()
        {
            for (int i = 0; i < triesRenderer.Length; i++)
            {
                if (maxTries < (i + 1))
                {
                    triesRenderer[i].material = grayscale;
                }
            }
        }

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
            // Clearing wasActivated together with all progress and highlights forces the player to
            // view the solution again.
            wasActivated = false;

            maxTries--;
            UpdateTries();

            // Adds one to the stored try count, so Start subtracts this mistake after a reload.
            var reward = new Core.Reward(StorageType.Game, tryCounter, 1f);
            reward.Claim();
            checkPos = 0;
            curSolutionButtons.Clear();
            doubleCurSolutionButtons.Clear();

            foreach (var btn in allButtons)
            {
                btn.SetHighlight(false);
            }


            if (maxTries <= 0)
            {
                save_id();
                EventManager.TriggerEvent(EventList.UpdateMapMarks);
                OnFail();
                DeactivateButtons();
                CreateEffectButtons();
                // Hides the try icons but leaves the monologue object active.
                DeactivateTries(false);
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

        void CreateEffectButtons()
        {
            foreach (var button in allButtons)
                button.CreateEffect();
        }

        /// <summary>
        /// The fail monologue and the character's exit only happen when monologueAction is set and
        /// tutor mode is off.
        /// </summary>
        void OnFail()
        {
            active = false;
            EventManager.TriggerEvent(EventList.PuzzleSolveWrong);
            ClaimFailReward();
            _challengeChest.OnFail();
            if (monologueAction != null && !isTutor)
            {
                monologueAction?.ForcedClose();
                Utils.SetTimeOut(() =>
                {
                    monologueActionFail?.Execute();
                    HideCharacter();
                }, 1f);
            }

        }

    }
}

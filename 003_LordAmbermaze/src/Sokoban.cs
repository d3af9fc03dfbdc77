/*
 * Runs a pushing puzzle inside a battle, where cone balls are moved onto slots. Each slot that
 * activates highlights the nearest cone. After every finished turn, the puzzle checks whether all
 * slots are taken, and if so it rewards the player, opens the chest and blows up the cones. A
 * refresh tile puts cones back at their start positions and first respawns dead cones from the
 * prefab, registering each new one with the BattleManager. A puzzle already marked used hides its
 * slots and cones and shows the chest as solved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LordAmbermaze.ActiveTiles;
using WELSANIA.Core.UUID;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Challenges;
using LordAmbermaze.Monsters;
using LordAmbermaze.Battle;
using WELSANIA.Core;
using LordAmbermaze.Effects;

namespace LordAmbermaze
{
    public class Sokoban : UUID
    {
        public bool isTutor = false;

        /// <summary>
        /// As a set, it counts each slot once however often it activates.
        /// </summary>
        private HashSet<SokobanSlot> activatedSlots = new HashSet<SokobanSlot>();
        /// <summary>
        /// Maps a slot's instance id to the cone highlighted for it.
        /// </summary>
        private Dictionary<int, ConeBall> activeBalls = new Dictionary<int, ConeBall>();
        /// <summary>
        /// Keyed by cone instance id. CreateNewConeBall adds replacements too, so a refresh can put
        /// them back.
        /// </summary>
        private Dictionary<int, Vector2> initConePositions = new Dictionary<int, Vector2>();
        IChallengeChest _challengeChest;

        ConeBall[] initialConeBalls;
        ConeBall[] coneBalls;

        private bool active = true;
        /// <summary>
        /// Keyed by the original cone's id and holding its current replacement, so one dead
        /// original is respawned only once while that replacement lives.
        /// </summary>
        private Dictionary<int, ConeBall> replacedConeBalls = new Dictionary<int, ConeBall>();

        public GameObject prefab;

        SokobanTileButton[] slotTileButtons;
        int slotsAmount;

        BattleManager _battleManger;

        /// <summary>
        /// The setup runs one frame after the object starts.
        /// </summary>
        IEnumerator Start()
        {
            yield return null;
            _battleManger = transform.GetComponentInParent<BattleManager>();
            // Passing true includes inactive cones, so every starting position is recorded.
            initialConeBalls = GetComponentsInChildren<ConeBall>(true);

            foreach (var item in initialConeBalls)
            {
                initConePositions.Add(item.GetInstanceID(), item.transform.position);
            }

            if (!used_id())
            {
                CheckCones();
            }
            else
            {
                // A used puzzle skips respawning and only reads the active cones, which are then
                // unregistered and hidden.
                coneBalls = GetComponentsInChildren<ConeBall>();
            }



            _challengeChest = transform.GetComponentInChildren<IChallengeChest>();
            slotTileButtons= GetComponentsInChildren<SokobanTileButton>();
            var btns = GetComponentsInChildren<SokobanRefreshButton>();
            foreach (var item in btns)
            {
                item.Init(this);
            }

            var slots = GetComponentsInChildren<SokobanSlot>();


            active = !used_id();

            if (used_id())
            {
                _challengeChest.InitSucess();
                foreach (var item in coneBalls)
                {
                    _battleManger.Unregister(item);
                }
            }
            else
            {

                // Turn events are only followed while unsolved, and CheckFinish stops listening
                // once solved.
                EventManager.StartListening(EventList.TurnFinished, OnTurnFinished);
            }

            if (!active)
            {
                foreach (var item in slots)
                {
                    item.gameObject.SetActive(false);
                }
                foreach (var item in coneBalls)
                {
                    item.gameObject.SetActive(false);
                }
            }
            else
            {
                foreach (var item in slots)
                {
                    item.Init(this);
                }
                // Only set for an active puzzle, and CheckFinish compares against it.
                slotsAmount = slots.Length;
            }


        }

        /// <summary>
        /// Example: original cone X dies, so replacement Y is created at X's start position and
        /// stored under X. On the next refresh, X is still dead but Y lives, so nothing is made. If
        /// Y dies too, a new Z replaces it.
        /// </summary>
        void CheckCones()
        {
            foreach (var cone in initialConeBalls)
            {
                if (cone.IsDead)
                {
                    ConeBall newCone;
                   
                    if (!replacedConeBalls.TryGetValue(cone.GetInstanceID(), out newCone) || newCone.IsDead)
                    {
                        var newConeBall = CreateNewConeBall(initConePositions[cone.GetInstanceID()]);
                        replacedConeBalls[cone.GetInstanceID()] = newConeBall;
                    }

                }
            }
            coneBalls = GetComponentsInChildren<ConeBall>();
        }

        /// <summary>
        /// Creating the new cone as a child lets GetComponentsInChildren find it. Registering it
        /// makes it part of the battle.
        /// </summary>
        ConeBall CreateNewConeBall(Vector2 pos)
        {
            var newGobj = Instantiate(prefab, pos, Quaternion.identity, gameObject.transform);
            var newGobjScript = newGobj.GetComponent<ConeBall>();
            _battleManger.Register(newGobjScript);
            initConePositions.Add(newGobjScript.GetInstanceID(), pos);
            return newGobjScript;
        }

        /// <summary>
        /// Clears the cone-to-slot links, moves every cone back to its start position and removes
        /// its highlight, then resets the slot tiles.
        /// </summary>
        public void RefreshPuzzle()
        {
            if (!active)
                return;

            activeBalls.Clear();
            CheckCones();
            foreach (var cone in coneBalls)
            {
                cone.transform.position = initConePositions[cone.GetInstanceID()];
                // The transform is set directly, so the character engine is told the position
                // changed.
                cone._characterEngine.OnChangePosition();
                cone.ClearHighlight();
            }
            //activate slot btns refresh

            foreach (var item in slotTileButtons)
            {
                item.Refresh();
            }
            activatedSlots.Clear();
        }


        public void OnSlotActivate(SokobanSlot slot)
        {
            if (!active)
                return;

            activatedSlots.Add(slot);
            ActivateNearBall(slot);

        }

        /// <summary>
        /// Completion is checked at turn boundaries, not when a slot activates.
        /// </summary>
        private void OnTurnFinished()
        {
            CheckFinish();
        }

        /// <summary>
        /// Removes the slot and unhighlights the cone linked to it, if any.
        /// </summary>
        public void OnSlotDeactivate(SokobanSlot slot)
        {
            if (!active)
                return;

            activatedSlots.Remove(slot);
            if (activeBalls.TryGetValue(slot.GetInstanceID(), out var ball))
            {
                ball.Unhighlight();
                activeBalls.Remove(slot.GetInstanceID());
            }
        }

        private void CheckFinish()
        {
            // Solved only when every slot counted in Start is active at the end of a turn.
            if (activatedSlots.Count == slotsAmount)
            {
                active = false;
                EventManager.StopListening(EventList.TurnFinished, OnTurnFinished);
                if (!isTutor)
                {
                    EventManager.TriggerEvent(EventList.PuzzleSolveRight);
                    save_id();
                    var reward = new Core.Reward(StorageType.Game, CommonCounters.LevelPuzzlePass, 1f);
                    reward.Claim();
                    var reward2 = new Core.Reward(StorageType.Game, CommonCounters.PuzzlePass, 1f);
                    reward2.Claim();
                }
                _challengeChest.OnSuccess();
                // The cones are read again so replacements are included in the explosion.
                coneBalls = GetComponentsInChildren<ConeBall>();
                SoundManager.PlaySound(SoundType.MeleeStrike);
                foreach (var cone in coneBalls)
                {
                    EffectsManager.Instance.CreateEffect(EffectType.explosion, cone.CurPos);
                    cone.Unhighlight();
                    cone.Death(true);

                }
            }
        }

        /// <summary>
        /// Picks the cone with the smallest straight-line distance to the slot. The same cone can
        /// be picked for more than one slot.
        /// </summary>
        private void ActivateNearBall(SokobanSlot slot)
        {
            // Starts from int.MaxValue so the first measured distance always replaces it.
            float minDist = int.MaxValue;
            ConeBall nearBall = null;

            foreach (var cone in coneBalls)
            {
                float dist = Vector2.Distance(cone.transform.position, slot.transform.position);
                if (dist < minDist)
                {
                    minDist = dist;
                    nearBall = cone;
                }
            }

            if (nearBall != null)
            {
                nearBall.Highlight();
                activeBalls.Add(slot.GetInstanceID(), nearBall);
            }

        }

    }
}

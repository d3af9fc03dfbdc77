/*
 * Runs queued start-of-scene callbacks one at a time, lowest priority value first. The first
 * registration sets the StartCutscene block, and taking the last queued event lifts it. Processing
 * begins 0.1 s after a registration so that events registered together are sorted as one batch.
 * After each callback, if no pause or cutscene block appeared within 0.01 s, the next runs at
 * once. Otherwise the chain waits for "StartCutsceneStepFinished" and continues 0.5 s later.
 */
using WELSANIA.Core;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using LordAmbermaze.Core;

namespace LordAmbermaze.UI.Tutor
{
    public class StartCutscenesManager : SingletonOne<StartCutscenesManager>
    {
        private List<QueuedEvent> eventQueue = new List<QueuedEvent>();
        /// <summary>
        /// Holds the ids of queued events only; an id is freed when its event is taken, so it can
        /// be registered again later.
        /// </summary>
        private HashSet<string> usedEventIds = new HashSet<string>();
        private bool isProcessing;
        private bool waitingToStart;

        private void OnEnable()
        {
            EventManager.StartListening("StartCutsceneStepFinished", OnStepFinished);
        }

        private void OnDisable()
        {
            EventManager.StopListening("StartCutsceneStepFinished", OnStepFinished);
        }

        /// <summary>
        /// Member order is run order: Cutscene goes before Romancing, and WarrionHelp goes last.
        /// </summary>
        public enum EventPriority
        {
            Cutscene,
            Romancing,
            Tutor,
            SceneEffect,
            WarrionHelp
        }

        public bool RegisterEvent(Action callback, EventPriority priority, string eventId = null)
        {
            // A duplicate id still waiting in the queue is refused with false. Events without an
            // id are never deduplicated.
            if (eventId != null && usedEventIds.Contains(eventId))
            {
                return false;
            }

            QueuedEvent newEvent = new QueuedEvent(callback, priority, eventId);

            // The block is set only on the empty to non-empty step, which pairs with the single
            // Unblock when the queue is emptied.
            if (eventQueue.Count == 0)
            {
                CommonBlocker.Block(CommonBlocks.StartCutscene);
            }

            eventQueue.Add(newEvent);
            
            if (eventId != null)
            {
                usedEventIds.Add(eventId);
            }
            
            // At most one delayed start is pending. For example, if a Tutor and a Cutscene
            // register in the same frame, the Cutscene still runs first.
            if (!isProcessing && !waitingToStart)
            {
                StartCoroutine(WaitAndStartProcessing());
            }

            return true;
        }

        private IEnumerator WaitAndStartProcessing()
        {
            waitingToStart = true;
            yield return new WaitForSeconds(0.1f);
            waitingToStart = false;

            if (!isProcessing)
            {
                isProcessing = true;
                ProcessNextEvent();
            }
        }

        private void ProcessNextEvent()
        {
            if (eventQueue.Count == 0)
            {
                isProcessing = false;
                
                // Rechecks after 0.1 s and takes anything queued in the meantime.
                StartCoroutine(WaitAndRestartIfNeeded());
                return;
            }

            QueuedEvent nextEvent = GetNextEvent();

            // The event is removed, and the block lifted, before its callback runs. A callback
            // that registers a new event therefore sets the block again.
            eventQueue.Remove(nextEvent);

            if (eventQueue.Count == 0)
            {
                CommonBlocker.Unblock(CommonBlocks.StartCutscene);
            }

            if (nextEvent.EventId != null)
            {
                usedEventIds.Remove(nextEvent.EventId);
            }

            nextEvent.Callback?.Invoke();

            // Checking a moment after the callback gives it time to set a pause or cutscene block.
            StartCoroutine(CheckIfCutsceneStarted());
        }

        private IEnumerator CheckIfCutsceneStarted()
        {
            yield return new WaitForSeconds(0.01f);
            // If the callback started a cutscene or pause, the chain stops here and resumes only
            // through OnStepFinished.
            if(CommonBlocker.IsBlocked(CommonBlocks.BlockedByPause) ||  CommonBlocker.IsBlocked(CommonBlocks.BussyByCutscene))
            {
                yield break;
            }
            StartCoroutine(DelayedProcessNextEvent(0));
        }

        private QueuedEvent GetNextEvent()
        {
            // List.Sort is not stable, so events of equal priority may not keep their registration
            // order.
            eventQueue.Sort((a, b) => a.Priority.CompareTo(b.Priority));
            return eventQueue[0];
        }

        private void OnStepFinished()
        {
            // A finish signal that arrives while paused is dropped, and no retry is scheduled
            // here.
            if (CommonBlocker.IsBlocked(CommonBlocks.BlockedByPause))
            {
                return;
            }

            StartCoroutine(DelayedProcessNextEvent(0.5f));
        }

        private IEnumerator DelayedProcessNextEvent(float time = 0.5f)
        {
            yield return new WaitForSeconds(time);
            ProcessNextEvent();
        }

        private IEnumerator WaitAndRestartIfNeeded()
        {
            yield return new WaitForSeconds(0.1f);
            if (eventQueue.Count > 0 && !isProcessing)
            {
                isProcessing = true;
                ProcessNextEvent();
            }
        }
        
        /// <summary>
        /// A plain holder for one queued callback with its priority and optional id.
        /// </summary>
        private class QueuedEvent
        {
            public Action Callback;
            public EventPriority Priority;
            public string EventId;

            public QueuedEvent(Action callback, EventPriority priority, string eventId = null)
            {
                Callback = callback;
                Priority = priority;
                EventId = eventId;
            }
        }
    }
}

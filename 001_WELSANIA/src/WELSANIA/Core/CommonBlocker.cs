/*
 * Uses the same counted-lock scheme as Blocker, but as static global state keyed by CommonBlocks,
 * so every caller in the process shares one set of locks and listeners. Block and Unblock adjust a
 * count per key. The final Unblock removes the key and fires permanent listeners, then one-shot
 * ones. UnblockAll resets everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WELSANIA.Core
{
    public static class CommonBlocker
    {

        /// <summary>
        /// Permanent listeners are combined into one delegate per block and stay registered across
        /// every release; only UnblockAll removes them.
        /// </summary>
        public static void StartListeningUnblockPermanent(CommonBlocks block, Action func)
        {
            if (_permanentUnblockCallbacks.ContainsKey(block))
            {
                Action actions = _permanentUnblockCallbacks[block];
                actions += func;
                _permanentUnblockCallbacks[block] = actions;

                return;
            }

            _permanentUnblockCallbacks.Add(block, func);
        }

        public static void StartListeningUnblock(CommonBlocks block, Action func)
        {
            if (_unblockCallbacks.ContainsKey(block))
            {
                Action actions = _unblockCallbacks[block];
                actions += func;
                _unblockCallbacks[block] = actions;

                return;
            }

            _unblockCallbacks.Add(block, func);
        }
        
        /// <summary>
        /// Counts nest: a block held by two callers stays held until both call Unblock.
        /// </summary>
        public static void Block(CommonBlocks block)
        {
            if (IsBlocked(block))
            {
                var count = _blockDict[block];
                count++;
                _blockDict[block] = count;

                return;
            }

            _blockDict.Add(block, 1);
        }
        
        /// <summary>
        /// Clears the counts and both listener tables without invoking any listener, so waiting
        /// callbacks are dropped rather than fired.
        /// </summary>
        public static void UnblockAll()
        {
            _blockDict.Clear();
            _unblockCallbacks.Clear();
            _permanentUnblockCallbacks.Clear();
        }

        public static void Unblock(CommonBlocks block)
        {
            if (!IsBlocked(block))
            {
                return;
            }

            var count = _blockDict[block];
            count--;
            // Example: count 1 becomes 0, so the key is removed before listeners run, and a
            // listener that calls IsBlocked sees the block as free.
            if (count < 1)
            {
                _blockDict.Remove(block);
                OnUnblock(block);
            }
            else
            {
                _blockDict[block] = count;
            }
        }

        private static void OnUnblock(CommonBlocks block)
        {
            if (_permanentUnblockCallbacks.ContainsKey(block))
            {
                _permanentUnblockCallbacks[block]?.Invoke();
            }

            if (_unblockCallbacks.ContainsKey(block))
            {
                // The one-shot list is removed before it is invoked. A listener that re-registers
                // for this block during the call is therefore kept for the next unblock.
                Action actions = _unblockCallbacks[block];
                _unblockCallbacks.Remove(block);
                actions?.Invoke();
            }
        }

        public static bool IsBlocked(CommonBlocks block)
        {
            return _blockDict.ContainsKey(block);
        }

        /// <summary>
        /// Fires the listeners at once when the block is free; otherwise they wait for the final
        /// Unblock.
        /// </summary>
        public static void BlockedOrFireListeners(CommonBlocks block)
        {
            if (!IsBlocked(block))
            {
                OnUnblock(block);
            }
        }

        private static readonly Dictionary<CommonBlocks, Action> _permanentUnblockCallbacks = new Dictionary<CommonBlocks, Action>();
        private static readonly Dictionary<CommonBlocks, Action> _unblockCallbacks = new Dictionary<CommonBlocks, Action>();
        private static readonly Dictionary<CommonBlocks, int> _blockDict = new Dictionary<CommonBlocks, int>();
    }
}

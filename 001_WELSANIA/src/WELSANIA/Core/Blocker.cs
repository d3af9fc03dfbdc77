/*
 * Keeps counted locks per component, keyed by Blocks, and calls listeners when a lock is fully
 * released. Block and Unblock move a counter in _blockDict. When the counter drops to zero the
 * entry is removed and OnUnblock runs the permanent listeners, then the one-shot ones. BlockerData
 * lets one callback wait until every block in a set has been released once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WELSANIA.Core
{
    public class Blocker : MonoBehaviour, IBlocker
    {
        /// <summary>
        /// Registers one one-shot listener per block, and each reports to a shared BlockerData,
        /// which calls callback after the last distinct block reports. An empty sequence registers
        /// nothing, so the callback never runs.
        /// </summary>
        public void StartListeningUnblock(IEnumerable<Blocks> blocks, Action callback)
        {
            var blockerData = new BlockerData(this, blocks, callback);
            foreach (var block in blocks)
            {
                StartListeningUnblock(block, () => { blockerData.OnUnblock(block); });
            }
        }

        public void StartListeningUnblockPermanent(Blocks block, Action func)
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

        public void StartListeningUnblock(Blocks block, Action func)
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
        /// Calls nest: blocking twice needs two Unblock calls before listeners fire.
        /// </summary>
        public void Block(Blocks block)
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
        /// Unblock on a block that is not held does nothing. Example: after Block twice, the first
        /// Unblock leaves count 1 and fires nothing; the second removes the entry and calls
        /// OnUnblock.
        /// </summary>
        public void Unblock(Blocks block)
        {
            if (!IsBlocked(block))
            {
                return;
            }

            var count = _blockDict[block];
            count--;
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

        private void OnUnblock(Blocks block)
        {
            if (_permanentUnblockCallbacks.ContainsKey(block))
            {
                _permanentUnblockCallbacks[block]?.Invoke();
            }

            if (_unblockCallbacks.ContainsKey(block))
            {
                // Permanent listeners ran above and stay registered, while these one-shot ones are
                // cleared here so each registration fires at most once.
                var callback = _unblockCallbacks[block];
                _unblockCallbacks.Remove(block);
                callback?.Invoke();
            }
        }

        public bool IsBlocked(Blocks block)
        {
            return _blockDict.ContainsKey(block);
        }

        /// <summary>
        /// If the block is not held, fires its listeners now and clears the one-shot ones. If it is
        /// held, listeners stay pending until the final Unblock.
        /// </summary>
        public void BlockedOrFireListeners(Blocks block)
        {
            if (!IsBlocked(block))
            {
                OnUnblock(block);
            }
        }

        private readonly Dictionary<Blocks, Action> _permanentUnblockCallbacks = new Dictionary<Blocks, Action>();
        private readonly Dictionary<Blocks, Action> _unblockCallbacks = new Dictionary<Blocks, Action>();
        private readonly Dictionary<Blocks, int> _blockDict = new Dictionary<Blocks, int>();
    }

    internal class BlockerData
    {
        private readonly HashSet<Blocks> _blocks;
        private readonly Action _callback;
        private IBlocker _blocker;

        public BlockerData(IBlocker blocker, IEnumerable<Blocks> blocks, Action callback)
        {
            _blocker = blocker;
            // Copies the blocks into a set, so repeated entries are tracked as one.
            _blocks = new HashSet<Blocks>();
            foreach (var block in blocks)
            {
                _blocks.Add(block);
            }

            _callback = callback;
        }

        public void OnUnblock(Blocks block)
        {
            _blocks.Remove(block);
            if (_blocks.Count < 1)
            {
                _callback?.Invoke();
            }
        }
    }
}

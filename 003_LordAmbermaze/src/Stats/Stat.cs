/*
 * Static counters for player events. Each public event method claims a BaseReward of 1 on a pair
 * of counters, one prefixed LP:: and one prefixed P::, so both rise together. For example,
 * PlayerMove adds one to LP::PlayerMove and one to P::PlayerMove. Log prints the LP::Death and
 * LP::PlayerMove values read from Storage.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using UnityEngine;

namespace LordAmbermaze.Stats
{
    public static class Stat
    {
        public static void PlayerDeath()
        {
            ClaimCounters(new []{
                "LP::Death",
                "P::Death"
            });
        }

        public static void PlayerMove()
        {
            ClaimCounters(new []{
                "LP::PlayerMove",
                "P::PlayerMove"
            });
        }
        
        public static void PlayerDamaged()
        {
            ClaimCounters(new []{
                "LP::PlayerDamaged",
                "P::PlayerDamaged"
            });
        }
        
        public static void SecretFound()
        {
            ClaimCounters(new []{
                "LP::SecretFound",
                "P::SecretFound"
            });
        }
        
        /// <summary>
        /// No caller here passes a value, so every claim adds the default of 1.
        /// </summary>
        private static void ClaimCounter(string counterName, int value = 1)
        {
            new BaseReward(counterName, value).Claim();
        }

        private static void ClaimCounters(string[] counterNames)
        {
            foreach (var counterName in counterNames)
            {
                ClaimCounter(counterName);
            }
        }
        
        public static void Log()
        {
            Debug.Log($"Death amount - {Storage.Instance.DataS.counters.Get("LP::Death")}");
            Debug.Log($"Steps amount - {Storage.Instance.DataS.counters.Get("LP::PlayerMove")}");
        }
    }
}

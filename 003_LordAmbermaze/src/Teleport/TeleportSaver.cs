/*
 * Throttles and performs checkpoint saves for teleports, and resolves the checkpoint vitality
 * bonus. TrySave refills the estus, then saves only when storage needs a checkpoint or force is
 * set. A save runs the caller's callback first, then stores the level and storage checkpoints and
 * raises SaveCheckPoint.
 */
using System;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Depot;
using LordAmbermaze.Level;
using LordAmbermaze.Player;
using LordAmbermaze.Player.State;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.Teleport
{
    public class TeleportSaver
    {
        string RewardString => LevelManager.Instance.RoomRewardStr + "_teleport";
        /// <summary>
        /// This starts at -1000 so the first call passes the 5-second throttle. For example, a save
        /// at time 10 blocks unforced calls until time 15, and only a completed save moves the
        /// timestamp.
        /// </summary>
        private float lastUpdateTime = -1000f;
        private float minDelayBetweenSaves = 5f;
        
        internal void TrySave(SceneTransitionType transitionType = SceneTransitionType.Move, Action callback = null, bool force = false, bool teleport = false)
        {
            if (Time.time - lastUpdateTime < minDelayBetweenSaves && !force)
                return;
            
            // This runs before the checkpoint check, so the estus is restored even when no save
            // follows.
            PlayerState.RestoreEstus(true);

            if (!Storage.Instance.IsSaveCheckpointNeed() && !force)
                return;
            
            callback?.Invoke();

            lastUpdateTime = Time.time;
            new Reward(RewardString).Claim();
            
            GameMaster.LastTransitionType = transitionType;
            LevelManager.Instance.SaveCheckPoint();
            Storage.Instance.SaveCheckpoint();
            EventManager.TriggerEvent(CommonEventList.SaveCheckPoint);
        }

        public void CheckEffect()
        {
            // With limit at 100, the condition threshold is 100 / 100 = 1 and the chance passed on
            // is also 100 / 100 = 1.
            float limit = 100f;
            
            var potVitalityS = GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.CheckpointVitality);
            if (potVitalityS > 0)
            {
                if (new Condition(CommonCounters.CheckpointVitality, 100f / limit).Test() || Utils.CheckRandomChance(limit / 100f))
                {
                    EventManager.TriggerEvent(EventList.BonusHeart);
                    PlayerState.AddOverHp(potVitalityS);
                    new Price(CommonCounters.CheckpointVitality, 100f).Spend();
                }
                else
                {
                    new Reward(CommonCounters.CheckpointVitality).Claim();
                }
            }
        }
    }
}

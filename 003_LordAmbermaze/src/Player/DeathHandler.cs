/*
 * Handles player death by choosing one of two restarts. The first goes back to the previous room,
 * paid with an estus charge and a coin penalty. The second rolls fully back to the checkpoint.
 * Both paths hide the player and the screen at once. One second later, OnScreenHide applies the
 * penalty, refreshes resources and restarts the room, and the screen returns only when the restart
 * callback runs.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Level;
using LordAmbermaze.Player;
using LordAmbermaze.Player.State;
using LordAmbermaze.Stats;
using LordAmbermaze.UI.Admin;
using UnityEngine;

namespace LordAmbermaze.Player
{
    public class DeathHandler
    {
        private bool _disableDeathPenalty;
        private DeathPenalty _deathPenalty;
        private GameObject gameObject;

        public DeathHandler(DeathPenalty deathPenalty, bool disableDeathPenalty, GameObject gameObject)
        {
            _disableDeathPenalty = disableDeathPenalty;
            _deathPenalty = deathPenalty;
            this.gameObject = gameObject;
        }

        private bool IsStartLevel()
        {
            return LevelManager.Instance.CurBiom == 0 && LevelManager.Instance.CurLevel == 0;
        }
        
        public void OnDeath()
        {
            // Reads as ((estus left and penalty on) or penalty off) and estus active, or prologue,
            // or the first level of the first biom. With the penalty disabled, the estus count is
            // ignored, but estus must still be active.
            if ((PlayerState.CurrentEstus > 0 && !_disableDeathPenalty || _disableDeathPenalty) && PlayerState.IsEstusActive() || AdminSettings.IsPrologue || IsStartLevel())
            {
                if (!_disableDeathPenalty)
                {
                    PlayerState.TrySpendEstus();
                }

                PushToPreviousRoom();
            }
            else
            {
                // The checkpoint path refills estus and restarts with a coin penalty of 0.
                PlayerState.RestoreEstus();
                PushToCheckpoint();
            }
        }

        private void PushToPreviousRoom()
        {
            // The penalty comes from DeathPenalty before progress is rolled back. It is carried
            // through the timeout to OnScreenHide and AfterRestart, and stays 0 when the penalty
            // is disabled.
            int coinsPenalty = CalculateCoinsPenalty();
            Storage.Instance.LooseProgress();
            if (!_disableDeathPenalty)
                Stat.PlayerDeath();
            Death();
            Utils.SetTimeOut(() => { OnScreenHide(coinsPenalty, false); }, 1f);
        }

        private void PushToCheckpoint()
        {
            PlayerState.PushToCheckpoint();
            Storage.Instance.LooseProgressToCheckpoint();
            GameMaster.UpdateFromSaveFile();
            LevelManager.Instance.LooseProgressToCheckpoint();
            Stat.PlayerDeath();
            Death();
            Utils.SetTimeOut(() => { OnScreenHide(0, true); }, 1f);
        }

        private void Death()
        {
            // Cave and Teleport transitions are kept; any other last transition becomes
            // InstantTeleport for the restart.
            if (GameMaster.LastTransitionType != SceneTransitionType.Cave &&
                GameMaster.LastTransitionType != SceneTransitionType.Teleport)
            {
                GameMaster.LastTransitionType = SceneTransitionType.InstantTeleport;
            }

            gameObject.SetActive(false);
            GameMaster.Dead = true;
            EventManager.TriggerEvent(EventList.Death);
            EventManager.TriggerEvent(EventList.ScreenHide);
        }
        
        private int CalculateCoinsPenalty()
        {
            int coinsPenalty = 0;
            if (!_disableDeathPenalty)
            {
                coinsPenalty = _deathPenalty.OnDeathEvent();
            }

            return coinsPenalty;
        }

        private void OnScreenHide(int coinsPenalty = 0, bool movedToCheckpoint = true)
        {
            if (!_disableDeathPenalty)
            {
                _deathPenalty.TakeDeathPenalty(coinsPenalty);
            }
            GameMaster.PlayerSystem.SkillSlotsManager.ActivateSlots();
            GameMaster.GatesOpened = true;
            
            EventManager.TriggerEvent(WELSANIA.Core.CommonEventList.ReloadAfterDeath);
            EventManager.TriggerEvent(WELSANIA.Core.CommonEventList.ItemsChanged);
            // This event makes CoinsCounter reread stored gold; a drop only resets its baseline,
            // so no gain text appears.
            EventManager.TriggerEvent("resource:" + ResType.Gold);
            EventManager.TriggerEvent("resource:" + ResType.Crystal);
            // The second argument is 100 after a checkpoint rollback and 1 after a previous-room
            // restart.
            PlayerState.OnRestart(PlayerState.CurrentEstus, movedToCheckpoint ? 100 : 1);
            // AfterRestart runs even with the penalty disabled, then with a penalty of 0.
            _deathPenalty.AfterRestart(coinsPenalty);
            LevelManager.Instance.RestartRoom(() =>
            {
                // Dead is cleared and the death-screen block lifted only when LevelManager reports
                // the room restart done.
                GameMaster.Dead = false;
                EventManager.TriggerEvent(EventList.RefreshCaveMap);
                EventManager.TriggerEvent(EventList.ScreenShow);
                CommonBlocker.Unblock(CommonBlocks.DeathScreenShow);
            });
        }
    }
}

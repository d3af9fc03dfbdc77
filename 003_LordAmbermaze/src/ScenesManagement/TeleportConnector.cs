using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using LordAmbermaze.Teleport;
using UnityEngine;

namespace LordAmbermaze.ScenesManagement
{
    /// <summary>
    /// Plays the hero's departure and reward animations, with the effect of the teleport cell the
    /// hero stands on, and calls back when they end. A hero who arrives by teleport gets the
    /// arrival effect of the cell he appears on.
    /// </summary>
    public class TeleportConnector : Singleton<TeleportConnector>
    {
        [SerializeField] private float _fallTime = 1f;
        [SerializeField] private float _riseTime = 1f;
        [SerializeField] private float _teleportTime = 1f;
        [SerializeField] private float _receiveCrystalTime = 1.5f;

        private readonly List<TeleportCell> _teleports = new List<TeleportCell>();

        private void OnEnable()
        {
            EventManager.StartListening(EventList.SceneLoaded, OnSceneLoaded);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.SceneLoaded, OnSceneLoaded);
        }

        public void RegisterTeleport(TeleportCell teleport)
        {
            _teleports.RemoveAll(cell => cell == null);
            _teleports.Add(teleport);
        }

        public void PlayFallCaveDepature(Action callback) => PlayHero(AnimTypes.fall, _fallTime, callback);

        public void PlayRiseCaveDepature(Action callback) => PlayHero(AnimTypes.jump, _riseTime, callback);

        public void PlayTeleportDepature(Action callback)
        {
            CellUnderHero()?.TeleportDepature();
            PlayHero(AnimTypes.teleport_out, _teleportTime, callback);
        }

        public void PlayReceiveCrystal(Action callback) => PlayHero(AnimTypes.receive_crystal, _receiveCrystalTime, callback);

        private void PlayHero(AnimTypes animType, float time, Action callback)
        {
            var hero = GameMaster.MainCharacter;
            if (hero != null)
                hero.GetComponentInChildren<IAnimManager>()?.Play(animType);
            StartCoroutine(After(time, callback));
        }

        private IEnumerator After(float time, Action callback)
        {
            yield return new WaitForSeconds(time);
            callback?.Invoke();
        }

        /// <summary>
        /// The cell is looked up one frame after the load, once the room's objects have started.
        /// </summary>
        private void OnSceneLoaded()
        {
            if (GameMaster.LastTransitionType == SceneTransitionType.Teleport)
                StartCoroutine(ArriveNextFrame());
        }

        private IEnumerator ArriveNextFrame()
        {
            yield return null;
            CellUnderHero()?.TeleportArrival();
        }

        private TeleportCell CellUnderHero()
        {
            var hero = GameMaster.MainCharacter;
            if (hero == null)
                return null;

            Vector2 heroPos = hero.transform.position;
            return _teleports
                .Where(cell => cell != null)
                .FirstOrDefault(cell => Vector2.Distance(cell.transform.position, heroPos) < 0.5f);
        }
    }
}

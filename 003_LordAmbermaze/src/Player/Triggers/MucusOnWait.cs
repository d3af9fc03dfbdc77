/*
 * Drops mucus under the player when they wait while the MucusOnWait effect is active, at most once
 * per tile. Occupied tiles are remembered until OnSlimeDestroy frees them.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Environment;
using LordAmbermaze.Player;
using LordAmbermaze.Player.ActiveEffects;
using LordAmbermaze.Player.State;
using System.Collections.Generic;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Player.Triggers
{
    public class MucusOnWait : MonoBehaviour
    {
        public bool isTutor;
        HashSet<Vector2Int> mucusPoses = new HashSet<Vector2Int>();

        public static MucusOnWait Instance;

        void Awake()
        {
            // Tutor copies never become the shared static Instance.
            if (!isTutor)
                Instance = this;
        }

        void OnEnable()
        {
            EventManager.StartListening(EventList.PlayerWait, OnWait);
        }

        void OnDisable()
        {
            EventManager.StopListening(EventList.PlayerWait, OnWait);
        }

        void OnWait()
        {
            var activeEffects = GameMaster.PlayerSystem.ActiveEffectsManager;
            if (activeEffects.CheckEffect(ActiveEffectType.MucusOnWait) > 0f)
            {
                Vector2Int pos = transform.position.ToVector2Int();
                // This check comes before UseEffect, so waiting on a tile that already has mucus
                // spends nothing.
                if (mucusPoses.Contains(pos)) return;

                activeEffects.UseEffect(ActiveEffectType.MucusOnWait);
                Singleton<PrefabsCreator>.Instance.Create(PrefabCreatorType.mucus, transform.position);
                mucusPoses.Add(pos);
            }
        }

        /// <summary>
        /// Frees the tile so that a later wait there can spawn mucus again.
        /// </summary>
        public void OnSlimeDestroy(Vector2 pos)
        {
            Vector2Int vectPos = pos.ToVector2Int();
            mucusPoses.Remove(vectPos);
        }
    }
}

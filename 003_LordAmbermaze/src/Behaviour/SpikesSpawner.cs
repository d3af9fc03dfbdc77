/*
 * Places spikes at the positions of template objects in two steps, with a warning first. Prepare
 * shows one preview per template, using the sprite listed for that template's Spikes phase. Spawn
 * hides all previews and instantiates the phase's prefab at each template position, except where
 * the player is about to move, and keeps the new spikes. DestroySpikes force-deactivates every
 * kept spike and forgets them. spikesPreviews is indexed in step with spikesExamples, so it needs
 * at least as many entries.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.TurnableObjects;
using LordAmbermaze.TurnableObjects.Spikes;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// Maps a phase number to the prefab spawned for it and the sprite shown in its preview.
    /// </summary>
    [System.Serializable]
    public class SpikeEl
    {
        public int phase;
        public GameObject prefab;
        public Sprite sprite;
    }

    public class SpikesSpawner : MonoBehaviour
    {
        public SpikeEl[] spikeEls;

        public GameObject[] spikesExamples;
        public GameObject[] spikesPreviews;
        private List<GameObject> createdSpikes = new List<GameObject>();
    
        private BattleManager _battleManager;
        /// <summary>
        /// The battle manager is cached here, so Spawn depends on Start having already run.
        /// </summary>
        private void Start()
        {
            _battleManager = GetComponentInParent<BattleManager>();
        }
    
        public void Prepare()
        {
            for (var i = 0; i < spikesExamples.Length; i++)
            {
                var spikeEx = spikesExamples[i];
                var preview = spikesPreviews[i];
                var phase = spikeEx.GetComponent<Spikes>().phase;

                preview.transform.position = spikeEx.transform.position;
                preview.GetComponentInChildren<SpriteRenderer>().sprite = GetSprite(phase);
                preview.SetActive(true);

            }
        }
        
        private Sprite GetSprite(int phase)
        {
            // Takes the first entry whose phase matches; when none does, FirstOrDefault yields
            // null for this reference type.
            return spikeEls.Where(spikeEl => spikeEl.phase == phase).Select(spikeEl => spikeEl.sprite)
                .FirstOrDefault();
        }
        private GameObject GetPrefab(int phase)
        {
            return spikeEls.Where(spikeEl => spikeEl.phase == phase).Select(spikeEl => spikeEl.prefab)
                .FirstOrDefault();
        }

        public void Spawn()
        {
            HidePreviews();
            for (var i = 0; i < spikesExamples.Length; i++)
            {
                var spike = spikesExamples[i];
                var phase = spike.GetComponent<Spikes>().phase;
                // A cell under the player's next position returns null and is not stored, so
                // DestroySpikes only reaches spikes that were created.
                var newSpike = CreateSpike(spike.transform.position, phase);
                if (newSpike != null)
                {
                    createdSpikes.Add(newSpike);
                }
            }
        }
    
        public void DestroySpikes()
        {
            // Iterates over a copy, so the loop is unaffected if the list changes during
            // ForceDeactivate.
            foreach (var spike in createdSpikes.ToArray())
            {
                spike.GetComponent<Spikes>().ForceDeactivate();
            }
            createdSpikes.Clear();
        }
    
        private GameObject CreateSpike(Vector2 pos, int phase)
        {
            var battleTransform = _battleManager.BattleGround.BattleTransform;
            var realPos = pos + (Vector2)battleTransform.transform.position;
            // Skips the cell that matches the player's next position, compared both with the
            // battle-transform offset and raw.
            var distToPlayer = Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, realPos);
            if (Mathf.Approximately(distToPlayer, 0))
            {
                return null;
            }
            
            distToPlayer = Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, pos);
            if (Mathf.Approximately(distToPlayer, 0))
            {
                return null;
            }

            var prefab = GetPrefab(phase);
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.magic_apear, pos);
            var newSpike = Instantiate(prefab, pos, Quaternion.identity, battleTransform);
            // Each spike is registered with the battle manager as a turnable object.
            _battleManager.Register(newSpike.GetComponent<ITurnableObject>());
            return newSpike;
        }
        
        private void HidePreviews()
        {
            foreach (var preview in spikesPreviews)
            {
                preview.gameObject.SetActive(false);
            }
        }
    }
}

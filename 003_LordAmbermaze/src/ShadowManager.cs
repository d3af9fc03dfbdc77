using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze
{
    /// <summary>
    /// Cuts light out of the room's darkness: every registered light source gets a light mask
    /// that follows it. Sources visible in darkness use the visible mask when one is set.
    /// </summary>
    public class ShadowManager : Singleton<ShadowManager>
    {
        [SerializeField]
        private Transform lightMaskPrefab;
        [SerializeField]
        private Transform visibleLightMaskPrefab;

        private class LightEntry
        {
            public Transform Source;
            public Transform Mask;
        }

        private readonly Dictionary<string, LightEntry> lights = new Dictionary<string, LightEntry>();

        private void OnEnable()
        {
            EventManager.StartListening(EventList.UpdateShadow, UpdateShadow);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.UpdateShadow, UpdateShadow);
        }

        /// <summary>
        /// Registering an id again replaces its entry.
        /// </summary>
        public void Register(Transform source, string id, bool visibleInDarkness)
        {
            Unregister(id);
            var prefab = visibleInDarkness && visibleLightMaskPrefab != null ? visibleLightMaskPrefab : lightMaskPrefab;
            Transform mask = null;
            if (prefab != null)
            {
                mask = Instantiate(prefab, source.position, Quaternion.identity, transform);
                mask.gameObject.SetActive(source.gameObject.activeInHierarchy);
            }
            lights[id] = new LightEntry { Source = source, Mask = mask };
        }

        public void Unregister(string id)
        {
            if (!lights.TryGetValue(id, out var entry))
                return;
            lights.Remove(id);
            if (entry.Mask != null)
                Destroy(entry.Mask.gameObject);
        }

        private void LateUpdate()
        {
            UpdateShadow();
        }

        /// <summary>
        /// Moves each mask onto its source and drops the entries whose source is gone.
        /// </summary>
        private void UpdateShadow()
        {
            foreach (var id in lights.Where(pair => pair.Value.Source == null).Select(pair => pair.Key).ToList())
                Unregister(id);
            foreach (var entry in lights.Values)
            {
                if (entry.Mask == null)
                    continue;
                entry.Mask.position = entry.Source.position;
                entry.Mask.gameObject.SetActive(entry.Source.gameObject.activeInHierarchy);
            }
        }
    }
}

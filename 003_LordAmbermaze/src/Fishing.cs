using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LordAmbermaze
{
    /// <summary>
    /// Quick-time fishing: a marker runs back and forth over a bar of 0 to 100 with green and red
    /// zones. Use in a green zone clears the round, Use in a red zone is a critical miss, and Use
    /// elsewhere or no press within the round's reaction time is a miss. Each ZoneData of the
    /// difficulty is one round; clearing them all is a hit.
    /// </summary>
    public class Fishing : SingletonOne<Fishing>
    {
        [SerializeField]
        private DifficultyZone[] difficultyZones;
        [SerializeField]
        private GameObject panel;
        /// <summary>
        /// The marker and the zone views are children of the bar, placed from its left edge.
        /// </summary>
        [SerializeField]
        private RectTransform bar;
        [SerializeField]
        private RectTransform marker;
        [SerializeField]
        private RectTransform greenZonePrefab;
        [SerializeField]
        private RectTransform redZonePrefab;

        private const float BarLength = 100f;
        private const int PlaceTries = 20;

        private readonly List<QTZone> greenZones = new List<QTZone>();
        private readonly List<QTZone> redZones = new List<QTZone>();
        private readonly List<GameObject> zoneViews = new List<GameObject>();
        private ZoneData[] rounds;
        private int round;
        private float elapsed;
        private float markerPos;
        private bool active;
        private Action onStop;
        private Action<quickTimeResult> onResult;

        /// <summary>
        /// Ignored while a game is running. onStart fires once the first round is laid out;
        /// onStop fires before the result.
        /// </summary>
        public void StartFishing(FishingDifficulty difficulty, Action onStart, Action onStop, Action<quickTimeResult> onResult)
        {
            if (active)
                return;

            rounds = difficultyZones.First(zone => zone.Difficulty == difficulty).zoneDatas;
            this.onStop = onStop;
            this.onResult = onResult;
            round = 0;
            active = true;
            CommonBlocker.Block(CommonBlocks.HeroMove);
            CommonBlocker.Block(CommonBlocks.InGameInput);
            if (panel != null)
                panel.SetActive(true);
            StartRound();
            onStart?.Invoke();
        }

        private void Update()
        {
            if (!active)
                return;

            var data = rounds[round];
            elapsed += Time.deltaTime;
            markerPos = Mathf.PingPong(elapsed * data.speed, BarLength);
            if (marker != null)
                marker.anchoredPosition = new Vector2(ToBar(markerPos), marker.anchoredPosition.y);

            if (ButtonWrap.GetButtonDown(CommonButtons.Use))
            {
                if (IsIn(redZones))
                    Finish(quickTimeResult.critical_miss);
                else if (!IsIn(greenZones))
                    Finish(quickTimeResult.miss);
                else if (++round < rounds.Length)
                    StartRound();
                else
                    Finish(quickTimeResult.hit);
            }
            else if (elapsed >= data.reactionTime)
            {
                Finish(quickTimeResult.miss);
            }
        }

        private void OnDisable()
        {
            if (!active)
                return;
            active = false;
            CommonBlocker.Unblock(CommonBlocks.HeroMove);
            CommonBlocker.Unblock(CommonBlocks.InGameInput);
        }

        private void StartRound()
        {
            var data = rounds[round];
            elapsed = 0;
            markerPos = 0;
            ClearZones();
            // Green zones go first, so the first one always finds room on the empty bar.
            int greens = Random.Range(data.minGreenZones, data.maxGreenZones + 1);
            for (int i = 0; i < greens; i++)
                PlaceZone(greenZones, greenZonePrefab, data.minGreenZoneRange, data.maxGreenZoneRange);
            int reds = Random.Range(data.minRedZones, data.maxRedZones + 1);
            for (int i = 0; i < reds; i++)
                PlaceZone(redZones, redZonePrefab, data.minRedZoneRange, data.maxRedZoneRange);
        }

        /// <summary>
        /// A zone that finds no free room after a few tries is left out.
        /// </summary>
        private void PlaceZone(List<QTZone> zones, RectTransform prefab, int minRange, int maxRange)
        {
            for (int i = 0; i < PlaceTries; i++)
            {
                float width = Mathf.Min(Random.Range(minRange, maxRange + 1), BarLength);
                float start = Random.Range(0f, BarLength - width);
                var zone = new QTZone(start, start + width);
                if (greenZones.Concat(redZones).Any(other => zone.start < other.end && other.start < zone.end))
                    continue;

                zones.Add(zone);
                if (prefab != null && bar != null)
                {
                    var view = Instantiate(prefab, bar);
                    view.anchoredPosition = new Vector2(ToBar(zone.start), view.anchoredPosition.y);
                    view.sizeDelta = new Vector2(ToBar(zone.end) - ToBar(zone.start), view.sizeDelta.y);
                    view.gameObject.SetActive(true);
                    zoneViews.Add(view.gameObject);
                }
                return;
            }
        }

        private bool IsIn(List<QTZone> zones)
        {
            return zones.Any(zone => markerPos >= zone.start && markerPos <= zone.end);
        }

        private float ToBar(float value)
        {
            return bar == null ? value : bar.rect.width * value / BarLength;
        }

        private void ClearZones()
        {
            greenZones.Clear();
            redZones.Clear();
            foreach (var view in zoneViews)
                Destroy(view);
            zoneViews.Clear();
        }

        private void Finish(quickTimeResult result)
        {
            active = false;
            ClearZones();
            if (panel != null)
                panel.SetActive(false);
            CommonBlocker.Unblock(CommonBlocks.HeroMove);
            CommonBlocker.Unblock(CommonBlocks.InGameInput);
            onStop?.Invoke();
            onResult?.Invoke(result);
        }
    }
}

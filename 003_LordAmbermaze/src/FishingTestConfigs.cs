/*
 * Serializable settings for fishing zones. ZoneData gives count and width ranges for red and green
 * zones, plus speed and reaction time. DifficultyZone attaches a list of these to a difficulty,
 * and QTZone marks a span on a 0 to 100 scale.
 */
using System;
using UnityEngine;
using LordAmbermaze.Player.State;
using LordAmbermaze.Dialogs;
namespace LordAmbermaze
{
    [Serializable]
    public class ZoneData
    {
        public int minRedZones;
        public int maxRedZones;
        public float speed;
        public float reactionTime = 10f;

        public int minGreenZones = 1;
        public int maxGreenZones = 1;

        public int minGreenZoneRange = 10;
        public int maxGreenZoneRange = 30;
        public int minRedZoneRange = 10;
        public int maxRedZoneRange = 30;
    }


    [Serializable]
    public class DifficultyZone
    {
        public FishingDifficulty Difficulty;
        public ZoneData[] zoneDatas;
    }


    [Serializable]
    public class QTZone
    {
        [Range(0, 100)]
        public float start;
        [Range(0, 100)]
        public float end;

        public QTZone(float start, float end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// Exchanges the two ends; for example, start 70 and end 20 become 20 and 70.
        /// </summary>
        public void swap()
        {
            float temp = end;
            end = start;
            start = temp;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using WELSANIA.Core.Depot;
using Random = UnityEngine.Random;

namespace WELSANIA.Core
{
    public class Utils : Singleton<Utils>
    {
        /// <summary>
        /// Dead zone for analog axes: readings smaller than this in magnitude count as no input.
        /// </summary>
        public static float axis_min_value = 0.1f;

        /// <summary>
        /// Turns text parameters into SmartFormat arguments: "3" becomes the int 3, "0.5" the float
        /// 0.5, anything else stays a string. Numbers are read with the invariant culture. A null
        /// array gives an empty one.
        /// </summary>
        public static object[] ConvertParams(string[] parameters)
        {
            if (parameters == null)
                return new object[0];

            var result = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                string param = parameters[i];
                if (int.TryParse(param, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intValue))
                    result[i] = intValue;
                else if (float.TryParse(param, NumberStyles.Float, CultureInfo.InvariantCulture, out float floatValue))
                    result[i] = floatValue;
                else
                    result[i] = param;
            }

            return result;
        }

        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public UnityEngine.Coroutine MonoStartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        /// <summary>
        /// Runs the action after the given scaled (game) time, on this instance.
        /// </summary>
        public void setTimeOut(Action action, float time)
        {
            StartCoroutine(TimeOut(action, new WaitForSeconds(time)));
        }

        /// <summary>
        /// Like setTimeOut, but counts real time, so it also runs while timeScale is 0.
        /// </summary>
        public void setTimeOutUnscaled(Action action, float time)
        {
            StartCoroutine(TimeOut(action, new WaitForSecondsRealtime(time)));
        }

        /// <summary>
        /// Returns the running routine; it belongs to the Utils instance, so
        /// Utils.Instance.StopCoroutine(routine) cancels it.
        /// </summary>
        public IEnumerator setTimeOutStopable(Action action, float time)
        {
            IEnumerator routine = TimeOut(action, new WaitForSeconds(time));
            StartCoroutine(routine);
            return routine;
        }

        private static IEnumerator TimeOut(Action action, object wait)
        {
            yield return wait;
            action?.Invoke();
        }

        public static void SetTimeOut(Action action, float time)
        {
            Instance.setTimeOut(action, time);
        }

        public static IEnumerator SetTimeOutStopable(Action action, float time)
        {
            return Instance.setTimeOutStopable(action, time);
        }

        /// <summary>
        /// True with the given probability, 0..1 (0.2 is 20%); 1 always passes.
        /// </summary>
        public static bool CheckRandomChance(float chance)
        {
            return chance >= 1f || Random.value < chance;
        }

        public static bool SimpleChance(float chance)
        {
            return CheckRandomChance(chance);
        }

        /// <summary>
        /// Roll of chancePercent (0..100) with a pity counter: every miss adds 1 to the counter,
        /// and once it reaches 100 / chancePercent the roll passes and the counter is cleared.
        /// </summary>
        public static bool CustomRandomWithCounter(int chancePercent, string counterName)
        {
            if (chancePercent <= 0)
                return false;

            BaseStorage storage = BaseStorage.Instance;
            if (storage == null || string.IsNullOrEmpty(counterName))
                return CheckRandomChance(chancePercent / 100f);

            if (storage.Test(StorageType.Counters, counterName, 100f / chancePercent, comparators.gte)
                || CheckRandomChance(chancePercent / 100f))
            {
                float misses = storage.get(StorageType.Counters, counterName);
                if (misses > 0)
                    storage.Subtract(StorageType.Counters, counterName, misses);
                return true;
            }

            storage.Assign(StorageType.Counters, counterName, 1);
            return false;
        }

        /// <summary>
        /// Fisher-Yates shuffle in place.
        /// </summary>
        public static void Shuffle<T>(IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        /// <summary>
        /// A random element; throws on an empty collection.
        /// </summary>
        public static T Rand<T>(IEnumerable<T> items)
        {
            IList<T> list = items as IList<T> ?? items.ToList();
            return list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Removes a random element from the list and returns it.
        /// </summary>
        public static T RandPop<T>(List<T> list)
        {
            int index = Random.Range(0, list.Count);
            T item = list[index];
            list.RemoveAt(index);
            return item;
        }

        /// <summary>
        /// Unit step for a direction, y pointing up; None gives zero.
        /// </summary>
        public static Vector2 DirectionToVector(EMoveDirection direction)
        {
            return DirectionToIntVector(direction);
        }

        public static Vector2Int DirectionToIntVector(EMoveDirection direction)
        {
            switch (direction)
            {
                case EMoveDirection.Left: return new Vector2Int(-1, 0);
                case EMoveDirection.Right: return new Vector2Int(1, 0);
                case EMoveDirection.Up: return new Vector2Int(0, 1);
                case EMoveDirection.Down: return new Vector2Int(0, -1);
                case EMoveDirection.LeftUp: return new Vector2Int(-1, 1);
                case EMoveDirection.LeftDown: return new Vector2Int(-1, -1);
                case EMoveDirection.RightUp: return new Vector2Int(1, 1);
                case EMoveDirection.RightDown: return new Vector2Int(1, -1);
                default: return Vector2Int.zero;
            }
        }

        /// <summary>
        /// True when target lies ahead of from on the ray along direction (the same cell is not
        /// ahead).
        /// </summary>
        public static bool IsOnDirectionPath(Vector2 from, Vector2 target, Vector2 direction)
        {
            Vector2 delta = target - from;
            float cross = delta.x * direction.y - delta.y * direction.x;
            return direction != Vector2.zero && Mathf.Abs(cross) < 0.01f && Vector2.Dot(delta, direction) > 0.01f;
        }

        /// <summary>
        /// UI size for a sprite: twice its pixel rect, truncated before doubling (32.5x48 gives
        /// 64x96).
        /// </summary>
        public static void CalcRectSize(Sprite sprite, out int width, out int height)
        {
            Vector2 size = sprite.rect.size;
            width = (int)size.x * 2;
            height = (int)size.y * 2;
        }

        public static IEnumerable<T> GetEnumValues<T>() where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Distinct();
        }

        /// <summary>
        /// A random value of the enum other than the excluded ones; default when none is left.
        /// </summary>
        public static T GetRandomEnumValue<T>(params T[] exclude) where T : struct, Enum
        {
            T[] values = GetEnumValues<T>().Except(exclude ?? new T[0]).ToArray();
            return values.Length == 0 ? default : values[Random.Range(0, values.Length)];
        }

        /// <summary>
        /// count values picked independently, so repeats are possible.
        /// </summary>
        public static IEnumerable<T> GetRandomEnumSequence<T>(int count) where T : struct, Enum
        {
            T[] values = GetEnumValues<T>().ToArray();
            var result = new T[Math.Max(count, 0)];
            for (int i = 0; i < result.Length; i++)
                result[i] = values[Random.Range(0, values.Length)];
            return result;
        }

        /// <summary>
        /// 83.5 gives "01:23.500"; minutes keep counting past an hour.
        /// </summary>
        public static string SecondsToTime(float seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(Math.Max(seconds, 0f));
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}.{2:000}",
                (int)time.TotalMinutes, time.Seconds, time.Milliseconds);
        }

        public static bool Compare(comparators comparator, int value, int limit)
        {
            switch (comparator)
            {
                case comparators.eq: return value == limit;
                case comparators.gt: return value > limit;
                case comparators.lt: return value < limit;
                case comparators.lte: return value <= limit;
                case comparators.gte: return value >= limit;
                case comparators.NotEqual: return value != limit;
                default: return false;
            }
        }
    }
}

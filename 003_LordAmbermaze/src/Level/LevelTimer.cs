/*
 * Static level clock: CurTime is seconds since the last start plus an initial offset, so
 * RestartTimer(10) at time 100 reads 15 at time 105.
 */
using UnityEngine;

namespace LordAmbermaze.Level
{
	public class LevelTimer
	{
		private static float _startTime = 0;
		private static float _initTime = 0;

		public static float CurTime
		{
			get { return Time.time + _initTime - _startTime; }
		}

		public static void StartTimer()
		{
			_startTime = Time.time;
		}

		public static void RestartTimer(float initTime = 0)
		{
			_initTime = initTime;
			StartTimer();
		}
	}
}

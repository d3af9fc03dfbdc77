/*
 * Starts a comics scene chosen by the static levelType: Start looks up island, location and scene
 * ids in a fixed table and passes them to LevelManager; a type missing from the table starts
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.Level
{
	public class ComicsLevelStarter : MonoBehaviour
	{
		public static NextLevelType levelType = NextLevelType.B1L0;

		/// <summary>
		/// Each array holds island, location, scene; B1L1 maps to island 1, location 1, scene 8.
		/// </summary>
		Dictionary<NextLevelType, int[]> levelConfig = new Dictionary<NextLevelType, int[]>
		{
			{ NextLevelType.B0L2, new []{0,2,1} },
			{ NextLevelType.B1L0, new []{1,0,1} },
			{ NextLevelType.B1L1, new []{1,1,8} },
			{ NextLevelType.B2L0, new []{2,0,1} },
			{ NextLevelType.B2L1, new []{2,1,1} },
			{ NextLevelType.B3L0, new []{3,0,1} },
		};

		void Start()
		{
			if (levelConfig.TryGetValue(levelType, out int[] cfg))
			{
				int islandId = cfg[0];
				int locationId = cfg[1];
				int sceneId = cfg[2];
				

				LevelManager.Instance.StartNewComicsScene(islandId, locationId, sceneId);
			}
		}
	}
}

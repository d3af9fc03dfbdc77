/*
 * Wraps one Rewired Player behind static calls, so input code can query actions by name. The
 * Player is fetched lazily for playerId and cached, and every query returns 0 or false while it is
 * unavailable. The device checks compare the hardware type GUIDs of connected joysticks with
 * stored values.
 */
using Rewired;
using UnityEngine;
using System;

namespace WELSANIA.Core
{
	public static class InputManagerC
	{
		public static int playerId = 0; //MainPlayer
		private static Guid xbox360  = new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");
		private static Guid xboxOne  = new Guid("19002688-7406-4f4a-8340-8d25335406c8");
		private static Guid ps2  = new Guid("c3ad3cad-c7cf-4ca8-8c2e-e3df8d9960bb");
		private static Guid ps3  = new Guid("71dfe6c8-9e81-428f-a58e-c7e664b7fbed");
		private static Guid ps4  = new Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");
		private static Guid ps5  = new Guid("5286706d-19b4-4a45-b635-207ce78d8394");
		
		private static Player player;
		
		/// <summary>
		/// While Rewired is not ready, this logs a warning and returns null on every access,
		/// retrying each time. Once a Player is cached, later changes to playerId have no effect.
		/// </summary>
		public static Player Player { get {
				if (player == null)
				{
					if (ReInput.isReady)
					{
						player = ReInput.players.GetPlayer(playerId);
					}
					else
					{
						Debug.LogWarning("There needs to be one active Rewired script in your scene.");
					}
				}
				return player;	
		} 
		}
		
		
		public static float GetAxis(string axis_name)
		{
			if (Player==null)
			{
				return 0.0f;
			}
			return Player.GetAxis(axis_name);
		}

		public static float GetAxisRaw(string axis_name)
		{
			if (Player == null)
			{
				return 0.0f;
			}
			return Player.GetAxisRaw(axis_name);
		}
		
		public static bool GetButtonDown(string button_name)
		{
			if (Player==null)
			{
				return false;
			}

			return Player.GetButtonDown(button_name);
		}
		


		public static bool GetButtonUp(string button_name)
		{
			if (Player==null)
			{
				return false;
			}
			return Player.GetButtonUp(button_name);
		}

		public static bool GetButton(string button_name)
		{
			if (Player==null)
			{
				return false;
			}
			return Player.GetButton(button_name);
		}
		
		
		
		public static bool isPs4()
		{
			if (Player == null)
			{
				return false;
			}

			// True if any joystick matches one of the four stored GUIDs; null entries are skipped.
			foreach (var controller in Player.controllers.Joysticks)
			{
				if (controller != null)
				{
					if (controller.hardwareTypeGuid == ps2 || controller.hardwareTypeGuid == ps3 ||  controller.hardwareTypeGuid == ps4 ||  controller.hardwareTypeGuid == ps5)
					{
						return true;
					}
				}
			}
			return false;
		}

		public static bool isXbox()
		{
			if (Player == null)
			{
				return false;
			}

			foreach (var controller in Player.controllers.Joysticks)
			{
				if (controller != null)
				{
					if (controller.hardwareTypeGuid == xbox360 || controller.hardwareTypeGuid == xboxOne)
					{
						return true;
					}
				}
			}
			return false;
		}

		public static bool isGamepad()
		{
			if (Player == null)
			{
				return false;
			}

			// Any joystick counts, whatever its type, and GamepadDetector reaches this only after
			// the ps and xbox checks fail.
			return Player.controllers.Joysticks.Count != 0;
		}
	}

}

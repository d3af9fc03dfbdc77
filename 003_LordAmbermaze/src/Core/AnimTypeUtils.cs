using UnityEngine;

namespace LordAmbermaze.Core
{
	/// <summary>
	/// Picks the directed animation for a direction: the larger component decides, and a tie goes
	/// to left or right.
	/// </summary>
	public static class AnimTypeUtils
	{
		public static AnimTypes GetMoveAnimType(this Vector2 direction)
		{
			return Pick(direction, AnimTypes.move_up, AnimTypes.move_down, AnimTypes.move_left, AnimTypes.move_right);
		}

		public static AnimTypes GetKickAnimType(this Vector2 direction)
		{
			return Pick(direction, AnimTypes.kick_up, AnimTypes.kick_down, AnimTypes.kick_left, AnimTypes.kick_right);
		}

		public static AnimTypes GetWideAttackAnimType(this Vector2 direction)
		{
			return Pick(direction, AnimTypes.wide_attack_up, AnimTypes.wide_attack_down, AnimTypes.wide_attack_left, AnimTypes.wide_attack_right);
		}

		private static AnimTypes Pick(Vector2 direction, AnimTypes up, AnimTypes down, AnimTypes left, AnimTypes right)
		{
			if (Mathf.Abs(direction.x) >= Mathf.Abs(direction.y))
				return direction.x < 0 ? left : right;
			return direction.y < 0 ? down : up;
		}
	}
}

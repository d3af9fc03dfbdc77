/*
 * Holds one shared float constant, MOVE_SPEED.
 */
namespace LordAmbermaze.Core
{
	public static class Constants
	{
		public const float MOVE_SPEED = 400f;
	}
}

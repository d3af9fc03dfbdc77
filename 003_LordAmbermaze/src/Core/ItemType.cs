/*
 * Lists key items from 1 to 4. none is declared last but equals 0, so it is the default.
 */
namespace LordAmbermaze.Core
{
	public enum ItemType
	{
		chest_key = 1,
		door_key,
		boss_key,
		door_key_2,
		none = 0
	}
}

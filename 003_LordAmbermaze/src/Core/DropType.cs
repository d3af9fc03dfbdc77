/*
 * Lists twenty-two drop kinds. none is 0, so a default DropType reads as none.
 */
namespace LordAmbermaze.Core
{
	public enum DropType
	{
		none,
		apple,
		bronze,
		door_key,
		chest_key,
		boss_key,
		temp_heal,
		repair_kit,
		apple_2,
		tutor_gold,
		silver,
		gold,
		bag,
		crystal,
		mana,
		death_bag,
		door_key_2,
		gold_bar,
		quiver,
		statues_scroll,
		chiken,
		custom_bag
	}
}

/*
 * Lists twelve internal attack shapes: none first, then crest, plus and around, then vertical and
 * horizontal line variants.
 */
namespace LordAmbermaze.Behaviour
{
	internal enum AttackType
	{
		none,
		crest,
		plus,
		around,
		vertical_center,
		vertical_double_left,
		vertical_double_right,
		vertical_left_right,
		horizontal_center,
		horizontal_double_up,
		horizontal_double_down,
		horizontal_up_down
	}
}

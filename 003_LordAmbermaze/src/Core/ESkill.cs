/*
 * Lists skills with explicit gaps: Kick starts at 1, the values 5 to 8 are unused, and no member
 * equals 0, the default.
 */
namespace LordAmbermaze.Core
{
	public enum ESkill
	{
		Kick = 1,
		Bomb,
		SwordLongAttack,
		SwordStrongAttack,
		Shield = 9,
		AroundAttack,
		BowStrike,
		BowStrikeTriple,
		BowStrikeThrough,
		Lighting,
		TimeStop,
		SwordWideAttack = 16
	}
}

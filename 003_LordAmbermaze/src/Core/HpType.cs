/*
 * Lists heart kinds. main is an alias of red_heart, with value 0.
 */
namespace LordAmbermaze.Core
{
	public enum HpType
	{
		red_heart,
		blue_heart,
		main = red_heart,
	}
}

/*
 * Declares a single parameterless PrepareTakeHit call.
 */
namespace LordAmbermaze.Core
{
	public interface IDamagePrepare
	{
		void PrepareTakeHit();
	}
}

/*
 * Declares a Check call and a ForceEffect call that takes a string tag.
 */
namespace LordAmbermaze.Battle
{
	public interface ICellEffector
	{
		void Check();
		void ForceEffect(string tag);
	}
}

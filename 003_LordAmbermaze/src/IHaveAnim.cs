/*
 * Declares an internal accessor that returns an IAnimManager.
 */
using LordAmbermaze.Animations;

namespace LordAmbermaze
{
	internal interface IHaveAnim
	{
		IAnimManager GetAnimManager();
	}
}

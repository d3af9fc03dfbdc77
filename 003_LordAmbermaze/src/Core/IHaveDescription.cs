/*
 * Declares GetFullDescription, which returns a string.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IHaveDescription
	{
		string GetFullDescription();
	}
}

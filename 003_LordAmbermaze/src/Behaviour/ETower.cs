/*
 * Lists three tower kinds: bow, shield and confuse.
 */
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public enum ETower
	{
		bow,
		shield,
		confuse
	}
}

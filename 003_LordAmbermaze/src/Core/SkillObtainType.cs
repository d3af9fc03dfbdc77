/*
 * Lists how a skill is obtained: Found, Bought or Conditional.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public enum SkillObtainType
	{
		Found,
		Bought,
		Conditional
	}
}

/*
 * Lists help sizes: none, small, medium and big.
 */
using UnityEngine;

namespace LordAmbermaze
{
	public enum WarrionHelp
	{
		none,
		small,
		medium,
		big
	}
}

/*
 * Lists three attack target kinds: Enemy, Wall and Half.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Behaviour.BehaviourAttackTarget
{
	public enum AttackTargetType
	{
		Enemy,
		Wall,
		Half
	}
}

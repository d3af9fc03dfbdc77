/*
 * Lists three internal movement states: Move, Prepare and Attack. Move is the default.
 */
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	internal enum MoveState
	{
		Move,
		Prepare,
		Attack
	}
}

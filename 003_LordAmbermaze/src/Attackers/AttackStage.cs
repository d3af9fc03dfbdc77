/*
 * Lists three internal attack stages: bombs, projectiles and activated bombs.
 */
using UnityEngine;

namespace LordAmbermaze.Attackers
{
	internal enum AttackStage
	{
		Bombs,
		Projectiles,
		ActivatedBombs
	}
}

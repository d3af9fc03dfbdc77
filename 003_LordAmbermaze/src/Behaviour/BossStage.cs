/*
 * Lists boss fight stages. None comes first and is therefore the default.
 */
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
	public enum BossStage
	{
		None,
		CreateBalls,
		Dancing,
		Clouds,
		Bats,
		Suck,
		Pew,
		Bomber,
		Plump,
		ElectroSpikes
	}
}

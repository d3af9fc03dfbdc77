/*
 * Declares OnEffect, which receives a CellEffect value.
 */
using DG.Tweening;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IEffectInflunced
	{
		void OnEffect(CellEffect effect);
	}
}

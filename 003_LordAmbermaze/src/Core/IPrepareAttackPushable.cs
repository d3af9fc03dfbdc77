/*
 * Declares push-preparation calls: will-push with a vector, will-unpush, push, and clear cells.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IPrepareAttackPushable
	{
		void OnWillPush(Vector2 pushVector);
		void OnWillUnpush();
		void OnPush();
		void ClearCells();
	}
}

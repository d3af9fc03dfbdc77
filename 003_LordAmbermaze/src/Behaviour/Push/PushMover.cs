/*
 * Plays the bump when a push is stopped. The object tweens most of the way toward the blocking
 * cell, damage is applied at the far point, then it tweens back to the last free cell. PushCollide
 * hits both the blocker's and the pushed object's colliders with 1 damage. PushEdgyWall hits only
 * the pushed object with 4. Blocks.Other is held for the whole animation, and the stored callback
 * runs just before it is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Behaviour.Push
{
	public class PushMover : IPushMover
	{
		private readonly IBattleManager _battleManager;
		private readonly Transform _moveTransform;
		private readonly IBlocker _blocker;
		private readonly DamageDetails _collideDamageDetails;
		private readonly DamageDetails _edgyDamageDetails;
		
		private const float _time = .08f;
		private Action _callback;
		private iTween.EaseType easeType = iTween.EaseType.linear;

		public PushMover(IBattleManager battleManager, Transform moveTransform)
		{
			_battleManager = battleManager;
			_moveTransform = moveTransform;

			_blocker = battleManager.Blocker;
			_collideDamageDetails = new DamageDetails(1, Group.None, DamageType.Common);
			_edgyDamageDetails = new DamageDetails(4, Group.Neutral, DamageType.Common);
		}

		public void PushCollide(Vector2Int pushDirection, Action<Vector2> addToBattleGround, Action callback)
		{
			IBattleCollider opponentCollider = GetAttackedCollider(pushDirection);
			// A zero direction returns the collider on the pushed object's own cell.
			IBattleCollider ownCollider = GetAttackedCollider(Vector2.zero);
			_callback = callback;
			// Colliders are captured before the move, so damage goes to what stood there when the
			// push began.
			Utils.Instance.MonoStartCoroutine(CollideProcess(pushDirection, addToBattleGround, () => DoDamages(new[] {opponentCollider, ownCollider}, _collideDamageDetails)));
		}

		public void PushEdgyWall(Vector2Int pushDirection, Action<Vector2> addToBattleGround, Action callback)
		{
			IBattleCollider ownCollider = GetAttackedCollider(Vector2.zero);
			_callback = callback;
			Utils.Instance.MonoStartCoroutine(CollideProcess(pushDirection, addToBattleGround, () => DoDamage(ownCollider, _edgyDamageDetails)));
		}

		public IEnumerator CollideProcess(Vector2 pushDirection, Action<Vector2> addToBattleGround, Action OnCollide)
		{
			_blocker.Block(Blocks.Other);
			IBattleCollider opponentCollider = GetAttackedCollider(pushDirection);
			IBattleCollider ownCollider = GetAttackedCollider(Vector2.zero);

			int moveLength = pushDirection.IntLength();
			// Moves length − 0.5 cells along the direction. For (3,0) of length 3 this is (2.5,0),
			// half a cell into the blocker.
			Vector3 delta = (Vector3) pushDirection / moveLength * (moveLength - 0.5f);

			Vector2 backPos = _moveTransform.position;
			if (moveLength > 1)
			{
				// The free part of the push, length − 1 cells, is registered with the battleground
				// and becomes the return position. For (3,0) this is (2,0).
				Vector2 substratePartVector = (pushDirection / moveLength) * (moveLength - 1);
				addToBattleGround(substratePartVector);
				backPos += substratePartVector;
			}
			iTween.MoveAdd(_moveTransform.gameObject, iTween.Hash("amount", delta, "time", _time, "easetype", easeType));
			yield return new WaitForSeconds(_time);
			// Damage is applied at the furthest point, between the forward tween and the return
			// tween.
			OnCollide?.Invoke();
			iTween.MoveTo(_moveTransform.gameObject, iTween.Hash("position", (Vector3)backPos, "time", _time, "easetype", easeType));

			yield return new WaitForSeconds(_time);
			iTween.Stop(_moveTransform.gameObject);
			// The tween is stopped and the position snapped, so the object lands exactly on
			// backPos.
			_moveTransform.position = backPos;
			_callback?.Invoke();
			_blocker.Unblock(Blocks.Other);

		}

		private IBattleCollider GetAttackedCollider(Vector2 attackDirection) {
			Vector2 tilePos = (Vector2) _moveTransform.position + attackDirection;

			return _battleManager.BattleGround.CheckComponent<IBattleCollider>(tilePos);
		}
		
		private void DoDamages(IBattleCollider[] colliders, DamageDetails damageDetails) {
			foreach (IBattleCollider collider in colliders)
				DoDamage(collider, damageDetails);
		}
		
		private void DoDamage(IBattleCollider attackedCollider, DamageDetails damageDetails) {
			// An empty target cell gives a null collider, which is skipped.
			if (attackedCollider != null) {
				attackedCollider.Hit(damageDetails);
			}
		}
	}
}

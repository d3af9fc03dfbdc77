/*
 * Drives a bee that may wait for a preceding bee to move, then alternates between its priority
 * direction and down for at most two completed moves. The three-argument Init records where the
 * preceding bee stands. RecalcMoveDirection compares against that record, and OnMoveDone counts
 * moves toward the cap.
 */
using System;
using System.Collections.Generic;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Monsters.MoveBehaviour
{
	public class BeeMoveBehaviour : MonoBehaviour, IMoveBehaviour
	{
		private Vector2 _moveDirection = Vector2.zero;
		private Vector2 _priorityDirection;
		private int movesAmount = 1;

		private const int MAX_MOVES = 2;
		private int moveTimes;

		private IBehaviour _behaviour;

		private Action _deathCallback;
		private GameObject _prevBee;
		private Vector2 _prevBeePos;

		public Vector2 GetMoveVector()
		{
			return _moveDirection;
		}

		public int GetMaxMoves()
		{
			return movesAmount;
		}

		public void Init(Vector2 priorityDirection, Action deathCallback, GameObject prevBee)
		{
			_prevBee = prevBee;
			// The position is recorded now, and this bee holds still until the preceding bee
			// leaves this spot.
			if (_prevBee != null) _prevBeePos = _prevBee.transform.position;
			_priorityDirection = priorityDirection;
			_deathCallback = deathCallback;
		}

		public void Wait()
		{
		}

		public void OnMoveDone()
		{
			moveTimes++;
		}

		public void RecalcMoveDirection()
		{
			if (_prevBee != null)
			{
				if (_prevBeePos == (Vector2)_prevBee.transform.position)
				{
					_moveDirection = Vector2.zero;
					return;
				}

				// Once the preceding bee has moved, it is never checked again.
				_prevBee = null;
			}

			if (moveTimes >= MAX_MOVES)
			{
				_moveDirection = Vector2.zero;
				return;
			}

			// Starting from zero, the direction goes priority, then down, then priority again; if
			// the priority direction is down, it stays down.
			_moveDirection = _moveDirection == _priorityDirection ? Vector2.down : _priorityDirection;
		}

		public void SetDirection(Vector2 direction)
		{
		}

		public void Init(Transform moveTransform, IEnumerable<SlotType> obstacleSlots)
		{
			_behaviour = moveTransform.GetComponent<IBehaviour>();
		}

		public void OnChangeState(bool active)
		{
		}

		private void OnDisable()
		{
			_deathCallback?.Invoke();
		}
	}
}

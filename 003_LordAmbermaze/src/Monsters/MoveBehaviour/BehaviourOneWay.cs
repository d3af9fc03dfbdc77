/*
 * Moves a monster along one fixed direction chosen in the inspector, scaled by a step length from
 * 1 to 5. After Init, only SetDirection changes the direction, because the move hooks do nothing.
 */
using System.Collections.Generic;
using LordAmbermaze.Animations;
using LordAmbermaze.Core;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Monsters.MoveBehaviour
{
	public class BehaviourOneWay : MonoBehaviour, IMoveBehaviour
	{
		[SerializeField] private EMoveDirection _direction;
		[SerializeField, Range(1, 5)] private int _moveLength = 1;

		private IColliderZone _colliderZone;
		private IAnimManager _animManager;

		private Vector2 _moveDirection;

		private Vector2 MoveDirection
		{
			get => _moveDirection;
			// The setter keeps the animation facing in step with the stored direction.
			set
			{
				_moveDirection = value;
				_animManager?.SetDirection(_moveDirection);
			}
		}

		public Vector2 GetMoveVector()
		{
			// For example, direction (1, 0) with length 3 gives (3, 0).
			return _moveDirection * _moveLength;
		}

		public int GetMaxMoves()
		{
			return _moveDirection.IntLength() * _moveLength;
		}

		public void Wait()
		{
		}

		public void OnMoveDone()
		{
		}

		public void SetDirection(Vector2 direction)
		{
			MoveDirection = direction;
		}

		public void RecalcMoveDirection()
		{
		}

		public void Init(Transform moveTransform, IEnumerable<SlotType> obstacleSlots)
		{
			// The animation manager is fetched before the direction is set, so the setter can
			// update the animation.
			_animManager = GetComponentInChildren<IAnimManager>();
			MoveDirection = Utils.DirectionToVector(_direction);
		}

		public void OnChangeState(bool active)
		{
		}
	}
}

/*
 * Walks a push vector one cell at a time from the pushed object and finds what stops it. All three
 * methods check each cell in the same order: an edgy wall facing the step, any battle collider,
 * then wall, lava or half tiles, then pit or lake tiles. OnPush acts on the first stop it finds.
 * CalculatePushDistance returns how far the object really travels. CalculateCollideVector returns
 * the point halfway into the blocking cell. Because edgy walls are checked first, a spiked wall
 * wins over a plain collider in the same cell.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Obstacles;
using UnityEngine;

namespace LordAmbermaze.Behaviour.Push
{
	public class PushBehaviour : IPushBehaviour
	{
		private readonly Transform _moveTransform;
		private readonly IBattleGround _battleGround;
		private readonly IPushMover _pushMover;
		private readonly IMover _mover;

		public PushBehaviour(Transform moveTransform, IBattleGround battleGround, IPushMover pushMover, IMover mover)
		{
			_moveTransform = moveTransform;
			_battleGround = battleGround;
			_pushMover = pushMover;
			_mover = mover;
		}

		public bool OnPush(Vector2Int pushVectorFull, Action<Vector2> addToBattleGround, Action callback)
		{
			int pushFullLength = pushVectorFull.IntLength();
			// The step is the full vector divided by its integer length. If IntLength of (0,3) is
			// 3, the step is (0,1) and offsets 1, 2 and 3 are checked. A zero length gives a zero
			// step, and the loop runs no times.
			Vector2Int delta = pushFullLength > 0 ? pushVectorFull / pushFullLength : Vector2Int.zero;
			for (int i = 1; i <= pushFullLength; i++)
			{
				Vector2Int newDelta = delta * i;
				Vector2 position = newDelta + (Vector2)_moveTransform.position;
				foreach (IEdgyWall edgyWall in _battleGround.CheckComponents<IEdgyWall>(position))
				{
					if (edgyWall.IsEdgyDirection(newDelta))
					{
						// Each spike hit claims a Reward of type None before the edgy push
						// animation starts.
						new Reward(StorageType.None, "P::monster_spikes", 1).Claim();
						_pushMover.PushEdgyWall(newDelta, addToBattleGround, callback);
						return true;
					}
				}

				if (_battleGround.CheckComponent<IBattleCollider>(position) != null)
				{
					_pushMover.PushCollide(newDelta, addToBattleGround, callback);
					return true;
				}

				TileData tileData = _battleGround.GetGroundTileData(position);

				if (tileData.slotType is SlotType.Wall or SlotType.Lava or SlotType.Half)
				{
					_pushMover.PushCollide(newDelta, addToBattleGround, callback);
					return true;
				}

				if (tileData.slotType is SlotType.Pit or SlotType.Lake)
				{
					Vector2 newPos = (Vector2) _moveTransform.position + newDelta;
					// The battleground is told the full offset before the move, so the pit or lake
					// cell is taken first.
					addToBattleGround(newDelta);
					_mover.MoveTo(newPos, callback);
					return true;
				}
			}

			// False means nothing stopped the push inside its length.
			return false;
		}

		public Vector2Int CalculatePushDistance(Vector2Int pushVectorFull)
		{
			int pushFullLength = pushVectorFull.IntLength();
			Vector2Int delta = pushFullLength > 0 ? pushVectorFull / pushFullLength : Vector2Int.zero;
			for (int i = 1; i <= pushFullLength; i++)
			{
				Vector2Int newDelta = delta * i;
				Vector2 position = newDelta + (Vector2)_moveTransform.position;
				foreach (IEdgyWall edgyWall in _battleGround.CheckComponents<IEdgyWall>(position))
				{
					if (edgyWall.IsEdgyDirection(newDelta))
					{
						// Returns the last free offset. With step (1,0) and a block at step 2 this
						// is (1,0), and with a block at step 1 it is zero.
						return newDelta - delta;
					}
				}

				if (_battleGround.CheckComponent<IBattleCollider>(position) != null)
				{
					return newDelta - delta;
				}

				TileData tileData = _battleGround.GetGroundTileData(position);

				if (tileData.slotType is SlotType.Wall or SlotType.Lava or SlotType.Half)
				{
					return newDelta - delta;
				}

				if (tileData.slotType is SlotType.Pit or SlotType.Lake)
				{
					// A pit or lake cell is included, because the object ends up inside it.
					return newDelta;
				}
			}

			// Nothing blocked the path, so the whole vector is travelled.
			return pushVectorFull;
		}

		public Vector2 CalculateCollideVector(Vector2Int pushVectorFull)
		{
			int pushFullLength = pushVectorFull.IntLength();
			// The division is done on integers and only then cast to Vector2.
			Vector2 delta = pushFullLength > 0 ? (Vector2)(pushVectorFull / pushFullLength) : Vector2.zero;
			for (int i = 1; i <= pushFullLength; i++)
			{
				Vector2 newDelta = delta * i;
				Vector2 position = newDelta + (Vector2) _moveTransform.position;
				foreach (IEdgyWall edgyWall in _battleGround.CheckComponents<IEdgyWall>(position))
				{
					if (edgyWall.IsEdgyDirection(newDelta))
					{
						// Half a step short of the blocker. With step (1,0) and a block at step 2
						// this gives (1.5,0).
						return newDelta - delta / 2;
					}
				}

				if (_battleGround.CheckComponent<IBattleCollider>(position) != null)
				{
					return newDelta - delta/2;
				}

				TileData tileData = _battleGround.GetGroundTileData(position);

				if (tileData.slotType is SlotType.Wall or SlotType.Lava or SlotType.Half)
				{
					return newDelta - delta/2;
				}

				if (tileData.slotType is SlotType.Pit or SlotType.Lake)
				{
					// No collision point when the object drops into a pit or lake, or when nothing
					// blocks it.
					return Vector2.zero;
				}
			}

			return Vector2.zero;
		}
	}
}

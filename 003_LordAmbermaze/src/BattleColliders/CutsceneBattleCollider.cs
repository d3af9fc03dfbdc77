/*
 * Passes every hit straight to its damageable with no vulnerability, group, resistance or debuff
 * checks. It ignores pushes and debuffs, exposes no move connector, and answers every prediction
 * query with false.
 */
using LordAmbermaze.Damage;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.BattleColliders
{
	public class CutsceneBattleCollider : MonoBehaviour, IBattleCollider
	{
		IDamageable _damageable;
		Group _group;

		public Transform BattleTransform => transform;

		public void Init(IDamageable damageable, IMoveConnector battleUnitConnector, Core.Group group)
		{
			_damageable = damageable;
			_group = group;
		}

		public IMoveConnector GetMoveable()
		{
			return null;
		}

		public void Push(UnityEngine.Vector2Int pushDirection, System.Action callback, bool noPushDelay = false)
		{
		}

		public void Hit(DamageDetails damageDetails)
		{
			// Does nothing before Init, while _damageable is still null.
			_damageable?.GetHit(damageDetails);
		}

		public void PrepareHit()
		{
		}

		public bool IsObject() => false;
		public bool IsCritDamageIgnored() => true;
		public void AddDebuff(DebuffDetails debuffDetails)
		{
		}

		public bool IsInvincible()
		{
			return false;
		}

		public bool HitWilDoDamage(DamageDetails damageDetails)
		{
			return false;
		}

		public bool HitWillkill(DamageDetails damageDetails)
		{
			return false;
		}

		public bool IsMonster()
		{
			return false;
		}
	}
}

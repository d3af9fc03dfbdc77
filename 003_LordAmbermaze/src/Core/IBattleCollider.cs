/*
 * Declares a battle collider. Init sets it up with an IDamageable, an optional IMoveConnector and
 * a Group that defaults to None. It takes hits, debuffs and pushes, and answers type, crit,
 * invincibility, damage and kill queries.
 */
using LordAmbermaze.Damage;
using System;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IBattleCollider
	{
		Transform BattleTransform { get; }
		void Init(IDamageable damageable, IMoveConnector battleUnitConnector = null, Group group = Group.None);
		IMoveConnector GetMoveable();
		void Hit(DamageDetails damageDetails);
		void AddDebuff(DebuffDetails debuffDetails);
		void PrepareHit();
		void Push(Vector2Int pushDirection, Action callback = null, bool noPushDelay = false);
		bool IsObject();
		bool IsCritDamageIgnored();
		bool IsInvincible();
		/// <summary>
		/// Both queries take DamageDetails by value, unlike ITakeHit's ref, so they cannot replace
		/// the caller's variable.
		/// </summary>
		bool HitWilDoDamage(DamageDetails damageDetails);
		bool HitWillkill(DamageDetails damageDetails);
		bool IsMonster();
	}
}

/*
 * Declares reactions to a hit, a heal, a mana restore and a block, a Death call with a callback,
 * and Init with a transform.
 */
using System;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Core
{
	public interface IDamageHandler
	{
		void GetHit();
		void Heal();
		void RestoreMana();
		void Block();
		void Death(Action callback);
		void Init(Transform transform);
	}
}

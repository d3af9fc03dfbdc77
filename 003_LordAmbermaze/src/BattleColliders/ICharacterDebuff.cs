/*
 * Declares a debuff with one CharacterDebuffType, an Active flag, Init, and an Activate that takes
 * DebuffDetails.
 */
using System;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;

namespace LordAmbermaze.BattleColliders
{
	public interface ICharacterDebuff
	{
		CharacterDebuffType Type { get; }
		bool Active { get; }
		void Activate(DebuffDetails debuffDetails);
		void Init();
	}
}

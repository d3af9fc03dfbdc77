/*
 * Lists the active effect kinds. Their values are implicit, from SwordDamage = 0 up to StunAround
 * = 53, so inserting or reordering a member shifts the value of every later implicit member.
 */
namespace LordAmbermaze.Core
{
	public enum ActiveEffectType
	{
		SwordDamage,
		SwordRange,
		FireResistance,
		BombRadius,
		PoisonResistance,
		DamageResistance,
		Berserk,
		FallResistance,
		FloorDamageResistance,
		KickDamageIncrease,
		KickRange,
		DeathResistance,
		GoldMultiplier,
		IgnoreFallDamage,
		SpikesResistance,
		SilverMoneyFromMonsters,
		ExplosionResistance,
		IronMaiden,
		BlockPerRoom,
		LightDeath,
		ArroundAttackDamage,
		Evasion,
		StoreSale,
		CritPerHits,
		BowDamage,
		IgnoreFallPlatforms,
		BombOnMonsterDeath,
		MucusOnWait,
		LavaDefence,
		Vigor,
		LastResortAttackDefence,
		DamageResistanceEquality,
		KillVampirism,
		ToxicDefence,
		Regeneration,
		Zeus,
		EvasionPerHit,
		Expired,
		MoreGoldFromMonsterDrop,
		BackWind,
		MaxHpDefence,
		ArrowCrit,
		CheckpointVitality,
		MaxArtifactsDurability,
		NoSpendMana,
		BetterFood,
		PosionMelee,
		MonstersDropMana,
		MeleeElectricDamage,
		VulnerableMonsters,
		BonusHpOnLowEstus,
		DamageOnNearStay,
		Stun,
		StunAround,
		/// <summary>
		/// Set explicitly to 55 rather than following StunAround's implicit 53, so no member has
		/// the value 54.
		/// </summary>
		VulnerabilityInRoom = 55
	}
}

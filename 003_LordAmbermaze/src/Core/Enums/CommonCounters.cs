/*
 * Exposes the string keys under which named counters are stored, as read-only properties so
 * callers share one spelling of each key. Each getter returns the same literal on every call and
 * no state is held. The keys fall into three groups: bare names, names with an "LP::" prefix, and
 * names with a "P::" prefix. The prefix is part of the key, so properties whose keys differ only
 * in prefix name separate counters.
 */
using UnityEngine;

namespace LordAmbermaze.Core.Enums
{
    public static class CommonCounters
    {
        /// <summary>
        /// From here through WideAttackSkill each key equals its property name, but renaming a
        /// property does not change its key unless the literal is edited too.
        /// </summary>
        public static string CheckpointVitality
         {
             get { return "CheckpointVitality"; }
         }
        public static string NoSpendMana
        {
             get { return "NoSpendMana"; }
        }
        public static string DamageNearStay
        {
            get { return "DamageNearStay"; }
        }
        public static string ArrowCrit
        {
            get { return "ArrowCrit"; }
        }
        public static string MeleePoison
        {
            get { return "MeleePoison"; }
        }
        public static string MeleeElectricity
        {
            get { return "MeleeElectricity"; }
        }
        public static string VulnerabilityEffect
        {
           get { return "VulnerabilityEffect"; }
        }
        public static string MoreGoldFromMonstersMiss
        {
            get { return "MoreGoldFromMonstersMiss"; }
        }
        public static string EvasionHit
        {
            get { return "EvasionHit"; }
        }
        public static string BombSkill
        {
            get { return "BombSkill" ; }
        }
        public static string BowStrike
        {
            get { return "BowStrike"; }
        }
        public static string BowStrikeTriple
        {
            get { return "BowStrikeTriple" ; }
        }
        public static string KickSkill
        {
            get { return "KickSkill"; }
        }
        public static string ShieldSkill
        {
            get { return "ShieldSkill"; }
        }
        public static string LongSwordAttack
        {
            get { return "LongSwordAttack"; }
        }
        public static string AroundAttackSkill
        {
            get { return "AroundAttackSkill"; }
        }
        public static string LightingSkill
        {
            get { return "LightingSkill"; }
        }
        public static string WideAttackSkill
        {
            get { return "WideAttackSkill"; }
        }
        /// <summary>
        /// From here on, property names do not match their keys; for example, LevelDeath returns
        /// "LP::Death". Editing a literal points every caller at a different counter.
        /// </summary>
        public static string LevelDeath
        {
            get { return "LP::Death"; }
        }
        public static string LevelTeleports
        {
            get { return "LP::Teleport"; }
        }
        /// <summary>
        /// Unlike the Level properties around it, this key has no prefix and is the bare string
        /// "Kills".
        /// </summary>
        public static string LevelKills
        {
            get { return "Kills"; }
        }
        public static string LevelBerserkerKills
        {
            get { return "LP::KillsForBerserker"; }
        }
        public static string LevelPlayerMoves
        {
            get { return "LP::PlayerMove"; }
        }
        public static string LevelPlayerDamaged
        {
            get { return "LP::PlayerDamaged"; }
        }
        /// <summary>
        /// Differs from LevelPlayerDamaged only by the "P::" prefix, so the two properties read and
        /// write distinct counters.
        /// </summary>
        public static string AllPlayerDamaged
        {
            get { return "P::PlayerDamaged"; }
        }
        public static string LevelSecretFound
        {
            get { return "LP::SecretFound"; }
        }
        public static string LevelChallengePass
        {
            get { return "LP::LevelChallengePass"; }
        }
        public static string LevelPuzzlePass
        {
            get { return "LP::LevelPuzzlePass"; }
        }
        public static string LevelDeathes
        {
            get { return "LP::LevelDeathes"; }
        }

        /// <summary>
        /// Pairs with LevelPuzzlePass in the same way: "P::PuzzlePass" and "LP::LevelPuzzlePass"
        /// are different keys.
        /// </summary>
        public static string PuzzlePass
        {
            get { return "P::PuzzlePass"; }
        }
        public static string LevelDangerPass
        {
            get { return "LP::LevelDangerPass"; }
        }

    }
}

using UnityEngine;

namespace LordAmbermaze.Animations
{
    /// <summary>
    /// Static class for storing animation names strings with naming specifications
    /// </summary>
    public static class AnimName
    {
        /// <summary>
        /// Teleport start anim trigger key
        /// </summary>
        public static string Teleport_in => "teleport_in";
        /// <summary>
        /// Teleport end anim trigger key
        /// </summary>
        public static string Teleport_out => "teleport_out";
        /// <summary>
        /// Idle anim animator key
        /// </summary>
        public static string Idle => "idle";
        /// <summary>
        /// Move anim animator key
        /// </summary>
        public static string Move => "move";
        /// <summary>
        /// Jump animator key
        /// </summary>
        public static string Jump => "jump";
        /// <summary>
        /// Stun animator key
        /// </summary>
        public static string Stun => "stun";
        /// <summary>
        /// Sleep animator key
        /// </summary>
        public static string Sleep => "sleep";
        /// <summary>
        /// Attack animator key
        /// </summary>
        public static string Attack => "attack";
        /// <summary>
        /// Death animator key
        /// </summary>
        public static string Death => "death";
        /// <summary>
        /// Fall animator key
        /// </summary>
        public static string Fall => "fall";
        /// <summary>
        /// Damage animator key
        /// </summary>
        public static string Damage => "damage";
        /// <summary>
        /// Prepare animator key
        /// </summary>
        public static string Prepare => "prepare";
        /// <summary>
        /// Move left direction animator key
        /// </summary>
        public static string MoveLeft => "move_left";
        /// <summary>
        /// Move right direction animator key
        /// </summary>
        public static string MoveRight => "move_right";
        /// <summary>
        /// Move up direction animator key
        /// </summary>
        public static string MoveUp => "move_up";
        /// <summary>
        /// Move down direction animator key
        /// </summary>
        public static string MoveDown => "move_down";
        /// <summary>
        /// Attack left animator key
        /// </summary>
        public static string AttackLeft => "attack_left";
        /// <summary>
        /// Attack right animator key
        /// </summary>
        public static string AttackRight => "attack_right";
        /// <summary>
        /// Attack up animator key
        /// </summary>
        public static string AttackUp => "attack_up";
        /// <summary>
        /// Attack down animator key
        /// </summary>
        public static string AttackDown => "attack_down";
        /// <summary>
        /// Wide attack left animator key
        /// </summary>
        public static string WideAttackLeft => "wide_attack_left";
        /// <summary>
        /// Wide attack right animator key
        /// </summary>
        public static string WideAttackRight => "wide_attack_right";
        /// <summary>
        /// Wide attack up animator key
        /// </summary>
        public static string WideAttackUp => "wide_attack_up";
        /// <summary>
        /// Wide attack down animator key
        /// </summary>
        public static string WideAttackDown => "wide_attack_down";
        /// <summary>
        /// Kick animator key
        /// </summary>
        public static string Kick => "kick";
        /// <summary>
        /// Kick up animator key
        /// </summary>
        public static string KickUp => "kick_up";
        /// <summary>
        /// Kick down animator key
        /// </summary>
        public static string KickDown => "kick_down";
        /// <summary>
        /// Restore animator key
        /// </summary>
        public static string Restore => "restore";
        /// <summary>
        /// Receive crystal animator key
        /// </summary>
        public static string ReceiveCrystal => "receive_crystal";
        /// <summary>
        /// Bow animator key
        /// </summary>
        public static string Bow => "bow";
        /// <summary>
        /// Fishing animator key
        /// </summary>
        public static string Fishing => "fishing";
        /// <summary>
        /// Bow fire horizontal animator key
        /// </summary>
        public static string BowFire => "attack_bow";
        /// <summary>
        /// Bow fire down animator key
        /// </summary>
        public static string BowFireDown => "attack_bow_down";
        /// <summary>
        /// Explosion animator key
        /// </summary>
        public static string Explosion => "explosion";
        /// <summary>
        /// Spawn left direction animator key
        /// </summary>
        public static string SpawnLeft => "spawn_left";
        /// <summary>
        /// Spawn right direction animator key
        /// </summary>
        public static string SpawnRight => "spawn_right";

        /// <summary>
        /// Returns the key "x". Like every key in this class, it must match the animator's name
        /// character for character, because the animator looks names up by exact, case-sensitive
        /// string. Renaming a value here without renaming it in the animator controller means calls
        /// with it no longer reach any parameter or state. The expression body runs on each access
        /// but always hands back the same interned literal, so reading it costs no allocation.
        /// </summary>
        public static string x => "x";
        /// <summary>
        /// Returns the key "y". The same exact-match rule applies, so keep it in step with the
        /// animator controller.
        /// </summary>
        public static string y => "y";
    }
}

/*
 * String constants for the scene tags that code compares against, kept so tag spellings live in
 * one place.
 */
namespace LordAmbermaze.Core
{
    public static class Tags
    {
        public const string Untagged = "Untagged";
        /// <summary>
        /// This tag is lowercase, unlike the others.
        /// </summary>
        public const string Wall = "wall";
        public const string Player = "Player";
        public const string Half = "Half";
        public const string Enemy = "Enemy";
        public const string Lake = "Lake";
        public const string Toxic = "Toxic";
        public const string Pit = "Pit";
        public const string Lava = "Lava";
        /// <summary>
        /// These four are static fields, not constants, so they can be reassigned.
        /// </summary>
        public static string Obstacle = "Obstacle";

        public static string Projectile = "Projectile";
        public static string Entrance = "Entrance";
        public static string Empty = "Empty";
    }
}

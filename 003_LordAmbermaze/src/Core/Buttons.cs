/*
 * Exposes a fixed set of button identifiers as static read-only string properties, each returning
 * a string equal to its own name, so callers refer to a property instead of repeating the literal.
 */
namespace LordAmbermaze.Core
{
    public static class Buttons
    {
        public static string Map { get => "Map"; }
        public static string Tutor { get => "Tutor"; }
        public static string Skill1 { get => "Skill1"; }
        public static string Skill2 { get => "Skill2"; }
        public static string Skill3 { get => "Skill3"; }
        public static string Skill4 { get => "Skill4"; }
        public static string Skill5 { get => "Skill5"; }
        public static string UseItem { get => "UseItem"; }
        public static string SkillSetup { get => "SkillSetup"; }
        public static string OpenAdmin { get => "OpenAdmin"; }
        /// <summary>
        /// With no setters, none of these values can be reassigned at run time.
        /// </summary>
        public static string Skip { get => "Skip"; }
        public static string SkillActivate { get => "SkillActivate"; }
        public static string KillAll { get => "KillAll"; }
        public static string TabRight { get => "TabRight"; }
        public static string TabLeft { get => "TabLeft"; }
        public static string SwitchSlots { get => "SwitchSlots"; }
    }
}

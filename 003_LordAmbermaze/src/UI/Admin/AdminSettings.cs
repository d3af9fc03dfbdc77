namespace LordAmbermaze.UI.Admin
{
    /// <summary>
    /// Build flags and tester settings. The admin panel writes the level-jump values; the cheats
    /// below are off.
    /// </summary>
    public static class AdminSettings
    {
        public static bool IS_DEMO = false;
        public static bool IS_FOR_TESTERS = false;
        public static bool HAVE_ACHIEVMENTS = true;
        public static bool IsPrologue = false;

        /// <summary>
        /// Level jump chosen in the admin panel (BiomDropdown).
        /// </summary>
        public static int BiomNum;
        public static int LevelNum;
        public static int RoomScene;
        public static bool LoadCustomLevel;
        public static bool SkipStartComics;

        public static bool SkipTutors;

        public static bool ShouldSkipCutscenes() => false;

        public static bool ShouldShowFullMap() => false;

        public static bool IsPlayerGod() => false;

        public static bool HaveInitActiveSkills() => false;

        /// <summary>
        /// Statue ids granted on top of the bought ones when statues load.
        /// </summary>
        public static int[] GetBoughtStatuesStatues() => new int[0];
    }
}

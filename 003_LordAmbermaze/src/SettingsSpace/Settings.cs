/*
 * SubAutoSkip is a process-wide static flag that starts out true.
 */
namespace LordAmbermaze.SettingsSpace
{
    public static class Settings
    {
        public static bool SubAutoSkip = true;
    }
}
